/*
 * Decides which license an ILicensedProduct instance runs under and reports trial or beta status.
 * GetLicense keeps the license it builds in a static field. A key starting with the product or
 * bundle code is checked by the native serial-number validator with the matching publisher key,
 * and any other key yields a trial license whose day count comes from an encrypted start date.
 * EnforceTrialPeriod turns that day count into a message and Expired/Cancelled flags, and Buy
 * opens a purchase page.
 */
namespace Jaltetor.TechWriter.Common {
using System;
using Jaltetor.TechWriter.Native;
using System.Diagnostics;
using System.ComponentModel;
using Microsoft.Win32;
using System.Xml;

public class TechWriterLicenseProvider : LicenseProvider {

	private static TechWriterLicense mLicense;

	private TimeSpan usage;

	public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
		if (context == null) {
			throw new ArgumentNullException("context");
		}
		if (type == null) {
			throw new ArgumentNullException("type");
		}
		if (instance == null) {
			throw new ArgumentNullException("instance");
		}

		string licenseDetail = null;

		// A built license is reused for all later calls and instances; a failed validation leaves
		// it null, so the next call tries again.
		if (mLicense == null) {
			ILicensedProduct product = instance as ILicensedProduct;
			if (product != null) {
				string key = product.Settings["LicenseKey"] as string;
				if (key.StartsWith(product.ProductCode)) {
					string user = product.Settings["LicenseUser"] as string;
					if (Validate(key, user, product.PublisherKey)) {
						mLicense = new TechWriterLicense(key, user, LicenseType.Full, 0);
					}
				} else if (key.StartsWith(product.BundleCode)) {
					string user = product.Settings["LicenseUser"] as string;
					if (Validate(key, user, product.BundleKey)) {
						mLicense = new TechWriterLicense(key, user, LicenseType.Full, 0);
					}
				} else {
					// A start date that decrypts to null counts usage from DateTime.MinValue, so
					// the day count is huge and EnforceTrialPeriod treats the trial as expired and
					// cancelled.
					string decryptedDate = Encryption.Decrypt(product.Settings["TrialStartDate"].ToString());
					if (decryptedDate == null) {
						usage = DateTime.Now.Subtract(DateTime.MinValue);
					} else {
						// The decrypted text is read as an XML date-time in local time.
						usage = DateTime.Now.Subtract(XmlConvert.ToDateTime(decryptedDate, XmlDateTimeSerializationMode.Local));
					}
					mLicense = new TechWriterLicense(key, key, LicenseType.Trial, usage.TotalDays);
				}
			}
		}

		// With allowExceptions false, a missing license is returned as null instead of being
		// thrown.
		if (allowExceptions && mLicense == null) {
			if (licenseDetail == null) {
				throw new LicenseException(type);
			}
			else {
				throw new LicenseException(type, instance, licenseDetail);
			}
		}

		return mLicense;
	}

	/// <summary>
	/// A positive code from the native validator counts as valid, and zero or negative does not; an
	/// empty string goes as the third argument.
	/// </summary>
	public static bool Validate(string key, string user, string publisher) {
		if (key == null) {
			throw new ArgumentNullException("key");
		}
		if (user == null) {
			throw new ArgumentNullException("user");
		}
		if (publisher == null) {
			throw new ArgumentNullException("publisher");
		}
		Native.LicenseManager li = new Native.LicenseManager();
		int returnCode = li.ValidateSerialNumber(key, user, string.Empty, publisher);

		// return success if the license is validate else terminate
		if (returnCode > 0) {
			return true;
		}
		else {
			return false;
		}
	}

	/// <summary>
	/// The edition is placed into the registry key path that may hold a purchase URL. The method
	/// returns 1928 once a process has been started.
	/// </summary>
	public static int Buy(ILicensedProduct product, string edition, TechWriterLicense license) {
		if (product == null) {
			throw new ArgumentNullException("product");
		}
		if (license == null) {
			throw new ArgumentNullException("license");
		}

		string regPath = string.Format(@"HKEY_CURRENT_USER\Software\Digital River\SoftwarePassport\Jaltetor Ltd.\TechWriter 2009 for {0}s\0", edition);
		// Null when the key or the value is absent, which selects the fixed store URL.
		string registryUrl = Registry.GetValue(regPath, "BuyURL", null) as string;

		try {
			if (registryUrl != null) {
				try {
					Process.Start(registryUrl);
					return 1928;
				}
				// If the registry URL cannot be opened, falls back to the default purchase URL.
				catch (Win32Exception) {
					registryUrl = string.Concat("http://store.esellerate.net/s.aspx?s=", "STORE_ID_PLACEHOLDER");
					Process.Start(registryUrl);
					return 1928;
				}
			}
			// If no BuyURL is found in the registry, uses the default purchase URL.
			else {
				registryUrl = string.Concat("http://store.esellerate.net/s.aspx?s=", "STORE_ID_PLACEHOLDER");
				Process.Start(registryUrl);
				return 1928;
			}
		}
		catch (Win32Exception) {
			// On Unix, where shell execution cannot open a URL, xdg-open hands it to the
			// desktop's browser. Returns -1 when no browser or handler could be started for the URL.
			if (Environment.OSVersion.Platform == PlatformID.Unix) {
				try {
					Process.Start("xdg-open", "\"" + registryUrl + "\"");
					return 1928;
				}
				catch (Win32Exception) {
				}
			}
			// Reached when starting the browser failed and either the platform is not Unix or
			// xdg-open failed as well.
			return -1;
		}
	}

	/// <summary>
	/// Full licenses get a null message. For a trial, for example, 12.4 days gives "There are 3
	/// days left" because Convert.ToInt32 rounds 2.6 up.
	/// </summary>
	public static string EnforceTrialPeriod(TechWriterLicense license) {
		string licenseMessage = null;
		if (license.LicenseType == LicenseType.Trial)  { // check for trial expiry
			if (license.TrialDays >= 15) {
				licenseMessage = "Your trial period has expired.";
				license.Expired = true;
			} else {
				licenseMessage = string.Format("There are {0} days left in your trial.", Convert.ToInt32(15 - license.TrialDays));
				license.Expired = false;
			}
			// Between 15 and 16 days a trial is expired but not yet cancelled.
			if (license.TrialDays > 16) {
				license.Cancelled = true;
			}
		} else if (license.LicenseType == LicenseType.Beta) { // check for beta period expiry
			// For beta, TrialDays counts days remaining: below zero it is expired, and below -15
			// the message becomes "Cancel" and the license is cancelled.
			if (license.TrialDays < 0) {
				licenseMessage = "Beta Release: The beta test period has expired.";
				license.Expired = true;
			} else {
				licenseMessage = string.Format("Beta Release: {0} days left for beta testing.", Convert.ToInt32(license.TrialDays));
			}
			if (license.TrialDays < -15) {
				licenseMessage = "Cancel";
				license.Cancelled = true;
			}
		}

		return licenseMessage;
	}
}
}
