/*
 * Runs the per-state actions of the instrument state machine: loading and initializing devices,
 * waiting for them to become ready, picking up the next queued sequence, handling barcodes,
 * sending the method and deciding when a run may start. Each Do… routine reads the shared device
 * status collection `_statuses`, the submission queue and the current submission and sample index,
 * and moves the machine on by calling SetRunState. A routine that cannot advance returns and is
 * called again on a later pass. HandleDeviceStatusChanges reports status changes, stops devices
 * when a run goes wrong and applies the configured shutdown mode. When a mux device is connected,
 * run events go to the acquisition-queue submission that owns the current sequence's first sample
 * instead of the current submission.
 */
namespace BrimerelFisher.Foundation.AcquisitionService {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.ServiceProcess;
    using System.Runtime.Remoting;
    using System.Security.Principal;
    using System.Globalization;
    using BrimerelFisher.Foundation.Acquisition;
    using BrimerelFisher.Foundation.Acquisition.HelperMethods;
    using BrimerelFisher.Foundation.Configuration;
    using BrimerelFisher.Foundation.Data;
    using BrimerelFisher.Foundation.Devices;
    using BrimerelFisher.Foundation.Utilities;
    using BrimerelFisher.Foundation.Multiplexing;
    using BrimerelFisher.Foundation.AcquisitionService.Properties;

    using BrimerelFisher.CommonCore.Data;
    using BrimerelFisher.CommonCore.Data.Interfaces;
    using BrimerelFisher.CommonCore.Data.FilterEnums;

    //
    // This class handles instrument control
    // This class controls the instrument by sending commands to the individual hardware components
    // -----------------
    // Every time a device status changes, it is written to the log and reported to the UI
    //
    internal partial class InstrumentManager : IDisposable {

