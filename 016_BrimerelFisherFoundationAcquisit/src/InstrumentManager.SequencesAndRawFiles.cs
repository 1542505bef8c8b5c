/*
 * Moves queued submissions into the running state, steps through their samples, and tears down
 * after each run, plus helpers for raw file paths, drive checks and raw file writer logging. With
 * no mux device the front of _queue is the run unit. In multiplexing mode the entries of
 * _acquisitionQueue are sample ids, each mapped to a sequence id and a stored original submission,
 * and every run is a clone built from one sample. GetNextSequence peeks, validates and locks the
 * devices before RetrieveNextSequence commits the removal. It resets _sampleIndex so that
 * GetNextSample can walk the samples. SequenceComplete unlocks the devices, raises events against
 * the stored original, and clears _currentSubmission.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.CommonCore.Data.FilterEnums;
using BrimerelFisher.CommonCore.Data.Interfaces;
using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.Configuration;
using BrimerelFisher.Foundation.Data;
using BrimerelFisher.Foundation.Devices;
using BrimerelFisher.Foundation.Multiplexing;
using BrimerelFisher.Foundation.Utilities;
using Device = BrimerelFisher.CommonCore.Data.Business.Device;

namespace BrimerelFisher.Foundation.AcquisitionService
{
  partial class InstrumentManager : IDisposable
  {
    #region IsNewSequenceStartedInMultiplexingMode()

    /// <summary>
    /// GetNextSequence calls this after retrieval, so in multiplexing mode SequenceStart fires only
    /// for a first sample, or a sample with no original found, rather than for every cloned sample
    /// run.
    /// </summary>
    private bool IsNewSequenceStartedInMultiplexingMode()
    {
      bool isNewSequenceStarted = false;
      if (IsMuxDeviceConnected && 0 < _acquisitionQueue.Count)
      {
        // Only the first entry of the acquisition queue is looked at. It counts as a new sequence
        // when no original submission is found for it or the sample is that submission's
        // first sample. An empty queue or no mux device gives false.
        isNewSequenceStarted = _acquisitionQueue.Select(sampleId => new
        {
          sampleId,
          originalSubmission = _acquisitionQueue.GetSubmission(sampleId) ?? _queue.Peek(_acquisitionQueue.GetSequenceId(sampleId))
        }).Select(e => null == e.originalSubmission ? true : e.originalSubmission.IsFirstSample(e.sampleId)).FirstOrDefault();
        return isNewSequenceStarted; 
      }
      return isNewSequenceStarted;
    }
    #endregion

    #region IsSequenceCompletedInMultiplexingMode()

    /// <summary>
    /// Reads only the first acquisition queue entry and returns its stored original's IsAcquired.
    /// GetNextSample keeps that original current by marking each sample Acquired there as well. No
    /// mux device, an empty queue or no stored original gives false.
    /// </summary>
    private bool IsSequenceCompletedInMultiplexingMode()
    {
      bool isSequenceCompleted = false;
      if (IsMuxDeviceConnected && 0 < _acquisitionQueue.Count)
      {
        foreach (var sampleId in _acquisitionQueue)
        {
          var originalSubmission = _acquisitionQueue.GetSubmission(sampleId);
          if (null == originalSubmission)
          {
            // No original has been stored for this sample yet, so the result stays false.
            break;
          }
          isSequenceCompleted = originalSubmission.IsAcquired;
          break;
        }
      }
      return isSequenceCompleted;
    }

    #endregion

    #region PeekNextSequence()

    /// <summary>
    /// Looks ahead without changing either queue, so GetNextSequence can validate and lock devices
    /// first. In multiplexing mode the loop only ever looks at the first acquisition queue entry
    /// and returns a clone for that sample, which is not stored anywhere.
    /// </summary>
    private Submission PeekNextSequence()
    {
      Submission submission = null;
      if (IsMuxDeviceConnected)
      {
        if (0 < _acquisitionQueue.Count)
        {
          foreach (var sampleId in _acquisitionQueue)
          {
            var sequenceId = _acquisitionQueue.GetSequenceId(sampleId);
            submission = _queue.Peek(sequenceId);
            if (null == submission)
            {
              // The sample's sequence is no longer in _queue, so null is returned.
              break;
            }
            submission = submission.CloneSubmissionFromSample(sampleId);
            Tracing.WriteLine(Tracing.Severity.Information, "InstrumentManager.PeekNextSequence", "clone submission from sample: " + sampleId);
            Tracing.WriteLine(Tracing.Severity.Information, "InstrumentManager.PeekNextSequence", "cloned sample count: " + submission.Sequence.AcquisitionSamples.Count);
            break;
          }
        }
      }
      else
      {
        submission = _queue.Peek();
      }

      return submission;
    }
    #endregion

    #region RetrieveNextSequence()
    /// <summary>
    /// Commits what PeekNextSequence showed. Without a mux device it dequeues the front. In
    /// multiplexing mode it handles only the first acquisition queue entry and leaves that entry in
    /// place; SequenceComplete removes it.
    /// </summary>
    private Submission RetrieveNextSequence()
    {
      Submission submission = null;
      if (!IsMuxDeviceConnected)
      {
        lock (this)
        {
          submission = _queue.Dequeue();
        }
      }
      else
      {
        if (0 < _acquisitionQueue.Count)
        {
          Tracing.WriteLine(Tracing.Severity.Information, "InstrumentManager.RetrieveNextSequence", "_acquisitionQueue.Count: " + _acquisitionQueue.Count);
          foreach (var sampleId in _acquisitionQueue)
          {
            var sequenceId = _acquisitionQueue.GetSequenceId(sampleId);

            var subSubmission = _queue.Peek(sequenceId);
            if (null == subSubmission)
            {
              break;
            }

            if (null == _acquisitionQueue.GetSubmission(sampleId))
            {
              _acquisitionQueue.SetSubmission(sampleId, subSubmission);
            }

            submission = subSubmission.CloneSubmissionFromSample(sampleId);

            Tracing.WriteLine(Tracing.Severity.Information, "InstrumentManager.RetrieveNextSequence", 
              string.Format(CultureInfo.InvariantCulture, "Retrieve new mux sequence Id: {0} / Original Id: {1}", submission.Sequence.Id, _acquisitionQueue.GetSequenceId(sampleId)));

            // Once the last sample has been handed out, the original leaves _queue. Later Peek
            // calls for that sequence id then return null, while GetSubmission still finds the
            // stored copy.
            if (subSubmission.IsLastSampleToAcquire(sampleId))
            {
              lock (this)
              {
                _queue.Remove(subSubmission.Sequence.Id);
                break;
              }
            }

            break;
          }
        }
      }

      return submission;
    }
    #endregion

    #region GetNextSequence()
    /// <summary>
    /// Returns true only when a submission became current. The order matters: peek, check the
    /// device list, lock the devices, write the queue size, then retrieve. A failed lock therefore
    /// returns false with the submission still queued and raises no cancel event. An invalid device
    /// list removes the submission and cancels it.
    /// </summary>
    private bool GetNextSequence()
    {
      _instrument.CleanUpTempSequenceFiles();

      Submission submission = null;
      var listChanged = false;
      var locksFailed = false;
      var invalidDeviceList = false;
      var locksFailedError = new List<string>();
      
      try
      {
        // Locks are taken in this order, this then _queue.SyncRoot; code that takes both elsewhere
        // must keep the same order.
        lock (this)
        {
          lock (_queue.SyncRoot)
          {
            Tracing.WriteLine(Tracing.Severity.Information, "InstrumentManager.GetNextSequence", "IsMuxDeviceConnected: " + _instrumentManagerAccessor.IsMuxDeviceConnected);
            // Get the submission from the front of the queue.
            submission = PeekNextSequence();
            if (submission == null)
            {
              // An empty queue while paused after recovering from a device error resumes the
              // manager. Setting the reason to Expired makes this happen only once.
              if (ImmediateLastDoAbortReason.RecoverFromDeviceError == _immediateLastDoAbortReason && IsPaused)
              {
                if(IsMuxDeviceConnected)
                {
                  _issueStartCommandForMuxUponUserSubmitionAfterRecoveringFromDeviceError = true;
                }
                _immediateLastDoAbortReason = ImmediateLastDoAbortReason.Expired;
                Resume();
              }
              Tracing.WriteLine(Tracing.Severity.Information, "InstrumentManager.GetNextSequence", "Submission == null");

              // No longer have a sequence so clear the submission queue size
              if ((_lastQueueSize != 0) && (_queue.Count == 0))
              {
                _lastQueueSize = 0;
                ConfigInfo.AcqSvcAcquisitionQueueSize = _lastQueueSize;
              }

              return false;
            }

            // Make sure the submission has a valid device list.
            AcquisitionSequence sequence = submission.Sequence;
            // The size written excludes the rejected submission about to be removed. For example,
            // 3 queued gives 2 written.
            if (!_instrument.IsValidDeviceList(sequence.AcquisitionParameters.DeviceNames, out locksFailedError))
            {
              locksFailed = true;

              // Write the queue size to the config file if different
              if ((_queue.Count - 1) != _lastQueueSize)
              {
                ConfigInfo.AcqSvcAcquisitionQueueSize = _queue.Count - 1;
              }
              _lastQueueSize = _queue.Count - 1;

              // Remove the submission from the queue.
              if (IsMuxDeviceConnected && 0 < sequence.AcquisitionSamples.Count)
              {
                var firstSampleId = sequence.AcquisitionSamples[0].Id;
                var originalSubmission = _queue.Peek(_acquisitionQueue.GetSequenceId(firstSampleId));
                if (null == _acquisitionQueue.GetSubmission(firstSampleId))
                {
                  _acquisitionQueue.SetSubmission(firstSampleId, originalSubmission);
                }
                _queue.Remove(originalSubmission.Sequence.Id);
                invalidDeviceList = true;
              }
              else
              {
                _queue.Dequeue();
              }

              listChanged = true;
              return false;
            }

            // Try to lock the devices.
            if (!_instrument.Lock(sequence.AcquisitionParameters.DeviceNames, out locksFailedError))
            {
              return false;
            }

            // Write the queue size to the config file if different
            if (_queue.Count != _lastQueueSize)
            {
              ConfigInfo.AcqSvcAcquisitionQueueSize = _queue.Count;
            }
            _lastQueueSize = _queue.Count;

            submission = RetrieveNextSequence();
            if (submission != null)
            {
              _currentSubmissionId = submission.SubmissionId;
            }
          }

          if (null != submission)
          {
            if (0 == submission.Sequence.AcquisitionParameters.DeviceNames.Length)
            {
              listChanged = true;
              locksFailed = true;
              return false;
            }
          }

          _currentSubmission = submission;
          // A value of -1 makes the next GetNextSample start its search at index 0.
          _sampleIndex = -1;
        }
      }
      catch (Exception e)
      {
        Tracing.WriteLine(Tracing.Severity.Error, nameof(InstrumentManager) + "." + nameof(GetNextSequence) + "()", e.Message);
      }
      finally
      {
        // The finally block also runs for the early returns above, so cancel and list change
        // events fire on those paths. In multiplexing mode the cancel goes to the stored original,
        // and the purge happens only for an invalid device list.
        if (locksFailed)
        {
          if (!IsMuxDeviceConnected)
          {
            OnRunEventNotify(submission, RunEvent.SequenceCancel, true, locksFailedError);
          }
          else
          {
            if (0 < submission.Sequence.AcquisitionSamples.Count && _acquisitionQueue.Contains(submission.Sequence.AcquisitionSamples[0].Id))
            {
              OnRunEventNotify(_acquisitionQueue.GetSubmission(submission.Sequence.AcquisitionSamples[0].Id), RunEvent.SequenceCancel, true, locksFailedError);
              if (invalidDeviceList)
              {
                lock (this)
                {
                  var originalSequenceId = _acquisitionQueue.GetSequenceId(submission.Sequence.AcquisitionSamples[0].Id);
                  // ToList takes a snapshot so that entries can be removed while iterating.
                  foreach (var sampleId in _acquisitionQueue.Where(id => object.Equals(_acquisitionQueue.GetSequenceId(id), originalSequenceId)).ToList())
                  {
                    _acquisitionQueue.Remove(sampleId);
                  }
                }
              }
            }
          }
        }

        if (listChanged)
        {
          OnSequenceListChanged();
        }
      }

      // Refresh the file check.
      _fileCheck.Reset();

      // Notify the subscribers.
      if (_currentSubmission != null)
      {
        // In multiplexing mode SequenceStart is addressed to the stored original and raised only
        // for a new sequence.
        if (IsMuxDeviceConnected && IsNewSequenceStartedInMultiplexingMode())
        {
          if (0 < _currentSubmission.Sequence.AcquisitionSamples.Count && _acquisitionQueue.Contains(_currentSubmission.Sequence.AcquisitionSamples[0].Id))
          {
            OnRunEventNotify(_acquisitionQueue.GetSubmission(_currentSubmission.Sequence.AcquisitionSamples[0].Id), RunEvent.SequenceStart, false, string.Empty);
          }
        }
        else if(!IsMuxDeviceConnected)
        {
          OnRunEventNotify(_currentSubmission, RunEvent.SequenceStart, false, string.Empty);
        }
      }

      return null != _currentSubmission;
    }
    #endregion

    /// <summary>
    /// Executes the post sequence run mode.
    /// </summary>
    public void ExecutePostSequenceRunMode(DeviceOperatingMode postRunMode, string[] deviceNames)
    {
      // Change the mode of the posted devices
      ChangeDeviceMode(deviceNames, postRunMode);

      // Refresh the status of all devices.
      lock (_statuses)
      {
        // The statuses are refreshed after the mode change so they reflect the new modes.
        _statuses.Update();
      }
    }

    /// <summary>
    /// Cleans up after the sequence is complete.
    /// </summary>
    /// <remarks>
    /// Caller has already taken ownership of the Run lock.
    /// </remarks>
    private void SequenceComplete()
    {
      try
      {
        // Set only when a SequenceComplete event was raised. It gates the flag reset, the removal
        // from _queue, the extension disposal and the list change event below.
        var doConstructEventData = false;

        // Unlock the instrument.
        if (null != _currentSubmission)
        {
          AcquisitionSequence sequence = _currentSubmission.Sequence;
          // Write the queue size to the config file if different
          var deviceNames = sequence.AcquisitionParameters.DeviceNames;
          List<string> unlockErrors;
          lock (_queue.SyncRoot)
          {
            // The post-run mode is scheduled only when nothing else is queued. Only Standby or
            // Ready are passed on, and any other mode is ignored.
            if (0 == _queue.Count)
            {
              _lastQueueSize = 0;
              ConfigInfo.AcqSvcAcquisitionQueueSize = _lastQueueSize;

              var postRunMode = sequence.AcquisitionParameters.PostRunMode;
              if (DeviceOperatingMode.Standby == postRunMode || DeviceOperatingMode.Ready == postRunMode)
              {
                if (_sequencePostRunModePolicy != null)
                {
                  _sequencePostRunModePolicy.Schedule(postRunMode, deviceNames);
                }
              }
            }
          }

          // Devices are unlocked after every run, including each cloned sample run in multiplexing
          // mode.
          _instrument.Unlock(deviceNames, out unlockErrors);

          // Raise the event for a sequence complete.
          if (!IsMuxDeviceConnected)
          {
            var finalDestFolderFileAsync = _currentSubmission.Sequence.AcquisitionParameters.HasFinalDestinationFolder;
            // Temp method files are deleted, and clearing the map keeps a later pass from deleting
            // them again.
            if (finalDestFolderFileAsync && null != _currentSubmission.MethodFileMap)
            {
              foreach (var pair in _currentSubmission.MethodFileMap)
              {
                var tempMethodFile = pair.Value;
                File.Delete(tempMethodFile);
              }

              _currentSubmission.MethodFileMap.Clear();
            }

            OnRunEventNotify(_currentSubmission, RunEvent.SequenceComplete, false, string.Empty);
            doConstructEventData = true;
          }
          else if (IsMuxDeviceConnected && IsSequenceCompletedInMultiplexingMode())
          {
            if (0 < _currentSubmission.Sequence.AcquisitionSamples.Count && _acquisitionQueue.Contains(_currentSubmission.Sequence.AcquisitionSamples[0].Id))
            {
              var targetSubmission = _acquisitionQueue.GetSubmission(_currentSubmission.Sequence.AcquisitionSamples[0].Id);

              var finalDestFolderFileAsync = targetSubmission.Sequence.AcquisitionParameters.HasFinalDestinationFolder;
              if (finalDestFolderFileAsync && null != targetSubmission.MethodFileMap)
              {
                foreach (var pair in targetSubmission.MethodFileMap)
                {
                  var tempMethodFile = pair.Value;
                  File.Delete(tempMethodFile);
                }

                targetSubmission.MethodFileMap.Clear();
              }

              OnRunEventNotify(targetSubmission, RunEvent.SequenceComplete, false, string.Empty);
              doConstructEventData = true;
              Tracing.WriteLine(Tracing.Severity.Information, "InstrumentManager.SequenceComplete", "IsMuxDeviceConnected && IsSequenceCompletedInMultiplexingMode");
            }
          }

          // paused afterward
          if (_areSequencesDepleted)
          {
            if (IsPaused)
            {
              ResumeIt();
            }
            _shouldPauseAfterSequenceComplete = false;
          }
          else if (_shouldPauseAfterSequenceComplete)
          {
            if (!IsPaused)
            {
              PauseIt();
            }
            _shouldPauseAfterSequenceComplete = false;
          }

          // make sure to reset the flags so new sequence can start from a clean state
          if (doConstructEventData)
          {
            _areSamplesDepletedInCurrentSequence = false;
            _areSequencesDepleted = false;
          }

          // Cleanup the temp sequence files
          _instrument.CleanUpTempSequenceFiles();

          // Remote file transfer.
          Tracing.WriteLine(Tracing.Severity.Information, "InstrumentManager.SequenceComplete", "signal remote file transfer");
          // In multiplexing mode the relocator is signalled only when the whole original is
          // acquired.
          if(!IsMuxDeviceConnected || (IsMuxDeviceConnected && IsSequenceCompletedInMultiplexingMode()))
          {
            _fileRelocator.IndicateSequenceClosed(_instrument.Name, sequence.Id);
          }
        }

        lock (this)
        {
          // Dropping the first acquisition queue entry lets the next GetNextSequence move on to
          // the next sample.
          if (IsMuxDeviceConnected && _currentSubmission != null && 0 < _currentSubmission.Sequence.AcquisitionSamples.Count)
          {
            _acquisitionQueue.Remove(_currentSubmission.Sequence.AcquisitionSamples[0].Id);
          }
          if (_currentSubmission != null)
          {
            // The sequence is archived after every run, whether or not a completion event was
            // raised.
            this.SaveArchiveSequence(_currentSubmission.Sequence);
          }
        }

        // The sequence hasn't been cleared so clear it ourselves
        if (!doConstructEventData)
        {
          lock (this)
          {
            _currentSubmission = null;
            _sampleIndex = -1;
          }
          return;
        }

        // Removes the queued entry with the current sequence Id if one is still present.
        if (IsMuxDeviceConnected && _queue.Contains(_currentSubmission.Sequence.Id))
        {
          lock (this )
          {
            _queue.Remove(_currentSubmission.Sequence.Id);
          }
        }

        // Dispose of the extension.
        if (_currentSubmission.Extension is IDisposable)
        {
          ((IDisposable)_currentSubmission.Extension).Dispose();
        }

        lock (this)
        {
          _currentSubmission = null;
          _sampleIndex = -1;
        }

        OnSequenceListChanged();
      }
      catch (Exception e)
      {
        Tracing.WriteLine(Tracing.Severity.Error, nameof(InstrumentManager) +  "." + nameof(SequenceComplete) + "()", e.Message);
      }
    }

    #region GetNextSample()
    /// <summary>
    /// Advances _sampleIndex to the next Pending sample and marks it Acquired when it is chosen. It
    /// returns false and sets _sampleIndex back to -1 when no Pending sample remains. For example,
    /// with statuses [Acquired, Pending] and index -1, the search stops at index 1.
    /// </summary>
    private bool GetNextSample()
    {
      bool status = false;
      Tracing.WriteLine(Tracing.Severity.Information, "InstrumentManager.GetNextSample()", "Enter Run State is: " + _runState);

      try
      {
        if (!IsMuxDeviceConnected)
        {
          // The abort flag is cleared here only when no mux device is connected.
          _isAbortRun = false;
        }

        AcquisitionSequence sequence = _currentSubmission.Sequence;
        lock (((ICollection)sequence.AcquisitionSamples).SyncRoot)
        {
          // The index moves only when it is unset, out of range, or its sample is no longer
          // Acquired. While the current sample stays Acquired, the same index is returned again.
          if (_sampleIndex < 0 ||
            _sampleIndex >= sequence.AcquisitionSamples.Count ||
            SampleStatus.Acquired != sequence.AcquisitionSamples[_sampleIndex].Status)
          {
            do
            {
              _sampleIndex++;
              if (_sampleIndex >= sequence.AcquisitionSamples.Count)
              {
                // Exhausting the list resets the index to -1, and the break keeps the while
                // condition from indexing past the end.
                _sampleIndex = -1;
                break;
              }
            }
            while (SampleStatus.Pending != sequence.AcquisitionSamples[_sampleIndex].Status);

            if (0 <= _sampleIndex)
            {
              if (SampleStatus.Pending == sequence.AcquisitionSamples[_sampleIndex].Status)
              {
                sequence.AcquisitionSamples[_sampleIndex].Status = SampleStatus.Acquired;
              }

              // The same status change is copied to the same sample of the stored original
              // submission, so its IsAcquired reflects progress.
              if (IsMuxDeviceConnected && 0 < _currentSubmission.Sequence.AcquisitionSamples.Count && _acquisitionQueue.Contains(_currentSubmission.Sequence.AcquisitionSamples[0].Id)
                                       && _acquisitionQueue.GetSubmission(_currentSubmission.Sequence.AcquisitionSamples[0].Id).GetSample(sequence.AcquisitionSamples[_sampleIndex].Id).Status == SampleStatus.Pending)
              {
                // Copying the status to the original is what lets
                // IsSequenceCompletedInMultiplexingMode report completion.
                _acquisitionQueue.GetSubmission(_currentSubmission.Sequence.AcquisitionSamples[0].Id).GetSample(sequence.AcquisitionSamples[_sampleIndex].Id).Status = SampleStatus.Acquired;
              }
            }
          }
        }
      
        if (_sampleIndex >= 0)
        {
          if (!IsMuxDeviceConnected)
          {
            // SampleStart goes to the current submission without a mux device, and to the stored
            // original with one.
            OnRunEventNotify(_currentSubmission, RunEvent.SampleStart, false, string.Empty);
          }
          else
          {
            if (0 < _currentSubmission.Sequence.AcquisitionSamples.Count && _acquisitionQueue.Contains(_currentSubmission.Sequence.AcquisitionSamples[0].Id))
            {
              OnRunEventNotify(_acquisitionQueue.GetSubmission(_currentSubmission.Sequence.AcquisitionSamples[0].Id), RunEvent.SampleStart, false, string.Empty);
            }
          }

          Tracing.WriteLine(Tracing.Severity.Information, "InstrumentManager.GetNextSample()", "OnRunEventNotify = " + RunEvent.SampleStart);
        }

        status = (_sampleIndex >= 0);
      }
      catch (Exception e)
      {
        Tracing.WriteLine(Tracing.Severity.Error, nameof(InstrumentManager) + "." + nameof(GetNextSample) + "()", e.Message);
      }
      finally
      {
        Tracing.WriteLine(Tracing.Severity.Information, "InstrumentManager.GetNextSample()", "Exit Run State is: " + _runState);
      }

      return status;
    }
    #endregion

    /// <summary>
    /// A single-row form of the batch method below.
    /// </summary>
    private void UpdateSampleFileNameInWorkingSequenceFile(string sequenceFilename, string rawFileName, int rowIndex, CfrAuditData auditData)
    {
            UpdateSampleFileNamesInWorkingSequenceFile(sequenceFilename, new string[] { rawFileName }, new int[] { rowIndex }, auditData);
    }
        
    /// <summary>
    /// Pairs rawFileNames[i] with rowIndexes[i]. For example, "C:\Data\run1.raw" sets Path to
    /// "C:\Data" and RawFileName to "run1". An empty name clears RawFileName but keeps Path. A bad
    /// row index is logged and skipped, but a rowIndexes array shorter than rawFileNames throws
    /// into the outer catch and nothing is saved.
    /// </summary>
    private void UpdateSampleFileNamesInWorkingSequenceFile(string sequenceFilename, string[] rawFileNames, int[] rowIndexes, CfrAuditData auditData)
    {
      // always write to the protected working directory file

      var writer = SequenceFileWriterFactory.CreateSequenceFileWriter(sequenceFilename, true);
      try
      {
        // If the writer reports an error, nothing is written and no audit entry is logged.
        if (!writer.IsError)
        {
          for (int i = 0; i < rawFileNames.Length; i++)
          {
            var rawFileName = rawFileNames[i];
            int rowIndex = rowIndexes[i];

            try
            {
              SampleInformation fileInfo = (SampleInformation)writer.Samples[rowIndex];
              try
              {
                if (!string.IsNullOrEmpty(rawFileName))
                {
                  fileInfo.Path = Path.GetDirectoryName(rawFileName);
                  fileInfo.RawFileName = Path.GetFileNameWithoutExtension(rawFileName);
                }
                else
                {
                  fileInfo.RawFileName = String.Empty;
                }
              }
              catch (Exception e)
              {
                Tracing.WriteLine(Tracing.Severity.Error, nameof(InstrumentManager) + "." + nameof(UpdateSampleFileNameInWorkingSequenceFile), e.Message);
              }
            }
            catch (Exception e)
            {
              Tracing.WriteLine(Tracing.Severity.Error, nameof(InstrumentManager) + "." + nameof(UpdateSampleFileNameInWorkingSequenceFile), e.Message);
            }
          }

          // The audit entry is logged only after a successful save and dispose.
          writer.Save();
          writer.Dispose();

          // Flag the file change.
          _manager.LogFileChangesToCfrAudit(sequenceFilename, CFRAuditFileStatus.WorkingCopyProgressStatusUpdated, auditData);
        }
      }
      catch (Exception e)
      {
        Tracing.WriteLine(Tracing.Severity.Error, nameof(InstrumentManager) + "." + nameof(UpdateSampleFileNameInWorkingSequenceFile), e.Message);
      }
    }

    /// <summary>
    /// Given a file path, create a DriveInfo object representing the Drive this path lives on
    /// </summary>
    private static DriveInfo DriveInfoFromPath(string path)
    {
      DriveInfo returnValue = null;

      try
      {
        // A relative or null path yields no root, and so a null result.
        string fileRoot = Path.GetPathRoot(path);
        if (!string.IsNullOrEmpty(fileRoot) && fileRoot.Length > 0)
        {
          // the drive name is the first character of the root
          string driveLetter = fileRoot.Substring(0, 1);

          // Only the first character of the root is passed on; a constructor exception is logged
          // and gives null.
          returnValue = new DriveInfo(driveLetter);
        }
      }
      catch (Exception e)
      {
        Tracing.WriteLine(Tracing.Severity.Error, nameof(InstrumentManager) + "." + nameof(DriveInfoFromPath), e.Message);
      }

      return returnValue;
    }

    private static bool PathHasEnoughSpace(string path)
    {
      bool enoughSpace = false;

      DriveInfo driveInfo = DriveInfoFromPath(path);
      if (driveInfo != null)
      {
        // The threshold is 10 × 1024³ bytes, that is 10 GiB; a path with no drive info counts as
        // not enough space.
        enoughSpace = driveInfo.AvailableFreeSpace >= 10737418240L;
      }

      return enoughSpace;
    }

    /// <summary>
    /// Is the given path a valid destination for the raw files?
    /// </summary>
    private static bool IsValidPath(string path)
    {
      bool isValid = false;

      // add the drive info
      DriveInfo driveInfo = DriveInfoFromPath(path);
      if (null != driveInfo)
      {
        // for cdrom drives, I can't guarantee that the access will let you know the 
        // drive is bad, so here I just try to filter our devices and network drives which
        // could have trouble
        DriveType driveType = driveInfo.DriveType;
        if (DriveType.CDRom != driveType &&
            DriveType.Network != driveType &&
            DriveType.NoRootDirectory != driveType)
        {
          // An allowed drive type still requires the directory to exist; a path with no drive info
          // is invalid.
          isValid = Directory.Exists(path);
        }
      }

      return isValid;
    }

    /// <summary>
    /// Without a mux device it always raises SequenceErrors and ignores runEvent. With one it
    /// raises runEvent against the stored original. The message is traced either way.
    /// </summary>
    private void NotifyRawFileAccessErrorOnCreation(string loggingMessage, RunEvent runEvent = RunEvent.RawFileAccessError)
    {
      if (!IsMuxDeviceConnected)
      {
        OnRunEventNotify(_currentSubmission, RunEvent.SequenceErrors, true, string.Empty);
      }
      else
      {
        if (0 < _currentSubmission.Sequence.AcquisitionSamples.Count && _acquisitionQueue.Contains(_currentSubmission.Sequence.AcquisitionSamples[0].Id))
        {
          var targetSubmission = _acquisitionQueue.GetSubmission(_currentSubmission.Sequence.AcquisitionSamples[0].Id);
          OnRunEventNotify(targetSubmission, runEvent, true, string.Empty);
        }
      }
      Tracing.WriteLine(Tracing.Severity.Error, nameof(InstrumentManager) + "." + nameof(NotifyRawFileAccessErrorOnCreation), loggingMessage);
    }

    private string GetRawFileWriterErrorAndWarningMsg(IRawFileWriter rawFileWriter)
    {
      var outputMsg = string.Empty;
      try
      {
        if(rawFileWriter != null)
        {
          string errorMsg = string.IsNullOrWhiteSpace(rawFileWriter.ErrorMessage)? string.Empty : rawFileWriter.ErrorMessage;
          string warningMsg = string.IsNullOrWhiteSpace(rawFileWriter.WarningMessage) ? string.Empty : rawFileWriter.WarningMessage;
          // Blank parts become empty, so the result always holds at least two newlines; an
          // exception returns only its message.
          outputMsg = Environment.NewLine + errorMsg + Environment.NewLine  + warningMsg;
        }
      }
      catch(Exception e)
      {
        outputMsg = e.Message;
      }
      return outputMsg;
    }

    private Device[] LogConnectedDevicesInfo(IRawFileWriter rawFileWriter, string caller, bool setTitleToStart)
    {
      var devices = new Device[] { };
      if (rawFileWriter != null)
      {
         // The null check is on the parameter, but the device list is read from the _rawFileWriter
         // field.
         devices = _rawFileWriter.GetConnectedDevices();
         string setTitle = setTitleToStart ? "Before" : "After";
         // For example, "Before RefreshViewOfFile - connected devices : 2, A, B".
         string msg = $"{setTitle} RefreshViewOfFile - connected devices : {devices.Length}, {string.Join<Device>(", ", devices)}";
         Tracing.WriteLine(Tracing.Severity.Information, caller, msg);
      }
      return devices;
    }

    /// <summary>
    /// Logs devices before and after the refresh and returns the after list. A failed refresh adds
    /// an error trace. Exceptions are swallowed, returning the last list assigned, which may be
    /// empty.
    /// </summary>
    private Device[] RawFileWriterRefresh(IRawFileWriter rawFileWriter, string purpose)
    {
      var devices = new Device[] { };
      try
      {
        if (rawFileWriter != null)
        {
          // Write all connected device state to the log before the refresh
          devices = LogConnectedDevicesInfo(rawFileWriter, purpose, true);
          if (!rawFileWriter.RefreshViewOfFile())
          {
            devices = LogConnectedDevicesInfo(rawFileWriter, purpose, false);
            Tracing.WriteLine(Tracing.Severity.Error, purpose, "RefreshViewOfFile error: " + GetRawFileWriterErrorAndWarningMsg(rawFileWriter));
          }
          else
          {
            devices = LogConnectedDevicesInfo(rawFileWriter, purpose, false);
          }
        }
      }
      catch (Exception)
      {
      }

      return devices;
    }

    private void RawFileWriterDispose(IRawFileWriter rawFileWriter, string purpose)
    {
      if (rawFileWriter != null)
      {
        rawFileWriter.Dispose();
        // IsError is read after Dispose, so errors raised while disposing are logged too.
        if (rawFileWriter.IsError)
        {
          Tracing.WriteLine(Tracing.Severity.Error, purpose, "RawFileWriter dispose error: " + GetRawFileWriterErrorAndWarningMsg(rawFileWriter));
        }
      }
    }
  }
}
