using System;
using System.Configuration;
using System.IO;
using System.Xml;

namespace Common
{
    /// <summary>
    /// Reads and writes the settings of a DLL's own config file: file + ".config" in folder path.
    /// </summary>
    public static class Util
    {
        private static Configuration OpenConfig(string path, string file)
        {
            ExeConfigurationFileMap map = new ExeConfigurationFileMap();
            map.ExeConfigFilename = Path.Combine(path, file + ".config");
            return ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
        }

        /// <summary>The appSettings value of key, or null when the key is missing.</summary>
        public static string GetConfigSetting(string key, string path, string file)
        {
            KeyValueConfigurationElement setting = OpenConfig(path, file).AppSettings.Settings[key];
            return setting == null ? null : setting.Value;
        }

        /// <summary>Writes the appSettings value of key, adding the key when it is missing.</summary>
        public static void SetConfigSetting(string key, string value, string path, string file)
        {
            Configuration config = OpenConfig(path, file);
            KeyValueConfigurationElement setting = config.AppSettings.Settings[key];
            if (setting == null) config.AppSettings.Settings.Add(key, value);
            else setting.Value = value;
            config.Save(ConfigurationSaveMode.Modified);
        }

        /// <summary>
        /// Points the security token service at server:port: the host and port of each issuer
        /// address under the file's bindings. A file without an issuer is left as it is.
        /// </summary>
        public static void SetConfigSTS(string server, string port, string path, string file)
        {
            string configPath = Path.Combine(path, file + ".config");
            XmlDocument document = new XmlDocument();
            document.Load(configPath);
            XmlNodeList issuers = document.SelectNodes("/configuration/system.serviceModel/bindings//issuer[@address]");
            if (issuers.Count == 0) return;
            foreach (XmlElement issuer in issuers)
            {
                UriBuilder address = new UriBuilder(issuer.GetAttribute("address"));
                address.Host = server;
                address.Port = int.Parse(port);
                issuer.SetAttribute("address", address.Uri.ToString());
            }
            document.Save(configPath);
        }
    }
}
