using System;
using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.Foundation.AcquisitionService
{
    /// <summary>
    /// Pairs a queued MUX sequence id with the submission it was built from.
    /// </summary>
    class ActiveMuxSequence
    {
        /// <summary>
        /// Gets the sequence ID of the queued sequence (MUX sequence).
        /// </summary> 
        public Guid SequenceId { get; set; }

        /// <summary>
        /// Gets the original submission that was used to create the sequence.
        /// </summary> 
        public Submission OriginalSubmission { get; set; }

        public ActiveMuxSequence(Guid sequenceId, Submission originalSubmission)
        {
            SequenceId = sequenceId;
            OriginalSubmission = originalSubmission;

        }
    }
}
