/*
 * Edits a schema source's file path and name, writing each text change straight into the source.
 * Browsing fills the file box, whose handler then updates the path. The protected constructor
 * takes the dialog filter, so a derived page can reuse the page for another file type.
 */
using System;
using System.Windows.Forms;
using Jaltetor.TechWriter.Common;

namespace Jaltetor.TechWriter.Schema
{
	/// <summary>
	/// The property page of a schema source: the file it reads and the name it has in the
	/// project. A new name is suggested from the file.
	/// </summary>
	public class XsdSourcePage : UserControl
	{
		private Label mFileLabel;
		private TextBox mFileBox;
		private Button mBrowseButton;
		private Label mNameLabel;
		private TextBox mNameBox;
		private SchemaSource mSource;
		private string mFilter;

		public XsdSourcePage(XsdSource source)
			: this(source, "XML Schema files (*.xsd)|*.xsd|All files (*.*)|*.*")
		{
		}

		protected XsdSourcePage(SchemaSource source, string filter)
		{
			InitializeComponent();
			mSource = source;
			mFilter = filter;
			mFileBox.Text = source.SchemaPath;
			mNameBox.Text = source.Name;
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.mFileLabel = new System.Windows.Forms.Label();
			this.mFileBox = new System.Windows.Forms.TextBox();
			this.mBrowseButton = new System.Windows.Forms.Button();
			this.mNameLabel = new System.Windows.Forms.Label();
			this.mNameBox = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// mFileLabel
			// 
			this.mFileLabel.AutoSize = true;
			this.mFileLabel.Location = new System.Drawing.Point(8, 12);
			this.mFileLabel.Name = "mFileLabel";
			this.mFileLabel.Text = "File:";
			// 
			// mFileBox
			// 
			this.mFileBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.mFileBox.Location = new System.Drawing.Point(80, 9);
			this.mFileBox.Name = "mFileBox";
			this.mFileBox.Size = new System.Drawing.Size(230, 20);
			this.mFileBox.TabIndex = 0;
			this.mFileBox.TextChanged += new System.EventHandler(this.mFileBox_TextChanged);
			// 
			// mBrowseButton
			// 
			this.mBrowseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.mBrowseButton.Location = new System.Drawing.Point(316, 7);
			this.mBrowseButton.Name = "mBrowseButton";
			this.mBrowseButton.Size = new System.Drawing.Size(75, 23);
			this.mBrowseButton.TabIndex = 1;
			this.mBrowseButton.Text = "Browse...";
			this.mBrowseButton.Click += new System.EventHandler(this.mBrowseButton_Click);
			// 
			// mNameLabel
			// 
			this.mNameLabel.AutoSize = true;
			this.mNameLabel.Location = new System.Drawing.Point(8, 44);
			this.mNameLabel.Name = "mNameLabel";
			this.mNameLabel.Text = "Name:";
			// 
			// mNameBox
			// 
			this.mNameBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.mNameBox.Location = new System.Drawing.Point(80, 41);
			this.mNameBox.Name = "mNameBox";
			this.mNameBox.Size = new System.Drawing.Size(230, 20);
			this.mNameBox.TabIndex = 2;
			this.mNameBox.TextChanged += new System.EventHandler(this.mNameBox_TextChanged);
			// 
			// XsdSourcePage
			// 
			this.Controls.Add(this.mFileLabel);
			this.Controls.Add(this.mFileBox);
			this.Controls.Add(this.mBrowseButton);
			this.Controls.Add(this.mNameLabel);
			this.Controls.Add(this.mNameBox);
			this.Name = "XsdSourcePage";
			this.Size = new System.Drawing.Size(400, 80);
			this.Text = "Source file";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private void mBrowseButton_Click(object sender, EventArgs e)
		{
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.Filter = mFilter;
				// Cancelling the dialog leaves both the box and the source's path unchanged.
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					mFileBox.Text = dialog.FileName;
				}
			}
		}

		private void mFileBox_TextChanged(object sender, EventArgs e)
		{
			mSource.SchemaPath = mFileBox.Text;
			// The name follows the file until the user gives one of their own.
			if (mNameBox.Text.Length == 0 || mNameBox.Tag != null)
			{
				// Setting Text raises mNameBox_TextChanged, which clears Tag, so the "suggested"
				// mark has to be set afterwards or it would be lost at once.
				mNameBox.Text = mSource.SuggestName();
				mNameBox.Tag = "suggested";
			}
		}

		private void mNameBox_TextChanged(object sender, EventArgs e)
		{
			mSource.Name = mNameBox.Text;
			// Any change, including the user's own typing, clears the mark, so later file changes
			// leave that name alone.
			mNameBox.Tag = null;
		}
	}
}