        //
        // HandleDeviceStatusChanges - logs and reports changed device statuses,
        //	stops the run when devices fail and applies the configured intelligent shutdown mode
        //
        private void HandleDeviceStatusChanges() {
            // Filled with every device that is neither detached nor Initializing, NotReady,
            // RecoverReady or RecoverOn, so devices running normally are included; these are the
            // devices the stop-run below is sent to.
            var errorDevices = new List<string>();
            // Holds only devices whose status changed in this pass and is now one of the detached
            // states, so a non-empty list means a detach has just happened.
            var info = new List<string>();
            // Holds every currently detached device, changed or not; an empty list is what lets
            // the deferred abort at the end of this method go ahead.
            var warnings = new List<string>();
            try {
                // The lock keeps the read of each status, its change flag and the flag reset
                // together, so the Update calls made elsewhere under the same lock cannot
                // interleave with them.
                lock (_statuses) {
                    for (int i = 0; i < _statuses.Count; i++) {
                        if (DeviceStatus.Detaching == _statuses[i].Status ||
                            DeviceStatus.Detached == _statuses[i].Status ||
                            DeviceStatus.PhysicallyDetached == _statuses[i].Status) {
                            warnings.Add(_statuses[i].Name);
                        } else if (DeviceStatus.Initializing != _statuses[i].Status &&
                            DeviceStatus.NotReady != _statuses[i].Status &&
                            DeviceStatus.RecoverReady != _statuses[i].Status &&
                            DeviceStatus.RecoverOn != _statuses[i].Status) {
                            errorDevices.Add(_statuses[i].Name);
                        }
                        // Only entries flagged as changed are reported, and the flag is cleared
                        // afterwards, so each change is raised, tracked and traced once.
                        if (_statuses.IsChanged[i]) {
                            if (DeviceStatus.Detaching == _statuses[i].Status ||
                                DeviceStatus.Detached == _statuses[i].Status ||
                                DeviceStatus.PhysicallyDetached == _statuses[i].Status) {
                                info.Add(_statuses[i].Name);
                            }
                            // When sample tracking reports a start from this status, the raw
                            // file's creation date is set to the tracked run start time.
                            if (_sampleTracking.Track(_statuses[i])) {
                                _rawFileWriter.UpdateCreationDate(_sampleTracking.StartRunTime);
                            }
                            OnDeviceStatusChanged(_statuses[i]);
                            Tracing.WriteLine(Tracing.Severity.Verbose, "DeviceStatus", String.Format(CultureInfo.InvariantCulture, "device {0}, status = {1}", _statuses[i].Name, _statuses[i].Status));
                            _statuses.IsChanged[i] = false;
                        }
                    }
                }
                // Everything below that reacts to a run needs a current submission; without one,
                // device errors are only traced.
                if (null != _currentSubmission) {
                    // Without a mux device the local abort flag decides; with one, the mux
                    // stop-run request decides.
                    if ((!IsMuxDeviceConnected && _isAbortRun) ||
                        (IsMuxDeviceConnected &&
                        _isMuxRequestedStopRun)) {
                        // The state is recorded before changing it, and an Error state is kept
                        // rather than replaced by Abort.
                        _stateBeforeAbort = _runState;
                        if (RunState.Error != _stateBeforeAbort) {
                            SetRunState(RunState.Abort);
                        }
                    } else if (_statuses.IsError) {
                        Tracing.WriteLine(Tracing.Severity.Info, "InstrumentManager.HandleDeviceStatusChanges", "_currentSubmission != null && _statuses.IsError");
                        // The early stop-run is sent only when a device detached in this pass and
                        // at least one other device is in the collected list.
                        if (0 < info.Count &&
                            0 < errorDevices.Count) {    // stop the non-failing devices
                            // Logs connected-device info, waits one second, refreshes the raw
                            // file's view, and logs again only if the refresh succeeds. Any
                            // exception is swallowed, so the stop-run below is still sent.
                            try {
                                if (null != _rawFileWriter) {
                                    LogConnectedDevicesInfo(_rawFileWriter, "InstrumentManager.HandleDeviceStatusChanges", true);

                                    Thread.Sleep(1000);

                                    if (!_rawFileWriter.RefreshViewOfFile()) {
                                        Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.HandleDeviceStatusChanges", "RefreshViewOfFile error: " + GetRawFileWriterErrorAndWarningMsg(_rawFileWriter));
                                    } else {
                                        LogConnectedDevicesInfo(_rawFileWriter, "InstrumentManager.HandleDeviceStatusChanges", false);
                                    }
                                }
                            }
                            catch (Exception) {
                                // swallow
                            }
                            SendStopRun(errorDevices.ToArray());
                            // The list is cleared after use because it is not read again in this
                            // pass.
                            errorDevices.Clear();
                            // This flag makes the check at the end of the method call DoAbort on a
                            // later pass, once no device is still detached.
                            _needAbortRunAfterDetectingAllDevicesNowNormal = true;
                            Tracing.WriteLine(Tracing.Severity.Verbose, "InstrumentManager.HandleDeviceStatusChanges", "Device in error, send stoprun to non-failing devices");
                        }

                        // Returning here also skips the deferred abort check at the end, so an
                        // Error state suppresses repeat notifications and that check for this
                        // pass.
                        if (RunState == RunState.Error)
                            return; // don't send error notifications again

                        Thread.Sleep(2500);
                        var notify = false;
                        // Error notifications are throttled by the 30000 interval passed to
                        // TimeHasPassed; DoLoad resets the time to DateTime.MinValue, so the first
                        // error after a load is not held back.
                        if (TimeUtilities.TimeHasPassed(_lastDeviceErrorNotificationTime, 30000)) {
                            // Without a mux device the current submission is notified. With one,
                            // the queued submission owning the first sample is notified, and
                            // nothing is sent if the sequence has no samples or the queue lacks
                            // that id. The same pattern recurs below.
                            if (!IsMuxDeviceConnected) {
                                OnRunEventNotify(_currentSubmission, RunEvent.Exception, true, _statuses.DevicesWithError, null);
                            } else if (0 < _currentSubmission.Sequence.AcquisitionSamples.Count &&
                                _acquisitionQueue.Contains(_currentSubmission.Sequence.AcquisitionSamples[0].Id)) {
                                OnRunEventNotify(
                                    _acquisitionQueue.GetSubmission(_currentSubmission.Sequence.AcquisitionSamples[0].Id),
                                    RunEvent.Exception,
                                    true,
                                    _statuses.DevicesWithError);
                            }
                            // The error is recorded on the current sample only when _sampleIndex
                            // is within the sample list, e.g. index 2 with 3 samples, but not
                            // index -1 or 3.
                            if (_sampleIndex >= 0 && _sampleIndex < _currentSubmission.Sequence.AcquisitionSamples.Count) {
                                _currentSubmission.Sequence.AcquisitionSamples[_sampleIndex].AppendError(Resources.ErrDeviceError);
                            }
                            _lastDeviceErrorNotificationTime = DateTime.Now;
                            // Records that the throttled notification went out, so the
                            // detached-device event below is sent at the same rate.
                            notify = true;
                        }

                        // Any mode other than the three listed cases matches no case and does
                        // nothing.
                        var shutdown = ConfigInfo.IntelligentShutdownMode;
                        switch (shutdown) {
                            case IntelligentShutDownMode.TurnOffDevicesStopSequence:
                                ResetInstrumentMethod();
                                break;
                            case IntelligentShutDownMode.TurnOffDevicesPauseSequence:
                                // The pause mode stops every device named by the sequence, then
                                // tries to re-initialize only the devices that are in error.
                                var deviceNames = _currentSubmission.Sequence.AcquisitionParameters.DeviceNames;
                                Tracing.WriteLine(Tracing.Severity.Verbose, "InstrumentManager.HandleDeviceStatusChanges", "SendStopRun will be called because IntelligentShutDownMode is TurnOffDevicesPauseSequence");
                                SendStopRun(deviceNames);
                                var devicesWithError = _statuses.DevicesWithError;
                                List<string> initDevicesWithError;
                                // On failure the failure is reported and no wait is done; on
                                // success the statuses are polled below.
                                if (!_instrument.Initialize(devicesWithError, out initDevicesWithError)) {
                                    if (!IsMuxDeviceConnected) {
                                        OnRunEventNotify(_currentSubmission, RunEvent.InitializeFailure, true, initDevicesWithError);
                                    } else if (0 < _currentSubmission.Sequence.AcquisitionSamples.Count &&
                                        _acquisitionQueue.Contains(_currentSubmission.Sequence.AcquisitionSamples[0].Id)) {
                                        OnRunEventNotify(
                                            _acquisitionQueue.GetSubmission(_currentSubmission.Sequence.AcquisitionSamples[0].Id),
                                            RunEvent.InitializeFailure,
                                            true,
                                            initDevicesWithError);
                                    }
                                    // Don't do the wait, we'll get another chance on the next pass of the state machine
                                } else {
                                    // Wait for the devices while they are being initialized
                                    UpdateDevicesInUse();
                                    // Polls at most 10 times with a one-second sleep between
                                    // tries, so this waits up to about 10 seconds and stops early
                                    // once all devices report ready.
                                    for (var loop = 0; loop < 10; loop++) {
                                        lock (_statuses) {
                                            _statuses.Update();
                                        }

                                        if (_statuses.IsReady) {
                                            break;
                                        }

                                        Thread.Sleep(1000);
                                    }
                                }

                                // We give it at least once chance above, now we take away its ability to make further complaints
                                ChangeDeviceMode(deviceNames, DeviceOperatingMode.SilentNotReady);
                                // The statuses are refreshed under the lock after the mode change,
                                // so the collection reflects the silenced devices before the run
                                // is aborted.
                                lock (_statuses) {
                                    _statuses.Update();
                                }

                                ResetInstrumentMethod();
                                // The state before the abort is recorded here even when it is
                                // Error, unlike the abort path above.
                                _stateBeforeAbort = _runState;
                                SetRunState(RunState.Abort);
                                break;
                            case IntelligentShutDownMode.DoNothing:
                                break;
                        }
                        // Detached devices are reported only in a pass that also sent the
                        // throttled error notification.
                        if (_statuses.HasDetachedDevices) {
                            if (notify) {
                                if (!IsMuxDeviceConnected) {
                                    OnRunEventNotify(_currentSubmission, RunEvent.DeviceDetached, true, _statuses.DetachedDevices);
                                } else if (0 < _currentSubmission.Sequence.AcquisitionSamples.Count &&
                                    _acquisitionQueue.Contains(_currentSubmission.Sequence.AcquisitionSamples[0].Id)) {
                                    OnRunEventNotify(
                                        _acquisitionQueue.GetSubmission(_currentSubmission.Sequence.AcquisitionSamples[0].Id),
                                        RunEvent.DeviceDetached,
                                        true,
                                        _statuses.DetachedDevices);
                                }
                            }
                        }
                    }
                } else if (_statuses.IsError) {
                    Tracing.WriteLine(Tracing.Severity.Info, "InstrumentManager.HandleDeviceStatusChanges", "_currentSubmission == null && _statuses.IsError");
                }
                // Runs once the early stop-run has been sent and no device is currently detached.
                // It is reached on any pass that gets this far, with or without a current
                // submission.
                if (_needAbortRunAfterDetectingAllDevicesNowNormal && warnings.Count == 0) {
                    DoAbort();
                }
            }
            catch (Exception e) {
                // Exceptions are traced by message only and are not rethrown, so the state machine
                // keeps running.
                Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.HandleDeviceStatusChanges", e.Message);
            }
        }


