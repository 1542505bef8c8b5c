/*
 * Carries the ID of a finished sample to sample-completion subscribers, exactly as the service
 * callback delivered it.
 */
using System;

namespace BrimerelFisher.Foundation.Multiplexing
{
    public class SampleCompletionEventArgs : EventArgs
    {
        public SampleCompletionEventArgs(Guid sampleId)
        {
            SampleId = sampleId;
        }

        //
        // Sample completion event arguments
        //
        public Guid SampleId { get; set; }
    }
}
