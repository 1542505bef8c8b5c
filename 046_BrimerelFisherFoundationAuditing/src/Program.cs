using System;
using System.Windows.Forms;
using System.Diagnostics;

namespace BrimerelFisher.Foundation.Auditing.TrayAutoLogoffDaemon
{
  static class Program
  {
    [STAThread]
    static void Main()
    {

      Process[] procList = Process.GetProcessesByName("TrayAutoLogoffDaemon");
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
