/*
 * Holds the ID of the sequence a user asked to delete, for delete-sequence subscribers.
 */
using System;

namespace BrimerelFisher.Foundation.Multiplexing {
public class UserDeleteSequenceArgs : EventArgs {

    public UserDeleteSequenceArgs(Guid sequenceId) {
        SequenceId = sequenceId;
    }

    public Guid SequenceId { get; set; }
}
}
