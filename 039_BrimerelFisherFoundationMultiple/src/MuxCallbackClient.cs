using System;
using System.ServiceModel;
using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.Foundation.Multiplexing
{
    /// <summary>
    /// Base of a mux client's callback object. Callbacks may arrive while the client's own call
    /// is still in progress (the service tells every client, the caller too), so they are
    /// dispatched concurrently and not on a UI thread.
    /// </summary>
    [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    public abstract class MuxCallbackClient : IMuxCallback
    {
        /// <summary>
        /// Folder of the platform's installation, where delete specifier files are exchanged with
        /// the service; empty until known.
        /// </summary>
        public string PlatformInstalledPath { get; set; }

        public abstract void OnNotifiedUserSubmitSequence(bool isPriority, string sequence);

        public abstract void OnNotifiedUserPauseAttempt();

        public abstract void OnNotifiedUserResumeAttempt();

        public abstract void OnNotifiedUserStartRunAttempt();

        public abstract void OnNotifiedUserStopRunAttempt();

        public abstract void OnNotifiedUserDeleteSamplesAttempt(Guid sequenceId, Guid[] sampleIds);

        public abstract void OnNotifiedUserDeleteSamplesAttemptBySpecifier(string specifierPath);

        public abstract void OnNotifiedUserDeleteSequenceAttempt(Guid sequenceId);

        public abstract void OnNotifiedSampleComplete(Guid sampleId);

        public abstract void OnNotifiedRunMangerStateChange(RunState runState);

        /// <summary>
        /// Receiving it is all the service needs to know the client is reachable.
        /// </summary>
        public virtual void OnPing()
        {
        }
    }
}
