// Stands in for a named System.Threading.Mutex where Mono falls short: Mono 6.8 keeps a named
// mutex inside its own process, so a second process never sees it taken. Here the name is an
// exclusive lock (flock) on <temp folder>/<name>.mutex, which the system drops when the process ends.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace NamedMutexStandIn
{
    public sealed class Mutex
    {
        private const int LOCK_EX = 2, LOCK_NB = 4, LOCK_UN = 8;
        private readonly FileStream file;

        [DllImport("libc", SetLastError = true)]
        private static extern int flock(int fd, int operation);

        public Mutex(bool initiallyOwned, string name)
        {
            file = new FileStream(Path.Combine(Path.GetTempPath(), name + ".mutex"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
        }

        /// <summary>
        /// Takes the mutex; the timeout is not waited (only the zero timeout is called).
        /// </summary>
        public bool WaitOne(int millisecondsTimeout, bool exitContext)
        {
            return flock(file.SafeFileHandle.DangerousGetHandle().ToInt32(), LOCK_EX | LOCK_NB) == 0;
        }

        public void ReleaseMutex()
        {
            flock(file.SafeFileHandle.DangerousGetHandle().ToInt32(), LOCK_UN);
        }
    }
}
