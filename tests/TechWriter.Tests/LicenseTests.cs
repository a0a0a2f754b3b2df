/*
 * Tests for trial licensing, key checks, buying and the installer's configuration step. The
 * constructor clears the provider's cached licence, so each test builds its own licence from its
 * own Settings. Trial start dates are stored in settings as encrypted XML date strings, and
 * JoinTrialStartDate copies the installer's date into the user's setting. The buy test and the
 * installer test act on the file system and PATH: they use a fake xdg-open script and a copied
 * .config file.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Xml;
using Jaltetor.TechWriter.Common;
using Xunit;

namespace Jaltetor.TechWriter.Tests
{
	public class LicenseTests
	{
		/// <summary>
		/// The provider keeps the first licence for the whole process. Without this, a MainForm in
		/// one test would receive a licence left over from another test.
		/// </summary>
		public LicenseTests()
		{
			Fixtures.ForgetLicense();
		}

		[Fact]
		public void TrialPeriodCountsDaysThenExpiresThenCancels()
		{
			// The fourth argument steps through 3.4, 15.5 and 17. The expected results are a count
			// of 12 days at 3.4, expired but not cancelled at 15.5, and both expired and cancelled
			// at 17.
			TechWriterLicense license = new TechWriterLicense("", "", LicenseType.Trial, 3.4);
			Assert.Equal("There are 12 days left in your trial.", TechWriterLicenseProvider.EnforceTrialPeriod(license));
			Assert.False(license.Expired);

			license = new TechWriterLicense("", "", LicenseType.Trial, 15.5);
			Assert.Equal("Your trial period has expired.", TechWriterLicenseProvider.EnforceTrialPeriod(license));
			Assert.True(license.Expired);
			Assert.False(license.Cancelled);

			license = new TechWriterLicense("", "", LicenseType.Trial, 17);
			TechWriterLicenseProvider.EnforceTrialPeriod(license);
			Assert.True(license.Expired);
			Assert.True(license.Cancelled);

			// A full licence gets no trial message at all.
			Assert.Null(TechWriterLicenseProvider.EnforceTrialPeriod(new TechWriterLicense("k", "u", LicenseType.Full, 0)));
		}

		[Fact]
		public void StartJoinsTheInstalledTrialStartDate()
		{
			Properties.Settings settings = new Properties.Settings();
			settings.InstallTrialStartDate = Encryption.Encrypt(XmlConvert.ToString(DateTime.Now.AddDays(-2), XmlDateTimeSerializationMode.Utc));
			settings.TrialStartDate = "";
			// With an empty user trial date, the join takes the installer's encrypted value
			// unchanged.
			Program.JoinTrialStartDate(settings);
			Assert.Equal(settings.InstallTrialStartDate, settings.TrialStartDate);

			TechWriterLicense license = new MainForm(settings).License;
			Assert.Equal(LicenseType.Trial, license.LicenseType);
			// The start date is two days back, and the expected message counts 13 days left.
			Assert.Equal("There are 13 days left in your trial.", TechWriterLicenseProvider.EnforceTrialPeriod(license));
		}

		[Fact]
		public void WithoutAnyTrialStartDateTheTrialIsCancelled()
		{
			Properties.Settings settings = new Properties.Settings();
			settings.InstallTrialStartDate = "";
			settings.TrialStartDate = "";
			// When neither date is set, the licence read by MainForm is both expired and
			// cancelled.
			Program.JoinTrialStartDate(settings);
			TechWriterLicense license = new MainForm(settings).License;
			Assert.Equal("Your trial period has expired.", TechWriterLicenseProvider.EnforceTrialPeriod(license));
			Assert.True(license.Cancelled);
		}

		[Fact]
		public void KeyWithProductPrefixIsRefusedAndUnlockFails()
		{
			Properties.Settings settings = new Properties.Settings();
			settings.LicenseKey = "TWS-1234-5678";
			settings.LicenseUser = "Someone";
			// A stored key with the "TWS-" prefix makes the MainForm constructor throw. Unlocking
			// with either prefix later returns false, and the licence stays a trial.
			Assert.Throws<LicenseException>(() => new MainForm(settings));

			settings.LicenseKey = "";
			MainForm product = new MainForm(settings);
			Assert.False(product.License.Update(product, "TWS-1234-5678", "Someone"));
			Assert.False(product.License.Update(product, "TWB-1234-5678", "Someone"));
			Assert.Equal(LicenseType.Trial, product.License.LicenseType);
		}

		[Fact]
		public void BuyHandsTheStoreUrlToTheBrowser()
		{
			string folder = Fixtures.NewFolder();
			string opened = Path.Combine(folder, "opened");
			// The script writes its first argument to "opened" and goes first on PATH. The URL
			// handed to the browser can then be read from that file. PATH is restored in finally.
			File.WriteAllText(Path.Combine(folder, "xdg-open"), "#!/bin/sh\necho \"$1\" > " + opened + "\n");
			System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(folder, "xdg-open")).WaitForExit();
			string path = Environment.GetEnvironmentVariable("PATH");
			Environment.SetEnvironmentVariable("PATH", folder + ":" + path);
			try
			{
				MainForm product = new MainForm(new Properties.Settings());
				Assert.Equal(1928, TechWriterLicenseProvider.Buy(product, "XML Schema", product.License));
				// Polls for up to 500 × 10 ms, which is 5 s, because the script runs in another
				// process.
				for (int i = 0; i < 500 && !File.Exists(opened); i++)
				{
					System.Threading.Thread.Sleep(10);
				}
				Assert.StartsWith("http://store.esellerate.net/s.aspx?s=", File.ReadAllText(opened));
			}
			finally
			{
				Environment.SetEnvironmentVariable("PATH", path);
			}
		}

		[Fact]
		public void InstallerWritesTrackingCodeAndTrialStartIntoTheConfig()
		{
			string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(folder);
			string exe = Path.Combine(folder, "TechWriter.exe");
			// The installer edits the .config beside "assemblypath", so the test assembly's config
			// is copied next to a TechWriter.exe path that does not need to exist.
			File.Copy(typeof(MainForm).Assembly.Location + ".config", exe + ".config");

			InstallerCustomActions installer = new InstallerCustomActions();
			installer.Context = new InstallContext();
			installer.Context.Parameters["assemblypath"] = exe;
			installer.Context.Parameters["ProductTrackingCode"] = "TRACK42";
			installer.Install(new Hashtable());

			XmlDocument config = new XmlDocument();
			config.Load(exe + ".config");
			string prefix = "/configuration/userSettings/Jaltetor.TechWriter.Properties.Settings/setting[@name='";
			Assert.Equal("TRACK42", config.SelectSingleNode(prefix + "InstallTrackingCode']/value").InnerText);
			// The trial start is stored encrypted and is read back as local time. It must fall
			// within five minutes of now.
			string date = Encryption.Decrypt(config.SelectSingleNode(prefix + "InstallTrialStartDate']/value").InnerText);
			DateTime start = XmlConvert.ToDateTime(date, XmlDateTimeSerializationMode.Local);
			Assert.True((DateTime.Now - start).TotalMinutes < 5);
			Directory.Delete(folder, true);
		}
	}
}
