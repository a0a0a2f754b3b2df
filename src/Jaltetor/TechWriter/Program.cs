using System;
using System.Configuration;
using System.Windows.Forms;
using Jaltetor.TechWriter.Common;

namespace Jaltetor.TechWriter
{
	static class Program
	{
		/// <summary>
		/// The main entry point for the application: settings, licence, splash, then the main window.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			JoinTrialStartDate(Properties.Settings.Default);
			MainForm mainForm = new MainForm(Properties.Settings.Default);
			TechWriterLicense license = mainForm.License;

			// The splash ends the program with Application.Exit on Cancel and X, and closes itself
			// on every other path.
			bool exiting = false;
			Application.ApplicationExit += delegate { exiting = true; };
			using (SplashForm splash = new SplashForm(mainForm, license, false))
			{
				splash.ShowDialog();
			}
			if (exiting || license.Expired)
			{
				return;
			}
			Application.Run(mainForm);
		}

		/// <summary>
		/// The installer records the trial start under InstallTrialStartDate, the licence reads
		/// TrialStartDate: an empty TrialStartDate takes the installed value.
		/// </summary>
		internal static void JoinTrialStartDate(SettingsBase settings)
		{
			if (String.IsNullOrEmpty(settings["TrialStartDate"] as string))
			{
				settings["TrialStartDate"] = settings["InstallTrialStartDate"];
				settings.Save();
			}
		}
	}
}
