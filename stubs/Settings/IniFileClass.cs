// Replacement for the maker's library MelriNo.Settings: a section/key/value INI file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace MelriNo.Settings
{
    /// <summary>An INI file ("[Section]" lines, then "Key=Value" lines); every write saves the file at once.</summary>
    public class IniFileClass
    {
        private readonly object sync = new object();

        private readonly List<KeyValuePair<string, List<KeyValuePair<string, string>>>> sections = new List<KeyValuePair<string, List<KeyValuePair<string, string>>>>();

        private string section = "";

        /// <summary>Reads the file if it exists; later writes create it (and its folder).</summary>
        public IniFileClass(string filePath)
        {
            this.FilePath = filePath;
            this.Load();
        }

        /// <summary>The file read and written.</summary>
        public string FilePath { get; private set; }

        /// <summary>Later reads and writes use this section.</summary>
        public void SelectSection(string section)
        {
            this.section = (section ?? "").Trim();
        }

        /// <summary>The value of the key in the selected section, or defaultValue if it is missing.</summary>
        public string ReadString(string key, string defaultValue)
        {
            lock (this.sync)
            {
                List<KeyValuePair<string, string>> entries = this.FindSection(this.section, false);
                int index = IniFileClass.FindKey(entries, key);
                return index < 0 ? defaultValue : entries[index].Value;
            }
        }

        /// <summary>The whole number of the key, or defaultValue if it is missing or not a number.</summary>
        public int ReadInt32(string key, int defaultValue)
        {
            int value;
            return int.TryParse(this.ReadString(key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        /// <summary>The truth value of the key ("true"/"false" or "1"/"0"), or defaultValue.</summary>
        public bool ReadBoolean(string key, bool defaultValue)
        {
            string text = (this.ReadString(key, null) ?? "").Trim();
            if ((text == "1") || text.Equals("true", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            if ((text == "0") || text.Equals("false", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            return defaultValue;
        }

        /// <summary>Sets the key in the selected section (line breaks become spaces) and saves.</summary>
        public void WriteString(string key, string value)
        {
            key = (key ?? "").Trim();
            value = (value ?? "").Replace("\r", " ").Replace("\n", " ");
            lock (this.sync)
            {
                IniFileClass.SetEntry(this.FindSection(this.section, true), key, value);
                this.Save();
            }
        }

        /// <summary>Sets the key to the whole number and saves.</summary>
        public void WriteInt32(string key, int value)
        {
            this.WriteString(key, value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>Sets the key to "true" or "false" and saves.</summary>
        public void WriteBoolean(string key, bool value)
        {
            this.WriteString(key, value ? "true" : "false");
        }

        private static int FindKey(List<KeyValuePair<string, string>> entries, string key)
        {
            key = (key ?? "").Trim();
            return entries == null ? -1 : entries.FindIndex(entry => string.Equals(entry.Key, key, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Replaces the value of the key, or appends the key when it is new.</summary>
        private static void SetEntry(List<KeyValuePair<string, string>> entries, string key, string value)
        {
            int index = IniFileClass.FindKey(entries, key);
            KeyValuePair<string, string> entry = new KeyValuePair<string, string>(key, value);
            if (index < 0)
            {
                entries.Add(entry);
            }
            else
            {
                entries[index] = entry;
            }
        }

        private List<KeyValuePair<string, string>> FindSection(string name, bool create)
        {
            foreach (KeyValuePair<string, List<KeyValuePair<string, string>>> entry in this.sections)
            {
                if (string.Equals(entry.Key, name, StringComparison.OrdinalIgnoreCase))
                {
                    return entry.Value;
                }
            }
            if (!create)
            {
                return null;
            }
            List<KeyValuePair<string, string>> entries = new List<KeyValuePair<string, string>>();
            this.sections.Add(new KeyValuePair<string, List<KeyValuePair<string, string>>>(name, entries));
            return entries;
        }

        private void Load()
        {
            if (!File.Exists(this.FilePath))
            {
                return;
            }
            List<KeyValuePair<string, string>> entries = this.FindSection("", true);
            foreach (string rawLine in File.ReadAllLines(this.FilePath, Encoding.UTF8))
            {
                string line = rawLine.Trim();
                if ((line.Length == 0) || line.StartsWith(";") || line.StartsWith("#"))
                {
                    continue;
                }
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    entries = this.FindSection(line.Substring(1, line.Length - 2).Trim(), true);
                    continue;
                }
                int equals = line.IndexOf('=');
                if (equals > 0)
                {
                    IniFileClass.SetEntry(entries, line.Substring(0, equals).Trim(), rawLine.Substring(rawLine.IndexOf('=') + 1));
                }
            }
        }

        private void Save()
        {
            StringBuilder text = new StringBuilder();
            foreach (KeyValuePair<string, List<KeyValuePair<string, string>>> entry in this.sections.Where(s => s.Value.Count > 0))
            {
                if (entry.Key.Length > 0)
                {
                    text.Append('[').Append(entry.Key).Append("]\n");
                }
                foreach (KeyValuePair<string, string> pair in entry.Value)
                {
                    text.Append(pair.Key).Append('=').Append(pair.Value).Append('\n');
                }
                text.Append('\n');
            }
            string folder = Path.GetDirectoryName(this.FilePath);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            File.WriteAllText(this.FilePath, text.ToString(), new UTF8Encoding(false));
        }
    }
}
