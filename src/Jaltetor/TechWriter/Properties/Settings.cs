using System.Configuration;

namespace Jaltetor.TechWriter.Properties {
    
    internal sealed partial class Settings {
        
        /// <summary>
        /// Mono's settings provider reads the user-scoped values of the program's .config as
        /// their defaults, not as the values the installer wrote there: an empty value takes
        /// the one the .config holds.
        /// </summary>
        protected override void OnSettingsLoaded(object sender, SettingsLoadedEventArgs e) {
            base.OnSettingsLoaded(sender, e);
            ClientSettingsSection section = ConfigurationManager.GetSection("userSettings/" + GetType().FullName) as ClientSettingsSection;
            if (section == null) {
                return;
            }
            foreach (SettingElement element in section.Settings) {
                if (element.Value.ValueXml != null && element.Value.ValueXml.InnerText.Length > 0
                    && string.IsNullOrEmpty(this[element.Name] as string)) {
                    this[element.Name] = element.Value.ValueXml.InnerText;
                }
            }
        }
    }
}
