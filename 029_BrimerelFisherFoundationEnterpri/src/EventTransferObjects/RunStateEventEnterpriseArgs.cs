/*
 * Adds a RunStateInfo, set once in the constructor, to the event time, run state and active
 * sequence and sample ids held by GeneralActiveStateArgs.
 */
using System;
using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.Foundation.Enterprise.Client.EventTransferObjects
{
    public class RunStateEventEnterpriseArgs : GeneralActiveStateArgs
    {
        public RunStateInfo RunStateInfo { get; private set; }

        public RunStateEventEnterpriseArgs(DateTime eventTime,
            RunState activeRunState,
            Guid activeSequenceId,
            Guid activeSampleId,
            RunStateInfo runStateInfo
            )
            : base(eventTime, activeRunState, activeSequenceId, activeSampleId)
        {
            RunStateInfo = runStateInfo;
        }
    }
}
