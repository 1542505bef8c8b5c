// Stands in for a named System.Threading.Mutex, which Mono keeps inside one process: the name is a
// file in the temp folder ("<name>.mutex"), held by a record lock that every process of the machine
// sees and that ends with the process. Only the members the programs call.
using System;
using System.IO;
using System.Threading;

namespace NamedMutexStandIn
{
    public sealed class Mutex : IDisposable
    {
        private readonly FileStream file;

        public Mutex(bool initiallyOwned, string name)
        {
            file = new FileStream(Path.Combine(Path.GetTempPath(), name + ".mutex"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
            if (initiallyOwned)
            {
                WaitOne(Timeout.Infinite, false);
            }
        }

        /// <summary>
        /// Takes the mutex, waiting up to the timeout (milliseconds, -1 for ever); false when
        /// another process holds it all that time.
        /// </summary>
        public bool WaitOne(int millisecondsTimeout, bool exitContext)
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(millisecondsTimeout);
            while (true)
            {
                try
                {
                    file.Lock(0, 1);
                    return true;
                }
                catch (IOException)
                {
                    if (millisecondsTimeout != Timeout.Infinite && DateTime.UtcNow >= end)
                    {
                        return false;
                    }
                    Thread.Sleep(50);
                }
            }
        }

        public void ReleaseMutex()
        {
            file.Unlock(0, 1);
        }

        public void Dispose()
        {
            file.Dispose();
        }
    }
}
