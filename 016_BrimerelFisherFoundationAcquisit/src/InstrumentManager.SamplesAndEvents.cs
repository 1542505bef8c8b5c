using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Principal;
using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.Acquisition.HelperMethods;
using BrimerelFisher.Foundation.AcquisitionService.Properties;
using BrimerelFisher.Foundation.Data;
using BrimerelFisher.Foundation.Devices;
using BrimerelFisher.Foundation.Utilities;
using Device = BrimerelFisher.CommonCore.Data.Business.Device;

namespace BrimerelFisher.Foundation.AcquisitionService
{
    /// <summary>
    /// The instrument manager's run state, device checks, sample steps, sample edits and the
    /// notifications it passes to the run manager (and to a submission's extension).
    /// </summary>
    internal partial class InstrumentManager : IDisposable
    {
        public RunState RunState
        {
            get { return _runState; }
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        /// <summary>
        /// The finalizer passes false, which releases nothing; Dispose() closes the hosts, ends
        /// the ping thread and releases the raw file and the devices.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }
            try
            {
                _pingMuxVi = false;
                _muxServiceHost?.Abort();
                if (_hostIAcquisitionServiceRequest != null)
                {
                    _hostIAcquisitionServiceRequest.Faulted -= OnAcquisitionServiceRequestHostFaulted;
                    (_hostIAcquisitionServiceRequest.SingletonInstance as IDisposable)?.Dispose();
                    _hostIAcquisitionServiceRequest.Abort();
                }
                RawFileWriterDispose(_rawFileWriter, "InstrumentManager.Dispose");
                _rawFileWriter = null;
                _instrument?.Dispose();
                _runState = RunState.Disposed;
            }
            catch (Exception exception)
            {
                Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.Dispose", exception.Message);
            }
        }

        /// <summary>
        /// Each pass of the run manager starts here: the first pass starts loading the devices,
        /// later ones read the devices' statuses and handle what changed.
        /// </summary>
        public void CheckDeviceStatus()
        {
            try
            {
                if (_statuses == null)
                {
                    if (RunState.Off == _runState)
                    {
                        SetRunState(RunState.Load);
                    }
                    return;
                }
                lock (_statuses)
                {
                    _statuses.Update();
                }
                HandleDeviceStatusChanges();
            }
            catch (Exception exception)
            {
                Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.CheckDeviceStatus", exception.Message);
            }
        }

        /// <summary>
        /// Starts the next pending sample of the current sequence; when none is left the sequence
        /// is complete and the instrument is ready for the next one.
        /// </summary>
        private void BeginNextSample()
        {
            if (GetNextSample())
            {
                SetRunState(RunState.ReadBarCode);
                return;
            }
            SequenceComplete();
            if (_shouldPauseAfterSequenceComplete)
            {
                PauseIt();
            }
            SetRunState(RunState.Ready);
        }

        /// <summary>
        /// Closes the current sample: its raw file is written and, when the sequence has a final
        /// destination folder, handed to the file relocator; the event log and the clients (and
        /// the sequence's extension) are told how it ended.
        /// </summary>
        private void SampleComplete(EventLogId eventLogId)
        {
            AcquisitionSample sample = CurrentSample;
            try
            {
                RawFileWriterDispose(_rawFileWriter, "InstrumentManager.SampleComplete");
                _rawFileWriter = null;
                _sampleTracking.Exit();
                if (sample == null)
                {
                    return;
                }
                // A finished sample is no longer the one being acquired: GetNextSample moves on.
                sample.Status = EventLogId.Success == eventLogId ? SampleStatus.Complete : SampleStatus.NotAcquired;
                AcquisitionParameters parameters = _currentSubmission.Sequence.AcquisitionParameters;
                int rowIndex;
                if (sample.RequiresAcquisition && parameters.HasFinalDestinationFolder &&
                    _currentSubmission.SampleToSequenceRowMap.TryGetValue(sample.Id, out rowIndex))
                {
                    _fileRelocator.AddFileMoveRequest(sample.RawFileName, sample.Path, parameters.FinalDestinationFolder, parameters.WorkingSequenceFileName,
                        rowIndex, _currentSubmission.Sequence.Id, sample.Id, _instrument.Name, _currentSubmission.User);
                }
                WriteEventLog(eventLogId);
                if (IsMuxDeviceConnected)
                {
                    _instrumentManagerAccessor.OnNotifiedSampleComplete(sample.Id);
                }
            }
            catch (Exception exception)
            {
                Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.SampleComplete", ToMessageAndCompleteStacktrace(exception));
            }
            OnRunEventNotify(_currentSubmission, RunEvent.RunCompleted, EventLogId.Success != eventLogId, string.Empty);
        }

