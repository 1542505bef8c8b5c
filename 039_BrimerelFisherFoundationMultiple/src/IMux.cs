/*
 * Defines the duplex WCF contract that clients call to submit samples, delete samples or
 * sequences, start, stop, pause or resume runs and check liveness. Every operation may return a
 * typed MuxFault, and the service pushes notifications back through IMuxCallback.
 */
using System;
using System.ServiceModel;

namespace BrimerelFisher.Foundation.Multiplexing
{
    /// <summary>
    /// CallbackContract makes this a duplex contract, so it needs a binding that supports duplex
    /// sessions, such as NetTcpBinding or WSDualHttpBinding.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IMuxCallback))]
    public interface IMux
    {
        [OperationContract]
        [FaultContract(typeof(MuxFault))]
        void SubmitSample(Guid sequenceId, Guid sampleId);

        [OperationContract]
        [FaultContract(typeof(MuxFault))]
        bool DeleteSamples(Guid sequenceId, Guid[] sampleIds);

        [OperationContract]
        [FaultContract(typeof(MuxFault))]
        bool DeleteSamplesBySpecifier(string specifierPath);

        [OperationContract]
        [FaultContract(typeof(MuxFault))]
        bool DeleteSequences(Guid[] sequenceIds);

        [OperationContract]
        [FaultContract(typeof(MuxFault))]
        bool StopSampleRun(Guid sampleId);

        [OperationContract]
        [FaultContract(typeof(MuxFault))]
        bool StopRun();

        [OperationContract]
        [FaultContract(typeof(MuxFault))]
        bool StartRun();

        [OperationContract]
        [FaultContract(typeof(MuxFault))]
        bool Pause();

        [OperationContract]
        [FaultContract(typeof(MuxFault))]
        bool Resume();

        [OperationContract]
        [FaultContract(typeof(MuxFault))]
        bool IsStillAlive();
    }
}
