using BrimerelFisher.Foundation.Acquisition;
using System;
using System.ServiceModel;

namespace BrimerelFisher.Foundation.Multiplexing
{
    /// <summary>
    /// Events pushed to every client sharing the queue, so one client learns of another client's
    /// requests.
    /// </summary>
    public interface IMuxCallback
    {
        [OperationContract]
        [FaultContract(typeof(MuxFault))]
        void OnNotifiedUserSubmitSequence(bool isPriority, string sequence);

        [OperationContract]
        [FaultContract(typeof(MuxFault))]
        void OnNotifiedUserPauseAttempt();

        [OperationContract]
        [FaultContract(typeof(MuxFault))]
        void OnNotifiedUserResumeAttempt();

        [OperationContract]
        [FaultContract(typeof(MuxFault))]
        void OnNotifiedUserStartRunAttempt();

        [OperationContract]
        [FaultContract(typeof(MuxFault))]
        void OnNotifiedUserStopRunAttempt();

        [OperationContract]
        [FaultContract(typeof(MuxFault))]
        void OnNotifiedUserDeleteSamplesAttempt(Guid sequenceId, Guid[] sampleIds);

        [OperationContract]
        [FaultContract(typeof(MuxFault))]
        void OnNotifiedUserDeleteSamplesAttemptBySpecifier(string specifierPath);

        [OperationContract]
        [FaultContract(typeof(MuxFault))]
        void OnNotifiedUserDeleteSequenceAttempt(Guid sequenceId);

        [OperationContract]
        [FaultContract(typeof(MuxFault))]
        void OnNotifiedSampleComplete(Guid sampleId);

        [OperationContract]
        [FaultContract(typeof(MuxFault))]
        void OnNotifiedRunMangerStateChange(RunState runState);

        /// <summary>
        /// Matches the Ping event and lets the service check that the client is still reachable.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(MuxFault))]
        void OnPing();
    }
}