        //
        // Internal handlers to support the instrument thread and state machine
        //
        //
        // State action routines	
        //		Exceptions are caught and written to the trace
        //
        //
        // DoError, checks the device error status
        public void DoError() {
            try {
                // Reading the property inside the try means any exception thrown while computing
                // the error state is traced instead of escaping the state action.
                var err = _statuses.IsError;
            }
            catch (Exception e) {
                Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.DoError()", e.Message);
            }
        }

        //
        // Do load, load the devices and advance the state
        //
        public void DoLoad() {
            try {
                // Both timestamps are reset to the earliest time, so the first initialize attempt
                // and the first error notification after a load are not throttled by earlier ones.
                _lastInitializeTime = DateTime.MinValue;
                _lastDeviceErrorNotificationTime = DateTime.MinValue;
                int status_grace_ms = 0;
                // The 2000 status grace value applies only to a reload that follows an earlier
                // load, and the flag is cleared so later loads start with 0.
                if (_isReloadAfterPreviousLoad) {
                    status_grace_ms = 2000;
                    _isReloadAfterPreviousLoad = false;
                }

                // The collection is dropped before loading, so a failed load leaves no status
                // collection from the previous device set, and the state stays as it is.
                _statuses = null;
                if (_instrument.LoadDevices(status_grace_ms)) {
                    // A new status collection is built from the loaded devices before moving to
                    // WaitInitialize, which reads it.
                    _statuses = new DeviceStatusInfoCollection(_instrument.Devices);
                    SetRunState(RunState.WaitInitialize);
                }
            }
            catch (Exception e) {
                Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.DoLoad()", e.Message);
            }
        }


