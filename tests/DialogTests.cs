/*
 * Drives the program's dialog inside the test process. A handler on Application.Idle fills in the
 * open form and clicks a button. Meanwhile the assembly's entry point, called with no arguments,
 * runs the message loop until the form closes. Both tests seed txt with a.ini and sub/b.ini.
 */
using System;
using System.IO;
using System.Windows.Forms;

using FLlib;
using Xunit;

namespace FLini.Tests
{
	/// <summary>
	/// FLini started without arguments, in this process: the dialog is filled and closed from
	/// Application.Idle. Needs an X display (xvfb-run).
	/// </summary>
	public class DialogTests
	{
		private readonly string m_sDir = CommandLineTests.NewDir();

		private void RunDialog(string sButton)
		{
			string sSource = Path.Combine(m_sDir, "txt");
			Directory.CreateDirectory(Path.Combine(sSource, "sub"));
			File.WriteAllText(Path.Combine(sSource, "a.ini"), CommandLineTests.SampleText);
			File.WriteAllText(Path.Combine(sSource, "sub", "b.ini"), CommandLineTests.SampleText);

			// Set to null first so the delegate can remove itself. Idle fires again and again, and
			// unhooking before the click keeps the fill from running twice.
			EventHandler onIdle = null;
			onIdle = delegate
			{
				foreach(Form frm in Application.OpenForms)
				{
					if(frm is FLiniMainFrm)
					{
						Application.Idle -= onIdle;
						Find(frm, "txtSource").Text = sSource;
						Find(frm, "txtDestination").Text = Path.Combine(m_sDir, "out");
						((RadioButton)Find(frm, "radioFormatBinary")).Checked = true;
						((CheckBox)Find(frm, "chkRecursive")).Checked = true;
						((Button)Find(frm, sButton)).PerformClick();
						return;
					}
				}
			};
			Application.Idle += onIdle;
			// Blocks until the form closes, which is why the handler is attached first.
			typeof(FLiniMainFrm).Assembly.EntryPoint.Invoke(null, new object[] {new string[0]});
		}

		private static Control Find(Form frm, string sName)
		{
			return frm.Controls.Find(sName, true)[0];
		}

		[Fact]
		public void OkConvertsWithTheDialogsSettings()
		{
			RunDialog("btnOk");
			Assert.Equal(IniFileFormat.Binary, IniFile.GetFormat(Path.Combine(m_sDir, "out", "a.ini")));
			Assert.Equal(IniFileFormat.Binary, 
				IniFile.GetFormat(Path.Combine(m_sDir, "out", "sub", "b.ini")));
		}

		[Fact]
		public void CancelConvertsNothing()
		{
			RunDialog("btnCancel");
			Assert.False(Directory.Exists(Path.Combine(m_sDir, "out")));
		}
	}
}
