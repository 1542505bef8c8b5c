using System.Windows.Forms;

namespace BrimerelFisher.Foundation.Auditing.CommonUtil
{
    public static partial class CommonUtils
    {
        /// <summary>
        /// The product version of the running program.
        /// </summary>
        public static string GetProductVersion
        {
            get { return Application.ProductVersion; }
        }

        /// <summary>
        /// Shows the program's name and product version.
        /// </summary>
        public static void ShowAboutDialog(string applicationName)
        {
            MessageBox.Show(applicationName + "\nVersion " + GetProductVersion, "About " + applicationName, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }

    /// <summary>
    /// A yes/no setting as an integer (0, 1).
    /// </summary>
    public enum BooleanState
    {
        False,
        True
    }

    /// <summary>
    /// Per-user registry keys, by the value of the Configuration library's
    /// AuditingCurrentUserRegistryKey that they are cast to.
    /// </summary>
    public enum CurrentUserRegistryKey
    {
        /// <summary>
        /// The running program's own key (AuditingCurrentUserRegistryKey.CRCValidation).
        /// </summary>
        BaseKey = 4
    }
}
