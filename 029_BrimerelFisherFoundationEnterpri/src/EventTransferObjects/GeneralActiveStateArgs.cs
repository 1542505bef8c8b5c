/*
 * Extends EventTimeArgs with the active run state and the active sequence and sample ids at the
 * moment of an event. Several event-argument types here derive from it and pass these values
 * through its constructor.
 */
using System;
using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.Foundation.Enterprise.Client.EventTransferObjects
{
    public class GeneralActiveStateArgs : EventTimeArgs
    {
        public RunState ActiveRunState { get; private set; }
        public Guid ActiveSequenceId { get; private set; }
        public Guid ActiveSampleId { get; private set; }

        public GeneralActiveStateArgs(DateTime eventTime, RunState activeRunState, Guid activeSequenceId, Guid activeSampleId) : base(eventTime)
        {
            ActiveRunState = activeRunState;
            ActiveSequenceId = activeSequenceId;
            ActiveSampleId = activeSampleId;
        }
    }
}
