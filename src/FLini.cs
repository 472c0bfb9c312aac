using System;
using System.IO;

using FLlib;

namespace FLini
{
	/// <summary>
	/// Run settings live in static fields, filled either by ParseArgs or by the dialog, then read
	/// by DoConversion and the per-file steps.
	/// </summary>
	class FLini
	{
		public static bool Force = false;
		public static bool Verbose = false;
		public static string SourceDir = "";	// source directory
		public static string SourceFiles = "*.ini";	// spec for source files
		public static string Destination = ""; // destination directory
		public static bool Recursive = false;	// recursive or not
		/// <summary>
		/// Destination mode takes the format of an existing destination file, falling back to text.
		/// </summary>
		public static IniFileFormat OutMode 
			= IniFileFormat.Destination;

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main(string [] args)
		{
			// With no arguments the dialog supplies every setting, and any argument skips the
			// dialog entirely.
			if(args.Length == 0)
			{
				if(!PromptForSettings())
				{
					return;
				}
			}
			else if(!ParseArgs(args))
			{
				return;
			}

			DoConversion();

		}// Main()


		private static bool PromptForSettings()
		{
			FLiniMainFrm frm = new FLiniMainFrm();
			if(frm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				SetSource(frm.Source);
				SetDest(frm.Destination);
				OutMode = frm.Format;
				Force = frm.ForceOverwrite;
				Recursive = frm.Recursive;
				Verbose = frm.Verbose;
				return true;
			}

			return false;
		}


		/// <summary>
		/// Returns {directory, file spec}, or null when there is no separator. Relative input is
		/// resolved against the current directory, e.g. "data\a.ini" under "c:\work" gives
		/// {"c:\work\data", "a.ini"}.
		/// </summary>
		private static string[] SplitPath(string sPath)
		{
			int nSlash = -1;
			string sDir = "";
			string sFile = "";

			// if given path is already abs then this is a no-op
			if(sPath.IndexOf(":\\") == -1 
				&& sPath.IndexOf(":/") == -1 
				&& !sPath.StartsWith(@"\\")
				&& !sPath.StartsWith("/"))
			{
				sPath = 
					Environment.CurrentDirectory + "\\" + sPath;
			}

			// Checked before splitting so an existing folder is not split into parent plus folder
			// name; the empty spec then means "use the default".
			if(Directory.Exists(sPath))
			{
				return new string[] {sPath, ""};
			}

			nSlash = sPath.LastIndexOfAny(new char[] {'\\', '/'});

			if(nSlash == -1)
			{
				return null;
			}
			
			// everything up to nSlash is directory
			sDir = sPath.Substring(0, nSlash);

			// everything after nSlash is source spec
			sFile = sPath.Substring(nSlash + 1);

			return new string[] {sDir, sFile};

		}// SplitPath()

				 
		private static bool DoConversion()
		{
			try
			{
				// Stays empty when no /i: switch was given.
				if(SourceDir == "")
				{
					// we got bad args
					DisplayUsage();

					// fail
					return false;
				}

				// convert the directory starting at our
				// source.. it will recursively convert
				// subdirectories if required
				ConvertDirectory(new DirectoryInfo(SourceDir), 
					SourceFiles);

				return true;
			
			}
			catch(Exception e)
			{
				// Any exception ends the whole run; files already written stay converted.
				Console.WriteLine(e);
				return false;
			}

		}// DoConversion()


		/// <summary>
		/// Creates each level in turn, e.g. "c:\out\sub" creates "c:\", "c:\out\" and
		/// "c:\out\sub\". Errors are only printed, and the caller carries on.
		/// </summary>
		public static void CreateDirectory(string sPath)
		{
			try
			{
				if(Directory.Exists(sPath))
				{
					return;
				}

				// normalize
				string[] arrToks = sPath.Split(
					new char[] {'\\', '/'});

				string sThisDir = "";
				foreach(string sTok in arrToks)
				{
					sThisDir += sTok + "\\";
					if(!Directory.Exists(sThisDir))
					{
						Directory.CreateDirectory(sThisDir);
					}
				}
			}
			catch(Exception e)
			{
				Console.WriteLine(e.Message);
			}

		}// CreateDirectory()


