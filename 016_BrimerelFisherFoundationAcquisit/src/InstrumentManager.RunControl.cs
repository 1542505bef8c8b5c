/*
 * Runs the instrument's acquisition queue: it aborts the current run and waits for devices to
 * stop, pauses, resumes, starts and stops runs, and takes in barcodes, messages and audit errors
 * sent from instruments. It also queues device operating-mode changes and answers queries about
 * the running submission and the queued sequences. The shared state is _currentSubmission, _queue,
 * _sampleIndex, IsPaused and a set of flags. StopRun sets _isAbortRun; DoAbort reads and clears
 * it, and so does ResumeIt. When a multiplexing device is connected, each public Pause, Resume,
 * StartRun and StopRun first notifies _instrumentManagerAccessor and then calls its private
 * counterpart, and notifications go to the submission that owns the first queued sample.
 * SetDeviceOperatingMode only queues requests, and nothing changes on the devices until
 * ProcessDeviceOperatingModeQueue drains that queue.
 */
using System;
using System.Collections.Generic;
using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.Configuration;
using BrimerelFisher.Foundation.Data;
using BrimerelFisher.Foundation.Devices;
using BrimerelFisher.Foundation.Multiplexing;
using System.Threading;
using System.Windows.Forms;


namespace BrimerelFisher.Foundation.AcquisitionService
{
    partial class InstrumentManager : IDisposable
    {
        #region Public Methods


