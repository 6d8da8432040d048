// Stand-in for Plugin.Settings (Xam.Plugins.Settings, not served by NuGet): called members only.
// A phone keeps these values in its preferences store; here they live in a JSON file so that they
// survive a restart of the program. The platform head sets Current to its file.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue);
        bool GetValueOrDefault(string key, bool defaultValue);
        /// <summary>
        /// These return nothing here, whereas the plugin's AddOrUpdateValue overloads return a bool
        /// that tells whether the value was added or updated.
        /// </summary>
        void AddOrUpdateValue(string key, string value);
        void AddOrUpdateValue(string key, bool value);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        private static ISettings _current;

        public static ISettings Current
        {
            get
            {
                return _current ?? (_current = new FileSettings(Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Settings.json")));
            }
            set { _current = value; }
        }
    }

    public class FileSettings : ISettings
    {
        private readonly string _path;
        private readonly object _lock = new object();

        public FileSettings(string path)
        {
            _path = path;
        }

        public string GetValueOrDefault(string key, string defaultValue)
        {
            return Read().TryGetValue(key, out var value) ? value : defaultValue;
        }

        public bool GetValueOrDefault(string key, bool defaultValue)
        {
            return Read().TryGetValue(key, out var value) ? bool.Parse(value) : defaultValue;
        }

        public void AddOrUpdateValue(string key, string value)
        {
            lock (_lock)
            {
                var values = Read();
                values[key] = value;
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_path)));
                File.WriteAllText(_path, JsonConvert.SerializeObject(values, Formatting.Indented));
            }
        }

        public void AddOrUpdateValue(string key, bool value)
        {
            AddOrUpdateValue(key, value.ToString());
        }

        private Dictionary<string, string> Read()
        {
            lock (_lock)
            {
                return File.Exists(_path)
                    ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(_path))
                    : new Dictionary<string, string>();
            }
        }
    }
}
