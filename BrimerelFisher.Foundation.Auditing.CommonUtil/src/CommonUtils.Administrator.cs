using System.Security.Principal;

namespace BrimerelFisher.Foundation.Auditing.CommonUtil
{
    public static partial class CommonUtils
    {
        /// <summary>
        /// Whether the user running the program is an administrator of this machine (on Mono: root).
        /// </summary>
        public static bool IsAdministrator
        {
            get { return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator); }
        }
    }
}
