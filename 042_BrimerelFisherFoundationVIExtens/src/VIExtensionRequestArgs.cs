/*
 * Adds a command signature to the event time and session id kept by the base arguments.
 */
using System;

namespace BrimerelFisher.Foundation.VIExtension
{
    /// <summary>
    /// VIExtensionRequestArgs provides request information
    /// </summary>
    public sealed class VIExtensionRequestArgs : VIExtensionBaseArgs
    {
        /// <summary>
        /// The first two arguments pass straight to the base constructor; the command is stored as
        /// given.
        /// </summary>
        public VIExtensionRequestArgs(DateTime eventTime, Guid sessionId, CommandSignature command) : base(eventTime, sessionId)
        {
            Command = command;
        }

        /// <summary>
        /// Command 
        /// </summary>
        public CommandSignature Command
        {
            get;
            set;
        }
    }
}
