using System;

namespace BrimerelFisher.Foundation.Multiplexing
{
    /// <summary>
    /// One queue event and its arguments, in the order of the matching IMuxCallback notification.
    /// </summary>
    public class AcquisitionServiceEventArgs : EventArgs
    {
        public AcquisitionServiceEventArgs(AcquisitionServiceEvent acquisitionServiceType, object[] parameters)
        {
            AcquisitionServiceType = acquisitionServiceType;
            Parameters = parameters;
        }

        public AcquisitionServiceEvent AcquisitionServiceType { get; private set; }

        public object[] Parameters { get; private set; }
    }
}