        //
        //  DoInitialize, put the system into a load ready state
        //
        public void DoInitialize() {
            try {
                // Initialization is attempted only when the 30000 interval passed to TimeHasPassed
                // has elapsed since the last attempt.
                if (TimeUtilities.TimeHasPassed(_lastInitializeTime, 30000)) {
                    List<string> initDevicesWithError;
                    if (!_instrument.Initialize(out initDevicesWithError)) {
                        // With no current submission the failure is told as without a mux
                        // device, as the device notifications are.
                        if (!IsMuxDeviceConnected || _currentSubmission == null) {
                            OnRunEventNotify(_currentSubmission, RunEvent.InitializeFailure, true, initDevicesWithError);
                        } else if (0 < _currentSubmission.Sequence.AcquisitionSamples.Count &&
                            _acquisitionQueue.Contains(_currentSubmission.Sequence.AcquisitionSamples[0].Id)) {
                            OnRunEventNotify(
                                _acquisitionQueue.GetSubmission(_currentSubmission.Sequence.AcquisitionSamples[0].Id),
                                RunEvent.InitializeFailure,
                                true,
                                initDevicesWithError);
                        }
                        // Don't do the wait, we'll get another chance on the next pass of the state machine
                    }
                    // The attempt time and the next state are set whether initialization succeeded
                    // or failed, so a failure is retried only after the interval.
                    _lastInitializeTime = DateTime.Now;
                    SetRunState(RunState.WaitForPrepForRun);
                }

            }
            catch (Exception e) {
                Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.DoInitialize()", e.Message);
            }
        }

