/*
 * Collects the settings for a conversion run in a modal dialog and hands them back through
 * read-only properties, which FLini reads only after ShowDialog returns OK. The File and Dir
 * buttons fill the two text boxes from a file or folder picker. The OK and Cancel buttons carry
 * DialogResult values, so clicking either one closes the dialog with that result.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using FLlib;

namespace FLini
{
	public class FLiniMainFrm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtSource;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox txtDestination;
		private System.Windows.Forms.Button btnSourceFileBrowse;
		private System.Windows.Forms.Button btnSourceDirBrowse;
		private System.Windows.Forms.Button btnDestinationDirBrowse;
		private System.Windows.Forms.Button btnDestinationFileBrowse;
		private System.Windows.Forms.CheckBox chkForceOverwrite;
		private System.Windows.Forms.CheckBox chkRecursive;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.RadioButton radioFormatBinary;
		private System.Windows.Forms.RadioButton radioFormatText;
		private System.Windows.Forms.RadioButton radioFormatDestination;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.CheckBox chkVerbose;

		/// <summary>
		/// Returned as typed; FLini.SetSource splits it into a directory and a file pattern, and
		/// defaults the pattern to *.ini.
		/// </summary>
		public string Source
		{
			get{return txtSource.Text;}
		}
	
		/// <summary>
		/// Returned as typed; FLini.SetDest trims trailing slashes and spaces.
		/// </summary>
		public string Destination
		{
			get{return txtDestination.Text;}
		}

		public bool ForceOverwrite
		{
			get{return chkForceOverwrite.Checked;}
		}

		public bool Recursive
		{
			get{return chkRecursive.Checked;}
		}

		public bool Verbose
		{
			get{return chkVerbose.Checked;}
		}

		/// <summary>
		/// Binary is checked first, then Text. If neither is checked, the result is Destination,
		/// which FLini.ConvertFile resolves for each file. That includes the case where no radio
		/// button is set, which is how InitializeComponent leaves them.
		/// </summary>
		public IniFileFormat Format
		{
			get
			{
				if(radioFormatBinary.Checked)
				{
					return IniFileFormat.Binary;
				}
				else if(radioFormatText.Checked)
				{
					return IniFileFormat.Text;
				}

				return IniFileFormat.Destination;
			}
		}



		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public FLiniMainFrm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

		}// constructor


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.txtSource = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.txtDestination = new System.Windows.Forms.TextBox();
			this.btnSourceFileBrowse = new System.Windows.Forms.Button();
			this.btnSourceDirBrowse = new System.Windows.Forms.Button();
			this.btnDestinationDirBrowse = new System.Windows.Forms.Button();
			this.btnDestinationFileBrowse = new System.Windows.Forms.Button();
			this.chkForceOverwrite = new System.Windows.Forms.CheckBox();
			this.chkRecursive = new System.Windows.Forms.CheckBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.radioFormatDestination = 
				new System.Windows.Forms.RadioButton();
			this.radioFormatText = new System.Windows.Forms.RadioButton();
			this.radioFormatBinary = new System.Windows.Forms.RadioButton();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOk = new System.Windows.Forms.Button();
			this.chkVerbose = new System.Windows.Forms.CheckBox();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(100, 24);
			this.label1.TabIndex = 0;
			this.label1.Text = "Source";
			// 
			// txtSource
			// 
			this.txtSource.Location = new System.Drawing.Point(16, 24);
			this.txtSource.Name = "txtSource";
			this.txtSource.TabIndex = 1;
			this.txtSource.Text = "";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 56);
			this.label2.Name = "label2";
			this.label2.TabIndex = 2;
			this.label2.Text = "Destination";
			// 
			// txtDestination
			// 
			this.txtDestination.Location = new System.Drawing.Point(16, 72);
			this.txtDestination.Name = "txtDestination";
			this.txtDestination.TabIndex = 3;
			this.txtDestination.Text = "";
			// 
			// btnSourceFileBrowse
			// 
			this.btnSourceFileBrowse.Location = new System.Drawing.Point(120, 24);
			this.btnSourceFileBrowse.Name = "btnSourceFileBrowse";
			this.btnSourceFileBrowse.Size = new System.Drawing.Size(32, 23);
			this.btnSourceFileBrowse.TabIndex = 4;
			this.btnSourceFileBrowse.Text = "File";
			this.btnSourceFileBrowse.Click += 
				new System.EventHandler(this.btnSourceFileBrowse_Click);
			// 
			// btnSourceDirBrowse
			// 
			this.btnSourceDirBrowse.Location = new System.Drawing.Point(160, 24);
			this.btnSourceDirBrowse.Name = "btnSourceDirBrowse";
			this.btnSourceDirBrowse.Size = new System.Drawing.Size(32, 23);
			this.btnSourceDirBrowse.TabIndex = 5;
			this.btnSourceDirBrowse.Text = "Dir";
			this.btnSourceDirBrowse.Click += 
				new System.EventHandler(this.btnSourceDirBrowse_Click);
			// 
			// btnDestinationDirBrowse
			// 
			this.btnDestinationDirBrowse.Location = new System.Drawing.Point(160, 72);
			this.btnDestinationDirBrowse.Name = "btnDestinationDirBrowse";
			this.btnDestinationDirBrowse.Size = new System.Drawing.Size(32, 23);
			this.btnDestinationDirBrowse.TabIndex = 7;
			this.btnDestinationDirBrowse.Text = "Dir";
			this.btnDestinationDirBrowse.Click += 
				new System.EventHandler(this.btnDestinationDirBrowse_Click);
			// 
			// btnDestinationFileBrowse
			// 
			this.btnDestinationFileBrowse.Location = new System.Drawing.Point(120, 72);
			this.btnDestinationFileBrowse.Name = "btnDestinationFileBrowse";
			this.btnDestinationFileBrowse.Size = new System.Drawing.Size(32, 23);
			this.btnDestinationFileBrowse.TabIndex = 6;
			this.btnDestinationFileBrowse.Text = "File";
			this.btnDestinationFileBrowse.Click += 
				new System.EventHandler(this.btnDestinationFileBrowse_Click);
			// 
			// chkForceOverwrite
			// 
			this.chkForceOverwrite.Location = new System.Drawing.Point(112, 120);
			this.chkForceOverwrite.Name = "chkForceOverwrite";
			this.chkForceOverwrite.TabIndex = 9;
			this.chkForceOverwrite.Text = "Force overwrite";
			// 
			// chkRecursive
			// 
			this.chkRecursive.Location = new System.Drawing.Point(8, 120);
			this.chkRecursive.Name = "chkRecursive";
			this.chkRecursive.TabIndex = 10;
			this.chkRecursive.Text = "Recursive";
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.radioFormatDestination,
																					this.radioFormatText,
																					this.radioFormatBinary});
			this.groupBox2.Location = new System.Drawing.Point(208, 16);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(120, 96);
			this.groupBox2.TabIndex = 11;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Format";
			// 
			// radioFormatDestination
			// 
			this.radioFormatDestination.Location = new System.Drawing.Point(8, 64);
			this.radioFormatDestination.Name = "radioFormatDestination";
			this.radioFormatDestination.TabIndex = 2;
			this.radioFormatDestination.Text = "Destination";
			// 
			// radioFormatText
			// 
			this.radioFormatText.Location = new System.Drawing.Point(8, 40);
			this.radioFormatText.Name = "radioFormatText";
			this.radioFormatText.TabIndex = 1;
			this.radioFormatText.Text = "Text";
			// 
			// radioFormatBinary
			// 
			this.radioFormatBinary.Location = new System.Drawing.Point(8, 16);
			this.radioFormatBinary.Name = "radioFormatBinary";
			this.radioFormatBinary.TabIndex = 0;
			this.radioFormatBinary.Text = "Binary";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(336, 48);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 12;
			this.btnCancel.Text = "Cancel";
			// 
			// btnOk
			// 
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Location = new System.Drawing.Point(336, 16);
			this.btnOk.Name = "btnOk";
			this.btnOk.TabIndex = 13;
			this.btnOk.Text = "OK";
			// 
			// chkVerbose
			// 
			this.chkVerbose.Location = new System.Drawing.Point(224, 120);
			this.chkVerbose.Name = "chkVerbose";
			this.chkVerbose.TabIndex = 14;
			this.chkVerbose.Text = "Verbose";
			// 
			// FLiniMainFrm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(416, 149);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.chkVerbose,
																		  this.btnOk,
																		  this.btnCancel,
																		  this.groupBox2,
																		  this.chkRecursive,
																		  this.chkForceOverwrite,
																		  this.btnDestinationDirBrowse,
																		  this.btnDestinationFileBrowse,
																		  this.btnSourceDirBrowse,
																		  this.btnSourceFileBrowse,
																		  this.txtDestination,
																		  this.label2,
																		  this.txtSource,
																		  this.label1});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "FLiniMainFrm";
			this.Text = "FLiniMainFrm";
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		private void btnSourceFileBrowse_Click(object sender, System.EventArgs e)
		{
			string sFile = BrowseFile();
			if(sFile != null)
			{
				txtSource.Text = sFile;
			}
		}

		private void btnSourceDirBrowse_Click(object sender, System.EventArgs e)
		{
			BrowseDir(txtSource);
		}

		
		private void btnDestinationFileBrowse_Click(
			object sender, 
			System.EventArgs e)
		{
			// the destination is always a folder, so take the file's folder
			string sFile = BrowseFile();
			if(sFile != null)
			{
				// For example, picking c:\fltext\a.ini gives c:\fltext.
				txtDestination.Text = System.IO.Path.GetDirectoryName(sFile);
			}
		}

		private void btnDestinationDirBrowse_Click(
			object sender, 
			System.EventArgs e)
		{
			BrowseDir(txtDestination);
		}


		/// <summary>
		/// The chosen file's path, or null on Cancel.
		/// </summary>
		private string BrowseFile()
		{
			// The second filter entry lets files that don't end in .ini be picked too.
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = "ini files (*.ini)|*.ini|All files (*.*)|*.*";
			// Passing this makes the form the picker's owner, so the picker stays modal over it.
			if(dlg.ShowDialog(this) == DialogResult.OK)
			{
				return dlg.FileName;
			}

			return null;

		}// BrowseFile()


		/// <summary>
		/// Puts the chosen folder in txtBox; Cancel leaves it as it was.
		/// </summary>
		private void BrowseDir(TextBox txtBox)
		{
			FolderBrowserDialog dlg = new FolderBrowserDialog();
			if(dlg.ShowDialog(this) == DialogResult.OK)
			{
				txtBox.Text = dlg.SelectedPath;
			}

		}// BrowseDir()

	
	}// class FLiniMainFrm
}
