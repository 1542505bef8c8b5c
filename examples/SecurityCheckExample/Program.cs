// An application's part in the security check (021 SecurityCheck): for each menu id on the command
// line it asks whether the feature is forbidden or hidden, then whether it may run (showing the
// password, supervisor or signature dialogs the rules ask for), and lists who signed.
using System;
using System.Windows.Forms;
using BrimerelFisher.Foundation.Auditing.FinSSClientLibrary;

namespace SecurityCheckExample
{
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            var security = new SecurityCheck("SecurityCheckExample");
            Console.WriteLine("LogAllEvents flag set: " + security.IsGlobalFlagSet("LogAllEvents"));
            foreach (object path in security.WorkbookPaths())
            {
                Console.WriteLine("Workbook path: " + path);
            }
            foreach (string arg in args)
            {
                uint id = uint.Parse(arg);
                Console.WriteLine("{0}: forbidden {1}, hidden {2}", id, security.IsForbidden(id, 0), security.IsControlHidden(id, 0));
                Console.WriteLine("{0}: allowed {1}", id, security.IsAllowed(id, 0, "Example feature " + id, string.Empty, true));
                string logOnName = null, fullName = null, comment = null, time = null;
                for (int i = 0; security.SignatureRecord(i, ref logOnName, ref fullName, ref comment, ref time); i++)
                {
                    Console.WriteLine("  signed by {0} ({1}) at {2}: {3}", logOnName, fullName, time, comment);
                }
            }
            security.LogSystemEvent("SecurityCheckExample", "Example finished", "OK", string.Empty);
        }
    }
}
