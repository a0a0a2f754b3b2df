/*
 * Lets the user choose a kind of output, a name and a file name, and creates that output. The
 * constructor lists the types from OutputFactory, tagging each row with its OutputType; the OK
 * handler reads that tag back, creates the output, gives it the settings and closes the dialog.
 * Output stays null unless OK succeeds.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Jaltetor.TechWriter.Common;

namespace Jaltetor.TechWriter
{
	/// <summary>
	/// Adds an output: the kind of document, its name and its file name.
	/// </summary>
	public class OutputWizard : Form
	{
		private ListView mTypeList;
		private ImageList mIcons;
		private Label mNameLabel;
		private TextBox mNameBox;
		private Label mFileLabel;
		private TextBox mFileBox;
		private Button mOkButton;
		private Button mCancelButton;
		private ISettings mSettings;
		private Output mOutput;

		public OutputWizard(ISettings settings)
		{
			InitializeComponent();
			mSettings = settings;
			foreach (OutputType type in OutputFactory.GetOutputTypes().Values)
			{
				// The icon and the item share the type's Id as image key, so each row shows its
				// own icon.
				mIcons.Images.Add(type.Id, type.Icon);
				ListViewItem item = new ListViewItem(new string[] { type.Name, type.Description }, type.Id);
				item.Tag = type;
				mTypeList.Items.Add(item);
			}
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.mTypeList = new System.Windows.Forms.ListView();
			this.mIcons = new System.Windows.Forms.ImageList();
			this.mNameLabel = new System.Windows.Forms.Label();
			this.mNameBox = new System.Windows.Forms.TextBox();
			this.mFileLabel = new System.Windows.Forms.Label();
			this.mFileBox = new System.Windows.Forms.TextBox();
			this.mOkButton = new System.Windows.Forms.Button();
			this.mCancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// mTypeList
			// 
			this.mTypeList.Columns.Add("Output", 140);
			this.mTypeList.Columns.Add("Description", 250);
			this.mTypeList.FullRowSelect = true;
			this.mTypeList.HideSelection = false;
			this.mTypeList.Location = new System.Drawing.Point(12, 12);
			this.mTypeList.MultiSelect = false;
			this.mTypeList.Name = "mTypeList";
			this.mTypeList.Size = new System.Drawing.Size(400, 170);
			this.mTypeList.SmallImageList = this.mIcons;
			this.mTypeList.TabIndex = 0;
			this.mTypeList.View = System.Windows.Forms.View.Details;
			// 
			// mNameLabel
			// 
			this.mNameLabel.AutoSize = true;
			this.mNameLabel.Location = new System.Drawing.Point(12, 195);
			this.mNameLabel.Name = "mNameLabel";
			this.mNameLabel.Text = "Name:";
			// 
			// mNameBox
			// 
			this.mNameBox.Location = new System.Drawing.Point(90, 192);
			this.mNameBox.Name = "mNameBox";
			this.mNameBox.Size = new System.Drawing.Size(322, 20);
			this.mNameBox.TabIndex = 1;
			// 
			// mFileLabel
			// 
			this.mFileLabel.AutoSize = true;
			this.mFileLabel.Location = new System.Drawing.Point(12, 223);
			this.mFileLabel.Name = "mFileLabel";
			this.mFileLabel.Text = "File name:";
			// 
			// mFileBox
			// 
			this.mFileBox.Location = new System.Drawing.Point(90, 220);
			this.mFileBox.Name = "mFileBox";
			this.mFileBox.Size = new System.Drawing.Size(322, 20);
			this.mFileBox.TabIndex = 2;
			// 
			// mOkButton
			// 
			this.mOkButton.Location = new System.Drawing.Point(256, 252);
			this.mOkButton.Name = "mOkButton";
			this.mOkButton.Size = new System.Drawing.Size(75, 23);
			this.mOkButton.TabIndex = 3;
			this.mOkButton.Text = "OK";
			this.mOkButton.Click += new System.EventHandler(this.mOkButton_Click);
			// 
			// mCancelButton
			// 
			this.mCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.mCancelButton.Location = new System.Drawing.Point(337, 252);
			this.mCancelButton.Name = "mCancelButton";
			this.mCancelButton.Size = new System.Drawing.Size(75, 23);
			this.mCancelButton.TabIndex = 4;
			this.mCancelButton.Text = "Cancel";
			// 
			// OutputWizard
			// 
			this.AcceptButton = this.mOkButton;
			this.CancelButton = this.mCancelButton;
			this.ClientSize = new System.Drawing.Size(424, 287);
			this.Controls.Add(this.mTypeList);
			this.Controls.Add(this.mNameLabel);
			this.Controls.Add(this.mNameBox);
			this.Controls.Add(this.mFileLabel);
			this.Controls.Add(this.mFileBox);
			this.Controls.Add(this.mOkButton);
			this.Controls.Add(this.mCancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "OutputWizard";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Add Output";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		/// <summary>
		/// The output created when the wizard closes with OK.
		/// </summary>
		public Output Output
		{
			get { return mOutput; }
		}

		private void mOkButton_Click(object sender, EventArgs e)
		{
			string name = mNameBox.Text.Trim();
			string fileName = mFileBox.Text.Trim();
			// After trimming, whitespace-only entries count as empty; returning without setting
			// DialogResult keeps the dialog open.
			if (mTypeList.SelectedItems.Count == 0 || name.Length == 0 || fileName.Length == 0)
			{
				MessageBox.Show(this, "Choose a kind of output and give it a name and a file name.", "Add Output");
				return;
			}
			mOutput = OutputFactory.CreateOutputPublisher((OutputType)mTypeList.SelectedItems[0].Tag, name, fileName);
			mOutput.Settings = mSettings;
			DialogResult = DialogResult.OK;
		}
	}
}
