/*
 * Wraps a duplex MuxClient proxy. Outgoing requests such as start, pause or delete are forwarded
 * to the proxy, and service notifications arrive through the overridden OnNotified methods,
 * because the proxy is built with this object as its callback instance. A notification with a
 * subscriber is not handled on the callback thread. It packs its values into an
 * AcquisitionServiceEventArgs, stores that in _events under the ID of a new, not yet started
 * thread, and then starts that thread. AcquisitionServiceEventThreadProc, running on the new
 * thread, takes and removes its own entry under the same lock and raises the matching public
 * event. Sequence submissions and specifier deletions arrive as file paths, and each file is read
 * and deleted before the handler sees its data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using System.Threading;
using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.Foundation.Multiplexing
{
    public class MuxViClient : MuxCallbackClient
    {
        /// <summary>
        /// Handlers of the events below run on a worker thread started for that notification, not
        /// on the thread that delivered the callback. Two notifications can therefore be handled at
        /// the same time and finish in either order.
        /// </summary>
        public delegate void SampleCompletionEventHandler(object source, SampleCompletionEventArgs sampleCompletionEventEventArgs);

        public delegate void RunManagerStateChangeEventHandler(object source, RunManagerStateChangeArgs runManagerStateChangeEventEventArgs);

        public delegate void UserSubmissionEventHandler(object source, UserSubmissionEventArgs userSubmissionEventArgs);

        public delegate void UserPauseAttemptEventHandler(object source, UserPauseAttemptArgs userPauseAttemptEventEventArgs);

        public delegate void UserResumeAttemptEventHandler(object source, UserResumeAttemptArgs userResumeAttemptEventEventArgs);

        public delegate void UserStartRunAttemptEventHandler(object source, UserStartRunAttemptArgs userStartRunAttemptEventEventArgs);

        public delegate void UserStopRunAttemptEventHandler(object source, UserStopRunAttemptArgs userStopRunAttemptEventEventArgs);

        public delegate void UserDeleteSamplesEventHandler(object source, UserDeleteSamplesArgs userDeleteSamplesEventEventArgs);

        public delegate void UserDeleteSequenceEventHandler(object source, UserDeleteSequenceArgs userDeleteSequenceEventEventArgs);

        public event SampleCompletionEventHandler OnSampleCompletionEventHandler;

        public event UserDeleteSamplesEventHandler OnUserDeleteSamplesEventHandler;

        public event UserDeleteSequenceEventHandler OnUserDeleteSequenceEventHandler;

        public event UserPauseAttemptEventHandler OnUserPauseAttemptEventHandler;

        public event UserResumeAttemptEventHandler OnUserResumeAttemptEventHandler;

        public event UserStartRunAttemptEventHandler OnUserStartRunAttemptEventHandler;

        public event UserStopRunAttemptEventHandler OnUserStopRunAttemptEventHandler;

        public event RunManagerStateChangeEventHandler OnRunManagerStateChangeEventHandler;

        public event UserSubmissionEventHandler OnUserSubmissionEventHandler;

        /// <summary>
        /// Hands event data to worker threads, keyed by ManagedThreadId, because the ThreadStart
        /// entry point takes no argument. An entry lives from just before its thread starts until
        /// that thread removes it. The dictionary is also the lock object for both sides.
        /// </summary>
        private readonly Dictionary<int, AcquisitionServiceEventArgs> _events;

        public MuxViClient()
        {
            _events = new Dictionary<int, AcquisitionServiceEventArgs>();

            // Passing this object as the InstanceContext makes it the target of the service's
            // callbacks, which is how the OnNotified overrides get called.
            Proxy = new MuxClient(new InstanceContext(this));
        }

        /// <summary>
        /// Set once in the constructor; every outgoing call in this class goes through it.
        /// </summary>
        internal MuxClient Proxy { get; private set; }

        /// <summary>
        ///     Occurs when a user submitted a sequence.
        /// </summary>
        /// <param name="isPriority">Whether the sequence is submitted as a priority sequence.</param>
        /// <param name="sequence">The path of the file that holds the submitted sequence.</param>
        public override void OnNotifiedUserSubmitSequence(bool isPriority, string sequence)
        {
            // With no subscriber the notification is dropped, not queued, and no thread is
            // created.
            if (OnUserSubmissionEventHandler == null)
            {
                return;
            }

            // The thread is created but not started yet, so its ID is known and the entry can be
            // stored before the worker looks for it.
            var t = new Thread(AcquisitionServiceEventThreadProc);
            lock (_events)
            {
                var eArg = new AcquisitionServiceEventArgs(AcquisitionServiceEvent.UserSubmitSequence,
                    new object[]
                    {
                        isPriority,
                        sequence
                    });

                // Add would throw on a key that is already present, so an existing entry for the
                // same ID is overwritten with the newest event instead.
                if (_events.ContainsKey(t.ManagedThreadId))
                {
                    _events[t.ManagedThreadId] = eArg;
                }
                else
                {
                    _events.Add(t.ManagedThreadId, eArg);
                }
            }
            // Started only after the lock is released; the worker takes the same lock to read its
            // entry, so it always finds the data stored above.
            t.Start();
        }

        /// <summary>
        ///     Occurs when a user attempted to pause the unattended run.
        /// </summary>
        public override void OnNotifiedUserPauseAttempt()
        {
            // Same hand-off as a sequence submission. A pause attempt carries no values, so the
            // args hold null parameters and the worker reads none.
            if (OnUserPauseAttemptEventHandler == null)
            {
                return;
            }

            var t = new Thread(AcquisitionServiceEventThreadProc);
            lock (_events)
            {
                var eArg = new AcquisitionServiceEventArgs(AcquisitionServiceEvent.UserPauseAttempt, null);

                if (_events.ContainsKey(t.ManagedThreadId))
                {
                    _events[t.ManagedThreadId] = eArg;
                }
                else
                {
                    _events.Add(t.ManagedThreadId, eArg);
                }
            }
            t.Start();
        }

        /// <summary>
        ///     Occurs when a user attempted to resume the unattended run.
        /// </summary>
        public override void OnNotifiedUserResumeAttempt()
        {
            // Same hand-off with no parameters, dispatched by the worker to the resume-attempt
            // event.
            if (OnUserResumeAttemptEventHandler == null)
            {
                return;
            }

            var t = new Thread(AcquisitionServiceEventThreadProc);
            lock (_events)
            {
                var eArg = new AcquisitionServiceEventArgs(AcquisitionServiceEvent.UserResumeAttempt, null);

                if (_events.ContainsKey(t.ManagedThreadId))
                {
                    _events[t.ManagedThreadId] = eArg;
                }
                else
                {
                    _events.Add(t.ManagedThreadId, eArg);
                }
            }
            t.Start();
        }

        /// <summary>
        ///     Occurs when a user attempted to start the run.
        /// </summary>
        public override void OnNotifiedUserStartRunAttempt()
        {
            // Same hand-off with no parameters, dispatched by the worker to the start-run event.
            if (OnUserStartRunAttemptEventHandler == null)
            {
                return;
            }

            var t = new Thread(AcquisitionServiceEventThreadProc);
            lock (_events)
            {
                var eArg = new AcquisitionServiceEventArgs(AcquisitionServiceEvent.UserStartRunAttempt, null);

                if (_events.ContainsKey(t.ManagedThreadId))
                {
                    _events[t.ManagedThreadId] = eArg;
                }
                else
                {
                    _events.Add(t.ManagedThreadId, eArg);
                }
            }
            t.Start();
        }

        /// <summary>
        ///     Occurs when a user attempted to stop the run.
        /// </summary>
        public override void OnNotifiedUserStopRunAttempt()
        {
            // Same hand-off with no parameters, dispatched by the worker to the stop-run event.
            if (OnUserStopRunAttemptEventHandler == null)
            {
                return;
            }

            var t = new Thread(AcquisitionServiceEventThreadProc);
            lock (_events)
            {
                var eArg = new AcquisitionServiceEventArgs(AcquisitionServiceEvent.UserStopRunAttempt, null);

                if (_events.ContainsKey(t.ManagedThreadId))
                {
                    _events[t.ManagedThreadId] = eArg;
                }
                else
                {
                    _events.Add(t.ManagedThreadId, eArg);
                }
            }
            t.Start();
        }

        /// <summary>
        /// Parameters are stored as [sequenceId, sampleIds], the same layout the specifier variant
        /// builds. The worker can therefore serve both with one case.
        /// </summary>
        public override void OnNotifiedUserDeleteSamplesAttempt(Guid sequenceId, Guid[] sampleIds)
        {
            if (OnUserDeleteSamplesEventHandler == null)
            {
                return;
            }

            var t = new Thread(AcquisitionServiceEventThreadProc);
            lock (_events)
            {
                var eArg = new AcquisitionServiceEventArgs(AcquisitionServiceEvent.UserDeleteSampleAttempt,
                    new object[]
                    {
                        sequenceId,
                        sampleIds
                    });

                if (_events.ContainsKey(t.ManagedThreadId))
                {
                    _events[t.ManagedThreadId] = eArg;
                }
                else
                {
                    _events.Add(t.ManagedThreadId, eArg);
                }
            }
            t.Start();
        }

        public override void OnNotifiedUserDeleteSamplesAttemptBySpecifier(string specifierPath)
        {
            // Without a subscriber, or when the path is empty or the file is missing, the call
            // returns and the file is left untouched.
            if (OnUserDeleteSamplesEventHandler == null || string.IsNullOrEmpty(specifierPath) ||
                !File.Exists(specifierPath))
            {
                return;
            }

            // The first specifier received sets the directory that DeleteSamples later writes its
            // own specifier files into, unless PlatformInstalledPath was already set.
            if (string.IsNullOrEmpty(PlatformInstalledPath))
            {
                PlatformInstalledPath = Path.GetDirectoryName(specifierPath);
            }

            // The file holds a serialized SampleSet. A null result ends the call and leaves the
            // file in place. A file holding another type makes this cast throw on the callback
            // thread, outside the worker's catch.
            var ss = (SampleSet) ObjectPersistHelper.FileToObject(specifierPath);
            if (ss == null)
            {
                return;
            }

            var t = new Thread(AcquisitionServiceEventThreadProc);
            lock (_events)
            {
                var eArg = new AcquisitionServiceEventArgs(AcquisitionServiceEvent.UserDeleteSampleAttempt,
                    new object[]
                    {
                        ss.SequenceId,
                        ss.SampleIds
                    });

                // The file is deleted inside the lock, before the worker starts, so a specifier is
                // consumed once; the args already hold its IDs.
                File.Delete(specifierPath);

                if (_events.ContainsKey(t.ManagedThreadId))
                {
                    _events[t.ManagedThreadId] = eArg;
                }
                else
                {
                    _events.Add(t.ManagedThreadId, eArg);
                }
            }
            t.Start();
        }

        /// <summary>
        /// Stored as a one-element array, so the worker unboxes Parameters[0] as a Guid.
        /// </summary>
        public override void OnNotifiedUserDeleteSequenceAttempt(Guid sequenceId)
        {
            if (OnUserDeleteSequenceEventHandler == null)
            {
                return;
            }

            var t = new Thread(AcquisitionServiceEventThreadProc);
            lock (_events)
            {
                var eArg = new AcquisitionServiceEventArgs(AcquisitionServiceEvent.UserDeleteSequenceAttempt,
                    new object[]
                    {
                        sequenceId
                    });

                if (_events.ContainsKey(t.ManagedThreadId))
                {
                    _events[t.ManagedThreadId] = eArg;
                }
                else
                {
                    _events.Add(t.ManagedThreadId, eArg);
                }
            }
            t.Start();
        }

        /// <summary>
        ///     Occurs when the specified sample is finished.
        /// </summary>
        /// <param name="sampleId">The unique ID of the sample that has completed the acquisition.</param>
        public override void OnNotifiedSampleComplete(Guid sampleId)
        {
            // Stored as a one-element array; the worker unboxes Parameters[0] as the finished
            // sample's Guid.
            if (OnSampleCompletionEventHandler == null)
            {
                return;
            }

            var t = new Thread(AcquisitionServiceEventThreadProc);
            lock (_events)
            {
                var eArg = new AcquisitionServiceEventArgs(AcquisitionServiceEvent.SampleComplete,
                    new object[]
                    {
                        sampleId
                    });

                if (_events.ContainsKey(t.ManagedThreadId))
                {
                    _events[t.ManagedThreadId] = eArg;
                }
                else
                {
                    _events.Add(t.ManagedThreadId, eArg);
                }
            }
            t.Start();
        }

        /// <summary>
        ///     Occurs when the run manager state is changed.
        /// </summary>
        /// <param name="runState">The new run state.</param>
        public override void OnNotifiedRunMangerStateChange(RunState runState)
        {
            // Stored as a one-element array; the worker casts Parameters[0] back to RunState.
            if (OnRunManagerStateChangeEventHandler == null)
            {
                return;
            }

            var t = new Thread(AcquisitionServiceEventThreadProc);
            lock (_events)
            {
                var eArg = new AcquisitionServiceEventArgs(AcquisitionServiceEvent.RunMangerStateChange,
                    new object[]
                    {
                        runState
                    });

                if (_events.ContainsKey(t.ManagedThreadId))
                {
                    _events[t.ManagedThreadId] = eArg;
                }
                else
                {
                    _events.Add(t.ManagedThreadId, eArg);
                }
            }
            t.Start();
        }

        /// <summary>
        /// Runs on the caller's thread and returns nothing, so no success flag is reported here.
        /// </summary>
        public void SubmitSample(Guid sequenceId, Guid sampleId)
        {
            Proxy.SubmitSample(sequenceId, sampleId);
        }

        /// <summary>
        /// Without an install directory the IDs go over the proxy directly. Otherwise they are
        /// written to a file named by a fresh GUID in that directory, and only its path is sent.
        /// This is the same SampleSet format that OnNotifiedUserDeleteSamplesAttemptBySpecifier
        /// reads back.
        /// </summary>
        public bool DeleteSamples(Guid sequenceId, Guid[] sampleIds)
        {
            if (string.IsNullOrEmpty(PlatformInstalledPath))
            {
                return Proxy.DeleteSamples(sequenceId, sampleIds);
            }

            var specifierPath = Path.Combine(PlatformInstalledPath, Guid.NewGuid().ToString());

            // A failed write returns false without contacting the service.
            if (!ObjectPersistHelper.ObjectToFile(new SampleSet(sequenceId, sampleIds), specifierPath))
            {
                return false;
            }

            return Proxy.DeleteSamplesBySpecifier(specifierPath);
        }

        /// <summary>
        /// This method and the ones below are pass-throughs that return the proxy's result
        /// unchanged, on the caller's thread.
        /// </summary>
        public bool DeleteSequences(Guid[] sequenceIds)
        {
            return Proxy.DeleteSequences(sequenceIds);
        }

        public bool StopSampleRun(Guid sampleId)
        {
            return Proxy.StopSampleRun(sampleId);
        }

        public bool StopRun()
        {
            return Proxy.StopRun();
        }

        public bool StartRun()
        {
            return Proxy.StartRun();
        }

        public bool Pause()
        {
            return Proxy.Pause();
        }

        public bool Resume()
        {
            return Proxy.Resume();
        }

        /// <summary>
        /// Closes the proxy shared by every outgoing call in this class.
        /// </summary>
        public void Close()
        {
            Proxy.Close();
        }

        /// <summary>
        /// Entry point of every worker thread started by the OnNotified methods. It finds its data
        /// by its own thread ID, so it only works on a thread whose entry was stored before Start.
        /// </summary>
        private void AcquisitionServiceEventThreadProc()
        {
            try
            {
                AcquisitionServiceEventArgs eArg = null;
                lock (_events)
                {
                    // The entry is removed on the same pass, so the dictionary does not keep
                    // growing with finished notifications.
                    if (_events.ContainsKey(Thread.CurrentThread.ManagedThreadId))
                    {
                        eArg = _events[Thread.CurrentThread.ManagedThreadId];
                        _events.Remove(Thread.CurrentThread.ManagedThreadId);
                    }
                }
                // The subscriber check happened on the callback thread, so a handler removed since
                // then leaves a null delegate, which the calls below skip.
                if (eArg == null)
                {
                    return;
                }

                switch (eArg.AcquisitionServiceType)
                {
                    case AcquisitionServiceEvent.UserSubmitSequence:
                    {
                        // Index 1 is the file path and index 0 the priority flag, as stored by
                        // OnNotifiedUserSubmitSequence. "as string" yields null for anything else,
                        // and that ends the call.
                        var sequenceFilePath = eArg.Parameters[1] as string;
                        if (string.IsNullOrEmpty(sequenceFilePath))
                        {
                            return;
                        }

                        if (!File.Exists(sequenceFilePath))
                        {
                            return;
                        }

                        using (var sr = new StreamReader(sequenceFilePath))
                        {
                            var contents = string.Empty;
                            string line;

                            // Lines are joined without separators; a file with lines "A" and "B"
                            // gives "AB", so line breaks in the sequence text are lost.
                            while ((line = sr.ReadLine()) != null)
                            {
                                contents += line;
                            }

                            // Closing here releases the file handle so the delete below can
                            // succeed while still inside the using block.
                            sr.Close();

                            // delete the file after content read
                            File.Delete(sequenceFilePath);

                            // The handler receives the file's text, not the path, and the file no
                            // longer exists by this point.
                            OnUserSubmissionEventHandler?.Invoke(this,
                                new UserSubmissionEventArgs((bool) eArg.Parameters[0], contents));
                        }
                    }
                        break;

                    case AcquisitionServiceEvent.UserStartRunAttempt:
                    {
                        OnUserStartRunAttemptEventHandler?.Invoke(this,
                            new UserStartRunAttemptArgs());
                    }
                        break;

                    case AcquisitionServiceEvent.UserStopRunAttempt:
                    {
                        OnUserStopRunAttemptEventHandler?.Invoke(this,
                            new UserStopRunAttemptArgs());
                    }
                        break;

                    case AcquisitionServiceEvent.UserPauseAttempt:
                    {
                        OnUserPauseAttemptEventHandler?.Invoke(this,
                            new UserPauseAttemptArgs());
                    }
                        break;

                    case AcquisitionServiceEvent.UserResumeAttempt:
                    {
                        OnUserResumeAttemptEventHandler?.Invoke(this,
                            new UserResumeAttemptArgs());
                    }
                        break;

                    case AcquisitionServiceEvent.UserDeleteSequenceAttempt:
                    {
                        // The unbox matches the Guid stored by
                        // OnNotifiedUserDeleteSequenceAttempt; a different stored type would throw
                        // and be traced by the catch below.
                        OnUserDeleteSequenceEventHandler?.Invoke(this, new UserDeleteSequenceArgs((Guid) eArg.Parameters[0]));
                    }
                        break;

                    case AcquisitionServiceEvent.UserDeleteSampleAttempt:
                    {
                        // One case serves both delete-samples notifications, since both store
                        // [Guid, Guid[]].
                        OnUserDeleteSamplesEventHandler?.Invoke(this,
                            new UserDeleteSamplesArgs((Guid) eArg.Parameters[0], (Guid[]) eArg.Parameters[1]));
                    }
                        break;

                    case AcquisitionServiceEvent.SampleComplete:
                    {
                        // Parameters[0] is the Guid stored by OnNotifiedSampleComplete.
                        OnSampleCompletionEventHandler?.Invoke(this,
                            new SampleCompletionEventArgs((Guid) eArg.Parameters[0]));
                    }
                        break;

                    case AcquisitionServiceEvent.RunMangerStateChange:
                    {
                        // Parameters[0] is the RunState stored by OnNotifiedRunMangerStateChange.
                        OnRunManagerStateChangeEventHandler?.Invoke(this,
                            new RunManagerStateChangeArgs((RunState) eArg.Parameters[0]));
                    }
                        break;
                }
            }
            catch (Exception e)
            {
                // Any failure, including a throwing handler, is traced as a MuxFault. It happens on
                // this worker thread, not in the service, so no caller could catch it.
                MuxFault fault = MuxFault.Construct(MuxErrorCategory.MuxViClientOnNotifiedAcquisitionServiceEvent, e);
                // The trace records the fault's message and details joined by a comma, under this
                // method's name.
                Tracing.WriteLine(Tracing.Severity.Error, "MuxViClient.AcquisitionServiceEventThreadProc", fault.Message + ", " + fault.Details);
            }
        }
    }
}