        //
        //	DoWaitInitialize, change state to prepforrun or initialize depending upon status
        //
        public void DoWaitInitialize() {
            try {
                // Error takes priority, so the state does not change while any device is in error.
                // The state moves on only once no device is still Initializing.
                bool isBusy = _statuses.Cast<DeviceStatusInfo>().Any(deviceStatusInfo => deviceStatusInfo.Status == DeviceStatus.Initializing);
                // The busy check above runs first, so a missing collection throws and is traced
                // before the error check is reached.
                if (_statuses.IsError)
                    return;
                if (!isBusy) {
                    // The devices in use are set from the next queued submission before readiness
                    // is judged.
                    UpdateDevicesInUse();
                    // Ready goes to PrepForRun; not ready goes back to Initialize for another
                    // attempt.
                    SetRunState(_statuses.IsReady ? RunState.PrepForRun : RunState.Initialize);
                }
            }
            catch (Exception e) {
                Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.DoWaitInitialize()", e.Message);
            }
        }

        //
        //	DoWaitReady, change state to prepforrun once all devices are ready
        //
        public void DoWaitReady() {
            try {
                // The devices-in-use set is refreshed on every pass, so readiness is judged
                // against the submission now at the head of the queue.
                UpdateDevicesInUse();
                if (_statuses.IsError)
                    return;
                // Error is checked before readiness, so a device in error keeps this state waiting
                // even if the rest are ready.
                if (!_statuses.IsReady)
                    return;
                SetRunState(RunState.PrepForRun);
            }
            catch (Exception e) {
                Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.DoWaitReady()", e.Message);
            }
        }
        /// <summary>
        /// Peeks at the next queued submission under the queue's lock and marks its devices as in
        /// use. When the queue is empty, the null-conditional passes null instead of device names.
        /// </summary>
        private void UpdateDevicesInUse() {
            lock (_queue.SyncRoot) {
                var submission = _queue.Peek();
                _statuses.SetDevicesInUse(
                    submission?.Sequence.AcquisitionParameters.DeviceNames);
            }
        }


