/*
 * Forwards severity-tagged trace messages to the queue manager's ClientMessage.Trace under a fixed
 * product name, but only while ConfigInfo.EnableAcqSvcTracing is set.
 */
using BrimerelFisher.Foundation.Configuration;
using BrimerelFisher.Foundation.QueueManager;
using System;
using System.Diagnostics;

namespace BrimerelFisher.Foundation.Acquisition
{
    public sealed class Tracing
    {
        public enum Severity
        {
            Fatal = 1,
            Error = 2,
            Warning = 3,
            Info = 4,
            /// <summary>
            /// Aliases share the numeric value, so Information, Informational and Normal trace
            /// exactly like Info.
            /// </summary>
            Information = Info,
            Informational = Info,
            Normal = Info,
            // More detail than Info: a listener's Info threshold leaves these out.
            Verbose = 5,
            Debug = Verbose,
            DebugInfo = Verbose,
            Trace = Verbose
        }

        const string ProductName = "Foundation Acquisition";

        /// <summary>
        /// The private constructor blocks instantiation; callers use only the static WriteLine
        /// overloads.
        /// </summary>
        private Tracing()
        {
        }

        public static void WriteLine(Severity severity, string methodName, string message)
        {
            // With no group given, Guid.Empty is sent as the identifier.
            WriteLine(severity, Guid.Empty, methodName, message);
        }

        /// <summary>
        /// The group identifies the message (its identifier in the trace sent).
        /// </summary>
        public static void WriteLine(Severity severity, Guid group, string methodName, string message)
        {
            if (ConfigInfo.EnableAcqSvcTracing)
            {
                try
                {
                    // Severity is cast by its number, so Debug (5) reaches the queue manager as
                    // TraceLevel 5.
                    ClientMessage.Trace(default(MsgPriority), (QueueManager.TraceLevel)severity, 0, group, ProductName, methodName, message, true);
                } 
                // ReSharper disable once EmptyGeneralCatchClause
                catch (Exception) { }
            }
        }
    }
}
