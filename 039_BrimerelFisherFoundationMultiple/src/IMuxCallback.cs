/*
 * Declares the callback contract through which the mux service notifies connected clients. Every
 * AcquisitionServiceEvent member has a matching operation, and sample deletion comes in an
 * id-based form and a specifier-path form. Sequence deletion is reported one id at a time, unlike
 * the array taken by IMux.DeleteSequences.
 */
using BrimerelFisher.Foundation.Acquisition;
using System;
using System.ServiceModel;

namespace BrimerelFisher.Foundation.Multiplexing
{
    public interface IMuxCallback
    {
        /// <summary>
        /// IsOneWay makes the service send without waiting for a reply, so these operations return
        /// void and a client-side failure is not returned to the service as a fault.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void OnNotifiedUserSubmitSequence(bool isPriority, string sequence);

        [OperationContract(IsOneWay = true)]
        void OnNotifiedUserPauseAttempt();

        [OperationContract(IsOneWay = true)]
        void OnNotifiedUserResumeAttempt();

        [OperationContract(IsOneWay = true)]
        void OnNotifiedUserStartRunAttempt();

        [OperationContract(IsOneWay = true)]
        void OnNotifiedUserStopRunAttempt();

        [OperationContract(IsOneWay = true)]
        void OnNotifiedUserDeleteSamplesAttempt(Guid sequenceId, Guid[] sampleIds);

        [OperationContract(IsOneWay = true)]
        void OnNotifiedUserDeleteSamplesAttemptBySpecifier(string specifierPath);

        [OperationContract(IsOneWay = true)]
        void OnNotifiedUserDeleteSequenceAttempt(Guid sequenceId);

        [OperationContract(IsOneWay = true)]
        void OnNotifiedSampleComplete(Guid sampleId);

        [OperationContract(IsOneWay = true)]
        void OnNotifiedRunMangerStateChange(RunState runState);

        [OperationContract(IsOneWay = true)]
        void OnPing();
    }
}
