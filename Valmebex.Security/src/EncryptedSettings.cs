/*
 * Encrypts one section of a configuration file in place with the DPAPI protected-configuration
 * provider. The file is found by name in the folder holding the executing assembly and opened as a
 * mapped exe configuration. It is saved back only when the section exists and is not yet
 * protected, so a repeated call leaves an encrypted section untouched. Errors such as a missing
 * file are traced, not thrown.
 */
using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using Valmebex.Diagnostics.Tracing;

namespace Valmebex.Security
{
    public class EncryptedSettings
    {
        public void EncryptSettingsSection(string settingsFilename, string sectionName)
        {
            try
            {
                string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                path = Path.Combine(path, settingsFilename);

                var configMap = new ExeConfigurationFileMap();
                configMap.ExeConfigFilename = path;
                var config = ConfigurationManager.OpenMappedExeConfiguration(configMap, ConfigurationUserLevel.None);

                ConfigurationSection section = config.GetSection(sectionName);
                if (section != null && !section.SectionInformation.IsProtected)
                {
                    section.SectionInformation.ProtectSection("DpapiProtectedConfigurationProvider");
                    // Marks the section to be written even though only its protection changed, not
                    // its settings.
                    section.SectionInformation.ForceSave = true;
                    section.SectionInformation.GetRawXml();
                    config.Save(ConfigurationSaveMode.Modified);
                    // Drops the cached copy so later reads through ConfigurationManager reload the
                    // section.
                    ConfigurationManager.RefreshSection(sectionName);
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
        }
    }
}
