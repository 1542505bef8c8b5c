/*
 * Adds a RunEventInfo to the active-state event arguments; unlike the inherited properties,
 * RunEventInfo has a public setter and can be replaced after construction.
 */
using System;
using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.Foundation.Enterprise.Client.EventTransferObjects
{
    public class RunEventEventEnterpriseArgs : GeneralActiveStateArgs
    {
        public RunEventInfo RunEventInfo { get; set; }

        public RunEventEventEnterpriseArgs(DateTime eventTime,
            RunState activeRunState,
            Guid activeSequenceId,
            Guid activeSampleId,
            RunEventInfo runEventInfo)
            : base(eventTime, activeRunState, activeSequenceId, activeSampleId)
        {
            RunEventInfo = runEventInfo;
        }
    }
}
