using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace USBCreator.Helpers
{
    /// <summary>
    /// Reads and writes INI files by the Windows profile rules: section and key names match
    /// whatever their case.
    /// </summary>
    public static class IniHelper
    {
        /// <summary>
        /// The value of key in section, or defaultValue when the file, section or key is absent.
        /// </summary>
        public static string GetIniValue(string section, string key, string path, string defaultValue)
        {
            if (!File.Exists(path))
            {
                return defaultValue;
            }

            string currentSection = null;
            foreach (string line in File.ReadAllLines(path))
            {
                string name;
                string value;
                if (IsSection(line, out name))
                {
                    currentSection = name;
                }
                else if (IsEntry(line, out name, out value) && SameName(currentSection, section) && SameName(name, key))
                {
                    return value;
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// Replaces the value of key in section, or adds the key, the section or the file as
        /// needed. Every other line is kept.
        /// </summary>
        public static void SetIniValue(string section, string key, string path, string value)
        {
            List<string> lines = File.Exists(path) ? File.ReadAllLines(path).ToList() : new List<string>();
            string currentSection = null;
            int insertAt = -1;

            for (int i = 0; i < lines.Count; ++i)
            {
                string name;
                string oldValue;
                if (IsSection(lines[i], out name))
                {
                    currentSection = name;
                    if (SameName(name, section))
                    {
                        insertAt = i + 1;
                    }
                }
                else if (SameName(currentSection, section) && lines[i].Trim().Length > 0)
                {
                    if (IsEntry(lines[i], out name, out oldValue) && SameName(name, key))
                    {
                        lines[i] = key + "=" + value;
                        File.WriteAllLines(path, lines);
                        return;
                    }

                    insertAt = i + 1;
                }
            }

            if (insertAt < 0)
            {
                lines.Add("[" + section + "]");
                insertAt = lines.Count;
            }

            lines.Insert(insertAt, key + "=" + value);
            File.WriteAllLines(path, lines);
        }

        private static bool IsSection(string line, out string name)
        {
            string trimmed = line.Trim();
            bool isSection = trimmed.StartsWith("[") && trimmed.EndsWith("]");
            name = isSection ? trimmed.Substring(1, trimmed.Length - 2).Trim() : null;
            return isSection;
        }

        private static bool IsEntry(string line, out string name, out string value)
        {
            int equals = line.IndexOf('=');
            name = equals > 0 ? line.Substring(0, equals).Trim() : null;
            value = equals > 0 ? line.Substring(equals + 1).Trim() : null;
            return equals > 0;
        }

        private static bool SameName(string first, string second)
        {
            return first != null && string.Equals(first, second, StringComparison.OrdinalIgnoreCase);
        }
    }
}
