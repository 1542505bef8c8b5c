using System;

namespace BrimerelFisher.Foundation.Multiplexing
{
    /// <summary>
    /// Samples of one sequence, as a delete specifier file carries them.
    /// </summary>
    [Serializable]
    public class SampleSet
    {
        public SampleSet(Guid sequenceId, Guid[] sampleIds)
        {
            SequenceId = sequenceId;
            SampleIds = sampleIds;
        }

        public Guid SequenceId { get; private set; }

        public Guid[] SampleIds { get; private set; }
    }
}