		/// <summary>
		/// Files here are converted before subfolders are visited, and the same filter applies at
		/// every level.
		/// </summary>
		private static void ConvertDirectory(
			DirectoryInfo dirInfo, string sFileFilter)
		{
			VerboseWriteLine(
				"{0}", dirInfo.Name.ToUpper());
		
			// get a bunch of files
			FileInfo [] arrFiles = 
				dirInfo.GetFiles(sFileFilter);
			
			// convert each file
			foreach(FileInfo finfo in arrFiles)
			{
				ConvertFile(finfo);
			}

			if(Recursive)
			{
				// get subdirectories and convert them
				DirectoryInfo [] arrDirs = 
					dirInfo.GetDirectories();
			
				// convert each subdirectory
				foreach(DirectoryInfo dinfo in arrDirs)
				{
					// a destination inside the source holds our own output: not converted again
					if(Destination != "" && string.Equals(dinfo.FullName,
						new DirectoryInfo(Destination).FullName, StringComparison.OrdinalIgnoreCase))
					{
						continue;
					}

					ConvertDirectory(dinfo, sFileFilter);
				}
			}

		}// ConvertDirectory()


		private static void VerboseWrite(string sFrmt, 
			params object[] args)
		{
			if(Verbose)
			{
				Console.Write(sFrmt, args);
			}

		}// VerboseWrite()


		private static void VerboseWriteLine(string sFrmt,
			params object[] args)
		{
			if(Verbose)
			{
				Console.WriteLine(sFrmt, args);
			}

		}// VerboseWriteLine()


		private static void ConvertFile(FileInfo fileInfo)
		{
			string sSrcPath = fileInfo.FullName;
			string sDstPath = "";

			if(Destination != "")
			{
				// Keeps the part of the path below SourceDir, e.g. SourceDir "c:\flbin" and file
				// "c:\flbin\sub\a.ini" give "c:\fltext\sub\a.ini" under Destination "c:\fltext".
				// SourceDir is taken in the same full form as FullName, and may end in a separator.
				string sSrcRelPath = sSrcPath.Substring(
					new DirectoryInfo(SourceDir).FullName.Length).TrimStart('\\', '/');
				sDstPath = Destination + "\\" 
					+ sSrcRelPath;

			}
			else
			{
				sDstPath = sSrcPath;
			}

			// Skips only a separate destination that exists, is newer than the source, and is not
			// forced. In-place conversion always runs.
			if(sDstPath != sSrcPath 
				&& File.Exists(sDstPath) 
				&& (fileInfo.LastWriteTime < 
					File.GetLastWriteTime(sDstPath))
				&& !Force )
			{
				// source is older than dest; skip it
				// unless forced.
				return;
			}

			VerboseWrite(
				"  {0}.", fileInfo.Name);

			// open
			IniFile iniFile = new IniFile();
			iniFile.Load(sSrcPath);

			// setup format
			IniFileFormat format = OutMode;

			if(OutMode == IniFileFormat.Destination)
			{
				if(sSrcPath != sDstPath)
				{
					// for converts, use the format of
					// the destination as our dest format.
					format = IniFile.GetFormat(sDstPath);

					// if dest doesn't exist, this will
					// be noformat, so use text
					if(format == IniFileFormat.NoFormat)
					{
						format = IniFileFormat.Text;
					}
				}
				else
				{
					// for inplace convert, use text as
					// our dest if we don't otherwise know
					format = IniFileFormat.Text;
				}
			}

			// ensure path exists
			string [] arrPathToks = SplitPath(sDstPath);
			// Only this file is abandoned, and the run continues.
			if(arrPathToks == null)
			{
				VerboseWriteLine("FAILURE!");
				return;
			}

			if(arrPathToks[0].Length > 0)
			{
				// ensure dir exists
				CreateDirectory(arrPathToks[0]);
			}

			// output
			VerboseWrite(".");
			iniFile.Format = format;
			if(iniFile.Save(sDstPath))
			
			{
				VerboseWriteLine(".done");
			}
			else
			{
				VerboseWriteLine(".FAILURE!");
			}

		}// ConvertFile()


