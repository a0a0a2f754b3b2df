/*
 * Modal, fixed-size form that collects a user name and a licence key; OK and Cancel set the dialog
 * result, after which the caller reads both trimmed values.
 */
using System;
using System.Windows.Forms;

namespace Jaltetor.TechWriter
{
	/// <summary>
	/// Asks for the licence key and the name it is registered to.
	/// </summary>
	public class LicenseDialog : Form
	{
		private Label mKeyLabel;
		private TextBox mKeyBox;
		private Label mUserLabel;
		private TextBox mUserBox;
		private Button mOkButton;
		private Button mCancelButton;

		public LicenseDialog()
		{
			InitializeComponent();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.mKeyLabel = new System.Windows.Forms.Label();
			this.mKeyBox = new System.Windows.Forms.TextBox();
			this.mUserLabel = new System.Windows.Forms.Label();
			this.mUserBox = new System.Windows.Forms.TextBox();
			this.mOkButton = new System.Windows.Forms.Button();
			this.mCancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// mUserLabel
			// 
			this.mUserLabel.AutoSize = true;
			this.mUserLabel.Location = new System.Drawing.Point(12, 15);
			this.mUserLabel.Name = "mUserLabel";
			this.mUserLabel.Text = "User name:";
			// 
			// mUserBox
			// 
			this.mUserBox.Location = new System.Drawing.Point(100, 12);
			this.mUserBox.Name = "mUserBox";
			this.mUserBox.Size = new System.Drawing.Size(260, 20);
			this.mUserBox.TabIndex = 0;
			// 
			// mKeyLabel
			// 
			this.mKeyLabel.AutoSize = true;
			this.mKeyLabel.Location = new System.Drawing.Point(12, 45);
			this.mKeyLabel.Name = "mKeyLabel";
			this.mKeyLabel.Text = "Licence key:";
			// 
			// mKeyBox
			// 
			this.mKeyBox.Location = new System.Drawing.Point(100, 42);
			this.mKeyBox.Name = "mKeyBox";
			this.mKeyBox.Size = new System.Drawing.Size(260, 20);
			this.mKeyBox.TabIndex = 1;
			// 
			// mOkButton
			// 
			this.mOkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.mOkButton.Location = new System.Drawing.Point(204, 78);
			this.mOkButton.Name = "mOkButton";
			this.mOkButton.Size = new System.Drawing.Size(75, 23);
			this.mOkButton.TabIndex = 2;
			this.mOkButton.Text = "OK";
			// 
			// mCancelButton
			// 
			this.mCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.mCancelButton.Location = new System.Drawing.Point(285, 78);
			this.mCancelButton.Name = "mCancelButton";
			this.mCancelButton.Size = new System.Drawing.Size(75, 23);
			this.mCancelButton.TabIndex = 3;
			this.mCancelButton.Text = "Cancel";
			// 
			// LicenseDialog
			// 
			this.AcceptButton = this.mOkButton;
			this.CancelButton = this.mCancelButton;
			this.ClientSize = new System.Drawing.Size(374, 113);
			this.Controls.Add(this.mUserLabel);
			this.Controls.Add(this.mUserBox);
			this.Controls.Add(this.mKeyLabel);
			this.Controls.Add(this.mKeyBox);
			this.Controls.Add(this.mOkButton);
			this.Controls.Add(this.mCancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LicenseDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Unlock TechWriter";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		public string LicenseKey
		{
			// Surrounding whitespace is dropped, so " AB-12 " is returned as "AB-12".
			get { return mKeyBox.Text.Trim(); }
		}

		public string UserName
		{
			get { return mUserBox.Text.Trim(); }
		}
	}
}
