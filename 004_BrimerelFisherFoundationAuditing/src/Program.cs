/*
 * Starts the CRC validation form only when the Mutex object named "CRCValidation" can be taken at
 * once. Otherwise it warns that two instances cannot run and exits without showing the form.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.Threading;
using BrimerelFisher.Foundation.Auditing.CRCValidation.Properties;

namespace BrimerelFisher.Foundation.Auditing.CRCValidation
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            using (NamedMutexStandIn.Mutex single_process = new NamedMutexStandIn.Mutex(false, "CRCValidation"))
            {
                // A zero timeout makes WaitOne return immediately instead of blocking.
                if (single_process.WaitOne(0, false))
                {
                    try
                    {
                        Application.EnableVisualStyles();
                        Application.SetCompatibleTextRenderingDefault(false);
                        Application.Run(new FormCrcValidation());
                    }
                    finally
                    {
                        // The release sits in finally so it happens even if the form's message
                        // loop throws, and it runs before the using block disposes the object.
                        single_process.ReleaseMutex();
                    }
                }
                else
                {
                    MessageBox.Show(Convert.ToString("You cannot have two instance of this application running.", Thread.CurrentThread.CurrentCulture), Convert.ToString("CRCValidation", Thread.CurrentThread.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, (MessageBoxOptions)0);
                    Application.Exit();
                }
            }
        }
    }
}
