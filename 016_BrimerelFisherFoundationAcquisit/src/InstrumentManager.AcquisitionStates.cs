/*
 * Advances one sample through its acquisition run, one step per method: the pre-acquisition
 * program, starting the other devices and then the start device, waiting for contact closure,
 * acquiring, the post-acquisition program and post-run. Each Do method checks conditions for the
 * current step. It either moves on with SetRunState or returns with the state unchanged, so a
 * later call of the same step checks again. The steps share the current submission, _sampleIndex,
 * the external program's process handle, per-device statuses in _statuses and the flags in
 * _sampleTracking. Exceptions in the Do methods are written to the trace and not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.Data;
using BrimerelFisher.Foundation.Devices;
using BrimerelFisher.Foundation.Utilities;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.CommonCore.Data.FilterEnums;
using BrimerelFisher.CommonCore.Data.Interfaces;
using Device = BrimerelFisher.CommonCore.Data.Business.Device;

namespace BrimerelFisher.Foundation.AcquisitionService
{
    internal partial class InstrumentManager : IDisposable
    {
        #region pre acquisition program

        /// <summary>
        /// Starts the pre-acquisition program.
        /// </summary>
        public void DoPreAcquisitionProgram()
        {
            try
            {
                // The sample is picked by _sampleIndex; an index outside AcquisitionSamples
                // throws, and the catch below only traces it, so the run state is left as it was.
                AcquisitionSequence sequence = _currentSubmission.Sequence;
                AcquisitionParameters parameters = sequence.AcquisitionParameters;
                AcquisitionSample sample = sequence.AcquisitionSamples[_sampleIndex];

                Tracing.WriteLine(Tracing.Severity.Information, "InstrumentManager.DoPreAcquisitionProgram",
                   "StartProgram, User:" + _currentSubmission.User.LogOnName + ", Command:" + parameters.PreAcquisitionProgram.CommandLine);
                _processAcquisitionProgram = StartProgram(_currentSubmission.User, parameters.PreAcquisitionProgram.CommandLine, sequence, sample);

                // A null process leaves nothing to wait for, so the stopped event is raised at
                // once and the run continues below as if the program had finished.
                if (_processAcquisitionProgram == null)
                {
                    // With a mux device connected, the event goes to the queued submission found
                    // by the first sample's id instead of the current submission. It is raised
                    // only if the sequence has samples and the queue holds that id.
                    if (!IsMuxDeviceConnected)
                    { 
                        // Raise event that signals that the program has exited.
                        OnRunEventNotify(_currentSubmission, RunEvent.PreAcquisitionProgramStopped, true, "");
                    }
                    else
                    {
                        if (0 < _currentSubmission.Sequence.AcquisitionSamples.Count 
                            && _acquisitionQueue.Contains(_currentSubmission.Sequence.AcquisitionSamples[0].Id))
                        {                        
                            OnRunEventNotify(_acquisitionQueue.GetSubmission(_currentSubmission.Sequence.AcquisitionSamples[0].Id), RunEvent.PreAcquisitionProgramStopped, true, "");
                        }
                    }
                }
                else if (!parameters.PreAcquisitionProgram.RunSynchronously)
                {
                    // For a program that does not run synchronously, the handle is closed and
                    // cleared right away, so the run does not wait for it.
                    _processAcquisitionProgram.Close();
                    _processAcquisitionProgram = null;
                }

                // Only a started, synchronous program parks the run in WaitPreAcquisitionProgram;
                // returning here keeps the devices from being started before the program exits.
                if (_processAcquisitionProgram != null && parameters.PreAcquisitionProgram.RunSynchronously)
                {
                    SetRunState(RunState.WaitPreAcquisitionProgram);
                    return;
                }

                // When the instrument is ready, the slaves are started within this same call;
                // otherwise the WaitStartSlaves state lets DoWaitStartSlaves retry the readiness
                // check later.
                if (IsReadyForRun(sequence))
                {
                    DoWaitStartSlaves();
                }
                else
                {
                    SetRunState(RunState.WaitStartSlaves);
                }
            }
            catch (Exception exception)
            {
                Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.DoPreAcquisitionProgram()", exception.Message);
            }
        }

        /// <summary>
        /// Waits for pre-acqusition program to finish.
        /// </summary>
        public void DoWaitPreAcquisitionProgram()
        {
            try
            {

                // A null handle means no program is pending, either because none started or
                // because it ran asynchronously, so the run goes straight on.
                if (_processAcquisitionProgram != null)
                {
                    // The program is still running, so the state is kept and the exit is polled
                    // again on a later call.
                    if (!_processAcquisitionProgram.HasExited)
                    {
                        return;
                    }
                    _processAcquisitionProgram.Close();
                    _processAcquisitionProgram = null;
                }

                if (IsReadyForRun(_currentSubmission.Sequence))
                {
                    DoWaitStartSlaves();
                }
                else
                {
                    SetRunState(RunState.WaitStartSlaves);
                }
            }
            catch (Exception exception)
            {
                Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.DoWaitPreAcquisitionProgram()", exception.Message);
            }
        }

        #endregion

        #region start run

        /// <summary>
        /// Starts the devices but does not allow a master to start.
        /// </summary>
        public void DoWaitStartSlaves()
        {
            // error has no initial value; it is set either from StartRunSlaves or in the catch,
            // and the early return at the readiness check skips both later uses.
            bool error;
            List<string> errorDevicesList = null;
            try
            {
                AcquisitionSequence sequence = _currentSubmission.Sequence;
                AcquisitionParameters parameters = sequence.AcquisitionParameters;
                // Not ready yet is not an error: the method returns without notifying or stopping,
                // leaving the state for another attempt.
                if (!IsReadyForRun(sequence))
                {
                    return;
                }
                // The start device name is passed along with the device list, and the names of
                // devices that failed come back in errorDevicesList. If an exception is thrown
                // first, the list stays null and the failure event carries null.
                error = !_instrument.StartRunSlaves(parameters.DeviceNames, parameters.StartDeviceName, out errorDevicesList);
                if (!error)
                {
                    SetRunState(RunState.WaitStartSlaves);
                    bool hasStartDevice = parameters.StartDeviceName != null;
                    // With no start device there is no master to wait for, so the run goes
                    // straight to WaitContactClosure.
                    SetRunState(hasStartDevice ? RunState.WaitStartMaster : RunState.WaitContactClosure);
                }
            }
            catch (Exception exception)
            {
                Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.DoWaitStartSlaves()", exception.Message);
                error = true;
            }
            // A failed start, whether reported by StartRunSlaves or thrown, raises FailedToStart
            // and then stops the current run.
            if (error)
            {
                if (!IsMuxDeviceConnected)
                {
                    OnRunEventNotify(_currentSubmission, RunEvent.FailedToStart, true, errorDevicesList, null);
                }
                else
                {
                    // Same routing as for the program events: with a mux device connected, the
                    // failure goes to the queued submission of the first sample, if there is one.
                    if (0 < _currentSubmission.Sequence.AcquisitionSamples.Count 
                        && _acquisitionQueue.Contains(_currentSubmission.Sequence.AcquisitionSamples[0].Id))
                    {
                        OnRunEventNotify(_acquisitionQueue.GetSubmission(_currentSubmission.Sequence.AcquisitionSamples[0].Id), RunEvent.FailedToStart, true, errorDevicesList, null);
                    }
                }

                StopCurrentRun();
            }
        }

        /// <summary>
        /// Waits for all devices to connect,and starts the master.
        /// </summary>
        public void DoWaitStartMaster()
        {
            bool error;
            // Initialised to empty so the failure event in the catch path has a value even if the
            // exception comes before the parameters are read.
            string startDeviceName = string.Empty;
            try
            {
                AcquisitionSequence sequence = _currentSubmission.Sequence;
                AcquisitionParameters parameters = sequence.AcquisitionParameters;
                startDeviceName = parameters.StartDeviceName;

                // Selects every configured device except the start device whose name the
                // instrument resolves to a device. The query is deferred and is evaluated by the
                // status check below.
                var devices = from name in parameters.DeviceNames
                              where name != startDeviceName
                              let e = new { name = name, device = _instrument.Devices[name] }
                              where e.device != null
                              select e;

                // The start device is started only when every other device reports
                // WaitingForContactClosure. For example, statuses Waiting, Waiting, Running make
                // the method return and try again on a later call. A name missing from _statuses
                // throws, and the catch treats that as a failed start.
                if (devices.Select(e => _statuses[e.name].Status)
                    .Any(status => status != DeviceStatus.WaitingForContactClosure))
                {
                    return;
                }

                var startDevice = _instrument.Devices[startDeviceName];
                // A false return from StartRun, or an exception such as the start device not
                // resolving, sets error and leads to FailedToStart with the start device's name,
                // then StopCurrentRun.
                error = !startDevice.StartRun();
                if (!error)
                {
                    SetRunState(RunState.WaitContactClosure);
                }
            }
            catch (Exception exception)
            {
                Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.DoWaitStartMaster()", exception.Message);
                error = true;
            }
            if (error)
            {
                OnRunEventNotify(_currentSubmission, RunEvent.FailedToStart, true, startDeviceName);

                StopCurrentRun();
            }
        }
        /// <summary>
        /// Waits until the devices have left the wait for contact closure state, saves the device controllers'
        /// changes to the raw file and moves the run on to acquisition.
        /// </summary>
        public void DoWaitContactClosure()
        {
            try
            {
                Tracing.WriteLine(Tracing.Severity.Information, "InstrumentManager.DoWaitContactClosure", "enter");
                // This block runs until the device controllers' header changes have been saved.
                // After that, calls go straight to the guard further down.
                if (!_sampleTracking.HasSavedHeaderChangesMadeByDeviceControllers)
                {
                    Dictionary<string, DeviceStatus> statuses;
                    // If every device is already stopped, the run jumps to Acquire, where
                    // DoAcquire finds nothing running and completes the sample. The returned
                    // statuses are not used here.
                    if (_instrument.CheckDevicesAreStopped(_currentSubmission.Sequence.AcquisitionParameters.DeviceNames, out statuses))
                    {
                        Tracing.WriteLine(Tracing.Severity.Information, "InstrumentManager.DoWaitContactClosure", "SetRunState(RunState.Acquire)");
                        SetRunState(RunState.Acquire);
                        return;
                    }

                    AcquisitionSequence sequence = _currentSubmission.Sequence;
                    AcquisitionParameters parameters = sequence.AcquisitionParameters;
                    string startDeviceName = parameters.StartDeviceName;
                    var devices = from name in parameters.DeviceNames
                                  where name != startDeviceName
                                  let e = new { name = name, device = _instrument.Devices[name] }
                                  where e.device != null
                                  select e;

                    // The reverse of the check in DoWaitStartMaster: the run waits while any
                    // non-start device is still WaitingForContactClosure, and carries on only when
                    // none is.
                    if (devices.Select(e => _statuses[e.name].Status)
                        .Any(status => status == DeviceStatus.WaitingForContactClosure))
                    {
                        Tracing.WriteLine(Tracing.Severity.Information, "InstrumentManager.DoWaitContactClosure", "status = DeviceStatus.WaitingForContactClosure");
                        return;
                    }

                    Tracing.WriteLine(Tracing.Severity.Information, "InstrumentManager.DoWaitContactClosure",
                        "(1/2) Devices WERE out of WaitingForContactClosure; WILL START saving changes made by device controllers to raw file...");
                    // Without a raw file writer nothing is saved and the flag stays false, so this
                    // whole block runs again on the next call.
                    if (_rawFileWriter != null)
                    {
                        Guid sampleId = sequence.AcquisitionSamples[_sampleIndex].Id;
                        // The sample's row in the sequence is looked up by its id; a missing id
                        // throws into the catch below and the save is retried next time.
                        int sampleRow = _currentSubmission.SampleToSequenceRowMap[sampleId];
                        try
                        {
                            // The writer is refreshed before ShouldSaveChanges is set and before
                            // its RawFileName is written into the working sequence file at the
                            // sample's row.
                            RawFileWriterRefresh(_rawFileWriter, "InstrumentManager.DoWaitContactClosure");

                            _rawFileWriter.ShouldSaveChanges = true;

                            Tracing.WriteLine(Tracing.Severity.Information, "InstrumentManager.DoWaitContactClosure",
                                    "(2/2) Devices WERE out of WaitingForContactClosure; COMPLETED saving changes made by device controllers to raw file!");
                            UpdateSampleFileNameInWorkingSequenceFile(sequence.AcquisitionParameters.WorkingSequenceFileName, _rawFileWriter.RawFileName,
                                sampleRow, _currentSubmission.AuditData);
                            // raise flag to indicate to avoid repeatedly doing this
                            _sampleTracking.HasSavedHeaderChangesMadeByDeviceControllers = true;

                            Tracing.WriteLine(Tracing.Severity.Information, "InstrumentManager.DoWaitContactClosure",
                                    "Devices WERE out of WaitingForContactClosure; COMPLETED updating working sequence file!");
                        }
                        catch (Exception exception)
                        {
                            Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.DoWaitContactClosure()", exception.Message);
                        }
                    }

                    // This runs on every pass through the block, including passes after a failed
                    // save or with no writer.
                    InitRunningFlags();

                    // get current sample completion state
                    AcquisitionSample currentSample = sequence.AcquisitionSamples[_sampleIndex];
                    // The sample's RequiresAcquisition value is stored in the tracking state, so
                    // later calls, which skip this block, can still choose the next state.
                    _sampleTracking.DoesSampleRequireAcquisition = currentSample.RequiresAcquisition;
                }

                // apply guard to check we were already out of wait state prior to triggering SKIP_SAMPLE workflow
                if (!_sampleTracking.HasAnyDeviceReachedWaitForContactClosure)
                {
                    return;
                }
                // A sample that needs no acquisition goes to WaitMethodRun. That state only waits
                // for the devices to stop and then goes to PostRun without the raw file refreshes
                // or the post-acquisition program.
                SetRunState(_sampleTracking.DoesSampleRequireAcquisition ? RunState.Acquire : RunState.WaitMethodRun);
                Tracing.WriteLine(Tracing.Severity.Information, "InstrumentManager.DoWaitContactClosure", "ENTERED RunState.Acquire or RunState.WaitMethodRun");
            }
            catch (Exception exception)
            {
                Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.DoWaitContactClosure()", exception.Message);
            }
            finally
            {
                Tracing.WriteLine(Tracing.Severity.Information, "InstrumentManager.DoWaitContactClosure", "exit");
            }
        }
        #endregion

        #region acquisition

        /// <summary>
        /// Does acquire, until all devices are stopped.
        /// </summary>
        public void DoAcquire()
        {
            Tracing.WriteLine(Tracing.Severity.Information, "InstrumentManager.DoAcquire", "Called");
            try
            {
                AcquisitionSequence sequence = _currentSubmission.Sequence;
                // IsNoneRunning also calls DeviceHasStopped for each device newly seen as stopped,
                // so it has to run on every pass even while other devices are still running.
                if (IsNoneRunning(sequence))
                {
                    Tracing.WriteLine(Tracing.Severity.Information, "InstrumentManager.DoAcquire", "IsNoneRunning: " + sequence.Id);
                    // The per-device running flags are cleared once the sample is complete, and
                    // SampleComplete is called before the next state is chosen.
                    _isDeviceRunning = null;
                    SampleComplete(EventLogId.Success);
                    SetRunState(sequence.HasPostAcquisitionProgram
                        ? RunState.StartPostAcquisitionProgram
                        : RunState.PostRun);
                }
                else if (true == AreAllRunning(sequence))
                {
                    #region Timed Remap Mechanism for Analog/Digital Devices without eventing System Level
                    // The first pass only starts the clock, with the count at 1. Each later pass
                    // made at least 5 seconds after the last one, with the count at 3 or less,
                    // refreshes the writer. Traced: counts 1, 2 and 3 each refresh, and the count
                    // then reaches 4, which stops refreshing. That gives three refreshes roughly
                    // 5, 10 and 15 seconds apart.
                    if (0 == _remapViewOfFileCount)
                    {
                        _remapViewOfFileDateTime = DateTime.Now;
                        ++_remapViewOfFileCount;
                    }
                    else if (new TimeSpan(0, 0, 5) < (DateTime.Now - _remapViewOfFileDateTime)
                        && _remapViewOfFileCount <= 3)
                    {
                        if (null != _rawFileWriter)
                        {
                            try
                            {
                                Device[] mostCurrentConnectedDevicesList = RawFileWriterRefresh(_rawFileWriter, "InstrumentManager.DoAcquire");
                                _remapViewOfFileDateTime = DateTime.Now;
                                ++_remapViewOfFileCount;

                                // A change in the connected device list resets the count to 0. The
                                // next pass then restarts the clock, and another three refreshes
                                // follow.
                                if (AnyChangesConnectedDevicesList(mostCurrentConnectedDevicesList, _lastConnectedDevicesList))
                                {
                                    // reset timing counter
                                    _remapViewOfFileCount = 0;
                                }
                                _lastConnectedDevicesList = mostCurrentConnectedDevicesList;
                            }
                            catch (Exception e)
                            {
                                // If the refresh throws, the time and count are not advanced, so
                                // the refresh is tried again on the next pass.
                                Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.DoAcquire",
                                    "RefreshViewOfFile error: " + ToMessageAndCompleteStacktrace(e));
                            }
                        }
                    }
                    #endregion
                }
            }
            catch (Exception exception)
            {
                Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.DoAcquire()", ToMessageAndCompleteStacktrace(exception));
            }
        }

        /// <summary>
        /// Returns true, meaning changed, when either list is null or empty, or when the lengths
        /// differ. Two null lists therefore also count as a change.
        /// </summary>
        private bool AnyChangesConnectedDevicesList(Device[] connectedDevices, Device[] lastConnectedDevices)
        {
            if (null == connectedDevices || 0 == connectedDevices.Length)
                return true;
            if (lastConnectedDevices == null || 0 == lastConnectedDevices.Length)
                return true;
            if (connectedDevices.Length != lastConnectedDevices.Length)
                return true;

            int count = connectedDevices.Length;
            for (int k = 0; k < count; ++k)
            {
                // Devices are compared position by position with !=, so the same devices in a
                // different order count as a change.
                if (connectedDevices[k] != lastConnectedDevices[k])
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The result is true unless at least one resolvable device is in WaitingForContactClosure
        /// or ReadyForContactClosure. An empty device list, or one where every name fails to
        /// resolve, returns true.
        /// </summary>
        private bool AreAllRunning(AcquisitionSequence sequence)
        {
            AcquisitionParameters parameters = sequence.AcquisitionParameters;

            bool error = true;
            foreach (string deviceName in parameters.DeviceNames)
            {
                try
                {
                    DeviceEx device = _instrument.Devices[deviceName];
                    if (device == null)
                    {
                        continue;
                    }

                    DeviceStatus status = _statuses[deviceName].Status;
                    if (status == DeviceStatus.WaitingForContactClosure || status == DeviceStatus.ReadyForContactClosure)
                    {
                        error = false;
                    }
                }
                catch (Exception exception)
                {
                    Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.AreAllRunning",
                        string.Format(CultureInfo.InvariantCulture, "Device = {0}, Error = {1}", deviceName, ToMessageAndCompleteStacktrace(exception)));
                }
            }
            return error;
        }

        /// <summary>
        /// Returns true only when no resolvable device is Running, WaitingForContactClosure or
        /// ReadyForContactClosure. For example, statuses Stopped and Running give false. Devices
        /// that do not resolve are ignored.
        /// </summary>
        private bool IsNoneRunning(AcquisitionSequence sequence)
        {
            AcquisitionParameters parameters = sequence.AcquisitionParameters;

            bool error = true;
            foreach (string deviceName in parameters.DeviceNames)
            {
                try
                {
                    DeviceEx device = _instrument.Devices[deviceName];
                    if (device == null)
                    {
                        continue;
                    }

                    DeviceStatus status = _statuses[deviceName].Status;

                    if (status == DeviceStatus.Running || status == DeviceStatus.WaitingForContactClosure || status == DeviceStatus.ReadyForContactClosure)
                    {
                        error = false;
                    }
                    /// we check for each device to detect if all devices are stopped; we do this by checking each
                    /// isDeviceRunning[k] flag, and if true, change it to false, and 
                    /// make sure the instrument called instrument.DeviceHasStopped just once per device.
                    else
                    {
                        Tracing.WriteLine(Tracing.Severity.Information, "InstrumentManager.IsNoneRunning",
                            string.Format(CultureInfo.InvariantCulture, "RunManager state = {0}, DeviceHasStopped issued because device {1} enters {2} ",
                                _runState, deviceName, status));
                        // The position in the instrument's device list indexes _isDeviceRunning.
                        // The bounds check covers a name IndexOf does not find, and clearing the
                        // flag means DeviceHasStopped is called once per device even though this
                        // check repeats on every pass.
                        int index = _instrument.Devices.IndexOf(deviceName);
                        if (0 <= index && index < _isDeviceRunning.Length && _isDeviceRunning[index])
                        {
                            _isDeviceRunning[index] = false; // set flag to indicate shutdown has been detected and initiated
                            _instrument.DeviceHasStopped(parameters.DeviceNames, device.DeviceType);
                        }
                    }
                }
                catch (Exception exception)
                {
                    Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.IsNoneRunning",
                        string.Format(CultureInfo.InvariantCulture, "Device = {0}, Error = {1}", deviceName, ToMessageAndCompleteStacktrace(exception)));
                }
            }
            return error;
        }


        /// <summary>
        /// Used for samples that need no acquisition. It waits until no device is running,
        /// completes the sample and goes straight to PostRun, with no post-acquisition program and
        /// no raw file refresh.
        /// </summary>
        public void DoWaitMethodRun()
        {
            try
            {
                AcquisitionSequence sequence = _currentSubmission.Sequence;
                if (!IsNoneRunning(sequence))
                {
                    return;
                }
                Tracing.WriteLine(Tracing.Severity.Information, "InstrumentManager.DoWaitMethodRun", "IsNoneRunning: " + sequence.Id);
                _isDeviceRunning = null;
                SampleComplete(EventLogId.Success);
                SetRunState(RunState.PostRun);
            }
            catch (Exception exception)
            {
                Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.DoWaitMethodRun()", exception.Message);
            }
        }

        #endregion

        #region post aquisition program

        /// <summary>
        /// Starts the program within an impersonated user login.
        /// Program specified is required to be run under impersonator's login domain credentials.
        /// </summary>
        public void DoPostAcquisitionProgram()
        {
            try
            {
                AcquisitionSequence sequence = _currentSubmission.Sequence;
                AcquisitionParameters parameters = sequence.AcquisitionParameters;
                AcquisitionSample sample = sequence.AcquisitionSamples[_sampleIndex];

                Tracing.WriteLine(Tracing.Severity.Information, "InstrumentManager.DoPostAcquisitionProgram",
                    "StartProgram, User:" + _currentSubmission.User.LogOnName + ", Command:" + parameters.PostAcquisitionProgram.CommandLine);
                // Works like the pre-acquisition step: a null process raises
                // PostAcquisitionProgramStopped at once, and an asynchronous program's handle is
                // closed without waiting. No readiness check follows, because this step only ever
                // leads to PostRun or to waiting for the program.
                _processAcquisitionProgram = StartProgram(_currentSubmission.User, parameters.PostAcquisitionProgram.CommandLine, sequence, sample);

                if (_processAcquisitionProgram == null)
                {
                    if (!IsMuxDeviceConnected)
                    { 
                        // Raise event that signals that the program has exited.
                        OnRunEventNotify(_currentSubmission, RunEvent.PostAcquisitionProgramStopped, true, "");
                    }
                    else
                    {
                        if (0 < _currentSubmission.Sequence.AcquisitionSamples.Count 
                            && _acquisitionQueue.Contains(_currentSubmission.Sequence.AcquisitionSamples[0].Id))
                        {                        
                            OnRunEventNotify(_acquisitionQueue.GetSubmission(_currentSubmission.Sequence.AcquisitionSamples[0].Id), RunEvent.PostAcquisitionProgramStopped, true, "");
                        }
                    }
                }
                else if (!parameters.PostAcquisitionProgram.RunSynchronously)
                {
                    _processAcquisitionProgram.Close();
                    _processAcquisitionProgram = null;
                }

                // Only a started, synchronous program is waited for. Every other case, including a
                // process that never started, moves the run on to PostRun.
                if (_processAcquisitionProgram != null && parameters.PostAcquisitionProgram.RunSynchronously)
                {
                    SetRunState(RunState.WaitPostAcquisitionProgram);
                }
                else
                {
                    SetRunState(RunState.PostRun);
                }
            }
            catch (Exception exception)
            {
                Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.DoPostAcquisitionProgram()", exception.Message);
            }
        }

        /// <summary>
        /// Waits for post acquisition program to exit.
        /// </summary>
        public void DoWaitPostAcquisitionProgram()
        {
            try
            {
                if (_processAcquisitionProgram != null)
                {
                    // A program that has not exited keeps the run in this state; once it has, its
                    // handle is released and the run moves to PostRun.
                    if (!_processAcquisitionProgram.HasExited)
                    {
                        return;
                    }
                    _processAcquisitionProgram.Close();
                    _processAcquisitionProgram = null;
                }
                SetRunState(RunState.PostRun);
            }
            catch (Exception exception)
            {
                Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.DoWaitPostAcquisitionProgram()", exception.Message);
            }
        }

        #endregion

        #region post run

        /// <summary>
        /// Does slave and/or sample post processing.
        /// </summary>
        public void DoPostRun()
        {
            try
            {
                Tracing.WriteLine(Tracing.Severity.Information, "InstrumentManager.DoPostRun", "enter");

                string[] deviceNames = _currentSubmission.Sequence.AcquisitionParameters.DeviceNames;
                // Unlike the earlier queries, this one includes the start device. Every resolvable
                // device must have left WaitingForRunChange before the next sample can begin.
                var devices = from name in deviceNames
                              let e = new { name = name, device = _instrument.Devices[name] }
                              where e.device != null
                              select e;

                if (devices.Select(e => _statuses[e.name].Status).Any(status => status == DeviceStatus.WaitingForRunChange))
                {
                    return;
                }

                // While _statuses reports an error, the method returns without starting the next
                // sample, so the run stays in PostRun.
                if (_statuses.IsError)
                {
                    Tracing.WriteLine(Tracing.Severity.Warning, "InstrumentManager.DoPostRun", "_statuses.IsError"); 
                    return;
                }

                // A paused manager does not begin the next sample unless the current sequence has
                // run out of samples, in which case BeginNextSample is still called.
                if (!IsPaused || _areSamplesDepletedInCurrentSequence)
                {
                    BeginNextSample();
                }
            }
            catch (Exception exception)
            {
                Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.DoPostRun()", exception.Message);
            }
            finally
            {
                Tracing.WriteLine(Tracing.Severity.Information, "InstrumentManager.DoPostRun", "exit");
            }
        }
        #endregion
    }
}
