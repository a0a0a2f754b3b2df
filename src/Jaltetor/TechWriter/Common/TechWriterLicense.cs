/*
 * Holds the state of one license: key, user, type, trial length, and the expired and cancelled
 * flags. Update applies a key the user enters. It accepts a key that starts with the product or
 * bundle code and passes TechWriterLicenseProvider.Validate against the matching secret. It then
 * makes the license Full and saves the user and key to the product's settings. A special user name
 * instead restarts the trial when the key matches a value derived from the assembly version.
 */
using System.Reflection;
using System.ComponentModel;
using System;
using System.Windows.Forms;
using System.IO;
using System.Xml;

namespace Jaltetor.TechWriter.Common
{
    public class TechWriterLicense : License
    {
        #region Members

        private string mLicenseKey;
        private string mUserName;
        private LicenseType mLicenseType;
        private double mTrialDays;
        private bool mCancelled;
        private bool mExpired;

        #endregion

        #region Constructors

        /// <summary>
        /// Leaves every field at its default, with the key and user null.
        /// </summary>
        public TechWriterLicense()
        {

        }

        public TechWriterLicense(
            string key,
            string user,
            LicenseType type,
            double trialDays)
        {
            if (key == null)
            {
                throw new System.ArgumentNullException("key");
            }
            if (user == null)
            {
                throw new System.ArgumentNullException("user");
            }

            this.mLicenseKey = key;
            this.mUserName = user;
            this.mLicenseType = type;
            this.mTrialDays = trialDays;
        }

        #endregion

        #region Public Properties

        public string UserName
        {
            get
            {
                return this.mUserName;
            }
            set
            {
                this.mUserName = value;
            }
        }

        /// <summary>
        /// The override has no setter; only SetLicenseKey and a successful Update change the key.
        /// </summary>
        public override string LicenseKey
        {
            get
            {
                return this.mLicenseKey;
            }
        }

        public LicenseType LicenseType
        {
            get
            {
                return this.mLicenseType;
            }
            set
            {
                this.mLicenseType = value;
            }
        }

        public bool Expired
        {
            get
            {
                return this.mExpired;
            }
            set
            {
                this.mExpired = value;
            }
        }

        public bool Cancelled
        {
            get
            {
                return this.mCancelled;
            }
            set
            {
                this.mCancelled = value;
            }
        }

        public double TrialDays
        {
            get
            {
                return this.mTrialDays;
            }
        }

        #endregion

        #region Public Methods

        public void SetLicenseKey(string key)
        {
            this.mLicenseKey = key;
        }

        public bool Update(
            ILicensedProduct product,
            string key,
            string user)
        {
            if (product == null)
            {
                throw new System.ArgumentNullException("product");
            }
            if (key == null)
            {
                throw new System.ArgumentNullException("key");
            }
            if (user == null)
            {
                throw new System.ArgumentNullException("user");
            }

            try
            {
                // The key prefix chooses which secret the key is checked against, so a product key
                // is never validated with the bundle key. Because && short-circuits, Validate runs
                // only when the prefix matches.
                if ((key.StartsWith(product.ProductCode) &&
                    TechWriterLicenseProvider.Validate(
                    key, user, product.PublisherKey)) ||
                    (key.StartsWith(product.BundleCode) &&
                    TechWriterLicenseProvider.Validate(
                    key, user, product.BundleKey)))
                {
                    this.mLicenseType = LicenseType.Full;

                    this.mUserName = user;
                    this.mLicenseKey = key;

                    // Settings are saved only after a successful check, so a rejected key leaves
                    // the stored license unchanged.
                    product.Settings["LicenseUser"] = this.mUserName;
                    product.Settings["LicenseKey"] = this.mLicenseKey;
                    product.Settings.Save();
                    return true;
                }
                // Only the user name is compared case-insensitively; the key must match exactly.
                if (user.ToUpper() == "RESET TRIAL!")
                {
                    Version v = Assembly.GetExecutingAssembly().GetName().Version;
                    string keyRight = v.Revision.ToString() + v.Minor.ToString() + v.Build.ToString();
                    char[] ch = keyRight.ToCharArray();
                    Array.Reverse(ch);
                    keyRight = new string(ch);
                    if (keyRight == key)
                    {
                        // The restart time is stored as an encrypted UTC XML date under
                        // TrialStartDate; TrialDays is set to 1 only in memory.
                        string now = XmlConvert.ToString(
                        DateTime.Now,
                        XmlDateTimeSerializationMode.Utc);
                        product.Settings["TrialStartDate"] = Encryption.Encrypt(now);
                        product.Settings.Save();
                        this.mExpired = false;
                        this.mTrialDays = 1;
                        return true;
                    }
                    return false;
                }
                return false;
            }
            catch(FileLoadException)
            {  
                // A FileLoadException during validation is shown to the user and reported as a
                // failed update instead of being rethrown.
                MessageBox.Show(
                    "A problem with the installation of TechWriter is preventing your license information from being validated. To resolve this problem, please make sure you have the Visual C++ runtime installed.\n\nSee http://www.microsoft.com/downloads/en/details.aspx?FamilyID=a5c84275-3b97-4ab7-a40d-3802b2af5fc2 for download information.",
                    "Unable to validate license.",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Asterisk);
                return false;
            }
        }

        #endregion

        #region Overridden Methods

        public override void Dispose()
        {
        }

        #endregion
    }
}