        private void WriteEventLog(EventLogId eventLogId)
        {
            try
            {
                switch (eventLogId)
                {
                    case EventLogId.Success:
                        _manager.EventLog.WriteEntry(Resources.LogAcqSuccess, EventLogEntryType.Information, (int)eventLogId);
                        break;
                    case EventLogId.Aborted:
                        _manager.EventLog.WriteEntry(Resources.LogAcqAbort, EventLogEntryType.Warning, (int)eventLogId);
                        break;
                    default:
                        _manager.EventLog.WriteEntry(Resources.LogAcqFail, EventLogEntryType.Error, (int)eventLogId);
                        break;
                }
            }
            catch (Exception exception)
            {
                Tracing.WriteLine(Tracing.Severity.Warning, "InstrumentManager.WriteEventLog", exception.Message);
            }
        }

        /// <summary>
        /// Marks every device of the sequence as running, for IsNoneRunning to tell each once
        /// that another has stopped, and restarts the timing of the raw file view refreshes.
        /// </summary>
        private void InitRunningFlags()
        {
            _isDeviceRunning = new bool[_instrument.Devices.Count];
            foreach (string deviceName in _currentSubmission.Sequence.AcquisitionParameters.DeviceNames)
            {
                int index = _instrument.Devices.IndexOf(deviceName);
                if (0 <= index)
                {
                    _isDeviceRunning[index] = true;
                }
            }
            _remapViewOfFileCount = 0;
            _lastConnectedDevicesList = new Device[] { };
        }