		private static bool ParseArgs(string [] args)
		{
			// bad / no args
			if(args.Length == 0)
			{
				DisplayUsage();
				return false;
			}

			// loop thru and parse each one
			for(int i=0; i < args.Length; i++)
			{
				// Stops at the first bad argument, so later switches are not applied.
				if(!ParseArg(args[i]))
				{
					return false;
				}
			}

			return true;

		}// ParseArgs()


		private static void DisplayUsage()
		{
			// show usage
			Console.WriteLine("\nUsage:\n  {0} /i:<source>"
					+ " [/o:<dest>] [/b | /t] [/r] [/v] [/f]",
					"FLini");

			Console.WriteLine("Example:\n  Flini /i:c:\\flbin /o:c:\\fltext /r\n"); 
			
			Console.WriteLine("  This would copy all ini files recursively from c:\\flbin");
			Console.WriteLine("\tto c:\\fltext and convert them to text ini format");

			Console.WriteLine("\nWhere:");

			Console.WriteLine("\n  <source> = Source of ini files.  Can be either a directory or");
			Console.WriteLine("\tfilename.  If a directory is specified, all files in that"); 
			Console.WriteLine("\tdirectory will be used.  Filenames can contain wildcards."); 

			Console.WriteLine("\n  <dest> = Destination of ini files.  If the /o option is not"); 
			Console.WriteLine("\tgiven, the files will be converted in-place."); 

			Console.WriteLine("\n  /b = Specifies binary output format."); 

			Console.WriteLine("\n  /t = Specifies text output format.  If neither /b or /t are specified"); 
			Console.WriteLine("\tand the destination file exists, the format of the destination is used.");
			Console.WriteLine("\tOtherwise, text is the default output mode."); 

			Console.WriteLine("\n  /r = Specifies that the operation should be done recursively"); 
			Console.WriteLine("\tto all files in the source directory and subdirectories"); 

			Console.WriteLine("\n  /f = Forces overwriting of the destination file.  Default behavior"); 
			Console.WriteLine("\tis to only overwrite files if the destination is older than"); 
			Console.WriteLine("\tthe source.  This saves time on recursive conversions"); 
			Console.WriteLine("\ttby only processing modified files where source is"); 
			Console.WriteLine("\tnewer than destination."); 

			Console.WriteLine("\n  /v = Specifies verbose output / logging"); 

		}// DisplayUsage()


		/// <summary>
		/// A directory source gets the default "*.ini" spec.
		/// </summary>
		private static bool SetSource(string sSource)
		{
			string [] arrToks = SplitPath(sSource);

			if(arrToks.Length == 0)
			{
				return false;
			}

			SourceDir = arrToks[0];

			if(arrToks[1].Length > 0)
			{
				SourceFiles = arrToks[1];
			}
			else
			{
				SourceFiles = "*.ini";
			}

			return true;

		}// SetSource()


		private static void SetDest(string sDest)
		{
			// Trailing separators and spaces are removed so the later Destination + "\\" join
			// yields a single separator.
			Destination = sDest.TrimEnd(new char[] {'\\', '/', ' '});
		}


		private static bool ParseArg(string sArg)
		{
			// Quotes are removed wherever they appear, not just at the ends.
			sArg = sArg.Replace("\"", ""); // yank those quotes!

			// lowercase for parsing..
			// since windows isn't case sensitive
			// (switches only: paths are taken from sGiven as given)
			string sGiven = sArg;
			sArg = sArg.ToLower();

			if(sArg.StartsWith("/i:"))
			{
				string sSource = sGiven.Substring(3);
				return SetSource(sSource);

			}
			else if(sArg.StartsWith("/o:"))
			{
				string sDest = sGiven.Substring(3);
				SetDest(sDest);
			}
			else if(sArg == "/b")
			{
				OutMode = IniFileFormat.Binary;
			}
			else if(sArg == "/t")
			{
				OutMode = IniFileFormat.Text;
			}
			else if(sArg == "/d")
			{
				// Restores the default Destination mode.
				OutMode = IniFileFormat.Destination;
			}
			else if(sArg == "/f")
			{
				Force = true;
			}
			else if(sArg == "/r")
			{
				Recursive = true;
			}
			else if(sArg == "/v")
			{
				Verbose = true;
			}
			else
			{
				// show usage
				DisplayUsage();

				// fail
				return false;
			}

			return true;

		}// ParseArg()


	}// class FLini

}// namespace FLini
