/*
 * Starts the audit viewer: it turns on visual styles, sends unhandled exceptions on the UI thread
 * to a CustomExceptionHandler, then runs the main form with the command-line arguments.
 */
using System;
using System.Windows.Forms;
using BrimerelFisher.Foundation.Auditing.CommonUtil;

namespace BrimerelFisher.Foundation.Auditing.AuditViewer
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] Args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // The handler is attached before Application.Run, so exceptions raised in the message
            // loop reach it.
            CustomExceptionHandler cehHandler = new CustomExceptionHandler();
            Application.ThreadException += new System.Threading.ThreadExceptionEventHandler
                                                            (cehHandler.OnThreadException);
            Application.Run(new AuditViewerForm(Args));
        }
    }
}
