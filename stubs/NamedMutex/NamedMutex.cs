// Stands in for a named System.Threading.Mutex where Mono falls short: Mono 6.8 keeps a named
// mutex inside its own process, so a second process never sees it taken. Here the name is an
// exclusive lock (flock) on <temp folder>/<name>.mutex, which every process of the machine sees,
// a second opening in the same process included, and which the system drops when the process ends.
// Only the members the programs call.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace NamedMutexStandIn
{
    public sealed class Mutex : IDisposable
    {
        private const int LOCK_EX = 2, LOCK_NB = 4, LOCK_UN = 8;
        private readonly FileStream file;

        [DllImport("libc", SetLastError = true)]
        private static extern int flock(int fd, int operation);

        public Mutex(bool initiallyOwned, string name)
        {
            file = new FileStream(Path.Combine(Path.GetTempPath(), name + ".mutex"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
            if (initiallyOwned)
            {
                WaitOne(Timeout.Infinite, false);
            }
        }

        private int Handle
        {
            get { return file.SafeFileHandle.DangerousGetHandle().ToInt32(); }
        }

        /// <summary>
        /// Takes the mutex, waiting up to the timeout (milliseconds, -1 for ever); false when
        /// another holder keeps it all that time.
        /// </summary>
        public bool WaitOne(int millisecondsTimeout, bool exitContext)
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(millisecondsTimeout);
            while (flock(Handle, LOCK_EX | LOCK_NB) != 0)
            {
                if (millisecondsTimeout != Timeout.Infinite && DateTime.UtcNow >= end)
                {
                    return false;
                }
                Thread.Sleep(50);
            }
            return true;
        }

        public void ReleaseMutex()
        {
            flock(Handle, LOCK_UN);
        }

        public void Dispose()
        {
            file.Dispose();
        }

        public void Close()
        {
            Dispose();
        }
    }
}