        //
        // DoReady all of the computer resources are set up and ready to go, or
        //	they are in an error state
        //
        public void DoReady() {
            try {
                // When the post-run policy handles this pass, nothing else happens until a later
                // pass.
                if (_sequencePostRunModePolicy != null && _sequencePostRunModePolicy.Execute()) {
                    return;
                }

                // A pause stops this routine only without a mux device; with one, the pass
                // continues.
                if (IsPaused && !IsMuxDeviceConnected) {
                    Tracing.WriteLine(Tracing.Severity.Verbose, "InstrumentManager.DoReady", "Return due to Pause");
                    return;
                }

                // Work counts as pending unless the local queue is empty and, when a mux device is
                // connected, the acquisition queue is empty too.
                var pending = true;
                lock (_queue.SyncRoot) {
                    if (_queue.Peek() == null) {
                        if (!IsMuxDeviceConnected ||
                            IsMuxDeviceConnected && _acquisitionQueue.Count == 0) {
                            // The queue size is written to the configuration only when it changes
                            // to 0, so repeated idle passes do not rewrite it.
                            if (_lastQueueSize != 0) {
                                _lastQueueSize = 0;
                                ConfigInfo.AcqSvcAcquisitionQueueSize = _lastQueueSize;
                            }
                            pending = false;
                        }
                    }
                }

                UpdateDevicesInUse();

                // The checks run in order: devices not ready go back to Initialize. If nothing is
                // pending, temporary sequence files are removed. Devices not all ready to
                // download, or no next sequence, wait for a later pass. Otherwise a sample is
                // started.
                if (!_statuses.IsReady) {
                    SetRunState(RunState.Initialize);
                } else if (!pending) {
                    _instrument.CleanUpTempSequenceFiles();
                } else if (!_statuses.AreAllDevicesInReadyToDownloadState) {
                    Tracing.WriteLine(Tracing.Severity.Verbose, "InstrumentManager.DoReady", "Some devices are in direct control state");
                } else if (!GetNextSequence()) {
                    Tracing.WriteLine(Tracing.Severity.Verbose, "InstrumentManager.DoReady", "!GetNextSequence");
                } else {
                    // While paused, a new sample starts only when the current sequence has run out
                    // of samples.
                    if (!IsPaused || _areSamplesDepletedInCurrentSequence) {
                        BeginNextSample();
                    }
                }
            }
            catch (Exception e) {
                Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.DoReady()", e.Message);
            }
        }


        /// <summary>
        /// Applies a barcode result to the current sample and picks the next state. It needs
        /// _currentSubmission and a valid _sampleIndex; otherwise the exception is traced and the
        /// state is left unchanged.
        /// </summary>
        private void ProcessBarCode(string barcode, BarcodeStatus barcodeStatus) {
            try {
                var sequence = _currentSubmission.Sequence;
                var sample = sequence.AcquisitionSamples[_sampleIndex];
                // A device error moves straight to BarcodeDeviceError, whatever the sample holds.
                if (barcodeStatus == BarcodeStatus.Error) {
                    SetRunState(RunState.BarcodeDeviceError);
                    return;
                } else if (sample.Barcode.Length == 0) {
                    sample.Barcode = barcode;
                    sample.BarcodeStatus = barcodeStatus;
                } else if (barcodeStatus == BarcodeStatus.Ok && barcode == sample.Barcode) {  // no change
                    sample.BarcodeStatus = barcodeStatus;
                } else {
                    if (!IsMuxDeviceConnected) {
                        OnRunEventNotify(_currentSubmission, RunEvent.BarcodeError, true, String.Empty);
                    } else if (0 < _currentSubmission.Sequence.AcquisitionSamples.Count &&
                        _acquisitionQueue.Contains(_currentSubmission.Sequence.AcquisitionSamples[0].Id)) {
                        OnRunEventNotify(
                            _acquisitionQueue.GetSubmission(_currentSubmission.Sequence.AcquisitionSamples[0].Id),
                            RunEvent.BarcodeError,
                            true,
                            String.Empty);
                    }

                    switch (sequence.AcquisitionParameters.BarcodeErrorAction) {
                        // BadChange keeps both values joined by a colon, e.g. expected "A1" and
                        // read "B2" gives "A1:B2". The run then continues to Start.
                        case BarcodeErrorAction.BadChange:
                            sample.Barcode += ":" + barcode;
                            sample.BarcodeStatus = barcodeStatus;
                            break;
                        // Skip stops the devices, marks the sample with an error, completes it and
                        // moves on, returning before the Start state is set.
                        case BarcodeErrorAction.Skip:
                            Tracing.WriteLine(Tracing.Severity.Verbose, "InstrumentManager.ProcessBarCode", "SendStopRun will be called because BarcodeErrorAction is Skip");
                            SendStopRun(sequence.AcquisitionParameters.DeviceNames);
                            sample.AppendError(Resources.ErrBarCodeSkip);
                            SampleComplete(EventLogId.BarCodeError);
                            if (!IsPaused || _areSamplesDepletedInCurrentSequence) {
                                BeginNextSample();
                            }
                            return;
                        // Pause pauses the queue and holds in BarcodePause; an action not listed
                        // here falls through to Start.
                        case BarcodeErrorAction.Pause:
                            PauseIt();
                            SetRunState(RunState.BarcodePause);
                            return;
                    }
                }
                SetRunState(RunState.Start);
            }
            catch (Exception e) {
                Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.ProcessBarCode(string, BarcodeStatus)", e.Message);
            }
        }

