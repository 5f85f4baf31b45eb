// Stand-in for the BepInEx mod loader: the plugin attributes, and the plugin base with a console logger
// and a config file of key = value lines at BepInEx/config/<GUID>.cfg.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using BepInEx.Configuration;

namespace BepInEx
{
    public class BepInPlugin : Attribute
    {
        /// <summary>
        /// Name and version are ignored here; BepInEx keeps them as the attribute's Name and
        /// Version properties.
        /// </summary>
        public BepInPlugin(string guid, string name, string version)
        {
            GUID = guid;
        }

        public string GUID { get; }
    }

    public class BepInDependency : Attribute
    {
        public enum DependencyFlags
        {
            HardDependency
        }

        public BepInDependency(string guid, DependencyFlags flags)
        {
        }
    }

    public class BaseUnityPlugin
    {
        protected BaseUnityPlugin()
        {
            string guid = ((BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin))).GUID;
            Config = new ConfigFile(Path.Combine("BepInEx", "config", guid + ".cfg"));
        }

        public ConsoleLog Logger { get; } = new ConsoleLog();

        public ConfigFile Config { get; }
    }

    public class ConsoleLog
    {
        public void LogMessage(object data)
        {
            Console.WriteLine(data);
        }
    }
}

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
        readonly string path;

        public ConfigFile(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// The section is ignored, and the first line whose text before '=' equals the key wins,
        /// while BepInEx looks keys up under their [section] header.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            string line = File.Exists(path) ? File.ReadLines(path).FirstOrDefault(l => l.Split('=')[0].Trim() == key) : null;
            if (line != null)
            {
                return new ConfigEntry<T> { Value = (T)Convert.ChangeType(line.Split('=')[1].Trim(), typeof(T), CultureInfo.InvariantCulture) };
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.AppendAllText(path, $"## {description}\n{key} = {Convert.ToString(defaultValue, CultureInfo.InvariantCulture)}\n\n");
            return new ConfigEntry<T> { Value = defaultValue };
        }
    }

    public class ConfigEntry<T>
    {
        public T Value { get; set; }
    }
}
