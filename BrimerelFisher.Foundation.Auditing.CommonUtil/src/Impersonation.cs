// Stands in for Windows impersonation and process tokens (advapi32/kernel32), which this host
// does not have: a client's "token" is its process id, and impersonation is never taken, so the
// service works under its own identity.
using System;
using System.Diagnostics;

namespace BrimerelFisher.Foundation.Auditing.CommonUtil
{
    /// <summary>
    /// Runs work under a client's identity. This host has no impersonation: the calls report
    /// that none was taken, and the work goes on under the service's own account.
    /// </summary>
    public class ImpersonateObject
    {
        public bool StartImpersonate(int processId)
        {
            return false;
        }

        public bool ImpersonateByProcessToken(ref string instanceName)
        {
            return false;
        }

        public void RevertToSelf()
        {
        }
    }

    /// <summary>
    /// A client process and its token, keyed by the client's instance name.
    /// </summary>
    [Serializable]
    public class ProcessToken
    {
        public string PInstanceName { get; set; }

        public IntPtr GetTokenHandle { get; set; }

        /// <summary>
        /// True once the client process is gone.
        /// </summary>
        public bool ProcessClosed()
        {
            try
            {
                return GetTokenHandle == IntPtr.Zero || Process.GetProcessById(GetTokenHandle.ToInt32()).HasExited;
            }
            catch (ArgumentException)
            {
                return true;
            }
        }
    }

    public static partial class SafeNativeMethods
    {
        /// <summary>
        /// A handle to a running process (its id here), or zero when there is no such process.
        /// </summary>
        public static IntPtr OpenProcessHandle(int processId)
        {
            try
            {
                return Process.GetProcessById(processId).HasExited ? IntPtr.Zero : new IntPtr(processId);
            }
            catch (ArgumentException)
            {
                return IntPtr.Zero;
            }
        }

        public static IntPtr RetrieveClientTokenHandle(IntPtr processHandle)
        {
            return processHandle;
        }

        public static void UndoImpersonation()
        {
        }
    }
}
