using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Microsoft.Win32;

namespace BrimerelFisher.Foundation.Auditing.CommonUtil
{
    public static partial class CommonUtils
    {
        private const string XcaliburGlobalKeyPath = @"SOFTWARE\Daltelix\Xcalibur\Global";

        /// <summary>
        /// The folder of the security settings (xcal.outi and the applications' .ini files):
        /// system\security under the "Xcalibur Path" of HKLM\SOFTWARE\Daltelix\Xcalibur\Global,
        /// or under the installation folder when that value is absent.
        /// </summary>
        public static string GetXcaliburIniFilesPath
        {
            get
            {
                string root = null;
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(XcaliburGlobalKeyPath))
                {
                    if (key != null)
                    {
                        root = key.GetValue("Xcalibur Path") as string;
                    }
                }
                return Path.Combine(string.IsNullOrEmpty(root) ? GetPlatformPath : root, "system", "security");
            }
        }
    }

    public static partial class SafeNativeMethods
    {
        /// <summary>
        /// The file name of the running program's module, or null when the process has no entry
        /// assembly.
        /// </summary>
        public static StringBuilder RetrieveModuleName()
        {
            Assembly entry = Assembly.GetEntryAssembly();
            return entry == null ? null : new StringBuilder(Path.GetFileName(entry.Location));
        }
    }

    /// <summary>
    /// Reads a private profile (INI) file: "[section]" lines, then "key=value" lines whose value
    /// may be a comma-separated list. Section and key names are matched without regard to case.
    /// </summary>
    public class PrivateIni
    {
        private readonly Dictionary<string, List<KeyValuePair<string, string>>> sections =
            new Dictionary<string, List<KeyValuePair<string, string>>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The file to read; setting it reads the file.
        /// </summary>
        public string SetOutiName
        {
            set
            {
                sections.Clear();
                List<KeyValuePair<string, string>> current = null;
                foreach (string raw in File.Exists(value) ? File.ReadAllLines(value) : new string[0])
                {
                    string line = raw.Trim();
                    if (line.StartsWith("[", StringComparison.Ordinal) && line.EndsWith("]", StringComparison.Ordinal))
                    {
                        string name = line.Substring(1, line.Length - 2).Trim();
                        if (!sections.TryGetValue(name, out current))
                        {
                            current = new List<KeyValuePair<string, string>>();
                            sections.Add(name, current);
                        }
                    }
                    else if (current != null && line.IndexOf('=') > 0 && !line.StartsWith(";", StringComparison.Ordinal))
                    {
                        int equals = line.IndexOf('=');
                        current.Add(new KeyValuePair<string, string>(line.Substring(0, equals).Trim(), line.Substring(equals + 1).Trim()));
                    }
                }
            }
        }

        /// <summary>
        /// The section that ReadMultipleStrings reads.
        /// </summary>
        public string Section { get; set; }

        /// <summary>
        /// The key names of a section, in file order; false when the file has no such section.
        /// </summary>
        public bool GetSubKeyValueNames(string section, ref string[] names)
        {
            List<KeyValuePair<string, string>> entries;
            if (section == null || !sections.TryGetValue(section, out entries))
            {
                return false;
            }
            names = entries.ConvertAll(entry => entry.Key).ToArray();
            return true;
        }

        /// <summary>
        /// The comma-separated values of a key of the current Section; false when it is absent.
        /// </summary>
        public bool ReadMultipleStrings(string key, out ArrayList values)
        {
            values = new ArrayList();
            string value = GetValue(Section, key);
            if (value == null)
            {
                return false;
            }
            values.AddRange(value.Split(','));
            return true;
        }

        /// <summary>
        /// The value of a key, or null.
        /// </summary>
        public string GetValue(string section, string key)
        {
            List<KeyValuePair<string, string>> entries;
            if (section != null && sections.TryGetValue(section, out entries))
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
    }

    public static class INIWrapper
    {
        /// <summary>
        /// A value of an INI file, or an empty string when the file, section or key is absent.
        /// </summary>
        public static string GetINIValue(string path, string section, string key)
        {
            var ini = new PrivateIni { SetOutiName = path };
            return ini.GetValue(section, key) ?? string.Empty;
        }
    }
}
