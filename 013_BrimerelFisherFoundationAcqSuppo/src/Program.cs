using System;
using System.Windows.Forms;

namespace BrimerelFisher.Foundation.AcqSupportTray
{
    /// <summary>
    /// The start of the acquisition support tray.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Runs the tray's main form, again each time it closes asking for a restart (the device
        /// configuration changed, or the acquisition service stopped).
        /// </summary>
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            bool restart;
            do
            {
                using (var formMain = new FormMain())
                {
                    Application.Run(formMain);
                    restart = formMain.RestartApplication;
                }
            }
            while (restart);
        }
    }
}
