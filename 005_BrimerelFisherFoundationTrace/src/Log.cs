using BrimerelFisher.Foundation.Configuration;
using BrimerelFisher.Foundation.QueueManager;
using System;
using System.Diagnostics;

namespace BrimerelFisher.Foundation.Trace
{
    public sealed class Log
    {
        public enum Severity
        {
            Fatal = 1,
            Error = 2,
            Warning = 3,
            Info = 4
        }

        const string ProductName = "Foundation Acquisition";

        /// <summary>
        /// Private constructor; only static members are used.
        /// </summary>
        private Log()
        {
        }

        public static void WriteLine(Severity severity, string methodName, string message)
        {
            // Nothing is sent when tracing is disabled in the configuration.
            if (ConfigInfo.EnableAcqSvcTracing)
            {
                try
                {
                    // Any exception from sending is swallowed, so a tracing call never fails the
                    // caller; a lost trace message is not reported.
                    ClientMessage.Trace(default(MsgPriority), severity, 0, Guid.Empty, ProductName, methodName, message, true);
                } 
                // ReSharper disable once EmptyGeneralCatchClause
                catch (Exception) { }
            }
        }
    }
}
