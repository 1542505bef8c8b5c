using System;
using System.ServiceModel;
using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.Foundation.Multiplexing
{
    /// <summary>
    /// Duplex proxy of the acquisition service's mux service; the callbacks go to the instance
    /// context's object.
    /// </summary>
    public class MuxClient : DuplexClientBase<IMux>, IMux
    {
        /// <summary>
        /// Base address of the mux service.
        /// </summary>
        public const string Uri = "net.pipe://localhost/Mux";

        /// <summary>
        /// Address of the mux endpoint, relative to Uri.
        /// </summary>
        public const string PipeName = "PIPE_MUX";

        public MuxClient(InstanceContext callbackInstance)
            : base(callbackInstance, NetNamedPipeBindingHelper.DefaultBinding, new EndpointAddress(Uri + "/" + PipeName))
        {
        }

        /// <summary>
        /// Ends the session. Mono's duplex client channel never finishes a graceful close (it waits
        /// out the close timeout, 30 minutes with this binding, and then throws), so the channel is
        /// aborted, which ends the session at once.
        /// </summary>
        public new void Close()
        {
            Abort();
        }

        public void SubmitSample(Guid sequenceId, Guid sampleId)
        {
            Channel.SubmitSample(sequenceId, sampleId);
        }

        public bool DeleteSamples(Guid sequenceId, Guid[] sampleIds)
        {
            return Channel.DeleteSamples(sequenceId, sampleIds);
        }

        public bool DeleteSamplesBySpecifier(string specifierPath)
        {
            return Channel.DeleteSamplesBySpecifier(specifierPath);
        }

        public bool DeleteSequences(Guid[] sequenceIds)
        {
            return Channel.DeleteSequences(sequenceIds);
        }

        public bool StopSampleRun(Guid sampleId)
        {
            return Channel.StopSampleRun(sampleId);
        }

        public bool StopRun()
        {
            return Channel.StopRun();
        }

        public bool StartRun()
        {
            return Channel.StartRun();
        }

        public bool Pause()
        {
            return Channel.Pause();
        }

        public bool Resume()
        {
            return Channel.Resume();
        }

        public bool IsStillAlive()
        {
            return Channel.IsStillAlive();
        }
    }
}
