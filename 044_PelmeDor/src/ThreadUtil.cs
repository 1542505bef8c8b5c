/*
 * Provides helpers that start and stop threads and report the outcome as a bool instead of
 * throwing. Shutdown first waits up to ThreadStopTimeOut milliseconds (10 seconds) for the thread
 * to end on its own, then falls back to Thread.Abort.
 */
using System;
using System.Linq;
using System.Threading;
using System.Diagnostics;

namespace PelmeDor
{
    class ThreadUtil
    {
        static int ThreadStopTimeOut = 10000;

        public static bool StartThread(Thread thread)
        {
            try
            {
                // Any exception from Start, such as starting a thread twice, makes the method
                // return false.
                thread.Start();
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        public static bool ShutdownThread(Thread thread)
        {
            try
            {
                // Join returns false when the timeout elapses, and control then falls through to
                // the abort path, as it does when Join throws.
                if (thread.Join(ThreadStopTimeOut) == true)
                {
                    //  thread terminated properly
                    return true;
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.ToString());
            }
            Trace.WriteLine("Thread failed to be shut down! Aborting it!");
            try
            {
                thread.Abort();
                Trace.WriteLine("Thread aborted!");
                // True here means Abort was issued, not that the thread has finished running.
                return true;
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.ToString());
            }
            return false;
        }
    }
}
