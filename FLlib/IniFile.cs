using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace FLlib
{
	/// <summary>
	/// Destination is no form of its own: it tells FLini to take the form of the destination file.
	/// </summary>
	public enum IniFileFormat
	{
		NoFormat,
		Text,
		Binary,
		Destination
	}


	/// <summary>
	/// Sections in file order; a section is a name and its entries, an entry a name and its
	/// values (int, float or string). Repeated names are kept, in order.
	/// </summary>
	public class IniFile
	{
		private class Entry
		{
			public string Name;
			public List<object> Values = new List<object>();
		}

		private class Section
		{
			public string Name;
			public List<Entry> Entries = new List<Entry>();
		}

		// one byte a character, so that strings pass between the forms unchanged
		private static readonly Encoding Latin1 = Encoding.GetEncoding("iso-8859-1");

		private List<Section> m_arrSections = new List<Section>();
		private IniFileFormat m_format = IniFileFormat.Text;

		/// <summary>
		/// The form Save writes; Load sets it to the form it read.
		/// </summary>
		public IniFileFormat Format
		{
			get{return m_format;}
			set{m_format = value;}
		}


		/// <summary>
		/// NoFormat when there is no such file, Binary when it begins with "BINI", else Text.
		/// </summary>
		public static IniFileFormat GetFormat(string sPath)
		{
			if(!File.Exists(sPath))
			{
				return IniFileFormat.NoFormat;
			}

			return IsBinary(File.ReadAllBytes(sPath)) 
				? IniFileFormat.Binary : IniFileFormat.Text;

		}// GetFormat()


		private static bool IsBinary(byte[] arrData)
		{
			return arrData.Length >= 4 
				&& Latin1.GetString(arrData, 0, 4) == "BINI";

		}// IsBinary()


		/// <summary>
		/// Reads a file in either form. Read and format errors throw.
		/// </summary>
		public void Load(string sPath)
		{
			byte[] arrData = File.ReadAllBytes(sPath);
			m_arrSections.Clear();

			if(IsBinary(arrData))
			{
				LoadBinary(arrData);
				m_format = IniFileFormat.Binary;
			}
			else
			{
				LoadText(Latin1.GetString(arrData));
				m_format = IniFileFormat.Text;
			}

		}// Load()


		/// <summary>
		/// Writes the file in Format; false when it cannot be written.
		/// </summary>
		public bool Save(string sPath)
		{
			byte[] arrData = (m_format == IniFileFormat.Binary) 
				? SaveBinary() : Latin1.GetBytes(SaveText());

			try
			{
				File.WriteAllBytes(sPath, arrData);
				return true;
			}
			catch(IOException)
			{
				return false;
			}
			catch(UnauthorizedAccessException)
			{
				return false;
			}

		}// Save()


		private void LoadBinary(byte[] arrData)
		{
			if(BitConverter.ToInt32(arrData, 4) != 1)
			{
				throw new InvalidDataException("unknown BINI version");
			}

			// sections run from the header up to the string table
			int nStrings = BitConverter.ToInt32(arrData, 8);
			int nPos = 12;
			while(nPos < nStrings)
			{
				Section sect = new Section();
				sect.Name = ReadString(arrData, nStrings, 
					BitConverter.ToUInt16(arrData, nPos));
				int nEntries = BitConverter.ToUInt16(arrData, nPos + 2);
				nPos += 4;

				for(int i=0; i < nEntries; i++)
				{
					Entry entry = new Entry();
					entry.Name = ReadString(arrData, nStrings, 
						BitConverter.ToUInt16(arrData, nPos));
					int nValues = arrData[nPos + 2];
					nPos += 3;

					for(int j=0; j < nValues; j++)
					{
						// a type byte, then 4 bytes
						switch(arrData[nPos])
						{
							case 1:
								entry.Values.Add(BitConverter.ToInt32(arrData, nPos + 1));
								break;
							case 2:
								entry.Values.Add(BitConverter.ToSingle(arrData, nPos + 1));
								break;
							case 3:
								entry.Values.Add(ReadString(arrData, nStrings, 
									BitConverter.ToInt32(arrData, nPos + 1)));
								break;
							default:
								throw new InvalidDataException(
									"unknown value type " + arrData[nPos]);
						}
						nPos += 5;
					}
					sect.Entries.Add(entry);
				}
				m_arrSections.Add(sect);
			}

		}// LoadBinary()


		/// <summary>
		/// A NUL-terminated string at nOffset from the string table's start.
		/// </summary>
		private static string ReadString(byte[] arrData, int nStrings, int nOffset)
		{
			int nStart = nStrings + nOffset;
			int nEnd = Array.IndexOf(arrData, (byte)0, nStart);
			if(nEnd == -1)
			{
				throw new InvalidDataException("unterminated string");
			}

			return Latin1.GetString(arrData, nStart, nEnd - nStart);

		}// ReadString()


		private byte[] SaveBinary()
		{
			// each distinct string goes into the table once
			Dictionary<string, int> mapOffsets = new Dictionary<string, int>();
			MemoryStream streamStrings = new MemoryStream();
			Func<string, int> getOffset = delegate(string sText)
			{
				int nOffset;
				if(!mapOffsets.TryGetValue(sText, out nOffset))
				{
					nOffset = (int)streamStrings.Length;
					mapOffsets[sText] = nOffset;
					byte[] arrText = Latin1.GetBytes(sText + "\0");
					streamStrings.Write(arrText, 0, arrText.Length);
				}
				return nOffset;
			};

			MemoryStream streamOut = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(streamOut);
			writer.Write(Latin1.GetBytes("BINI"));
			writer.Write(1);
			writer.Write(0);	// string table offset, filled in below

			foreach(Section sect in m_arrSections)
			{
				writer.Write(checked((ushort)getOffset(sect.Name)));
				writer.Write(checked((ushort)sect.Entries.Count));
				foreach(Entry entry in sect.Entries)
				{
					writer.Write(checked((ushort)getOffset(entry.Name)));
					writer.Write(checked((byte)entry.Values.Count));
					foreach(object value in entry.Values)
					{
						if(value is int)
						{
							writer.Write((byte)1);
							writer.Write((int)value);
						}
						else if(value is float)
						{
							writer.Write((byte)2);
							writer.Write((float)value);
						}
						else
						{
							writer.Write((byte)3);
							writer.Write(getOffset((string)value));
						}
					}
				}
			}

			int nStrings = (int)streamOut.Length;
			streamStrings.WriteTo(streamOut);
			writer.Seek(8, SeekOrigin.Begin);
			writer.Write(nStrings);
			return streamOut.ToArray();

		}// SaveBinary()


		/// <summary>
		/// ";" starts a comment; blank lines and lines before the first section are skipped.
		/// </summary>
		private void LoadText(string sText)
		{
			Section sect = null;
			foreach(string sRawLine in sText.Split('\n'))
			{
				string sLine = sRawLine;
				int nComment = sLine.IndexOf(';');
				if(nComment != -1)
				{
					sLine = sLine.Substring(0, nComment);
				}
				sLine = sLine.Trim();

				if(sLine.StartsWith("["))
				{
					int nClose = sLine.IndexOf(']');
					if(nClose == -1)
					{
						throw new InvalidDataException("no ']' in " + sLine);
					}

					sect = new Section();
					sect.Name = sLine.Substring(1, nClose - 1).Trim();
					m_arrSections.Add(sect);
				}
				else if(sLine.Length > 0 && sect != null)
				{
					// name = value1, value2; an entry with no values is its name alone
					Entry entry = new Entry();
					int nEquals = sLine.IndexOf('=');
					if(nEquals == -1)
					{
						entry.Name = sLine;
					}
					else
					{
						entry.Name = sLine.Substring(0, nEquals).Trim();
						string sValues = sLine.Substring(nEquals + 1).Trim();
						if(sValues.Length > 0)
						{
							foreach(string sValue in sValues.Split(','))
							{
								entry.Values.Add(ParseValue(sValue.Trim()));
							}
						}
					}
					sect.Entries.Add(entry);
				}
			}

		}// LoadText()


		/// <summary>
		/// An int when it parses as one, else a float, else a string.
		/// </summary>
		private static object ParseValue(string sValue)
		{
			int nValue;
			if(int.TryParse(sValue, NumberStyles.Integer, 
				CultureInfo.InvariantCulture, out nValue))
			{
				return nValue;
			}

			float fValue;
			if(float.TryParse(sValue, NumberStyles.Float, 
				CultureInfo.InvariantCulture, out fValue))
			{
				return fValue;
			}

			return sValue;

		}// ParseValue()


		private string SaveText()
		{
			StringWriter writer = new StringWriter();
			for(int i=0; i < m_arrSections.Count; i++)
			{
				if(i > 0)
				{
					writer.WriteLine();
				}
				writer.WriteLine("[{0}]", m_arrSections[i].Name);

				foreach(Entry entry in m_arrSections[i].Entries)
				{
					List<string> arrValues = new List<string>();
					foreach(object value in entry.Values)
					{
						arrValues.Add(FormatValue(value));
					}

					writer.WriteLine(arrValues.Count == 0 ? entry.Name 
						: entry.Name + " = " + string.Join(", ", arrValues));
				}
			}

			return writer.ToString();

		}// SaveText()


		/// <summary>
		/// A float keeps a point or exponent so that it reads back as a float, e.g. 1 as "1.0".
		/// </summary>
		private static string FormatValue(object value)
		{
			if(!(value is float))
			{
				return Convert.ToString(value, CultureInfo.InvariantCulture);
			}

			string sValue = ((float)value).ToString("R", CultureInfo.InvariantCulture);
			return (ParseValue(sValue) is int) ? sValue + ".0" : sValue;

		}// FormatValue()

	}// class IniFile

}// namespace FLlib