        /// <summary>
        ///     Cease this sequence of SampleApply events, and move to the normal idle state.
        ///     In IM code, may only be called when the caller has already acquired _currentSubmission,
        ///     and a null test has been done to assure it is not null before this call to DoAbort
        /// </summary>
        public void DoAbort()
        {
            // Any exception is only traced, so a failure partway through skips
            // SetRunState(RunState.Idle) and leaves the run state wherever it had got to, while
            // the finally block below still runs its resume check.
            try
            {
                Tracing.WriteLine(Tracing.Severity.Debug, "InstrumentManager.DoAbort", "enter");

                //deal with the fact that any prior status of this is invalid - that was then...
                _immediateLastDoAbortReason = _needAbortRunAfterDetectingAllDevicesNowNormal
                    ? ImmediateLastDoAbortReason.AllDevicedNowNormalResetAfterDoAbortCausedByErrorResolution
                    : ImmediateLastDoAbortReason.DoAbortCausedByErrorResolution;

                // The flag's value has already been folded into the abort reason above, so
                // clearing it here means a later abort reports the plain error-resolution reason
                // unless something sets the flag again.
                _needAbortRunAfterDetectingAllDevicesNowNormal = false;

                // Captures and clears the stop request that StopCurrentRun set, so the
                // stop-and-wait path below runs once for each request.
                var userAbortedRun = _isAbortRun;
                _isAbortRun = false;
                
                //current implementation should be protected such that DoAbort call can only be made when _currentSubmission is not null
                //but this code is ready to handle the case when the the current submission is still null because the abort call was from
                //a validation problem, or something that went wrong before we even got out of the "get ready phase" (mux code uses it like this
                //(possibly in the catch/exception handler for the try of some code?) maybe handle that, if we use this more going forward.
                if (null == _currentSubmission)
                {
                    // With no submission there is nothing to stop or complete, so the state goes
                    // straight to Done rather than Idle, and the finally block's resume check does
                    // nothing because it requires a submission.
                    SetRunState(RunState.Done);
                    return;
                }

                // Two paths. A stop that StopRun requested while no device is in error stops the
                // devices and waits for them. Any other case (devices in error, or no stop
                // request) resets the instrument method and completes the sample as Fail without
                // waiting.
                if (userAbortedRun && !_statuses.IsError)
                {
                    Tracing.WriteLine(Tracing.Severity.Debug, "InstrumentManager.DoAbort",
                        @"SendStopRun will be called because user aborts or problems originated from validation/prepareforrun error");

                    // SendStopRun returns before the devices have stopped, so the loop below polls
                    // for the stop and reports state changes while it waits.
                    SendStopRun(_currentSubmission.Sequence.AcquisitionParameters.DeviceNames);

                    // make sure all devices transition to Default state. polling is needed also because
                    // SendStopRun(devices) is a non-blocking call.

                    DateTime start = DateTime.Now;

                    // Snapshots each device's last known status so that the polling loop raises
                    // DeviceStatusChanged only for real transitions and not on every poll.
                    _lastStateCache.Clear();

                    // _statuses is locked while it is copied because the DeviceStatusInfo property
                    // updates it under the same lock.
                    lock (_statuses)
                    {
                        foreach (DeviceStatusInfo deviceStatus in _statuses)
                        {
                            _lastStateCache.Add(deviceStatus.Name, deviceStatus.Status);
                        }
                    }

                    // Polls about every 100 ms until the instrument reports that all of the
                    // sequence's devices have stopped or TimeOutInMinutes has passed. For example,
                    // with TimeOutInMinutes of 2, a device stuck in Error ends the wait after
                    // roughly 1200 polls.
                    do
                    {
                        Dictionary<string, DeviceStatus> currDevices;
                        // The per-device states come back through the out dictionary and may be
                        // null, in which case this poll raises no status events.
                        if (_instrument.CheckDevicesAreStopped(_currentSubmission.Sequence.AcquisitionParameters.DeviceNames,out currDevices))
                        {
                            break;
                        }

                        // generate DeviceStatusChanged events as devices change states

                        if (currDevices != null)
                        {
                            foreach (string deviceName in _currentSubmission.Sequence.AcquisitionParameters.DeviceNames)
                            {
                                if (currDevices.ContainsKey(deviceName))
                                {
                                    // Only a state that differs from the cached one raises an
                                    // event, and the cache is updated at once so the next poll
                                    // does not report the same change again.
                                    if (currDevices[deviceName] != _lastStateCache[deviceName])
                                    {
                                        _lastStateCache[deviceName] = currDevices[deviceName];
                                        this.OnDeviceStatusChanged(new DeviceStatusInfo(new DeviceInfo(deviceName), currDevices[deviceName]));
                                    }
                                }
                            }
                        }

                        // Waits about 100 ms on the calling thread between polls. DoEvents below
                        // keeps a Windows Forms message loop serviced during the wait when the
                        // configuration enables it.
                        Thread.CurrentThread.Join(100);

                        if (ConfigInfo.EnableDoEvents)
                        {
                            Application.DoEvents();
                        }

                        // stop waiting when devices take a long time to change from Error to Default state

                        if (TimeSpan.FromMinutes(TimeOutInMinutes) < (DateTime.Now - start))
                        {
                            // On timeout the abort carries on as if the devices had stopped; no
                            // error is raised for devices that never reached their default state.
                            break;
                        }

                    } while (true);

                    Tracing.WriteLine(Tracing.Severity.Debug, "InstrumentManager.DoAbort", "devices are stopped");

                    // The outcome defaults to Aborted and becomes Fail only when the current
                    // sample is the one recorded as having failed validation or prepare-for-run.
                    EventLogId eventLogId = EventLogId.Aborted;

                    // _sampleIndex is checked against the bounds because it can be negative before
                    // the first sample or past the last one, and indexing with it would otherwise
                    // throw.
                    if (_currentSubmission.Sequence != null && _sampleIndex >= 0 &&
                        _sampleIndex < _currentSubmission.Sequence.AcquisitionSamples.Count)
                    {
                        AcquisitionSample sample = _currentSubmission.Sequence.AcquisitionSamples[_sampleIndex];
                        if (sample != null)
                        {
                            if (IsMuxDeviceConnected)
                            {
                                // In multiplexing mode the id of the aborted sample is kept in
                                // _lastMuxAbortedSampleId for use elsewhere in the manager.
                                _lastMuxAbortedSampleId = sample.Id;
                                Tracing.WriteLine(Tracing.Severity.Debug, "InstrumentManager.DoAbort", "Sample Id = " + sample.Id);
                            }

                            // The validation record stores the sample id as a string, so the Guid
                            // is compared through its ToString form, ignoring case. A record for
                            // any other sample leaves the outcome as Aborted.
                            if (0 == String.Compare(_sampleHasFailedValidations.SampleId, sample.Id.ToString(), StringComparison.OrdinalIgnoreCase))
                            {
                                if (_sampleHasFailedValidations.HasFailedSomeValidation || _sampleHasFailedValidations.HasFailedPrepareForRun)
                                {
                                    eventLogId = EventLogId.Fail;
                                }
                            }
                        }
                    }

                    Tracing.WriteLine(Tracing.Severity.Debug, "InstrumentManager.DoAbort", "SampleComplete mode = " + eventLogId);

                    // The sample is closed out with the chosen outcome before deciding whether the
                    // queue should pause.
                    SampleComplete(eventLogId);

                    // normally, keep the queue as-is, go to paused state only if we have some more stuff to do

                    bool shouldPauseRunQueue = false;

                    // The queue pauses only when work remains. For example, with 5 samples and
                    // _sampleIndex 2, the test 2 < 4 shows samples left in this sequence; at
                    // _sampleIndex 4 none remain, and only a waiting sequence in _queue can still
                    // cause a pause.
                    if (_currentSubmission.Sequence != null)
                    {
                        Tracing.WriteLine(Tracing.Severity.Debug, "InstrumentManager.DoAbort", "_currentSubmission is not null");

                        if (_sampleIndex < _currentSubmission.Sequence.AcquisitionSamples.Count - 1)
                        {
                            if (!IsMuxDeviceConnected)
                            {
                                if (_sampleIndex < _currentSubmission.Sequence.AcquisitionSamples.Count - 1)
                                {
                                    Tracing.WriteLine(Tracing.Severity.Debug, "InstrumentManager.DoAbort", "there are samples not yet acquired in current sequence");
                                    this.OnSequenceChanged(_currentSubmission.Sequence.Id);
                                    shouldPauseRunQueue = true;    
                                }
                            }
                            else
                            {
                                // In multiplexing mode samples are not finished in index order, so
                                // completion of the sequence is decided by
                                // IsSequenceCompletedInMultiplexingMode rather than by
                                // _sampleIndex.
                                if (!this.IsSequenceCompletedInMultiplexingMode())
                                {
                                    Tracing.WriteLine(Tracing.Severity.Debug, "InstrumentManager.DoAbort", "there are samples not yet acquired in current sequence");
                                    this.OnSequenceChanged(_currentSubmission.Sequence.Id);
                                    shouldPauseRunQueue = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        Tracing.WriteLine(Tracing.Severity.Debug, "InstrumentManager.DoAbort", "_currentSubmission is null");
                    }

                    // A non-null Peek means another sequence is waiting behind the current one,
                    // which also calls for a pause.
                    if (_queue != null && _queue.Peek() != null)
                    {
                        Tracing.WriteLine(Tracing.Severity.Debug, "InstrumentManager.DoAbort", "there are sequences not yet acquired");
                        shouldPauseRunQueue = true;                       
                    }

                    Tracing.WriteLine(Tracing.Severity.Debug, "InstrumentManager.DoAbort", "Should pause? " + shouldPauseRunQueue);

                    // A Fail outcome never pauses here, even when work remains. Only an aborted
                    // sample with work left pauses the queue.
                    if (shouldPauseRunQueue && EventLogId.Fail != eventLogId)
                    {
                        PauseIt();
                    }
                }
                else
                {                   
                    // Covers the error case and the case with no user stop request.
                    // ResetInstrumentMethod only resets _fileCheck, and the sample is then
                    // completed as Fail.
                    ResetInstrumentMethod();                    
                    // put instrument into paused state if there is some error.
                    SampleComplete(EventLogId.Fail);                   
                }

                // Both paths end in Idle. This is skipped if an exception was thrown above.
                SetRunState(RunState.Idle);
            }
            catch (Exception ex)
            {
                Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.DoAbort()", ex.Message);
            }
            finally
            {
                Tracing.WriteLine(Tracing.Severity.Debug, "InstrumentManager.DoAbort", "exit");

                // If the aborted sample was the last of its sequence and another sequence is
                // waiting, a paused queue is resumed so that the next sequence can start.
                if (_queue != null && _currentSubmission != null && _currentSubmission.Sequence != null && _queue.Peek()!=null &&
                    _sampleIndex == _currentSubmission.Sequence.AcquisitionSamples.Count - 1)
                {
                    Tracing.WriteLine(Tracing.Severity.Debug, "InstrumentManager.DoAbort", "current sequence is empty");

                    if (IsPaused)
                    {
                        // ResumeIt sets _shouldPauseAfterSequenceComplete to false and also clears
                        // _isAbortRun, so the flag must be set after the call or it would be lost.
                        this.ResumeIt();
                        _shouldPauseAfterSequenceComplete = true;
                    }
                }
            }
        }

        /// <summary>
        /// Resetting the instrument method here only resets the _fileCheck state.
        /// </summary>
        private void ResetInstrumentMethod()
        {
            _fileCheck.Reset();
        }

        #region Called by HQ

        /// <summary>
        ///     Add some error records to the submissions audit table.
        /// </summary>
        internal void AddErrorRecordsFromInstrument(string deviceName, string xmlRecords)
        {
            try
            {
                // Without a current submission the audit data stays null, and that null is passed
                // on to LogInstrumentErrorsToCfrAudit.
                CfrAuditData sb = null;

                if (_currentSubmission != null)
                {
                    sb = _currentSubmission.AuditData;
                }

                // Any exception from logging is traced and swallowed, so an instrument's error
                // report never reaches the caller as an exception.
                _manager.LogInstrumentErrorsToCfrAudit(deviceName, sb, xmlRecords);

            }
            catch (Exception ex)
            {
                Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.AddErrorRecordsFromInstrument", ex.Message);
            }
        }

        /// <summary>
        /// Set a "fresh" barcode received from an instrument for immediate use by the current (or next) sample run
        /// </summary>
        internal void SetBarcodeFromInstrument(string deviceName, string barcode, int flags)
        {
            try
            {
                // The barcode is replaced under the same lock that DoWaitBarCode takes it with.
                lock (_instrumentSuppliedBarcodeLock)
                {
                    // Each call replaces whatever barcode was stored before, so only the latest
                    // barcode is available to the waiting sample. The integer flags are cast to
                    // BarcodeStatus without a range check.
                    _instrumentSuppliedBarcode = new InstrumentBarcode(barcode, (BarcodeStatus)flags);
                }
            }
            catch (Exception ex)
            {
                Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.SetBarcodeFromInstrument", ex.Message);
            }
        }

        /// <summary>
        /// Wraps a message sent by an instrument and raises it as a RunEvent.Notification. The
        /// message is traced before the try, so it is logged even when building or routing it
        /// fails.
        /// </summary>
        internal void SendMessageFromInstrument(string deviceName, int errorCode, string message, int flags,
            int sequenceNumber, int messageTime,
            InstrumentMessageSeverityLevel severityLevel = InstrumentMessageSeverityLevel.None,
            string additionalInfoInJson = "")
        {
            Tracing.WriteLine(Tracing.Severity.Debug, "InstrumentManager.SendMessageFromInstrument",
                "received message from device " + deviceName +
                ": errorCode=" + errorCode + ", message=" + message);

            try
            {
                // Packs the raw fields into one message; additionalInfoInJson is an empty string
                // when the caller leaves it out.
                var instrumentMessage = new InstrumentMessage
                (
                    true,
                    severityLevel,
                    errorCode,
                    message,
                    flags,
                    sequenceNumber,
                    messageTime,
                    additionalInfoInJson
                );

                // In multiplexing mode with a current submission, the notification goes to the
                // submission that owns the first sample in the acquisition queue, not to
                // _currentSubmission itself. If that sample is not queued, the message is dropped.
                if (!IsMuxDeviceConnected || _currentSubmission == null)
                {
                    // Outside multiplexing mode, or with no submission, the event goes to
                    // _currentSubmission, which may be null here.
                    OnRunEventNotify(_currentSubmission, RunEvent.Notification, false, deviceName, instrumentMessage);
                }
                else if (0 < _currentSubmission.Sequence.AcquisitionSamples.Count)
                {
                    // The owning submission is looked up by the id of the first sample. If that
                    // sample is not in _acquisitionQueue, no event is raised.
                    if (_acquisitionQueue.Contains(_currentSubmission.Sequence.AcquisitionSamples[0].Id))
                    {
                        OnRunEventNotify(_acquisitionQueue.GetSubmission(_currentSubmission.Sequence.AcquisitionSamples[0].Id),
                            RunEvent.Notification, false, deviceName, instrumentMessage);
                    }
                }
            }
            catch (Exception ex)
            {
                Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.SendMessageFromInstrument", ex.Message);
            }
        }
        #endregion

        #region Called by HQ and Stock TraX

        public InstrumentInfo InstrumentInfo
        {
            get
            {
                // Returned directly from the instrument without taking any lock.
                return _instrument.Info;
            }
        }

        public Guid[] SequenceList
        {
            get
            {
                // Both list properties lock this object first and then _queue.SyncRoot, always in
                // that order.
                lock (this) // don't let the IM change the sequence while we're getting the list!
                {
                    int size;
                    Guid[] list;
                    int i;

                    lock (_queue.SyncRoot)
                    {
                        // we'll have this some new number of elements at the end

                        size = (_currentSubmission == null) ? 0 : 1;

                        // The size counts the running sequence plus every queued submission before
                        // any duplicate is removed.
                        size += _queue.Count;

                        //The second test on behavior: we don't want to show the SEQ running, and then show it again in the list as awaiting,
                        //but we already incremented the size to +1 after we grabbed the new 'running/curr' test, so we must now decrement
                        //the count +1 back to remove the dupe from the transfer list.
                        if (IsMuxDeviceConnected)
                        {
                            if (_currentSubmission != null)
                            {
                                if (null != _queue.Peek(_currentSubmission.Sequence.Id))
                                {
                                    // In multiplexing mode the running sequence can still be in
                                    // _queue. For example, a current sequence plus 3 queued
                                    // entries, one of them the same sequence, gives 1 + 3 - 1 = 3
                                    // slots, and the loop below skips the duplicate by
                                    // SubmissionId.
                                    --size;
                                }
                            }
                        }

                        // The running sequence goes first, followed by the queued sequences in the
                        // queue's enumeration order.
                        list = new Guid[size];
                        i = 0;

                        if (_currentSubmission != null)
                            list[i++] = _currentSubmission.Sequence.Id;

                        foreach (Submission submission in _queue)
                        {
                            if ((_currentSubmission == null) ||
                                (_currentSubmission.SubmissionId != submission.SubmissionId))
                                list[i++] = submission.Sequence.Id;
                        }

                        return list;
                    }
                }
            }
        }

        public Guid[] NonEmptySequenceList
        {
            get
            {
                lock (this) // don't let the IM change the sequence while we're getting the list!
                {
                    int size;
                    Guid[] list;
                    int i;

                    lock (_queue.SyncRoot)
                    {
                        // The running sequence is listed only when it is not empty, but every
                        // queued sequence is listed whether or not it is empty.
                        size = (_currentSubmission == null || _currentSubmission.Sequence.IsEmpty) ? 0 : 1;

                        size += _queue.Count;
                        list = new Guid[size];
                        i = 0;

                        if (_currentSubmission != null && !_currentSubmission.Sequence.IsEmpty)
                            list[i++] = _currentSubmission.Sequence.Id;

                        foreach (Submission submission in _queue)
                            list[i++] = submission.Sequence.Id;

                        return list;
                    }
                }
            }
        }
        /// <summary>
        ///     Current metadata about what the Instrument is doing.
        /// </summary>
        public RunStateInfo RunStateInfo
        {
            get
            {
                // The run state, alias, sequence and sample are read under one lock, so they
                // describe the same moment.
                lock (this)
                {
                    if (_currentSubmission != null)
                    {
                        AcquisitionSequence sequence = _currentSubmission.Sequence;

                        // A _sampleIndex outside the range, such as -1 before the first sample
                        // starts, reports Guid.Empty as the sample.
                        Guid sampleId = (_sampleIndex >= 0 && _sampleIndex < sequence.AcquisitionSamples.Count)
                            ? sequence.AcquisitionSamples[_sampleIndex].Id
                            : Guid.Empty;

                        return new RunStateInfo(_runState, _runStateAlias, sequence.Id, sampleId);
                    }

                    return new RunStateInfo(_runState, _runStateAlias);
                }
            }
        }

        public DeviceStatusInfo[] DeviceStatusInfo
        {
            get
            {
                // If statuses have never been set up, an empty array is returned rather than null.
                if (_statuses == null)
                {
                    return new DeviceStatusInfo[0];
                }

                lock (_statuses)
                {
                    // Statuses are refreshed and copied under the same lock, so the array
                    // describes a single update.
                    _statuses.Update();
                    var infos = new DeviceStatusInfo[_statuses.Count];
                    for (var i = 0; i < _statuses.Count; i++)
                    {
                        infos[i] = _statuses[i];

                    }

                    return infos;
                }
            }
        }

        /// <summary>
        /// PauseIt and ResumeIt test this flag so that OnPaused and OnResumed are raised only when
        /// the state really changes.
        /// </summary>
        public bool IsPaused
        {
            get
            {
                return _isPaused;
            }

            set
            {
                _isPaused = value;
            }
        }


        /// <summary>
        /// Recomputes two flags that record whether anything is left to acquire: samples in the
        /// current sequence, and sequences in _queue.
        /// </summary>
        private void UpdateSequencesStatus()
        {
            // Both flags start out true and are cleared only when work is found. With no
            // submission or no sequence they stay true.
            _areSamplesDepletedInCurrentSequence = true;
            _areSequencesDepleted = true;
            if (_currentSubmission == null || _currentSubmission.Sequence == null)
            {
                return;
            }

            if (_queue != null)
            {
                if (_queue.Peek() != null)
                {
                    _areSequencesDepleted = false;

                    // For example, outside multiplexing mode with 5 samples and a queued sequence,
                    // _sampleIndex 4 leaves the samples flag true and _sampleIndex 2 makes it
                    // false. In multiplexing mode the samples flag stays true.
                    if (!IsMuxDeviceConnected)
                    {
                        _areSamplesDepletedInCurrentSequence = (_sampleIndex == _currentSubmission.Sequence.AcquisitionSamples.Count - 1);
                    }
                }
                else
                {
                    if (!IsMuxDeviceConnected)
                    {
                        if (_sampleIndex != _currentSubmission.Sequence.AcquisitionSamples.Count - 1)
                        {
                            _areSamplesDepletedInCurrentSequence = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// In multiplexing mode the pause attempt is reported only when not already paused, while
        /// PauseIt runs either way.
        /// </summary>
        public void Pause()
        {
            if (IsMuxDeviceConnected)
            {
                if (!IsPaused)
                {
                    _instrumentManagerAccessor.OnNotifiedUserPauseAttempt();
                }
            }

            PauseIt();
        }

        private void PauseIt()
        {
            Tracing.WriteLine(Tracing.Severity.Debug, "InstrumentManager.Pause", "enter");
            // The depletion flags are refreshed on every call, even when the queue is already
            // paused.
            UpdateSequencesStatus();
            // OnPaused is raised only on the change from running to paused.
            if (!IsPaused)
            {
                IsPaused = true;
                OnPaused();
            }
            Tracing.WriteLine(Tracing.Severity.Debug, "InstrumentManager.Pause", "exit");
        }

        public void Resume()
        {
            if (IsMuxDeviceConnected)
            {
                //make sure we don't list Resume as an action in our process record plotting - this only resumes if we are paused.
                //Resume action attempt notification inside ResumeIt is unconditional, so we test for pause here.
                if (this.IsPaused)
                {
                    _instrumentManagerAccessor.OnNotifiedUserResumeAttempt();
                }
            }

            ResumeIt();
        }

        private void ResumeIt()
        {
            Tracing.WriteLine(Tracing.Severity.Debug, "InstrumentManager.ResumeIt", "enter");
            // Cleared on every call, even when not paused, so an explicit resume cancels any pause
            // planned for the end of a sequence.
            _shouldPauseAfterSequenceComplete = false;
            if (IsPaused)
            {
                // Resuming drops any pending stop request and multiplexing stop request, so a
                // stale request cannot act after the resume.
                _isAbortRun = false;
                _isMuxRequestedStopRun = false;
                IsPaused = false;
                OnResumed();
            }
            Tracing.WriteLine(Tracing.Severity.Debug, "InstrumentManager.ResumeIt", "exit");
        }

        public bool StartRun()
        {
            if (IsMuxDeviceConnected)
            {
                _instrumentManagerAccessor.OnNotifiedUserStartRunAttempt();
            }

            return this.StartSampleRun();
        }

        /// <summary>
        /// A run marked as a start only when not paused; from a paused state this just resumes. It
        /// always returns true.
        /// </summary>
        private bool StartSampleRun()
        {
            Tracing.WriteLine(Tracing.Severity.Debug, "InstrumentManager.StartRun", "enter");
            // _isStartRun is set only when not paused, so starting from a paused state does not
            // raise it.
            if (!IsPaused)
            {
                _isStartRun = true;
            }

            ResumeIt();
            Tracing.WriteLine(Tracing.Severity.Debug, "InstrumentManager.StartRun", "exit");
            return true;
        }

        public bool StopRun()
        {
            if (IsMuxDeviceConnected)
            {
                _instrumentManagerAccessor.OnNotifiedUserStopRunAttempt();
            }

            return this.StopCurrentRun();
        }

        /// <summary>
        /// Marks the current submission for abort; DoAbort later reads and clears the flag. With no
        /// submission, nothing is flagged and the method only waits below.
        /// </summary>
        private bool StopCurrentRun()
        {
            Tracing.WriteLine(Tracing.Severity.Debug, "InstrumentManager.StopRun", "enter");
            if (_currentSubmission != null)
            {
                _isAbortRun = true;
                if (!IsMuxDeviceConnected)
                {
                    if (_isAbortRun)
                    {
                        // The state before the abort is remembered, and an idle run is not moved
                        // to Aborting.
                        _stateBeforeAbort = _runState;
                        if (_stateBeforeAbort != RunState.Idle)
                        {
                            SetRunState(RunState.Aborting);
                        }
                    }
                }

                // In multiplexing mode the queue is paused at once instead of moving to Aborting.
                if (IsMuxDeviceConnected)
                {
                    //for multiplexing we want to sit in pause while we wait on the PSs to stop taking bottles (if they are today)
                    this.PauseIt();
                }
            }

            var startTime = DateTime.Now;
            // Waits up to 2 seconds, checking every 10 ms, for the queue to pause, and returns
            // true whether or not it did. In multiplexing mode PauseIt above has already paused
            // it, so the loop exits at once.
            while (!this.IsPaused && TimeSpan.FromSeconds(2) > DateTime.Now - startTime)
            {
                Thread.Sleep(10);
            }
            Tracing.WriteLine(Tracing.Severity.Debug, "InstrumentManager.StopRun", "exit");
            return true;
        }

        /// <summary>
        /// Drains every pending mode change and applies each one to a single device. The queue
        /// stays locked the whole time, so callers of SetDeviceOperatingMode block until draining
        /// ends.
        /// </summary>
        public void ProcessDeviceOperatingModeQueue()
        {
            if (_changeOperatingModeQueue != null)
            {
                lock (_changeOperatingModeQueue.SyncRoot)
                {
                    while (_changeOperatingModeQueue.Count > 0)
                    {
                        // Null entries are skipped, and a failed change is not put back on the
                        // queue.
                        DeviceOperatingModeItem operatingModeItem = (DeviceOperatingModeItem)_changeOperatingModeQueue.Dequeue();
                        if (operatingModeItem != null)
                        {
                            ChangeDeviceMode(new[] { operatingModeItem.DeviceName }, operatingModeItem.OperatingMode);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Queues one request for each device and applies nothing yet. If the queue does not exist,
        /// the call does nothing.
        /// </summary>
        public void SetDeviceOperatingMode(DeviceOperatingMode operatingMode)
        {
            try
            {
                if (_changeOperatingModeQueue != null)
                {
                    // set operating mode for all devices.

                    foreach (DeviceEx device in _instrument.Devices)
                    {
                        var operatingModeItem = new DeviceOperatingModeItem(device.Name, operatingMode);
                        // The lock is taken for each item, so a drain can run between two enqueues
                        // and apply only some of the devices.
                        lock (_changeOperatingModeQueue.SyncRoot)
                        {
                            _changeOperatingModeQueue.Enqueue(operatingModeItem);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.SetDeviceOperatingMode", ex.Message);
            }

        }

        /// <summary>
        /// Same as the overload above, but only devices whose DeviceType matches are queued.
        /// </summary>
        public void SetDeviceOperatingMode(DeviceType deviceType, DeviceOperatingMode operatingMode)
        {
            try
            {
                if (_changeOperatingModeQueue != null)
                {
                    // set operating mode for all devices of the given type.

                    foreach (DeviceEx device in _instrument.Devices)
                    {
                        if (device.DeviceType == deviceType)
                        {
                            var operatingModeItem = new DeviceOperatingModeItem(device.Name, operatingMode);
                            lock (_changeOperatingModeQueue.SyncRoot)
                            {
                                _changeOperatingModeQueue.Enqueue(operatingModeItem);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.SetDeviceOperatingMode", ex.Message);
            }
        }

        /// <summary>
        /// Only the first device whose name matches exactly (ordinal and case-sensitive) is queued;
        /// an unknown name queues nothing.
        /// </summary>
        public void SetDeviceOperatingMode(string deviceName, DeviceOperatingMode operatingMode)
        {
            try
            {
                if (_changeOperatingModeQueue != null)
                {
                    // set operating mode for the named device.

                    foreach (DeviceEx device in _instrument.Devices)
                    {
                        if (device.Name == deviceName)
                        {
                            var operatingModeItem = new DeviceOperatingModeItem(device.Name, operatingMode);
                            lock (_changeOperatingModeQueue.SyncRoot)
                            {
                                _changeOperatingModeQueue.Enqueue(operatingModeItem);
                            }

                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.SetDeviceOperatingMode", ex.Message);
            }

        }

        /// <summary>
        /// Applies a mode change and raises RunEvent.OperatingModeChanged with the failed device
        /// names only when the change fails; a success raises no event.
        /// </summary>
        private void ChangeDeviceMode(string[] deviceNames, DeviceOperatingMode operatingMode)
        {
            try
            {
                List<string> failedDeviceNames;

                // Only failures are reported, and the event is routed the same way as in
                // SendMessageFromInstrument.
                if (!_instrument.ChangeOperatingMode(deviceNames, operatingMode, out failedDeviceNames))
                {
                    if (!IsMuxDeviceConnected)
                    {
                        this.OnRunEventNotify(_currentSubmission, RunEvent.OperatingModeChanged, true, failedDeviceNames, null);
                    }
                    else
                    {
                        // In multiplexing mode the event goes to the submission that owns the
                        // first sample, and nothing is raised if that sample is not queued.
                        if (0 < _currentSubmission.Sequence.AcquisitionSamples.Count)
                        {
                            if (_acquisitionQueue.Contains(_currentSubmission.Sequence.AcquisitionSamples[0].Id))
                            {
                                this.OnRunEventNotify(_acquisitionQueue.GetSubmission(_currentSubmission.Sequence.AcquisitionSamples[0].Id),
                                  RunEvent.OperatingModeChanged, true, failedDeviceNames, null);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.ChangeDeviceMode", ex.Message);
            }
        }
        /// <summary>
        ///     Used by external parties to learn about the state of a particular submission.
        /// </summary>
        /// <param name="sequenceId">
        ///     The sequence to check status on.
        /// </param>
        /// <returns>
        ///     The current state of that submission.
        /// </returns>
        public SequenceStatus GetSequenceStatus(Guid sequenceId)
        {
            // Status is checked in order of precedence: Running, then Waiting, then Completed from
            // the archive, then Unknown.
            lock (this)
            {
                if (_currentSubmission != null && _currentSubmission.Sequence.Id == sequenceId)
                {
                    return SequenceStatus.Running;
                }

                if (_queue.Contains(sequenceId))
                {
                    return SequenceStatus.Waiting;
                }
            }
            //if not in the queue and not running, see if its already been completed & abort/stop'd
            lock (_idSequenceArchive)
            {
                // The archive has its own lock, taken only after the lock on this object has been
                // released.
                if (_idSequenceArchive.Contains(sequenceId))
                {
                    return SequenceStatus.Completed;
                }
            }
            return SequenceStatus.Unknown;
        }

        public int GetSubmissionId(Guid sequenceId)
        {
            // If the sequence is neither running nor queued, the current submission id is returned
            // as a fallback.
            int submissionId = _currentSubmissionId;

            lock (this)
            {
                // The running submission is matched by sequence id, and otherwise the queue is
                // looked up by the same id.
                Submission submission = ((_currentSubmission != null && _currentSubmission.Sequence.Id == sequenceId)
                    ? _currentSubmission : _queue[sequenceId]);

                if (submission != null)
                {
                    submissionId = submission.SubmissionId;
                }
            }

            return submissionId;
        }

        public bool SequenceHasPriority(Guid sequenceId)
        {
            // A sequence that is not found reports no priority.
            bool priority = false;

            lock (this)
            {
                Submission submission = ((_currentSubmission != null && _currentSubmission.Sequence.Id == sequenceId)
                    ? _currentSubmission : _queue[sequenceId]);

                if (submission != null)
                {
                    priority = submission.HasPriority;
                }
            }

            return priority;
        }

        /// <summary>
        ///     Find the row in the Sequence that matches the specified sample id.
        /// </summary>
        /// <param name="sequenceId">
        ///     The sequence of interest.
        /// </param>
        /// <param name="sampleId">
        ///     The sample of interest.
        /// </param>
        /// <returns>
        ///     Positive if found, negative if not found.
        /// </returns>
        public int GetSequenceRowIndex(Guid sequenceId, Guid sampleId)
        {
            // A missing submission or an unmapped sample gives -1.
            int rowIndex = -1;

            lock (this)
            {
                Submission submission = ((_currentSubmission != null && _currentSubmission.Sequence.Id == sequenceId)
                    ? _currentSubmission : _queue[sequenceId]);

                // A failed TryGetValue may overwrite rowIndex through its out parameter, so it is
                // set back to -1.
                if (submission != null && !submission.SampleToSequenceRowMap.TryGetValue(sampleId, out rowIndex))
                {
                    rowIndex = -1;
                }
            }

            return rowIndex;
        }

        public AcquisitionSequence GetSequence(Guid sequenceId)
        {
            lock (this)
            {
                Submission submission;
                // Outside multiplexing mode the lookup matches that of GetSubmissionId.
                if (!IsMuxDeviceConnected)
                {
                    submission = ((_currentSubmission != null && _currentSubmission.Sequence.Id == sequenceId)
                        ? _currentSubmission : _queue[sequenceId]);
                }
                else
                {
                    // running in multiplexing mode
                    if (_currentSubmission != null && 
                        _currentSubmission.Sequence.Id == sequenceId)
                    {
                        // In multiplexing mode the running sequence is resolved through
                        // _acquisitionQueue by the id of its first sample. This assumes the
                        // sequence has at least one sample and may return another submission that
                        // owns that sample.
                        submission = _acquisitionQueue.GetSubmission((_currentSubmission.Sequence.AcquisitionSamples[0].Id));
                    }
                    else
                    {
                        // Contains is checked before the indexer, so an unknown id gives null
                        // rather than a lookup.
                        submission = (_queue.Contains(sequenceId) ? _queue[sequenceId] : null);
                    }
                }

                // Only when neither the running nor a queued submission matches does the lookup
                // fall back to the archive.
                if (submission != null)
                {
                    return submission.Sequence;
                }
            }

            //only if not found with the case above
            return GetArchiveSequence(sequenceId);
        }
        #endregion

        #endregion
    }
}
