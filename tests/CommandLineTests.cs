/*
 * Runs the built program as its own process on files in a folder made fresh for each test, then
 * checks the files it leaves and what it prints. WriteSampleBinary and WriteText seed that folder
 * with the same content in the two forms. Run puts the folder into the switches. The results are
 * read back through File and IniFile.GetFormat. xUnit builds a new instance for each test, so each
 * test's m_sDir is a folder of its own.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

using FLlib;
using Xunit;

namespace FLini.Tests
{
	/// <summary>
	/// Starts the built FLini.exe with mono, as a user does, in a fresh temporary folder.
	/// </summary>
	public class CommandLineTests
	{
		// what SampleBinary holds, as text
		public const string SampleText = "[Ship]\nnickname = li\nhit_pts = 1000, 1.5\n"
			+ "hit_pts = 2.0\n\n[Gun]\nflag\n";

		private readonly string m_sDir = NewDir();

		public static string NewDir()
		{
			string sDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Directory.CreateDirectory(sDir);
			return sDir;
		}

		/// <summary>
		/// Writes SampleText in the binary form, byte by byte.
		/// </summary>
		public static void WriteSampleBinary(string sPath)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(sPath));
			using(BinaryWriter writer = new BinaryWriter(File.Create(sPath)))
			{
				writer.Write(Encoding.ASCII.GetBytes("BINI"));
				writer.Write(1);
				// 12 header bytes plus the records: 4 per section, 3 per entry and 5 per value, so
				// 12 + 2*4 + 4*3 + 4*5 = 52.
				writer.Write(52);	// string table offset
				// [Ship], 3 entries
				writer.Write((ushort)0); writer.Write((ushort)3);
				writer.Write((ushort)5); writer.Write((byte)1);
				writer.Write((byte)3); writer.Write(14);
				writer.Write((ushort)17); writer.Write((byte)2);
				writer.Write((byte)1); writer.Write(1000);
				writer.Write((byte)2); writer.Write(1.5f);
				writer.Write((ushort)17); writer.Write((byte)1);
				writer.Write((byte)2); writer.Write(2.0f);
				// [Gun], 1 entry without values
				writer.Write((ushort)25); writer.Write((ushort)1);
				writer.Write((ushort)29); writer.Write((byte)0);
				// At 52 the strings lie at offsets Ship 0, nickname 5, li 14, hit_pts 17, Gun 25
				// and flag 29, each ended by one NUL; both hit_pts entries share 17.
				writer.Write(Encoding.ASCII.GetBytes("Ship\0nickname\0li\0hit_pts\0Gun\0flag\0"));
			}
		}

		private void WriteText(string sRelPath)
		{
			string sPath = Path.Combine(m_sDir, sRelPath);
			Directory.CreateDirectory(Path.GetDirectoryName(sPath));
			File.WriteAllText(sPath, SampleText);
		}

		private string Read(string sRelPath)
		{
			return File.ReadAllText(Path.Combine(m_sDir, sRelPath));
		}

		private IniFileFormat FormatOf(string sRelPath)
		{
			return IniFile.GetFormat(Path.Combine(m_sDir, sRelPath));
		}

		/// <summary>
		/// Runs FLini.exe in the test's folder; "{0}" in an argument stands for that folder.
		/// </summary>
		private string Run(params string[] arrArgs)
		{
			string sExe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FLini.exe");
			// quoted, so that Mono's shell-like parsing leaves a backslash in a path alone
			ProcessStartInfo info = new ProcessStartInfo("mono", string.Format(
				"\"" + sExe + "\" \"" + string.Join("\" \"", arrArgs) + "\"", m_sDir));
			info.WorkingDirectory = m_sDir;
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			// Lets Mono map Windows-style paths, such as the backslash in
			// FileSpecConvertsThatFileAlone.
			info.EnvironmentVariables["MONO_IOMAP"] = "all";
			using(Process proc = Process.Start(info))
			{
				// Output is read to its end before WaitForExit, so a full pipe cannot stall the
				// child while the test waits on it.
				string sOut = proc.StandardOutput.ReadToEnd();
				proc.WaitForExit();
				return sOut;
			}
		}

		[Fact]
		public void BinaryFolderComesOutAsText()
		{
			WriteSampleBinary(Path.Combine(m_sDir, "bin", "a.ini"));
			Run("/i:{0}/bin", "/o:{0}/txt", "/t");
			// An exact match: FormatValue writes the float 2.0 as "2.0", the entry without values
			// as its name alone, and a blank line between sections.
			Assert.Equal(SampleText, Read("txt/a.ini"));
		}

		[Fact]
		public void TextComesOutBinaryWithItsValues()
		{
			WriteText("txt/a.ini");
			Run("/i:{0}/txt", "/o:{0}/bin", "/b");
			Assert.Equal(IniFileFormat.Binary, FormatOf("bin/a.ini"));

			// written back as text, the types show: 1000 an int, 1.5 and 2.0 floats, li a string
			IniFile ini = new IniFile();
			ini.Load(Path.Combine(m_sDir, "bin/a.ini"));
			Assert.Equal(IniFileFormat.Binary, ini.Format);
			ini.Format = IniFileFormat.Text;
			Assert.True(ini.Save(Path.Combine(m_sDir, "back.ini")));
			// Had the binary form turned 2.0 into an int, or 1000 into a float, the text would
			// read 2 or 1000.0 and differ.
			Assert.Equal(SampleText, Read("back.ini"));
		}

		[Fact]
		public void WithoutDestinationConvertsInPlaceToText()
		{
			WriteSampleBinary(Path.Combine(m_sDir, "Mods", "a.ini"));
			Run("/i:{0}/Mods");
			Assert.Equal(SampleText, Read("Mods/a.ini"));
		}

		[Fact]
		public void FileSpecConvertsThatFileAlone()
		{
			WriteSampleBinary(Path.Combine(m_sDir, "bin", "a.ini"));
			WriteSampleBinary(Path.Combine(m_sDir, "bin", "b.ini"));
			Run("/i:{0}/bin\\a.ini", "/o:{0}/txt");
			Assert.Equal(SampleText, Read("txt/a.ini"));
			Assert.False(File.Exists(Path.Combine(m_sDir, "txt", "b.ini")));
		}

		[Fact]
		public void DestinationModeKeepsTheDestinationsForm()
		{
			WriteText("txt/a.ini");
			WriteText("txt/b.ini");
			string sOld = Path.Combine(m_sDir, "out", "a.ini");
			WriteSampleBinary(sOld);
			// A day old, so the text source is newer and this file is not skipped.
			File.SetLastWriteTime(sOld, DateTime.Now.AddDays(-1));
			Run("/i:{0}/txt", "/o:{0}/out");
			Assert.Equal(IniFileFormat.Binary, FormatOf("out/a.ini"));
			// It was rewritten in this run yet kept its binary form; b.ini had no file to follow
			// and comes out as text.
			Assert.True(File.GetLastWriteTime(sOld) > DateTime.Now.AddHours(-1));
			Assert.Equal(SampleText, Read("out/b.ini"));
		}

		[Fact]
		public void RecursiveKeepsSubfoldersAndOnlyWithR()
		{
			WriteSampleBinary(Path.Combine(m_sDir, "bin", "sub", "a.ini"));
			Run("/i:{0}/bin", "/o:{0}/flat", "/t");
			Assert.False(Directory.Exists(Path.Combine(m_sDir, "flat", "sub")));
			Run("/i:{0}/bin", "/o:{0}/deep", "/t", "/R");
			Assert.Equal(SampleText, Read("deep/sub/a.ini"));

			// a source ending in a separator, and a destination inside the source
			WriteSampleBinary(Path.Combine(m_sDir, "bin", "a.ini"));
			// Here /r is lower case, and the trailing separator must not shift the relative paths.
			// The folder out lies inside bin, and it must not be converted into out/out.
			Run("/i:{0}/bin/", "/o:{0}/bin/out", "/t", "/r");
			Assert.Equal(SampleText, Read("bin/out/sub/a.ini"));
			Assert.False(Directory.Exists(Path.Combine(m_sDir, "bin", "out", "out")));
		}

		[Fact]
		public void NewerDestinationIsSkippedUnlessForced()
		{
			WriteSampleBinary(Path.Combine(m_sDir, "bin", "a.ini"));
			File.SetLastWriteTime(Path.Combine(m_sDir, "bin", "a.ini"), DateTime.Now.AddDays(-1));
			WriteText("txt/a.ini");
			File.WriteAllText(Path.Combine(m_sDir, "txt", "a.ini"), "mine");
			// The source is a day old and "mine" was just written, so the newer destination stays
			// until /f.
			Run("/i:{0}/bin", "/o:{0}/txt", "/t");
			Assert.Equal("mine", Read("txt/a.ini"));
			Run("/i:{0}/bin", "/o:{0}/txt", "/t", "/f");
			Assert.Equal(SampleText, Read("txt/a.ini"));
		}

		[Fact]
		public void VerboseNamesFolderAndFiles()
		{
			WriteText("txt/a.ini");
			string sOut = Run("/i:{0}/txt", "/o:{0}/bin", "/b", "/v");
			Assert.Contains("TXT", sOut);
			Assert.Contains("a.ini...done", sOut);
		}

		[Fact]
		public void BadArgumentsPrintUsageAndConvertNothing()
		{
			WriteSampleBinary(Path.Combine(m_sDir, "bin", "a.ini"));
			// An unknown switch, and a run with no /i, each print the usage.
			Assert.Contains("Usage:", Run("/i:{0}/bin", "/x"));
			Assert.Contains("Usage:", Run("/t"));
			Assert.Equal(IniFileFormat.Binary, FormatOf("bin/a.ini"));
		}

		[Fact]
		public void UnwritableFileFailsAndTheRunGoesOn()
		{
			WriteText("txt/a.ini");
			WriteText("txt/b.ini");
			// A folder in the place of bin/a.ini makes that one write fail.
			Directory.CreateDirectory(Path.Combine(m_sDir, "bin", "a.ini"));
			string sOut = Run("/i:{0}/txt", "/o:{0}/bin", "/b", "/v");
			Assert.Contains("a.ini...FAILURE!", sOut);
			Assert.Equal(IniFileFormat.Binary, FormatOf("bin/b.ini"));
		}

		[Fact]
		public void BadBinaryIsReported()
		{
			// one value of the unknown type 9
			byte[] arrBad = {(byte)'B', (byte)'I', (byte)'N', (byte)'I', 1, 0, 0, 0, 24, 0, 0, 0,
				0, 0, 1, 0, 0, 0, 1, 9, 0, 0, 0, 0, (byte)'a', 0};
			File.WriteAllBytes(Path.Combine(m_sDir, "a.ini"), arrBad);
			// LoadBinary rejects the value type. The exception's name must reach the output, and
			// the file must stay byte for byte as it was.
			Assert.Contains("InvalidDataException", Run("/i:{0}"));
			Assert.Equal(arrBad, File.ReadAllBytes(Path.Combine(m_sDir, "a.ini")));
		}
	}
}
