/*
 * Event arguments naming the sequence that changed, kept apart from the active sequence id
 * inherited from GeneralActiveStateArgs, so the two may differ.
 */
using System;
using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.Foundation.Enterprise.Client.EventTransferObjects
{
    public class SequenceChangedEventArgs : GeneralActiveStateArgs
    {
        public Guid AffectedSequenceId { get; private set; }
        
        public SequenceChangedEventArgs(DateTime eventTime,
            RunState activeRunState,
            Guid activeSequenceId,
            Guid activeSampleId,
            Guid affectedSequenceId)
            : base(eventTime, activeRunState, activeSequenceId, activeSampleId)
        {
            AffectedSequenceId = affectedSequenceId;
        }
    }
}
