/*
 * Reads and writes appSettings entries of a .NET configuration file through one static
 * Configuration object. That object starts as the running executable's config, and SetConfig can
 * replace it with another file. Every write method edits that shared object and then calls
 * SaveAppConfig, which saves the changed sections and refreshes the cached appSettings section so
 * later ConfigurationManager reads see the new values.
 */
using System.Configuration;
using System.Linq;

namespace JALREVAN.Config
{
    public class AppConfigManager
    {
        /// <summary>
        /// Opened once, when the class is first used. After SetConfig swaps it, all later calls act
        /// on the mapped file.
        /// </summary>
        private static Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

        public static void SetConfig(string exeConfigFileName)
        {
            ExeConfigurationFileMap map = new ExeConfigurationFileMap();
            map.ExeConfigFilename = exeConfigFileName;
            config = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
        }

        public static string GetValue(string key)
        {
            // A missing key yields an empty string rather than null, so callers cannot tell a
            // missing key from a key stored with an empty value.
            if (config.AppSettings.Settings.AllKeys.Contains(key))
            {
                return config.AppSettings.Settings[key].Value;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// The key must already exist, because the entry is looked up before Value is assigned; new
        /// keys go through AddValue.
        /// </summary>
        public static void SetValue(string key, string value)
        {
            config.AppSettings.Settings[key].Value = value;
            SaveAppConfig();
        }

        public static void AddValue(string key, string value)
        {
            config.AppSettings.Settings.Add(key, value);
            SaveAppConfig();
        }

        public static void RemoveValue(string key)
        {
            config.AppSettings.Settings.Remove(key);
            SaveAppConfig();
        }

        public static void SaveAppConfig()
        {
            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
        }
    }
}
