using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using System.Threading;
using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.Foundation.Multiplexing
{
    /// <summary>
    /// The acquisition service's side of the mux service: a request of the mux VI goes to the
    /// instrument manager (OnMuxRequestHandler), whose answer comes back through ProcessResponse;
    /// the instrument manager's notifications go to the mux VI that called last, through its
    /// callback, each on a thread of its own so the run never waits for the VI.
    /// </summary>
    public class InstrumentManagerAccessor
    {
        private readonly Dictionary<Guid, bool> _responses = new Dictionary<Guid, bool>();

        private IMuxCallback _callback;

        /// <summary>
        /// Where sequences and sample sets handed to the mux VI are written (the service's folder).
        /// </summary>
        public string PlatformInstalledDirectory { get; set; }

        public event MuxRequestHandler OnMuxRequestHandler;

        /// <summary>
        /// A mux VI has called and its callback channel is open.
        /// </summary>
        public bool IsMuxDeviceConnected
        {
            get
            {
                var channel = _callback as ICommunicationObject;
                return channel != null && channel.State == CommunicationState.Opened;
            }
        }

        /// <summary>
        /// Hands a request of the caller to the instrument manager; its answer, or false.
        /// </summary>
        internal bool Request(IMuxCallback caller, MuxMethod method, bool requireReturnValue, params object[] parameters)
        {
            _callback = caller;
            Guid sessionId = Guid.NewGuid();
            MuxRequestHandler handler = OnMuxRequestHandler;
            if (handler != null)
            {
                handler(this, new MuxRequestArgs(sessionId, new RequestSignature
                {
                    MethodName = method,
                    Parameters = new List<object>(parameters),
                    RequireReturnValue = requireReturnValue
                }));
            }
            lock (_responses)
            {
                bool returnValue;
                return _responses.TryGetValue(sessionId, out returnValue) && _responses.Remove(sessionId) && returnValue;
            }
        }

        public void ProcessResponse(object sender, MuxResponseArgs e)
        {
            lock (_responses)
            {
                _responses[e.SessionId] = e.ReturnValue;
            }
        }

        public void OnPing()
        {
            Notify(callback => callback.OnPing());
        }

        /// <summary>
        /// The sequence (XML) goes to the VI as the file it is written to.
        /// </summary>
        public void OnNotifiedUserSubmitSequence(bool isPriority, string sequence)
        {
            string path = Path.Combine(PlatformInstalledDirectory, Guid.NewGuid().ToString());
            File.WriteAllText(path, sequence);
            Notify(callback => callback.OnNotifiedUserSubmitSequence(isPriority, path));
        }

        public void OnNotifiedUserPauseAttempt()
        {
            Notify(callback => callback.OnNotifiedUserPauseAttempt());
        }

        public void OnNotifiedUserResumeAttempt()
        {
            Notify(callback => callback.OnNotifiedUserResumeAttempt());
        }

        public void OnNotifiedUserStartRunAttempt()
        {
            Notify(callback => callback.OnNotifiedUserStartRunAttempt());
        }

        public void OnNotifiedUserStopRunAttempt()
        {
            Notify(callback => callback.OnNotifiedUserStopRunAttempt());
        }

        /// <summary>
        /// The samples go to the VI as a sample set file.
        /// </summary>
        public void OnNotifiedUserDeleteSamplesAttempt(Guid sequenceId, Guid[] sampleIds)
        {
            string path = Path.Combine(PlatformInstalledDirectory, Guid.NewGuid().ToString());
            if (ObjectPersistHelper.ObjectToFile(new SampleSet(sequenceId, sampleIds), path))
            {
                Notify(callback => callback.OnNotifiedUserDeleteSamplesAttemptBySpecifier(path));
            }
        }

        public void OnNotifiedUserDeleteSequenceAttempt(Guid sequenceId)
        {
            Notify(callback => callback.OnNotifiedUserDeleteSequenceAttempt(sequenceId));
        }

        public void OnNotifiedSampleComplete(Guid sampleId)
        {
            Notify(callback => callback.OnNotifiedSampleComplete(sampleId));
        }

        public void OnNotifiedRunMangerStateChange(RunState runState)
        {
            Notify(callback => callback.OnNotifiedRunMangerStateChange(runState));
        }

        private void Notify(Action<IMuxCallback> notification)
        {
            IMuxCallback callback = _callback;
            if (callback == null)
            {
                return;
            }
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    notification(callback);
                }
                catch (Exception e)
                {
                    // The VI is gone: its callback is closed, as .NET faults it (Mono leaves it
                    // Opened once its session has ended), and the service no longer waits for it.
                    ((ICommunicationObject)callback).Abort();
                    MuxFault fault = MuxFault.Construct(MuxErrorCategory.MuxServiceAcquisitionServiceEventThreadProc, e);
                    Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManagerAccessor.Notify", fault.Message + ", " + fault.Details);
                }
            });
        }
    }
}