        public void DoReadBarCode() {
            try {
                Tracing.WriteLine(Tracing.Severity.Verbose, "InstrumentManager.DoReadBarCode()", "enter");
                var sequence = _currentSubmission.Sequence;
                var sample = sequence.AcquisitionSamples[_sampleIndex];
                string barcode;
                // The barcode is read for the current sample's vial using the sequence's devices,
                // and the result is passed on for processing.
                var barcodeStatus = _instrument.ReadBarCode(sequence.AcquisitionParameters.DeviceNames, sample.Vial, out barcode);
                ProcessBarCode(barcode, barcodeStatus);
            }
            catch (Exception e) {
                Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.DoReadBarCode()", e.Message);
            }
            finally {
                // The exit trace is written in the finally block, so it appears even when reading
                // or processing throws.
                Tracing.WriteLine(Tracing.Severity.Verbose, "InstrumentManager.DoReadBarCode()", "exit");
            }
        }

        public void DoWaitBarCode() {
            try {
                var processBarCode = false;
                var barcode = string.Empty;
                // The Error default is never used, because processing happens only when a supplied
                // barcode was found.
                var status = BarcodeStatus.Error;
                // The barcode supplied by the instrument is taken and cleared under the lock, so
                // each supplied value is processed once. Processing happens after the lock is
                // released.
                lock (_instrumentSuppliedBarcodeLock) {
                    if (_instrumentSuppliedBarcode != null) {
                        processBarCode = true;
                        barcode = _instrumentSuppliedBarcode.Barcode;
                        status = _instrumentSuppliedBarcode.Status;
                        _instrumentSuppliedBarcode = null;
                    }
                }
                if (processBarCode) {
                    ProcessBarCode(barcode, status);
                }
            }
            catch (Exception e) {
                Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.DoWaitBarCode()", e.Message);
            }
        }

        public void DoWaitBarCodeError() {
            try {
                // The state stays here while paused and moves to WaitStart once the pause is
                // lifted.
                if (!IsPaused) {
                    SetRunState(RunState.WaitStart);
                }
            }
            catch (Exception e) {
                Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.DoWaitBarCodeError()", e.Message);
            }
        }

        public void DoSendMethod() {
            try {
                // The start flag is cleared before a new method is sent, so a run that waits for
                // a start (IsReadyForRun) waits for a fresh one.
                _isStartRun = false;

                bool wrotePreviousComplete;
                // A successful prepare moves on to WritePreviousComplete; a failed one sets the
                // abort flag and aborts at once.
                if (PrepareForRun(out wrotePreviousComplete)) {
                    SetRunState(RunState.WritePreviousComplete);
                } else {
                    Tracing.WriteLine(Tracing.Severity.Info, "InstrumentManager.DoSendMethod", "DoAbort will be called because of validation or prepare for run failure");
                    _isAbortRun = true;
                    DoAbort();
                }
            }
            catch (Exception e) {
                Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.DoSendMethod()", e.Message);
            }
        }

        /// <summary>
        /// Sends a stop-run to the named devices and, when some do not stop, reports those devices
        /// as a command failure. With a mux device connected, this reads _currentSubmission's
        /// samples.
        /// </summary>
        private void SendStopRun(string[] deviceNames) {
            List<string> noStopRunDevices;
            if (!_instrument.StopRun(deviceNames, out noStopRunDevices)) {
                if (!IsMuxDeviceConnected) {
                    OnRunEventNotify(_currentSubmission, RunEvent.DeviceCommandFail, true, noStopRunDevices, null);
                } else if (0 < _currentSubmission.Sequence.AcquisitionSamples.Count &&
                    _acquisitionQueue.Contains(_currentSubmission.Sequence.AcquisitionSamples[0].Id)) {
                    OnRunEventNotify(
                        _acquisitionQueue.GetSubmission(_currentSubmission.Sequence.AcquisitionSamples[0].Id),
                        RunEvent.DeviceCommandFail,
                        true,
                        noStopRunDevices);
                }
            }
        }

