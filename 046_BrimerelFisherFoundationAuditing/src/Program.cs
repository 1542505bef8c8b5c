using System;
using System.Windows.Forms;
using System.Diagnostics;
using MonoProcessStandIn;

namespace BrimerelFisher.Foundation.Auditing.TrayAutoLogoffDaemon
{
  static class Program
  {
    [STAThread]
    static void Main()
    {

      Process[] procList = MonoProcess.GetProcessesByName("TrayAutoLogoffDaemon");
      if (procList!=null && !(procList.Length >= 2))
      {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);

        using (var pi = new ProcessIcon())
        {
          pi.Display();

          // Make sure the application runs!
          Application.Run();
        }
      }
    }
  }
}
