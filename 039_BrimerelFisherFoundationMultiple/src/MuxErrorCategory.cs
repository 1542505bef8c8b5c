/*
 * Numbers the internal error categories of the mux code, each with a CustomizedDescription text
 * that describes where the exception arose. The values run without gaps from 10000 to 10013, and
 * all but one name a service-side step.
 */
namespace BrimerelFisher.Foundation.Multiplexing
{
    internal enum MuxErrorCategory
    {
        [CustomizedDescription("Exception upon mux acquisition service event notification")]
        MuxServiceOnNotifiedAcquisitionServiceEvent = 10000,

        [CustomizedDescription("Exception executing mux acquisition service event thread proc")]
        MuxServiceAcquisitionServiceEventThreadProc = 10001,

        [CustomizedDescription("Exception upon mux service construction")]
        MuxServiceMuxService = 10002,

        [CustomizedDescription("Exception upon mux vi sample submission")]
        MuxServiceSubmitSample = 10003,

        [CustomizedDescription("Exception upon mux vi samples deletion")]
        MuxServiceDeleteSamples = 10004,

        [CustomizedDescription("Exception upon mux vi sequences deletion")]
        MuxServiceDeleteSequences = 10005,

        [CustomizedDescription("Exception upon mux vi requesting StopSampleRun")]
        MuxServiceStopSampleRun = 10006,
        
        [CustomizedDescription("Exception upon mux vi requesting stop run")]
        MuxServiceStopRun = 10007,
        
        [CustomizedDescription("Exception upon mux vi requesting start run")]
        MuxServiceStartRun = 10008,

        [CustomizedDescription("Exception upon mux vi requesting run pause")]
        MuxServicePause = 10009,

        [CustomizedDescription("Exception upon mux vi requesting run resume")]
        MuxServiceResume = 10010,

        [CustomizedDescription("Exception upon mux performing service life detection")]
        MuxServiceIsStillAlive = 10011,

        /// <summary>
        /// Only this member names the client module rather than the service.
        /// </summary>
        [CustomizedDescription("Exception upon mux client module delegating acquisition service event")]
        MuxViClientOnNotifiedAcquisitionServiceEvent = 10012,

        [CustomizedDescription("Exception upon mux vi raising a event")]
        MuxServiceRaiseEvent = 10013,
    }
}
