using System;

namespace BrimerelFisher.Foundation.Multiplexing
{
    /// <summary>
    /// The instrument manager's answer to the request of a session.
    /// </summary>
    public class MuxResponseArgs : EventArgs
    {
        public MuxResponseArgs(DateTime time, Guid sessionId, bool returnValue)
        {
            Time = time;
            SessionId = sessionId;
            ReturnValue = returnValue;
        }

        public DateTime Time { get; private set; }

        public Guid SessionId { get; private set; }

        public bool ReturnValue { get; private set; }
    }
}
