using System;
using Microsoft.Win32;

namespace BrimerelFisher.Foundation.Win32
{
    /// <summary>
    /// Copies registry trees: a key's values and all its subkeys.
    /// </summary>
    public static class RegistryUtility
    {
        /// <summary>
        /// Copies the tree at srcPath under srcHive to dstPath under dstHive, creating the
        /// destination. Returns false when the source is missing or the copy fails.
        /// </summary>
        public static bool CopySubKeyTree(RegistryKey srcHive, string srcPath, RegistryKey dstHive, string dstPath, bool overwrite)
        {
            try
            {
                using (RegistryKey src = srcHive.OpenSubKey(srcPath))
                {
                    if (src == null)
                    {
                        return false;
                    }
                    using (RegistryKey dst = dstHive.CreateSubKey(dstPath))
                    {
                        return CopyTree(src, dst, overwrite);
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Copies the values and subkeys of src into dst. Without overwrite, values that dst
        /// already holds are kept. Returns false when either key is null or the copy fails.
        /// </summary>
        public static bool CopyTree(RegistryKey src, RegistryKey dst, bool overwrite)
        {
            if (src == null || dst == null)
            {
                return false;
            }
            try
            {
                foreach (string name in src.GetValueNames())
                {
                    if (overwrite || dst.GetValue(name) == null)
                    {
                        dst.SetValue(name, src.GetValue(name, null, RegistryValueOptions.DoNotExpandEnvironmentNames), src.GetValueKind(name));
                    }
                }
                foreach (string subKeyName in src.GetSubKeyNames())
                {
                    using (RegistryKey srcSub = src.OpenSubKey(subKeyName))
                    using (RegistryKey dstSub = dst.CreateSubKey(subKeyName))
                    {
                        if (!CopyTree(srcSub, dstSub, overwrite))
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
