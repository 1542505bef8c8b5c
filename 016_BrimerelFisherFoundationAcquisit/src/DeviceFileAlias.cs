/*
 * Gives each device a generated alias path for the file it is currently handling. The alias is
 * reused while the same original file is asked for, and replaced when a different file arrives for
 * that device.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace BrimerelFisher.Foundation.AcquisitionService
{
    class DeviceFileAlias
    {
        private readonly Dictionary<string, Dictionary<string, string>> _lookup = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>
        /// Keeps the directory and extension but swaps the name for a new GUID, so
        /// "C:\data\run1.raw" becomes "C:\data\&lt;guid&gt;.raw"; each call yields a different
        /// name.
        /// </summary>
        private static string GetAlias(string originalFile)
        {
            return Path.Combine(Path.GetDirectoryName(originalFile), Guid.NewGuid().ToString() + Path.GetExtension(originalFile));
        }

        public string GetAlias(string deviceName, string originalFile)
        {
            string result;
            if (_lookup.ContainsKey(deviceName))
            {
                if (_lookup[deviceName].ContainsKey(originalFile))
                {
                    result = _lookup[deviceName][originalFile];
                }
                else
                {
                    Dictionary<string, string> dict = _lookup[deviceName];
                    // Dropping the earlier entry means a later request for that earlier file gets
                    // a fresh alias, not its old one.
                    dict.Clear(); //only one at a time
                    result = GetAlias(originalFile);
                    dict.Add(originalFile, result);
                }
            }
            else
            {
                result = GetAlias(originalFile);
                var dict = new Dictionary<string, string> { { originalFile, result } };
                _lookup.Add(deviceName, dict);
            }

            return result;
        }
    }
}
