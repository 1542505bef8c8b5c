/*
 * Base event arguments holding only the time an event occurred, fixed at construction.
 */
using System;

namespace BrimerelFisher.Foundation.Enterprise.Client.EventTransferObjects
{
    public class EventTimeArgs : EventArgs
    {
        public DateTime EventTime { get; private set; }

        public EventTimeArgs(DateTime eventTime)
        {
            EventTime = eventTime;
        }
    }
}