        public void DoWaitMethodReady() {
            try {
                var sequence = _currentSubmission.Sequence;
                // Each device must be Ready or ReadyToDownload; whether the run waits for a start
                // is decided below (IsReadyForRun). A device missing from the instrument counts as
                // not ready and makes this pass wait.
                foreach (var deviceName in sequence.AcquisitionParameters.DeviceNames) {
                    var writing = false;
                    var stale = false;
                    // A device is checked only if the instrument knows it; otherwise both flags
                    // stay false and the pass returns.
                    var device = _instrument.Devices[deviceName];
                    if (device != null) {
                        var deviceStatus = _statuses[deviceName].Status;
                        if (deviceStatus == DeviceStatus.Ready) {
                            writing = true;
                        } else if (deviceStatus == DeviceStatus.ReadyToDownload) {
                            stale = true;
                            writing = true;
                        }
                    }
                    if (!stale) {
                        //If one isn't ready then wait for the next pass.
                        if (!writing) {
                            return;
                        }
                    }
                }
                //All are ready
                var sample = sequence.AcquisitionSamples[_sampleIndex];
                // A sample that needs no run is completed as a success after the devices are
                // stopped, and the next sample starts unless paused with samples left.
                if (!sample.RequiresRun) {
                    Tracing.WriteLine(Tracing.Severity.Verbose, "InstrumentManager.DoWaitMethodReady", "SendStopRun will be called because no run is required");
                    SendStopRun(sequence.AcquisitionParameters.DeviceNames);
                    SampleComplete(EventLogId.Success);
                    if (!IsPaused || _areSamplesDepletedInCurrentSequence) {
                        BeginNextSample();
                    }
                } else if (sample.RequiresAcquisition && sequence.HasPreAcquisitionProgram) {
                    SetRunState(RunState.RunPreAcquisitionProgram);
                } else if (IsReadyForRun(sequence)) {
                    DoWaitStartSlaves();
                } else {
                    SetRunState(RunState.WaitForStartRun);
                }
            }
            catch (Exception e) {
                Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.DoWaitMethodReady()", e.Message);
            }
        }

        /// <summary>
        /// Decides whether a run may start without waiting. Without a mux device, only the first
        /// sample of a sequence waits. For example, with ShouldStartWhenReady false and no start
        /// flag, index 0 waits and index 1 proceeds. With a mux device, only the first sample of
        /// the active mux submission waits.
        /// </summary>
        private bool IsReadyForRun(AcquisitionSequence sequence) {

            if (IsMuxDeviceConnected)
                return sequence.AcquisitionParameters.ShouldStartWhenReady || _isStartRun || !IsRunningFirstSample();

            return sequence.AcquisitionParameters.ShouldStartWhenReady || _isStartRun || 0 < _sampleIndex;
        }

        private bool IsRunningFirstSample() {

            var isRunningFirstMuxSample = false;
            // With an empty acquisition queue this reports false.
            if (0 < _acquisitionQueue.Count) {
                // The head of the acquisition queue names the active sample; its submission
                // decides whether that sample is its first.
                var activeSubmission = _acquisitionQueue.GetSubmission(_acquisitionQueue[0]);
                isRunningFirstMuxSample = activeSubmission.IsFirstSample(_acquisitionQueue[0]);
                Tracing.WriteLine(Tracing.Severity.Verbose, "InstrumentManager.IsRunningFirstSample",
                    String.Format(CultureInfo.InvariantCulture, "Is {0} the first sample? {1}", _acquisitionQueue[0], isRunningFirstMuxSample));
            }
            return isRunningFirstMuxSample;
        }
    }
}
