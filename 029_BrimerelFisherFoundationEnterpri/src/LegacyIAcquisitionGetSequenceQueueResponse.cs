/*
 * Data contract returning the queued sequence ids; its deserialization callback swaps a null list
 * for an empty one, so readers can enumerate without a null check.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BrimerelFisher.Foundation.Enterprise.Client
{
    [DataContract]
    internal class LegacyIAcquisitionGetSequenceQueueResponse
    {
        [DataMember]
        public List<Guid> SequenceIds { get; set; }

        public LegacyIAcquisitionGetSequenceQueueResponse(List<Guid> sequenceIds)
        {
            // A null argument is kept as null here.
            SequenceIds = sequenceIds;
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            Initialize();
        }

        private void Initialize()
        {
            if (SequenceIds == null)
            {
                SequenceIds = new List<Guid>();
            }
        }
    }
}
