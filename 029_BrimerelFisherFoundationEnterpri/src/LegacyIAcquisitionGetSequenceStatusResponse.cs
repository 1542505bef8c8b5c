/*
 * Data contract wrapping a single SequenceStatus as the reply to a sequence-status request, set
 * through its constructor.
 */
using System.Runtime.Serialization;
using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.Foundation.Enterprise.Client
{
    [DataContract]
    internal class LegacyIAcquisitionGetSequenceStatusResponse
    {
        [DataMember]
        public SequenceStatus Status { get; set; }

        public LegacyIAcquisitionGetSequenceStatusResponse(SequenceStatus status)
        {
            Status = status;
        }
    }
}
