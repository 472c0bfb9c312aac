/*
 * Tests IniFile in this process: GetFormat on a missing, a short and a binary file, and how text
 * is parsed, typed and written back.
 */
using System.IO;

using FLlib;
using Xunit;

namespace FLini.Tests
{
	/// <summary>
	/// FLlib's rules, through IniFile itself.
	/// </summary>
	public class IniFileTests
	{
		private readonly string m_sDir = CommandLineTests.NewDir();

		private string SaveAs(IniFile ini, IniFileFormat format, string sName)
		{
			string sPath = Path.Combine(m_sDir, sName);
			ini.Format = format;
			Assert.True(ini.Save(sPath));
			return sPath;
		}

		[Fact]
		public void GetFormatAnswers()
		{
			string sPath = Path.Combine(m_sDir, "a.ini");
			Assert.Equal(IniFileFormat.NoFormat, IniFile.GetFormat(sPath));
			// Three bytes cannot hold "BINI", so it counts as Text.
			File.WriteAllText(sPath, "BIN");
			Assert.Equal(IniFileFormat.Text, IniFile.GetFormat(sPath));
			CommandLineTests.WriteSampleBinary(sPath);
			Assert.Equal(IniFileFormat.Binary, IniFile.GetFormat(sPath));
		}

		[Fact]
		public void TextValuesCommentsAndRepeatedNames()
		{
			string sPath = Path.Combine(m_sDir, "a.ini");
			File.WriteAllText(sPath, "skipped = 1\n; note\n[ A ]\r\n  x=-7 ,7.50; tail\n"
				+ "x = 1e3, abc, 2.0.1\n\n[A]\ny =\n");
			IniFile ini = new IniFile();
			ini.Load(sPath);
			Assert.Equal(IniFileFormat.Text, ini.Format);

			// through the binary form too, so that the types are those read
			ini.Load(SaveAs(ini, IniFileFormat.Binary, "b.ini"));
			// -7 is an int; 7.50 is a float, written 7.5. 1e3 is a float that prints as 1000 and
			// so gains ".0", and 2.0.1 stays a string. The line before [A] is dropped, the second
			// [A] is kept, and "y =" becomes y.
			Assert.Equal("[A]\nx = -7, 7.5\nx = 1000.0, abc, 2.0.1\n\n[A]\ny\n", 
				File.ReadAllText(SaveAs(ini, IniFileFormat.Text, "c.ini")));
		}
	}
}
