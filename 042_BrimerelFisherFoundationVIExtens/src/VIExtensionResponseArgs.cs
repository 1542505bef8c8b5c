/*
 * Adds a response payload to the event time and session id kept by the base arguments.
 */
using System;

namespace BrimerelFisher.Foundation.VIExtension
{
    /// <summary>
    /// VIExtensionResponseArgs provides response information
    /// </summary>
    public sealed class VIExtensionResponseArgs : VIExtensionBaseArgs
    {
        /// <summary>
        /// The response is typed as object, so any value, null included, is kept as given and
        /// readers must cast it.
        /// </summary>
        public VIExtensionResponseArgs(DateTime eventTime, Guid sessionId, object response) : base(eventTime, sessionId)
        {
            Response = response;
        }

        /// <summary>
        /// response information
        /// </summary>
        public object Response
        {
            get;
            set;
        }
    }
}
