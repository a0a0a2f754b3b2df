using System;
using System.ComponentModel;
using System.Configuration;
using System.Windows.Forms;
using Jaltetor.TechWriter.Common;

namespace Jaltetor.TechWriter
{
	/// <summary>
	/// The main window. It is also the licensed product: the licence is validated against it.
	/// </summary>
	[LicenseProvider(typeof(TechWriterLicenseProvider))]
	public class MainForm : Form, ILicensedProduct
	{
		private SettingsBase mSettings;
		private TechWriterLicense mLicense;

		public MainForm(SettingsBase settings)
		{
			mSettings = settings;
			mLicense = (TechWriterLicense)LicenseManager.Validate(typeof(MainForm), this);
			InitializeComponent();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// MainForm
			// 
			this.ClientSize = new System.Drawing.Size(900, 640);
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "TechWriter for XML Schemas";
			this.ResumeLayout(false);
		}
		#endregion

		public TechWriterLicense License
		{
			get { return mLicense; }
		}

		#region ILicensedProduct
		public SettingsBase Settings
		{
			get { return mSettings; }
		}

		public string ProductCode
		{
			get { return "TWS"; }
		}

		public string BundleCode
		{
			get { return "TWB"; }
		}

		public string PublisherKey
		{
			get { return "Jaltetor.TechWriter.Schema"; }
		}

		public string BundleKey
		{
			get { return "Jaltetor.TechWriter.Bundle"; }
		}
		#endregion

		/// <summary>
		/// Marks the open project as changed.
		/// </summary>
		public void UpdateProject()
		{
		}

		/// <summary>
		/// Saves the open project.
		/// </summary>
		public void SaveProject()
		{
		}
	}
}
