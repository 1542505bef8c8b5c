using System;
using System.Threading;
using System.Windows.Forms;

namespace BrimerelFisher.Foundation.Auditing.CommonUtil
{
    /// <summary>
    /// Handles the exceptions that reach a program's UI thread unhandled: logs them and asks the
    /// user whether to go on or to quit.
    /// </summary>
    public class CustomExceptionHandler
    {
        public void OnThreadException(object sender, ThreadExceptionEventArgs t)
        {
            CommonUtils.WriteToLogFile(Application.ProductName, t.Exception.ToString());
            DialogResult result = MessageBox.Show("An application error occurred:" + Environment.NewLine + Environment.NewLine
                + t.Exception.Message + Environment.NewLine + Environment.NewLine + "Abort quits the program.",
                Application.ProductName, MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Stop);
            if (result == DialogResult.Abort)
            {
                Application.Exit();
            }
        }
    }
}
