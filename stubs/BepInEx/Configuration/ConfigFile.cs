// Stands in for BepInEx's settings file (BepInEx.Configuration.ConfigFile): binds settings and
// really reads and writes the .cfg text file. Values read for settings not bound yet are kept as
// orphans, applied when the setting is bound and written back on save.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace BepInEx.Configuration
{
    public class ConfigFile : IEnumerable<KeyValuePair<ConfigDefinition, ConfigEntryBase>>
    {
        private readonly object _ioLock = new object();
        private readonly Dictionary<ConfigDefinition, ConfigEntryBase> _entries = new Dictionary<ConfigDefinition, ConfigEntryBase>();
        private readonly List<ConfigEntryBase> _order = new List<ConfigEntryBase>();
        private readonly Dictionary<ConfigDefinition, string> _orphans = new Dictionary<ConfigDefinition, string>();
        private bool _reloading;

        public string ConfigFilePath { get; }

        public ConfigFile(string configPath, bool saveOnInit)
        {
            if (configPath == null) throw new ArgumentNullException(nameof(configPath));
            ConfigFilePath = Path.GetFullPath(configPath);
            if (File.Exists(ConfigFilePath)) Reload();
            else if (saveOnInit) Save();
        }

        public ConfigEntryBase this[string section, string key] => _entries[new ConfigDefinition(section, key)];

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription = null) =>
            Bind(new ConfigDefinition(section, key), defaultValue, configDescription);

        /// <summary>
        /// Creates the setting, or returns the one already bound under that definition. A value read
        /// from the file for it is applied now.
        /// </summary>
        public ConfigEntry<T> Bind<T>(ConfigDefinition configDefinition, T defaultValue, ConfigDescription configDescription = null)
        {
            if (!ConfigValueText.CanConvert(typeof(T)))
                throw new ArgumentException($"Type {typeof(T)} is not supported by the config system.");
            ConfigEntry<T> entry;
            lock (_ioLock)
            {
                if (_entries.TryGetValue(configDefinition, out var existing))
                {
                    return existing as ConfigEntry<T>
                        ?? throw new InvalidOperationException($"Setting \"{configDefinition}\" is already bound with type {existing.SettingType.Name}.");
                }
                entry = new ConfigEntry<T>(this, configDefinition, defaultValue, configDescription);
                _entries[configDefinition] = entry;
                _order.Add(entry);
                if (_orphans.TryGetValue(configDefinition, out var text))
                {
                    _orphans.Remove(configDefinition);
                    _reloading = true;
                    try { entry.SetSerializedValue(text); }
                    finally { _reloading = false; }
                }
            }
            // Always saves; BepInEx saves after a bind only while the file's SaveOnConfigSet is
            // true.
            Save();
            return entry;
        }

        /// <summary>Reads the file again: bound settings take its values, the rest become orphans.</summary>
        public void Reload()
        {
            // No ConfigReloaded event follows the read, unlike BepInEx.
            lock (_ioLock)
            {
                _orphans.Clear();
                if (!File.Exists(ConfigFilePath)) return;
                _reloading = true;
                try
                {
                    string section = "";
                    foreach (var raw in File.ReadAllLines(ConfigFilePath))
                    {
                        string line = raw.Trim();
                        if (line.Length == 0 || line.StartsWith("#")) continue;
                        if (line.StartsWith("[") && line.EndsWith("]"))
                        {
                            section = line.Substring(1, line.Length - 2).Trim();
                            continue;
                        }
                        int eq = line.IndexOf('=');
                        if (eq < 0) continue;
                        var def = new ConfigDefinition(section, line.Substring(0, eq).Trim());
                        string value = line.Substring(eq + 1).Trim();
                        if (_entries.TryGetValue(def, out var entry)) entry.SetSerializedValue(value);
                        else _orphans[def] = value;
                    }
                }
                finally { _reloading = false; }
            }
        }

        /// <summary>Writes every bound setting and every orphan value, grouped by section.</summary>
        public void Save()
        {
            lock (_ioLock)
            {
                var lines = _order.Select(e => (def: e.Definition, entry: e, text: e.GetSerializedValue()))
                    .Concat(_orphans.Select(o => (def: o.Key, entry: (ConfigEntryBase)null, text: o.Value)));
                // No header naming the owner is written; BepInEx starts a plug-in's file with
                // lines giving the plug-in's name, version and GUID.
                var sb = new StringBuilder();
                foreach (var section in lines.GroupBy(l => l.def.Section).OrderBy(g => g.Key, StringComparer.Ordinal))
                {
                    sb.Append('[').Append(section.Key).Append("]\n\n");
                    foreach (var l in section.OrderBy(l => l.def.Key, StringComparer.Ordinal))
                    {
                        l.entry?.WriteDescription(sb);
                        sb.Append(l.def.Key).Append(" = ").Append(l.text).Append("\n\n");
                    }
                }
                string dir = Path.GetDirectoryName(ConfigFilePath);
                if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
                File.WriteAllText(ConfigFilePath, sb.ToString(), new UTF8Encoding(false));
            }
        }

        internal void OnSettingChanged(ConfigEntryBase entry)
        {
            // Raises no SettingChanged event, unlike BepInEx, which raises it for the file and the
            // entry here; BepInEx also saves only while SaveOnConfigSet is true, where this stub
            // always saves outside a reload.
            if (!_reloading) Save();
        }

        public IEnumerator<KeyValuePair<ConfigDefinition, ConfigEntryBase>> GetEnumerator()
        {
            List<ConfigEntryBase> snapshot;
            lock (_ioLock) snapshot = _order.ToList();
            return snapshot.Select(e => new KeyValuePair<ConfigDefinition, ConfigEntryBase>(e.Definition, e)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
