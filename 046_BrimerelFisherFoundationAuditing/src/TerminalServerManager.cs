using System;
using System.Runtime.InteropServices;
using BrimerelFisher.Foundation.NativeMethods.Win32;

// This class shows how you could get various information about a ts session.
// It provides a method for logging off a session based on session id.

namespace BrimerelFisher.Foundation.Auditing.TrayAutoLogoffDaemon
{
  internal class TerminalServerManager
  {
    private enum TerminalServerConnectState

    {
      WtsActive,

    }

    // This structure is returned by the WTS_*		
    private struct TerminalServerSessionInfo
    {
      public readonly Int32 SessionID;
      [MarshalAs(UnmanagedType.LPStr)]private readonly String pWinStationName;
      public readonly TerminalServerConnectState State;
    }

    [DllImport("wtsapi32.dll", EntryPoint = "WTSOpenServer")]
    private static extern IntPtr WTSOpenServer([MarshalAs(UnmanagedType.LPStr)] String pServerName);
    [DllImport("wtsapi32.dll", EntryPoint = "WTSCloseServer")]
    private static extern void WTSCloseServer(IntPtr hServer);
    [DllImport("wtsapi32.dll", EntryPoint = "WTSEnumerateSessions")]
    private static extern int WTSEnumerateSessions(
      IntPtr hServer,
      [MarshalAs(UnmanagedType.U4)] Int32 reserved,
      [MarshalAs(UnmanagedType.U4)] Int32 version,
      ref IntPtr ppSessionInfo,
      [MarshalAs(UnmanagedType.U4)] ref Int32 pCount);
    [DllImport("wtsapi32.dll", EntryPoint = "WTSLogoffSession", SetLastError = true)]
    private static extern bool WTSLogoffSession(
      IntPtr hServer,
      Int32 sessionId,
      bool bWait);
    [DllImport("wtsapi32.dll", EntryPoint = "WTSFreeMemory")]
    private static extern void WTSFreeMemory(IntPtr pMemory);

    private static IntPtr OpenServer(String name)
    {
      return WTSOpenServer(name);
    }
    
    private static String RetrieveServerName()
    {
      String dcServerName;
      if (String.Compare(Environment.MachineName, Environment.UserDomainName, StringComparison.OrdinalIgnoreCase) == 0)
      {
        dcServerName = Environment.UserDomainName;
      }
      else
      {
        dcServerName = Environment.UserDomainName;
        dcServerName = NetApi32.GetDCNameAny(dcServerName);
      }
      return dcServerName;
    }

    private static void CloseServer(IntPtr serverHandle)
    {
      WTSCloseServer(serverHandle);
    }

    private static int GetActiveSessionId(string serverName)
    {
      Int32 activeSessionId = -1;
      IntPtr serverHandle = OpenServer(serverName);
      IntPtr currentSession = IntPtr.Zero;
      try
      {
        Int32 count = 0;
        Int32 retval = WTSEnumerateSessions(serverHandle, 0, 1, ref currentSession, ref count);

        Int32 dataSize = Marshal.SizeOf(typeof (TerminalServerSessionInfo));

        long current = currentSession.ToInt64();
        if (retval != 0)
        {
          int i = 0;
          while(i < count)
          {
            var si = (TerminalServerSessionInfo) Marshal.PtrToStructure((IntPtr) current, typeof (TerminalServerSessionInfo));
            current += dataSize;

            if (si.State == TerminalServerConnectState.WtsActive)
            {
              activeSessionId = si.SessionID;
              break;
            }

            i++;
          }

          WTSFreeMemory(currentSession);
        }
      }
      catch (Exception)
      {
      }
      finally
      {
        CloseServer(serverHandle);
      }

      return activeSessionId;
    }
    
    public static bool LogoffSession()
    {
      bool logoffSuccess = false;
      String serverName = RetrieveServerName();
      IntPtr serverHandle = IntPtr.Zero;
      try
      {
        serverHandle = OpenServer(serverName);
        Int32 activeSessionId = GetActiveSessionId(serverName);

        logoffSuccess = WTSLogoffSession(serverHandle, activeSessionId, true);
        if (!logoffSuccess)
        {
          // if domain server name does not work try machine name.
          CloseServer(serverHandle);
          serverName = Environment.MachineName;
          serverHandle = OpenServer(serverName);
          activeSessionId = GetActiveSessionId(serverName);
          logoffSuccess = WTSLogoffSession(serverHandle, activeSessionId, true);

        }
      }
      catch (Exception)
      {
      }
      finally
      {
        CloseServer(serverHandle);
      }
      return logoffSuccess;
    }
  }
}
