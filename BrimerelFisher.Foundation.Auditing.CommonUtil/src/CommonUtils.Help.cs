using System.IO;

namespace BrimerelFisher.Foundation.Auditing.CommonUtil
{
    public static partial class CommonUtils
    {
        /// <summary>
        /// The help file of the auditing programs, in the Help folder of the installation.
        /// </summary>
        public static string GetPlatformHelpFilePath
        {
            get { return Path.Combine(Path.Combine(GetPlatformPath, "Help"), "Auditing.chm"); }
        }
    }
}
