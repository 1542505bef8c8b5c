using System;
using System.Runtime.InteropServices;
using BrimerelFisher.Foundation.Auditing.AutoLogoffRemotableObject;
using BrimerelFisher.Foundation.NativeMethods.Win32;

namespace BrimerelFisher.Foundation.Auditing.TrayAutoLogoffDaemon
{
  public class AutoLogoffImplementation : MarshalByRefObject, IAutoLogoffRemotableObject
  {
    private struct Lastinputinfo
    {

      [MarshalAs(UnmanagedType.U4)]
      public Int32 cbSize;
      [MarshalAs(UnmanagedType.U4)]
      public Int32 dwTime;
      private static readonly int SizeOf = Marshal.SizeOf(typeof(Lastinputinfo));
    }

    [DllImport("user32.dll", 
      EntryPoint = "GetLastInputInfo")]
    static extern bool GetLastInputInfo(ref Lastinputinfo plii);

    public int GetLastInputTime() // client calls this function 
    {
      int idleTime = 0;

      Lastinputinfo plii = new Lastinputinfo();
      plii.cbSize = Marshal.SizeOf(plii);
      plii.dwTime = 0;
      int envTickCount = Environment.TickCount;

      if (GetLastInputInfo(ref plii))
      {
        idleTime = envTickCount - plii.dwTime;
      }

      return ((idleTime > 0) ? (idleTime/1000) : idleTime);
      
    }

    public void LogoffSession(int flag) // client calls this function 
    {
      TerminalServerManager.LogoffSession();
    }
  }
}
