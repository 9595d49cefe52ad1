using System;
using System.Configuration;
using System.IO;
using System.Reflection;

namespace MinoTia.DllConfig
{
    /// <summary>
    /// While in scope, the program's configuration (ConfigurationManager, and so WCF's client
    /// endpoints) comes from a DLL's own config file; Dispose puts back what was there before.
    /// It swaps the configuration cached by ConfigurationManager's configuration system.
    /// </summary>
    public class DllConfig : IDisposable
    {
        private static readonly object configSystem = typeof(ConfigurationManager)
            .GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        private static readonly FieldInfo configField = configSystem.GetType()
            .GetField("cfg", BindingFlags.Instance | BindingFlags.NonPublic);
        private readonly object previous;

        public DllConfig(string path, string configFile)
        {
            previous = configField.GetValue(configSystem);
            ExeConfigurationFileMap map = new ExeConfigurationFileMap();
            map.ExeConfigFilename = Path.Combine(path, configFile);
            configField.SetValue(configSystem, ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None));
        }

        public void Dispose()
        {
            configField.SetValue(configSystem, previous);
        }
    }
}
