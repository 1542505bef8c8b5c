/*
 * Prepares one sample of the current submission for acquisition. PrepareForRun takes the sample at
 * _sampleIndex and checks its method, vial and injection volume on _instrument. It then creates
 * and fills a raw file through _rawFileWriter, stores a copy of the instrument method in that
 * file, and finally asks the instrument to prepare the run. Most failure paths call
 * OnRunEventNotify, either for _currentSubmission or, when IsMuxDeviceConnected, for the queued
 * submission that owns the sequence's first sample, and then return false. Method, vial,
 * injection-volume and instrument-preparation failures are recorded in
 * _sampleHasFailedValidations, so a later call for the same sample while paused can return at
 * once. The user is impersonated around the file work, and the writer is disposed and cleared
 * whenever the call does not end in success.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.IO;
using System.Security.Principal;
using System.Threading;
using System.Xml.Serialization;
using BrimerelFisher.Foundation.Acquisition;

using Acquisition = BrimerelFisher.Foundation.Acquisition;
using AcquisitionUtilities = BrimerelFisher.Foundation.AcquisitionUtilities;
using Configuration = BrimerelFisher.Foundation.Configuration;
using CommonCoreBusiness = BrimerelFisher.CommonCore.Data.Business;
using CommonCoreInterfaces = BrimerelFisher.CommonCore.Data.Interfaces;
using CommonCoreRawFileWriter = BrimerelFisher.CommonCore.RawFileWriter;
using Data = BrimerelFisher.Foundation.Data;
using Devices = BrimerelFisher.Foundation.Devices;

namespace BrimerelFisher.Foundation.AcquisitionService
{
    #region InstrumentManager

    /// <summary>
    /// Handles a submitted sequence on a particular instrument
    /// </summary>
    internal partial class InstrumentManager : IDisposable
    {
        #region Methods

        #region Private Methods

        /// <summary>
        /// Returns true only when every check, the raw file creation (if the sample requires
        /// acquisition) and _instrument.PrepareForRun all succeed. The out flag is set when the
        /// method failed validation, StoreInstrumentMethod kept failing, or an exception occurred
        /// while the local method file was missing.
        /// </summary>
        public bool PrepareForRun(out Boolean isFailedBecauseOfMethodValidation)
        {
            // Cleared first so that every early return, including the paused-sample shortcut,
            // reports false unless a branch below explicitly sets it.
            isFailedBecauseOfMethodValidation = false;

            Acquisition.AcquisitionSequence acquisitionSequence = _currentSubmission.Sequence;
            Acquisition.AcquisitionParameters parameters = acquisitionSequence.AcquisitionParameters;
            string[] deviceNames = parameters.DeviceNames;
            // The sample is taken from the sequence by _sampleIndex, so that field must already
            // point at the sample to run.
            Acquisition.AcquisitionSample sample = acquisitionSequence.AcquisitionSamples[_sampleIndex];
            // The extension check ignores case, so a name already ending in MethodFileExtension in
            // any letter case is left unchanged. Any other name gets the extension appended, and
            // the sample object itself is modified.
            if (!sample.InstrumentMethodFileName.EndsWith(MethodFileExtension, StringComparison.OrdinalIgnoreCase))
            {
                sample.InstrumentMethodFileName += MethodFileExtension;
            }

            // The name returned here is used for validation, volume checks, the method copy and
            // the instrument call. sample.InstrumentMethodFileName is kept for the sample
            // information and for naming the copied method file.
            string localMethodFileName = CheckForLocalCopyOfARemoteMethodFile(_currentSubmission, sample.InstrumentMethodFileName);
            // Start-up and shut-down samples keep the row index -1, because only regular samples
            // have an entry in SampleToSequenceRowMap.
            var index = -1;
            if (!sample.IsStartUpMethod && !sample.IsShutDownMethod)
            {
                index = _currentSubmission.SampleToSequenceRowMap[sample.Id];
            }

            // This flag is set only after the instrument prepares successfully. The inner finally
            // reads it to decide whether to dispose the writer, and the method returns its value.
            var isPPrepareForRun = false;

            try
            {
                #region Check for failed validation of this sample
                // This shortcut applies only when the previously failed sample is this same
                // sample, compared by id text ignoring case, and the manager is paused. In that
                // case nothing is validated again.
                if (string.Compare(_sampleHasFailedValidations.SampleId, sample.Id.ToString(), StringComparison.OrdinalIgnoreCase) == 0 && IsPaused)
                {
                    if (_sampleHasFailedValidations.HasFailedSomeValidation)
                    {
                        if (_sampleHasFailedValidations.HasFailedMethodValidation)
                        {
                            isFailedBecauseOfMethodValidation = true;
                        }

                        return false;
                    }

                    // A recorded instrument-preparation failure blocks a retry only when
                    // IntelligentShutdownMode is not None. With None, the sample is validated and
                    // prepared again.
                    if (_sampleHasFailedValidations.HasFailedPrepareForRun && Configuration.ConfigInfo.IntelligentShutdownMode != Configuration.IntelligentShutDownMode.None)
                    {
                        return false;
                    }
                }
                #endregion

                #region Method Validation

                Tracing.WriteLine(Acquisition.Tracing.Severity.Information, nameof(InstrumentManager) + "." + nameof(PrepareForRun), "Validating method");
                // Validation runs against the working sequence file and the sequence row index.
                // Its out values choose between a warning and a failure event below.
                if (!_instrument.ValidateMethod2(
                    true,
                    deviceNames,
                    acquisitionSequence.AcquisitionParameters.WorkingSequenceFileName,
                    localMethodFileName,
                    index,
                    out string statusMessage,
                    out string errorText,
                    out bool includesLightsOutValidation))
                {
                    // The error is appended to the sample before any notification, so the sample
                    // carries it whichever event is raised.
                    sample.AppendError(Properties.Resources.ErrInstMethodFail);

                    // The message wraps errorText and is passed only with the RunWarning events.
                    // The RunFailed events carry an empty status string instead.
                    Acquisition.InstrumentMessage message = new Acquisition.InstrumentMessage(false, 0, errorText,0, 0, 0);

                    if (!IsMuxDeviceConnected)
                    {
                        if (includesLightsOutValidation)
                        {
                            // When the failure includes lights-out validation, a RunWarning with
                            // the status message is raised instead of RunFailed. The method still
                            // records the failure and returns false.
                            OnRunEventNotify(_currentSubmission, Acquisition.RunEvent.RunWarning, true, statusMessage, message);
                        }
                        else
                        {
                            OnRunEventNotify(_currentSubmission, Acquisition.RunEvent.RunFailed, true, string.Empty);
                        }
                    }
                    else
                    {
                        // With a mux device connected, the event goes to the queued submission
                        // that owns the first sample of this sequence. If the sequence is empty or
                        // that sample is not in _acquisitionQueue, no event is raised at all. The
                        // same pattern repeats for every notification below.
                        if (0 < _currentSubmission.Sequence.AcquisitionSamples.Count && _acquisitionQueue.Contains(_currentSubmission.Sequence.AcquisitionSamples[0].Id))
                        {
                            if (includesLightsOutValidation)
                            {
                                OnRunEventNotify(_acquisitionQueue.GetSubmission(_currentSubmission.Sequence.AcquisitionSamples[0].Id),
                                            Acquisition.RunEvent.RunWarning,
                                            true,
                                            statusMessage,
                                            message);
                            }
                            else
                            {
                                OnRunEventNotify(_acquisitionQueue.GetSubmission(_currentSubmission.Sequence.AcquisitionSamples[0].Id),
                                            Acquisition.RunEvent.RunFailed,
                                            true,
                                            string.Empty);
                            }
                        }
                    }

                    // The failure is recorded against this sample's id so that a later call for it
                    // while paused returns through the shortcut at the top.
                    isFailedBecauseOfMethodValidation = true;
                    _sampleHasFailedValidations.SampleId = sample.Id.ToString();
                    _sampleHasFailedValidations.HasFailedMethodValidation = true;
                    return false;
                }
                #endregion /* Method Validation */

                #region Injection Validation
                // Vial and volume are checked only for samples that need an injection and are
                // neither start-up nor shut-down methods. Other samples skip straight to
                // impersonation.
                if (sample.RequiresInjection && !sample.IsStartUpMethod && !sample.IsShutDownMethod)
                {
                    #region Vial Validation
                    Tracing.WriteLine(Acquisition.Tracing.Severity.Information, nameof(InstrumentManager) + "." + nameof(PrepareForRun), "Validating vial");
                    // The vial is validated on the sequence's tray. statusMessage is reused here
                    // and by later instrument calls, so it always holds the latest call's text.
                    if (!_instrument.ValidateVial(deviceNames, sample.Vial, parameters.TrayName, out statusMessage))
                    {
                        if (!IsMuxDeviceConnected)
                        {
                            OnRunEventNotify(_currentSubmission, Acquisition.RunEvent.InvalidInjectionVial, true, statusMessage);
                        }
                        else
                        {
                            if (0 < _currentSubmission.Sequence.AcquisitionSamples.Count && _acquisitionQueue.Contains(_currentSubmission.Sequence.AcquisitionSamples[0].Id))
                            {
                                OnRunEventNotify(_acquisitionQueue.GetSubmission(_currentSubmission.Sequence.AcquisitionSamples[0].Id),
                                                    Acquisition.RunEvent.InvalidInjectionVial,
                                                    true,
                                                    statusMessage);
                            }
                        }

                        // SampleId is replaced only when it differs, ignoring case. Flags set for
                        // the same sample in an earlier call are therefore kept and combined with
                        // this one.
                        if (string.Compare(_sampleHasFailedValidations.SampleId, sample.Id.ToString(), StringComparison.OrdinalIgnoreCase) != 0)
                        {
                            _sampleHasFailedValidations.SampleId = sample.Id.ToString();
                        }
                        _sampleHasFailedValidations.HasFailedVialValidation = true;
                        return false;
                    }
                    #endregion /* Vial Validation */

                    #region Injection Volume Validation
                    // The volume is checked against the local method file, not the renamed sample
                    // method name.
                    if (!_instrument.ValidateInjectionVolume(deviceNames, sample.InjectionVolume, localMethodFileName, out string injectionParameterToLookFor, out statusMessage))
                    {
                        Tracing.WriteLine(Acquisition.Tracing.Severity.Information, nameof(InstrumentManager) + "." + nameof(PrepareForRun), "Validating injection volume");
                        if (!IsMuxDeviceConnected)
                        {
                            OnRunEventNotify(_currentSubmission, Acquisition.RunEvent.InvalidInjectionVolume, true, statusMessage);
                        }
                        else
                        {
                            if (0 < _currentSubmission.Sequence.AcquisitionSamples.Count && _acquisitionQueue.Contains(_currentSubmission.Sequence.AcquisitionSamples[0].Id))
                            {
                                OnRunEventNotify(_acquisitionQueue.GetSubmission(_currentSubmission.Sequence.AcquisitionSamples[0].Id),
                                                    Acquisition.RunEvent.InvalidInjectionVolume,
                                                    true,
                                                    statusMessage);

                            }
                        }

                        if (string.Compare(_sampleHasFailedValidations.SampleId, sample.Id.ToString(), StringComparison.OrdinalIgnoreCase) != 0)
                        {
                            _sampleHasFailedValidations.SampleId = sample.Id.ToString();
                        }
                        _sampleHasFailedValidations.HasFailedInjectionVolumeValidation = true;
                        return false;
                    }
                    #endregion /* Injection Volume Validation */

                }
                else
                {
                    Tracing.WriteLine(Acquisition.Tracing.Severity.Information, nameof(InstrumentManager) + "." + nameof(PrepareForRun), "sample requires no injection");
                }
                #endregion /* Injection Validation */

                #region Impersonate User
                // Impersonation starts only if it is not already active. The outer finally reverts
                // any active impersonation, whether it started here or earlier.
                if (!_currentSubmission.User.IsImpersonating)
                {
                    _currentSubmission.User.Impersonate();
                }
                #endregion /* Imporsonate User */

                try
                {
                    #region Raw File Operations

                    #region Create Raw File
                    // Raw file work happens only for samples that require acquisition. Samples
                    // that don't still go on to instrument preparation below, which receives
                    // sample.RawFileNameFull anyway.
                    if (sample.RequiresAcquisition)
                    {
                        // An invalid or empty path aborts the run. Unlike the validation failures,
                        // nothing is recorded in _sampleHasFailedValidations, so the shortcut at
                        // the top will not skip this sample later.
                        if (!IsValidPath(sample.Path))
                        {
                            Tracing.WriteLine(Acquisition.Tracing.Severity.Warning, nameof(InstrumentManager) + "." + nameof(PrepareForRun), string.IsNullOrEmpty(sample.Path) ? "Empty sample path" : "Invalid sample path: " + sample.Path);

                            if (!IsMuxDeviceConnected)
                            {
                                OnRunEventNotify(_currentSubmission, Acquisition.RunEvent.RunAborted, true, string.Empty);
                            }
                            else
                            {
                                if (0 < _currentSubmission.Sequence.AcquisitionSamples.Count && _acquisitionQueue.Contains(_currentSubmission.Sequence.AcquisitionSamples[0].Id))
                                {
                                    OnRunEventNotify(_acquisitionQueue.GetSubmission(_currentSubmission.Sequence.AcquisitionSamples[0].Id), Acquisition.RunEvent.RunAborted, true, string.Empty);

                                }
                            }
                            return false;
                        }

                        // Low disk space raises DiskSpaceLow and returns false, and it is likewise
                        // not recorded as a failed validation.
                        if (!PathHasEnoughSpace(sample.Path))
                        {
                            Tracing.WriteLine(Acquisition.Tracing.Severity.Warning, nameof(InstrumentManager) + "." + nameof(PrepareForRun), "disk space is running low");

                            if (!IsMuxDeviceConnected)
                            {
                                OnRunEventNotify(_currentSubmission, Acquisition.RunEvent.DiskSpaceLow, true, string.Empty);
                            }
                            else
                            {

                                if (0 < _currentSubmission.Sequence.AcquisitionSamples.Count && _acquisitionQueue.Contains(_currentSubmission.Sequence.AcquisitionSamples[0].Id))
                                {
                                    OnRunEventNotify(_acquisitionQueue.GetSubmission(_currentSubmission.Sequence.AcquisitionSamples[0].Id), Acquisition.RunEvent.DiskSpaceLow, true, string.Empty);

                                }
                            }
                            return false;
                        }

                        Tracing.WriteLine(Acquisition.Tracing.Severity.Information, nameof(InstrumentManager) + "." + nameof(PrepareForRun), "Insure Unique Raw FileName For Final Destination Folder");

                        #region Ensure that there is no existing raw file with the same name in the destination folder
                        // The unique name is assigned to the sample before the writer is created,
                        // because the writer is opened with sample.RawFileNameFull.
                        sample.RawFileName = InsureUniqueRawFileNameForFinalDestinationFolder(_currentSubmission, sample);
                        #endregion

                        #region Create a raw file
                        // Any writer left from a previous sample is disposed before a new one is
                        // created, so _rawFileWriter refers to only one open file at a time.
                        RawFileWriterDispose(_rawFileWriter, "InstrumentManager.PrepareForRun (A)");
                        _rawFileWriter = CommonCoreRawFileWriter.RawFileWriterFactory.GetRawFileWriter(sample.RawFileNameFull, true);

                        Tracing.WriteLine(Acquisition.Tracing.Severity.Information, nameof(InstrumentManager) + "." + nameof(PrepareForRun), "Save sample info to raw file");

                        // This starts as true, so an exception thrown before the method copy step
                        // is reported as RunAborted. It becomes false only if the local method
                        // file is found missing there.
                        var isRawFileCreated = true;
                        try
                        {
                            // IsError is checked after each group of writer updates. Each failure
                            // calls NotifyRawFileAccessErrorOnCreation with a step-specific
                            // message plus the writer's error and warning text, then returns; the
                            // inner finally disposes the writer.
                            if (_rawFileWriter.IsError)
                            {
                                NotifyRawFileAccessErrorOnCreation("Raw file open (create mode) error or raw file error flag is true." + GetRawFileWriterErrorAndWarningMsg(_rawFileWriter), Acquisition.RunEvent.RunAborted);
                                return false;
                            }

                            Tracing.WriteLine(Acquisition.Tracing.Severity.Information, nameof(InstrumentManager) + "." + nameof(PrepareForRun), "Open raw file: " + sample.RawFileNameFull);

                            // The creator logon is written only when the submission has a user.
                            // The creator id always comes from parameters.UserName.
                            if (_currentSubmission.User != null)
                            {
                                _rawFileWriter.UpdateCreatorLogon(_currentSubmission.User.LogOnName);
                            }

                            _rawFileWriter.UpdateCreatorId(parameters.UserName);//operator name

                            Tracing.WriteLine(Acquisition.Tracing.Severity.Information, nameof(InstrumentManager) + "." + nameof(PrepareForRun), "Raw file set user name: " + parameters.UserName);

                            // Labels are written by position, so label i of the sequence
                            // parameters becomes label i of the raw file.
                            for (var iLabelIndex = 0; iLabelIndex < parameters.UserLabels.Length; iLabelIndex++)
                            {
                                _rawFileWriter.UpdateUserLabel(parameters.UserLabels[iLabelIndex], iLabelIndex);
                            }

                            if (_rawFileWriter.IsError)
                            {
                                NotifyRawFileAccessErrorOnCreation("Raw file SetUserLabel error or raw file error flag indicates true." + GetRawFileWriterErrorAndWarningMsg(_rawFileWriter), Acquisition.RunEvent.RunAborted);
                                return false;
                            }

                            Tracing.WriteLine(Acquisition.Tracing.Severity.Information, nameof(InstrumentManager) + "." + nameof(PrepareForRun), "Raw file set user labels");

                            // RowNumber is the sample's zero-based position in AcquisitionSamples,
                            // found with IndexOf. It is not the row index from
                            // SampleToSequenceRowMap that is passed to the instrument.
                            var sampleInformation = new CommonCoreBusiness.SampleInformation
                            {
                                Barcode = sample.Barcode,
                                BarcodeStatus = sample.BarcodeStatus,
                                CalibrationFile = sample.CalibrationFileName,
                                CalibrationLevel = sample.Level,
                                DilutionFactor = sample.DilutionFactor,
                                Comment = sample.Comment,
                                InstrumentMethodFile = sample.InstrumentMethodFileName,
                                IstdAmount = sample.IstdAmount,
                                InjectionVolume = sample.InjectionVolume,
                                ProcessingMethodFile = sample.ProcessingMethodFileName,
                                Path = sample.Path,
                                RawFileName = _rawFileWriter.RawFileName,
                                RowNumber = acquisitionSequence.AcquisitionSamples.IndexOf(sample),
                                SampleId = sample.SampleId,
                                SampleName = sample.SampleName,
                                SampleType = sample.SampleType,
                                SampleVolume = sample.SampleVolume,
                                SampleWeight = sample.SampleWeight,
                                Vial = sample.Vial,
                            };

                            Tracing.WriteLine(Acquisition.Tracing.Severity.Information, nameof(InstrumentManager) + "." + nameof(PrepareForRun), "Raw file set sample info");

                            // Exactly 20 user texts are copied, so both collections must hold at
                            // least 20 entries. A shorter one throws, and the catch below reports
                            // RunAborted.
                            for (var iIndex = 0; iIndex < 20; iIndex++)
                            {
                                sampleInformation.UserText[iIndex] = sample.UserText[iIndex];
                            }

                            Tracing.WriteLine(Acquisition.Tracing.Severity.Information, nameof(InstrumentManager) + "." + nameof(PrepareForRun), "Raw file set user texts");

                            var result = _rawFileWriter.UpdateSequenceRow(sampleInformation);
                            if (!result || _rawFileWriter.IsError)
                            {
                                NotifyRawFileAccessErrorOnCreation("Raw file UpdateSequenceRow error or raw file error flag is true." + GetRawFileWriterErrorAndWarningMsg(_rawFileWriter), Acquisition.RunEvent.RunAborted);
                                return false;
                            }

                            Tracing.WriteLine(Acquisition.Tracing.Severity.Information, nameof(InstrumentManager) + "." + nameof(PrepareForRun), "Update sequence row");

                            string trayName = parameters.TrayName;
                            // The tray name is passed by ref, and the value that comes back is the
                            // one stored in the autosampler information.
                            _instrument.GetAutoSamplerInfo(deviceNames, sample.Vial, ref trayName, out Devices.AutoSamplerInfo autoSamplerInfo, out statusMessage);

                            var autoSamplerInformation = new CommonCoreBusiness.AutoSamplerInformation
                            {
                                TrayName = trayName,
                                TrayIndex = autoSamplerInfo.TrayIndex,
                                TrayShape = autoSamplerInfo.TrayShape,
                                VialIndex = autoSamplerInfo.VialIndex,
                                VialsPerTray = autoSamplerInfo.VialsPerTray,
                                VialsPerTrayX = autoSamplerInfo.VialsPerTrayX,
                                VialsPerTrayY = autoSamplerInfo.VialsPerTrayY
                            };

                            _rawFileWriter.UpdateAutoSampler(autoSamplerInformation);
                            if (!result || _rawFileWriter.IsError)
                            {
                                NotifyRawFileAccessErrorOnCreation("Raw file UpdateAutoSamplerInfo error or raw file error flag indicates true." + GetRawFileWriterErrorAndWarningMsg(_rawFileWriter), Acquisition.RunEvent.RunAborted);
                                return false;
                            }

                            Tracing.WriteLine(Acquisition.Tracing.Severity.Information, nameof(InstrumentManager) + "." + nameof(PrepareForRun), "Update autosampler info");

                            #region Create method file
                            // The method copy is placed in the working sequence file's folder
                            // under a name made unique there. File.Copy overwrites a file of that
                            // name if one exists.
                            var methodFileDirectory = Path.GetDirectoryName(acquisitionSequence.AcquisitionParameters.WorkingSequenceFileName);
                            var methodFileName = GenerateUniqueFileName(methodFileDirectory, sample.InstrumentMethodFileName);
                            // This records whether the local method file exists before copying. If
                            // File.Copy then throws because the file is missing, the catch reports
                            // RunFailed and flags the method.
                            isRawFileCreated = File.Exists(localMethodFileName);
                            File.Copy(localMethodFileName, methodFileName, true);

                            var transferInstrumentInformation = new AcquisitionUtilities.TransferInstrumentInformationToMethodFile(methodFileName);
                            // Sample values are written into the copied method. The returned flag,
                            // telling whether pre-method injection parameters were found, decides
                            // which device names and descriptions are used when the method is
                            // stored.
                            var preMethodInjectionParametersAreFound = transferInstrumentInformation.StoreToMethod(sample);
                            transferInstrumentInformation.GetDeviceNameAndDescriptions(_instrument.Info.GetDeviceNames(), _instrument.Info.GetDeviceDescriptions(), sample, preMethodInjectionParametersAreFound, out var deviceNames2, out var descriptions);

                            var sendMethodRetryCounter = 0;
                            // Storing is retried every 500 ms. The counter passes 10 after the
                            // eleventh failed call, about 5.5 s of waiting, and then the attempt
                            // fails with MethodFailed.
                            while (!_rawFileWriter.StoreInstrumentMethod(methodFileName, deviceNames2, descriptions, true))
                            {
                                Thread.Sleep(500);
                                sendMethodRetryCounter++;

                                if (10 < sendMethodRetryCounter)
                                {
                                    // Exhausting the retries is reported like a method validation
                                    // failure through the out flag, but nothing is recorded in
                                    // _sampleHasFailedValidations.
                                    isFailedBecauseOfMethodValidation = true;

                                    Tracing.WriteLine(Acquisition.Tracing.Severity.Warning, nameof(InstrumentManager) + "." + nameof(PrepareForRun), "StoreMethod failed: " + methodFileName);
                                    if (!IsMuxDeviceConnected)
                                    {
                                        OnRunEventNotify(_currentSubmission, Acquisition.RunEvent.MethodFailed, true, string.Empty);
                                    }
                                    else
                                    {
                                        if (0 < _currentSubmission.Sequence.AcquisitionSamples.Count && _acquisitionQueue.Contains(_currentSubmission.Sequence.AcquisitionSamples[0].Id))
                                        {
                                            OnRunEventNotify(_acquisitionQueue.GetSubmission(_currentSubmission.Sequence.AcquisitionSamples[0].Id), Acquisition.RunEvent.MethodFailed, true, string.Empty);

                                        }
                                    }
                                    return false;
                                }
                            }
                            #endregion /* Create method file */

                            // A successful store can still leave the writer's error flag set, and
                            // that case is reported as MethodFailed rather than RunAborted.
                            if (_rawFileWriter.IsError)
                            {
                                NotifyRawFileAccessErrorOnCreation("Raw file StoreMethod: raw file error flag indicates true." + GetRawFileWriterErrorAndWarningMsg(_rawFileWriter), Acquisition.RunEvent.MethodFailed);
                                return false;
                            }

                            // The raw file is saved only after the sample, autosampler and method
                            // data have all been written.
                            result = _rawFileWriter.SaveRawFile(true);
                            if (!result || _rawFileWriter.IsError)
                            {
                                NotifyRawFileAccessErrorOnCreation("Raw file Save in acquisition error or raw file error flag is true." + GetRawFileWriterErrorAndWarningMsg(_rawFileWriter), Acquisition.RunEvent.RunAborted);
                                return false;
                            }

                            //EXIT SampleTracking
                            _sampleTracking.Exit();

                            // The stored name is reduced to the bare file name. For example,
                            // "C:\Data\S1.raw" becomes "S1", dropping both the folder and the
                            // extension.
                            sample.RawFileName = Path.GetFileNameWithoutExtension(_rawFileWriter.RawFileName);

                            // With a mux device, the queued submission's copy of this sample,
                            // looked up by sample id, gets the same name so both copies stay in
                            // step.
                            if (IsMuxDeviceConnected && _acquisitionQueue.Contains(sample.Id))
                            {
                                _acquisitionQueue.GetSubmission(sample.Id).Sequence.AcquisitionSamples[sample.Id].RawFileName = sample.RawFileName;
                            }

                            Tracing.WriteLine(Acquisition.Tracing.Severity.Information, nameof(InstrumentManager) + "." + nameof(PrepareForRun), "Creating raw file:" + sample.RawFileName);

                            // The audit entry is written only after the file has been saved
                            // successfully, and it is marked Created.
                            _manager.LogFileChangesToCfrAudit(sample.RawFileNameFull, Data.CFRAuditFileStatus.Created, _currentSubmission.AuditData);

                            if (!IsMuxDeviceConnected)
                            {
                                // SampleStarted is raised with false as the third argument, unlike
                                // the failure events in this method, which all pass true.
                                OnRunEventNotify(_currentSubmission, Acquisition.RunEvent.SampleStarted, false, string.Empty);

                            }
                            else
                            {
                                if (0 < _currentSubmission.Sequence.AcquisitionSamples.Count && _acquisitionQueue.Contains(_currentSubmission.Sequence.AcquisitionSamples[0].Id))
                                {
                                    OnRunEventNotify(_acquisitionQueue.GetSubmission(_currentSubmission.Sequence.AcquisitionSamples[0].Id), Acquisition.RunEvent.SampleStarted, false, string.Empty);

                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            #region Report the exception
                            // Any exception while creating the raw file ends the attempt here. The
                            // inner finally then disposes the writer because the success flag is
                            // still false.
                            Tracing.WriteLine(Acquisition.Tracing.Severity.Error, nameof(InstrumentManager) + "." + nameof(PrepareForRun) + "()", ex.Message);

                            // If the local method file does not exist, flag the method
                            // to be reset after this attempt fails.
                            if (isRawFileCreated == false)
                            {
                                isFailedBecauseOfMethodValidation = true;
                            }

                            // The event depends on the method-file check: RunAborted when the
                            // local method existed (or was never checked), RunFailed when it was
                            // missing.
                            if (!IsMuxDeviceConnected)
                            {
                                OnRunEventNotify(_currentSubmission, isRawFileCreated ? Acquisition.RunEvent.RunAborted : Acquisition.RunEvent.RunFailed, true, string.Empty);

                            }
                            else
                            {
                                if (0 < _currentSubmission.Sequence.AcquisitionSamples.Count && _acquisitionQueue.Contains(_currentSubmission.Sequence.AcquisitionSamples[0].Id))
                                {
                                    OnRunEventNotify(_acquisitionQueue.GetSubmission(_currentSubmission.Sequence.AcquisitionSamples[0].Id), isRawFileCreated ? Acquisition.RunEvent.RunAborted : Acquisition.RunEvent.RunFailed, true, string.Empty);

                                }
                            }
                            return false;
                            #endregion /* Report the exception */
                        }
                        #endregion /* Create a raw file */

                    }
                    else
                    {
                        Tracing.WriteLine(Acquisition.Tracing.Severity.Information, nameof(InstrumentManager) + "." + nameof(PrepareForRun) + "()", "Doesn't require Acquisition");
                    }
                    #endregion /* Create Raw File */


                    #endregion /* Raw File Operations */

                    #region Prepare Instruments

                    //Is m/c file altered check
                    Devices.RunOptions runFlags = _fileCheck.IsFileAltered(localMethodFileName) ? Devices.RunOptions.None : Devices.RunOptions.DoNotSendMethod;

                    //ADD SampleTracking
                    _sampleTracking.Enter();

                    // Instrument preparation gets the same row index and local method file that
                    // were validated earlier, plus the start device, vial, volume and run flags.
                    if (!_instrument.PrepareForRun(deviceNames, sample.RawFileNameFull, localMethodFileName, acquisitionSequence.AcquisitionParameters.WorkingSequenceFileName, index, parameters.StartDeviceName, sample.Vial, sample.InjectionVolume, runFlags, out statusMessage))
                    {
                        var msg = "PrepareForRun failed with the following parameters: deviceNames:" + deviceNames + " raw file:" + sample.RawFileNameFull + " method:" +
                            localMethodFileName + " working sequence file:" + acquisitionSequence.AcquisitionParameters.WorkingSequenceFileName + " row index:" + index + " start device:"
                                    + parameters.StartDeviceName + " vial:" + sample.Vial + " injection volume:" + sample.InjectionVolume + " run flags:" + runFlags;
                        Tracing.WriteLine(Acquisition.Tracing.Severity.Warning, nameof(InstrumentManager) + "." + nameof(PrepareForRun) + "()", msg);
                        // The failure path resets _fileCheck with no file, while the success path
                        // resets it with localMethodFileName. These are the only changes to
                        // _fileCheck in this method.
                        _fileCheck.Reset(); // Reset the method file time

                        if (!IsMuxDeviceConnected)
                        {
                            OnRunEventNotify(_currentSubmission, Acquisition.RunEvent.PrepareForRunFailed, true, statusMessage);

                        }
                        else
                        {
                            if (0 < _currentSubmission.Sequence.AcquisitionSamples.Count && _acquisitionQueue.Contains(_currentSubmission.Sequence.AcquisitionSamples[0].Id))
                            {
                                OnRunEventNotify(_acquisitionQueue.GetSubmission(_currentSubmission.Sequence.AcquisitionSamples[0].Id), Acquisition.RunEvent.PrepareForRunFailed, true, statusMessage);

                            }
                        }

                        // As in the vial check, only the id is replaced when it differs, so this
                        // flag is added to any flags already recorded for the sample.
                        if (string.Compare(_sampleHasFailedValidations.SampleId, sample.Id.ToString(), StringComparison.OrdinalIgnoreCase) != 0)
                        {
                            _sampleHasFailedValidations.SampleId = sample.Id.ToString();
                        }

                        // A recorded preparation failure blocks later paused retries of this
                        // sample only when IntelligentShutdownMode is not None, as checked at the
                        // top.
                        _sampleHasFailedValidations.HasFailedPrepareForRun = true;
                        return false;
                    }
                    else
                    {
                        _fileCheck.Reset(localMethodFileName);
                    }
                    #endregion /* Prepare Instruments */

                    // These three steps run only after the instrument has prepared successfully.
                    // _rawFileWriter stays open only on this path.
                    _isStartRun = false;
                    isPPrepareForRun = true;
                    RawFileWriterRefresh(_rawFileWriter, "InstrumentManager.PrepareForRun");
                }
                catch (Exception ex)
                {
                    // Exceptions here are traced and swallowed without any run event. The success
                    // flag is still false, so the writer is disposed and the method returns false.
                    Tracing.WriteLine(Acquisition.Tracing.Severity.Error, nameof(InstrumentManager) + "." + nameof(PrepareForRun) + "()", ex.Message);
                }
                finally
                {

                    // Each failed or interrupted path disposes and clears any non-null writer,
                    // including one left from an earlier sample when the path or disk check
                    // returned first.
                    if (isPPrepareForRun == false && _rawFileWriter != null)
                    {
                        // Prepare for run did not return with a true value.
                        RawFileWriterDispose(_rawFileWriter, "InstrumentManager.PrepareForRun (B)");
                        _rawFileWriter = null;
                    }
                }
            }
            finally
            {
                // This runs after every return in the outer try, including the paused-sample
                // shortcut. It reverts impersonation only if the submission has a user who is
                // currently impersonating.
                if (null != _currentSubmission.User && _currentSubmission.User.IsImpersonating)
                {
                    _currentSubmission.User.Undo();
                }
            }

            // The result is reached only when no return ran inside the try blocks. It is true only
            // if the success steps completed and false after a swallowed exception.
            return isPPrepareForRun;
        }


        /// <summary>
        /// Logs the raw file access error on closing.
        /// </summary>
        /// <param name="loggingMessage">The logging message.</param>
        private void LogRawFileAccessErrorOnClosing(string loggingMessage)
        {
            // Writes the given message at Error severity under the
            // InstrumentManager.LogRawFileAccessErrorOnClosing tag, and does nothing else.
            Tracing.WriteLine(Acquisition.Tracing.Severity.Error, nameof(InstrumentManager) + "." + nameof(LogRawFileAccessErrorOnClosing), loggingMessage);
        }

        #endregion /* Private Methods */
        #endregion /* Methods */
    }
    #endregion /* InstrumentManager */
}
