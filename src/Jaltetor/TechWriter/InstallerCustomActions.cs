using System;
using System.Collections;
using System.Configuration.Install;
using System.Xml;
using Jaltetor.TechWriter.Common;

namespace Jaltetor.TechWriter
{
    [System.ComponentModel.RunInstaller(true)]
    public class InstallerCustomActions : System.Configuration.Install.Installer
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
        #endregion

        public InstallerCustomActions()
        {
            // This call is required by the Designer.
            InitializeComponent();
        }

        public override void Install( IDictionary stateSaver )
        {
            // Get the path to our configuration file
            String configPath = Context.Parameters[ "assemblypath" ] + ".config";

            // Load our config file as XML
            XmlDocument config = new XmlDocument();
            // No resolver, so external DTDs and entities are not fetched when loading.
            config.XmlResolver = null;
            config.Load( configPath );

            // Update our tracking code
            String trackingCode = Context.Parameters[ "ProductTrackingCode" ];
            SetSetting( config, "InstallTrackingCode", trackingCode );

            // Update our trial start date
            String trialStartDate = XmlConvert.ToString( DateTime.Now, XmlDateTimeSerializationMode.Utc );
			// The date is stored in UTC round-trip form, then encrypted. A reader must decrypt it
			// before parsing it with XmlConvert.
			SetSetting(config, "InstallTrialStartDate", Encryption.Encrypt(trialStartDate));

			// Saved before the base steps run, so a failure here stops the install.
			config.Save( configPath );

            // Continue with the base installation steps
            base.Install( stateSaver );
        }

        /// <summary>
        /// The name goes straight into the XPath, so it must not contain a single quote. A missing
        /// setting is cloned from the first one, so at least one setting must already exist.
        /// </summary>
        private void SetSetting( XmlDocument config, String name, String value )
        {
            // See if our node is already in the configuration file
            XmlNode node = config.SelectSingleNode( "/configuration/userSettings/Jaltetor.TechWriter.Properties.Settings/setting[@name='" + name + "']/value" );

            // If we couldn't find the node, we need to create it
            if ( node == null )
            {
                // Find our reference node we'll clone. This will be the first setting element
                XmlNode reference = config.SelectSingleNode( "/configuration/userSettings/Jaltetor.TechWriter.Properties.Settings/setting[1]" );

                // Clone our new node
                node = reference.Clone();

                // Add our node to our config as a child of our reference node's parent
                reference.ParentNode.AppendChild( node );

                // Update the name attribute on the node
                node.Attributes[ "name" ].Value = name;

                // Get the actual value node
                node = node.SelectSingleNode( "value" );
            }

            // Update our value of our setting
            node.InnerText = value;
        }
    }
}
