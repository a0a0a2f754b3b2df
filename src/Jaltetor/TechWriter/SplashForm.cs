/*
 * A borderless splash window that shows an embedded background image, the release and build
 * number, and the license or trial status. The constructor reads the license to choose which
 * buttons appear: trial licenses get Try, Buy, Unlock and Exit, and beta licenses get Try and
 * Exit. Preview mode and other license types show the licensee name with every button left hidden.
 * The handlers close the form, exit the application, or go through buying and the unlock dialog,
 * which closes the form once the license accepts a key.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Reflection;

using Jaltetor.TechWriter.Common;

namespace Jaltetor.TechWriter
{
	/// <summary>
	/// Summary description for SplashForm.
	/// </summary>
	public class SplashForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Panel mSplashPanel;
		private System.Windows.Forms.Button mTryButton;
		private System.Windows.Forms.Button mBuyButton;
		private System.Windows.Forms.Label mTrialLabel;
		private System.Windows.Forms.Button mExitButton;
		private System.Windows.Forms.Button mUnlock;
		private System.Windows.Forms.Label mReleaseLabel;

		/// <summary>
		/// Read once in the constructor; the Try handler uses it to decide whether to show an
		/// expiry message before closing.
		/// </summary>
		private bool mExpired;
		private TechWriterLicense mLicense;
		private ILicensedProduct mProduct;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose ( disposing );
		}


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			mSplashPanel = new System.Windows.Forms.Panel();
			mUnlock = new System.Windows.Forms.Button();
			mExitButton = new System.Windows.Forms.Button();
			mTrialLabel = new System.Windows.Forms.Label();
			mTryButton = new System.Windows.Forms.Button();
			mBuyButton = new System.Windows.Forms.Button();
			mReleaseLabel = new System.Windows.Forms.Label();
			mSplashPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// mSplashPanel
			// 
			mSplashPanel.BackColor = System.Drawing.Color.Transparent;
			mSplashPanel.Controls.Add(this.mReleaseLabel);
			mSplashPanel.Controls.Add(this.mUnlock);
			mSplashPanel.Controls.Add(this.mExitButton);
			mSplashPanel.Controls.Add(this.mTrialLabel);
			mSplashPanel.Controls.Add(this.mTryButton);
			mSplashPanel.Controls.Add(this.mBuyButton);
			mSplashPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			mSplashPanel.Location = new System.Drawing.Point(0, 0);
			mSplashPanel.Margin = new System.Windows.Forms.Padding(0);
			mSplashPanel.Name = "mSplashPanel";
			mSplashPanel.Size = new System.Drawing.Size(530, 270);
			mSplashPanel.TabIndex = 1;
			// 
			// mUnlock
			// 
			mUnlock.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			mUnlock.Location = new System.Drawing.Point(441, 238);
			mUnlock.Margin = new System.Windows.Forms.Padding(4);
			mUnlock.Name = "mUnlock";
			mUnlock.Size = new System.Drawing.Size(49, 22);
			mUnlock.TabIndex = 4;
			mUnlock.Text = "Unlock";
			mUnlock.UseVisualStyleBackColor = true;
			mUnlock.Visible = false;
			mUnlock.Click += new System.EventHandler(this.mUnlock_Click);
			// 
			// mExitButton
			// 
			mExitButton.BackColor = System.Drawing.Color.DodgerBlue;
			mExitButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			mExitButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			mExitButton.ForeColor = System.Drawing.Color.White;
			mExitButton.Location = new System.Drawing.Point(464, 4);
			mExitButton.Margin = new System.Windows.Forms.Padding(4);
			mExitButton.Name = "mExitButton";
			mExitButton.Size = new System.Drawing.Size(28, 27);
			mExitButton.TabIndex = 3;
			mExitButton.Text = "X";
			mExitButton.UseVisualStyleBackColor = false;
			mExitButton.Visible = false;
			mExitButton.Click += new System.EventHandler(this.mExit_Click);
			// 
			// mTrialLabel
			// 
			mTrialLabel.AutoSize = true;
			mTrialLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			mTrialLabel.ForeColor = System.Drawing.SystemColors.Window;
			mTrialLabel.Location = new System.Drawing.Point(27, 209);
			mTrialLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			mTrialLabel.Name = "mTrialLabel";
			mTrialLabel.Size = new System.Drawing.Size(0, 18);
			mTrialLabel.TabIndex = 2;
			// 
			// mTryButton
			// 
			mTryButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			mTryButton.Location = new System.Drawing.Point(343, 238);
			mTryButton.Margin = new System.Windows.Forms.Padding(4);
			mTryButton.Name = "mTryButton";
			mTryButton.Size = new System.Drawing.Size(49, 22);
			mTryButton.TabIndex = 1;
			mTryButton.Text = "Try";
			mTryButton.UseVisualStyleBackColor = true;
			mTryButton.Visible = false;
			mTryButton.Click += new System.EventHandler(this.mTryButton_Click);
			// 
			// mBuyButton
			// 
			mBuyButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			mBuyButton.Location = new System.Drawing.Point(392, 238);
			mBuyButton.Margin = new System.Windows.Forms.Padding(4);
			mBuyButton.Name = "mBuyButton";
			mBuyButton.Size = new System.Drawing.Size(49, 22);
			mBuyButton.TabIndex = 0;
			mBuyButton.Text = "Buy";
			mBuyButton.UseVisualStyleBackColor = true;
			mBuyButton.Visible = false;
			mBuyButton.Click += new System.EventHandler(this.mBuyButton_Click);
			// 
			// mReleaseLabel
			// 
			this.mReleaseLabel.AutoSize = true;
			this.mReleaseLabel.ForeColor = System.Drawing.SystemColors.Window;
			this.mReleaseLabel.Location = new System.Drawing.Point(27, 175);
			this.mReleaseLabel.Name = "mReleaseLabel";
			this.mReleaseLabel.Size = new System.Drawing.Size(46, 13);
			this.mReleaseLabel.TabIndex = 5;
			this.mReleaseLabel.Text = "Release";
			// 
			// SplashForm
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.BackColor = System.Drawing.Color.Red;
			this.ClientSize = new System.Drawing.Size(530, 270);
			this.Controls.Add(mSplashPanel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Margin = new System.Windows.Forms.Padding(4);
			this.Name = "SplashForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "SplashForm";
			this.TransparencyKey = System.Drawing.Color.Red;
			mSplashPanel.ResumeLayout(false);
			mSplashPanel.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion

		public SplashForm(ILicensedProduct product, TechWriterLicense license, bool preview)
		{
			InitializeComponent();

			Assembly asm = Assembly.GetExecutingAssembly();
			Stream img = asm.GetManifestResourceStream("Jaltetor.TechWriter.Icons.SchemaWriterSplash.png");
			Bitmap bmp = new Bitmap(img);
			mSplashPanel.BackgroundImage = bmp;
			// Matching the key to the form's own back colour makes pixels of that colour
			// see-through, so the shaped splash image shows without a rectangular frame.
			TransparencyKey = this.BackColor;

			mProduct = product;
			mLicense = license;
	
			mTrialLabel.Text = TechWriterLicenseProvider.EnforceTrialPeriod(license);
			mExpired = license.Expired;

			Version v = asm.GetName().Version;
			mReleaseLabel.Text = String.Format( "Release {0}.{1} Build {2}", v.Major, v.Minor, v.Build );

			// When preview is true, both branches are skipped, so even a trial license lands in
			// the final branch.
			if (license.LicenseType == LicenseType.Trial && !preview)
			{
				// A cancelled license relabels Try as Cancel, and the click handler then exits the
				// application instead of continuing.
				if (license.Cancelled)
					mTryButton.Text = "Cancel";
				mTryButton.Visible = true;
				mBuyButton.Visible = true;
				mExitButton.Visible = true;
				mUnlock.Visible = true;
			}
			else if (license.LicenseType == LicenseType.Beta && !preview )
			{
				if (license.Cancelled)
					mTryButton.Text = "Cancel";
				else
				{
					mTryButton.Text = "Continue";
					// Widened by 30 pixels so the longer Continue text fits.
					mTryButton.Width += 30;
				}
				mTryButton.Visible = true;
				mBuyButton.Visible = false;
				mExitButton.Visible = true;
				mUnlock.Visible = false;
			}
			else
			{
				mTrialLabel.Text = "Licensed to " + license.UserName;
			}
		}

		public string Status
		{
			get { return mTrialLabel.Text; }
			set { mTrialLabel.Text = value; }
		}

		private void mTryButton_Click(object sender, System.EventArgs e)
		{
			// The button's text, set in the constructor, serves as the cancelled-state flag here.
			if (mTryButton.Text == "Cancel")
			{
				Close();
				Application.Exit();
				return;
			}
			// After the message the form still closes.
			if (mExpired)
			{
				if (mLicense.LicenseType == LicenseType.Beta)
				{
					MessageBox.Show("The beta test period for this product has expired.", "TechWriter",
						MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
				else
				{
					MessageBox.Show("Your trial period for this product has expired.", "TechWriter",
						MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
			}
			Close();
		}

		private void mBuyButton_Click(object sender, System.EventArgs e)
		{
			int result = TechWriterLicenseProvider.Buy(mProduct, "XML Schema", mLicense);
			if (result == 0) // unlocked while buying
			{
				Close();
				return;
			}
			if (result == 1928) // needs unlocking
			{
				mUnlock_Click(sender, e);
				return;
			}
			// Any result other than 0 or 1928 is reported as a browser launch failure.
			MessageBox.Show("Unable to launch web browser.\n\nPlease visit www.vendor.example and click on the Buy Now link to start the order process.", "TechWriter",
				MessageBoxButtons.OK, MessageBoxIcon.Information);

		}

		private void mExit_Click(object sender, System.EventArgs e)
		{
			Close();
			Application.Exit();
		}

		private void mUnlock_Click(object sender, System.EventArgs e)
		{
			LicenseDialog license = new LicenseDialog();
			// The same dialog is shown again after each rejected key, until the user dismisses it
			// or Update accepts the key and the form closes.
			while ( true )
			{
				DialogResult result = license.ShowDialog();
				if ( result != DialogResult.OK )
					break;
				if ( mLicense.Update(mProduct, license.LicenseKey, license.UserName) )
				{
					Close();
					return;
				}
				MessageBox.Show("Invalid registration information.");
			}
		}
	}
}
