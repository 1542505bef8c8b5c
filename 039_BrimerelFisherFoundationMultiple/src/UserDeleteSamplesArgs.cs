/*
 * Holds the sequence ID and the sample IDs a user asked to delete. The array reference is stored
 * as given, not copied.
 */
using System;

namespace BrimerelFisher.Foundation.Multiplexing {
public class UserDeleteSamplesArgs : EventArgs {

    public UserDeleteSamplesArgs(Guid sequenceId, Guid[] sampleIds) {
        SequenceId = sequenceId;
        SampleIds = sampleIds;
    }

    public Guid SequenceId { get; set; }
    public Guid[] SampleIds { get; set; }
}
}
