using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace BrimerelFisher.Foundation.Auditing.CommonUtil
{
    /// <summary>
    /// An INI file in memory: "[section]" lines, each followed by its "key=value" lines, kept in file
    /// order. Section and key names are matched without regard to case.
    /// </summary>
    public class IniFileHandler
    {
        private readonly List<string> sectionNames = new List<string>();
        private readonly Dictionary<string, List<KeyValuePair<string, string>>> sections =
            new Dictionary<string, List<KeyValuePair<string, string>>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Reads a file; null when it cannot be read.
        /// </summary>
        public static IniFileHandler ReadIni(string path)
        {
            string[] lines;
            try
            {
                lines = File.ReadAllLines(path);
            }
            catch (IOException)
            {
                return null;
            }
            catch (UnauthorizedAccessException)
            {
                return null;
            }
            var handler = new IniFileHandler();
            string section = null;
            foreach (string raw in lines)
            {
                string line = raw.Trim();
                int equals = line.IndexOf('=');
                if (line.StartsWith("[", StringComparison.Ordinal) && line.EndsWith("]", StringComparison.Ordinal))
                {
                    section = line.Substring(1, line.Length - 2).Trim();
                    handler.WriteSection(section);
                }
                else if (section != null && equals > 0 && !line.StartsWith(";", StringComparison.Ordinal))
                {
                    handler.AddValue(section, line.Substring(0, equals).Trim(), line.Substring(equals + 1).Trim());
                }
            }
            return handler;
        }

        /// <summary>
        /// Writes the handler's sections to a file, creating its folder.
        /// </summary>
        public static void WriteIni(IniFileHandler handler, string path)
        {
            var text = new StringBuilder();
            foreach (string section in handler.sectionNames)
            {
                text.Append('[').Append(section).Append(']').AppendLine();
                foreach (KeyValuePair<string, string> entry in handler.sections[section])
                {
                    text.Append(entry.Key).Append('=').Append(entry.Value).AppendLine();
                }
                text.AppendLine();
            }
            string folder = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(folder);
            File.WriteAllText(path, text.ToString());
        }

        /// <summary>
        /// Adds a section (empty) unless the handler has it.
        /// </summary>
        public void WriteSection(string section)
        {
            if (!sections.ContainsKey(section))
            {
                sectionNames.Add(section);
                sections.Add(section, new List<KeyValuePair<string, string>>());
            }
        }

        /// <summary>
        /// Sets a key of a section, adding either when absent.
        /// </summary>
        public void AddValue(string section, string key, string value)
        {
            WriteSection(section);
            List<KeyValuePair<string, string>> entries = sections[section];
            int index = entries.FindIndex(entry => string.Equals(entry.Key, key, StringComparison.OrdinalIgnoreCase));
            var pair = new KeyValuePair<string, string>(key, value ?? string.Empty);
            if (index < 0)
            {
                entries.Add(pair);
            }
            else
            {
                entries[index] = pair;
            }
        }

        /// <summary>
        /// The value of a key, or null when the section or key is absent.
        /// </summary>
        public string GetValue(string section, string key)
        {
            List<KeyValuePair<string, string>> entries;
            if (sections.TryGetValue(section, out entries))
            {
                foreach (KeyValuePair<string, string> entry in entries)
                {
                    if (string.Equals(entry.Key, key, StringComparison.OrdinalIgnoreCase))
                    {
                        return entry.Value;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The keys of a section in file order; empty when the section is absent.
        /// </summary>
        public List<string> GetKeys(string section)
        {
            List<KeyValuePair<string, string>> entries;
            return sections.TryGetValue(section, out entries) ? entries.ConvertAll(entry => entry.Key) : new List<string>();
        }

        /// <summary>
        /// The section names in file order.
        /// </summary>
        public List<string> GetSections()
        {
            return new List<string>(sectionNames);
        }
    }
}