        /// <summary>
        /// Starts a pre or post acquisition program (the program, quoted when it holds spaces,
        /// then its arguments) as the submitting user; null when it cannot be started.
        /// </summary>
        private static Process StartProgram(UserId user, string commandLine, AcquisitionSequence sequence, AcquisitionSample sample)
        {
            string program = commandLine.Trim();
            string arguments = string.Empty;
            int end = program.StartsWith("\"", StringComparison.Ordinal) ? program.IndexOf('"', 1) : program.IndexOf(' ');
            if (0 < end)
            {
                arguments = program.Substring(end + 1).Trim();
                program = program.Substring(0, end).Trim('"');
            }
            try
            {
                user.Impersonate();
                return Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false });
            }
            catch (Exception exception)
            {
                Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.StartProgram",
                    "sequence " + sequence.Id + ", sample " + sample.Id + ": " + exception.Message);
                return null;
            }
            finally
            {
                user.Undo();
            }
        }

        private static string ToMessageAndCompleteStacktrace(Exception exception)
        {
            return ExceptionText.ToMessageAndCompleteStacktrace(exception);
        }

        /// <summary>
        /// The sample being run, or null.
        /// </summary>
        private AcquisitionSample CurrentSample
        {
            get
            {
                Submission submission = _currentSubmission;
                int index = _sampleIndex;
                return submission != null && 0 <= index && index < submission.Sequence.AcquisitionSamples.Count
                    ? submission.Sequence.AcquisitionSamples[index]
                    : null;
            }
        }

        /// <summary>
        /// A running sequence, or a queued one, by its id; null when neither.
        /// </summary>
        private Submission FindSubmission(Guid sequenceId)
        {
            return _currentSubmission != null && _currentSubmission.Sequence.Id == sequenceId ? _currentSubmission : _queue[sequenceId];
        }

        /// <summary>
        /// Inserts a sample into a queued or running sequence (-1 appends), and its row into the
        /// working sequence file. In a running sequence a sample goes only after the one being run.
        /// </summary>
        public bool InsertSample(WindowsIdentity user, Guid sequenceId, int sampleIndex, AcquisitionSample sample)
        {
            try
            {
                Submission submission;
                lock (this)
                {
                    submission = FindSubmission(sequenceId);
                    AcquisitionSampleCollection samples = submission == null || sample == null ? null : submission.Sequence.AcquisitionSamples;
                    if (samples == null || samples.Contains(sample.Id))
                    {
                        return false;
                    }
                    lock (((ICollection)samples).SyncRoot)
                    {
                        int index = sampleIndex < 0 || samples.Count < sampleIndex ? samples.Count : sampleIndex;
                        if (submission == _currentSubmission && index <= _sampleIndex)
                        {
                            return false;
                        }
                        int row = samples.Take(index).Count(before => submission.SampleToSequenceRowMap.ContainsKey(before.Id));
                        sample.Status = SampleStatus.Pending;
                        samples.Insert(index, sample);
                        if (!sample.IsStartUpMethod && !sample.IsShutDownMethod)
                        {
                            foreach (Guid id in submission.SampleToSequenceRowMap.Keys.ToList())
                            {
                                if (row <= submission.SampleToSequenceRowMap[id])
                                {
                                    submission.SampleToSequenceRowMap[id]++;
                                }
                            }
                            submission.SampleToSequenceRowMap.Add(sample.Id, row);
                            InsertRowInSequenceFile(new UserId(user), submission.Sequence.AcquisitionParameters.WorkingSequenceFileName, row, sample, submission.AuditData);
                        }
                    }
                }
                OnSequenceChanged(sequenceId);
                return true;
            }
            catch (Exception exception)
            {
                Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.InsertSample", exception.Message);
                return false;
            }
        }

        /// <summary>
        /// With a mux device the removal is the mux VI's to do; else the samples are deleted.
        /// </summary>
        public bool RemoveSamples(Guid sequenceId, Guid[] sampleIds)
        {
            if (IsMuxDeviceConnected)
            {
                _instrumentManagerAccessor.OnNotifiedUserDeleteSamplesAttempt(sequenceId, sampleIds);
                return true;
            }
            return DeleteSamples(sequenceId, sampleIds);
        }

        /// <summary>
        /// Deletes samples from a queued or running sequence, all or none: each must be pending,
        /// and in a running sequence come after the sample being run.
        /// </summary>
        private bool DeleteSamples(Guid sequenceId, Guid[] sampleIds)
        {
            try
            {
                lock (this)
                {
                    Submission submission = FindSubmission(sequenceId);
                    if (submission == null || sampleIds == null || sampleIds.Length == 0)
                    {
                        return false;
                    }
                    AcquisitionSampleCollection samples = submission.Sequence.AcquisitionSamples;
                    lock (((ICollection)samples).SyncRoot)
                    {
                        foreach (Guid sampleId in sampleIds)
                        {
                            int index = samples.IndexOf(sampleId);
                            if (index < 0 || SampleStatus.Pending != samples[index].Status ||
                                (submission == _currentSubmission && index <= _sampleIndex))
                            {
                                return false;
                            }
                        }
                        foreach (Guid sampleId in sampleIds)
                        {
                            samples.Remove(sampleId);
                            submission.SampleToSequenceRowMap.Remove(sampleId);
                        }
                    }
                }
                OnSequenceChanged(sequenceId);
                return true;
            }
            catch (Exception exception)
            {
                Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.DeleteSamples", exception.Message);
                return false;
            }
        }

        /// <summary>
        /// A VI extension's request: handled as one that came to the acquisition service's queue.
        /// </summary>
        public void Request(VIExtensionMessage message)
        {
            lock (((ICollection)_requestsForAcquisitionService).SyncRoot)
            {
                _requestsForAcquisitionService.Add(new ClientRequest { RequestMessage = message });
            }
        }

        #region Notifications

        private void OnRunEventNotify(Submission submission, RunEvent runEvent, bool isError, string deviceName)
        {
            OnRunEventNotify(submission, runEvent, isError, deviceName, null);
        }

        private void OnRunEventNotify(Submission submission, RunEvent runEvent, bool isError, string deviceName, InstrumentMessage instrumentMessage)
        {
            OnRunEventNotify(submission, runEvent, isError, string.IsNullOrEmpty(deviceName) ? null : new List<string> { deviceName }, instrumentMessage);
        }

        private void OnRunEventNotify(Submission submission, RunEvent runEvent, bool isError, List<string> deviceNames)
        {
            OnRunEventNotify(submission, runEvent, isError, deviceNames, null);
        }

        /// <summary>
        /// Tells the clients of an event of the submission (and of its sample being run); the
        /// submission's extension hears of its sequence's and samples' start and completion, the
        /// run state showing the extension's own text while it works.
        /// </summary>
        private void OnRunEventNotify(Submission submission, RunEvent runEvent, bool isError, List<string> deviceNames, InstrumentMessage instrumentMessage)
        {
            Guid sequenceId = submission == null ? Guid.Empty : submission.Sequence.Id;
            AcquisitionSample sample = CurrentSample;
            Guid sampleId = sample != null && submission != null && submission.Sequence.AcquisitionSamples.Contains(sample.Id) ? sample.Id : Guid.Empty;
            IExtension extension = submission == null ? null : submission.Extension;
            if (extension != null)
            {
                try
                {
                    _runStateAlias = extension.RunState;
                    OnRunStateChanged();
                    switch (runEvent)
                    {
                        case RunEvent.SequenceStart:
                            extension.SequenceStart(_instrument.Name, sequenceId);
                            break;
                        case RunEvent.SampleStart:
                            extension.SampleStart(_instrument.Name, sequenceId, sampleId);
                            break;
                        case RunEvent.SampleStarted:
                            extension.DataFileCreate(_instrument.Name, sequenceId, sampleId);
                            break;
                        case RunEvent.RunCompleted:
                            extension.SampleComplete(_instrument.Name, sequenceId, sampleId);
                            break;
                        case RunEvent.SequenceComplete:
                            extension.SequenceComplete(_instrument.Name, sequenceId);
                            break;
                    }
                }
                catch (Exception exception)
                {
                    Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.OnRunEventNotify", exception.Message);
                }
                finally
                {
                    _runStateAlias = null;
                    OnRunStateChanged();
                }
            }
            _manager.OnRunEventNotify(_instrument.Name,
                new RunEventInfo(runEvent, isError, sequenceId, sampleId, deviceNames == null ? null : deviceNames.ToArray(), instrumentMessage));
        }

        private void OnRunStateChanged()
        {
            _manager.OnRunStateChanged(_instrument.Name, RunStateInfo);
        }

        private void OnSequenceListChanged()
        {
            _manager.OnSequenceListChanged(_instrument.Name);
        }

        private void OnSequenceChanged(Guid sequenceId)
        {
            _manager.OnSequenceChanged(_instrument.Name, sequenceId);
        }

        private void OnDeviceStatusChanged(DeviceStatusInfo status)
        {
            _manager.OnDeviceStatusChanged(_instrument.Name, status);
        }

        /// <summary>
        /// A paused sequence also has its finished raw files moved to their final folder.
        /// </summary>
        private void OnPaused()
        {
            Submission submission = _currentSubmission;
            if (submission != null)
            {
                AcquisitionSample sample = CurrentSample;
                _fileRelocator.IndicateSequencePaused(_instrument.Name, submission.Sequence.Id, sample == null ? Guid.Empty : sample.Id);
            }
            _manager.OnPaused(_instrument.Name);
        }

        private void OnResumed()
        {
            _manager.OnResumed(_instrument.Name);
        }

        #endregion
    }
}
