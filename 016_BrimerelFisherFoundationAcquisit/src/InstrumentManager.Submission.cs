using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Security.Principal;
using System.Threading;
using System.Globalization;
using System.IO;
using System.Xml.Serialization;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.CommonCore.Data.Interfaces;
using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.Configuration;
using BrimerelFisher.Foundation.Data;
using BrimerelFisher.Foundation.Multiplexing;
using BrimerelFisher.Foundation.Utilities;

namespace BrimerelFisher.Foundation.AcquisitionService
{
	/// <summary>
	/// This class provides a foundation shared software implementation for the Foundation.Acquisition.IInstrument
	/// interface.  It will work with any type of instrument regardless of the number of attached devices.
	/// </summary>
	internal partial class InstrumentManager : IDisposable
	{
		#region IInstrument Implementation


		/// <summary>
		/// This function returns the samples data.
		/// </summary>
		public AcquisitionSample GetSample(Guid sequenceId, Guid sampleId)
		{
			AcquisitionSequence acquisitionSequence = GetSequence(sequenceId);

			if (acquisitionSequence == null)
				return null;

			AcquisitionSample sample;
			// Readers take the collection's SyncRoot so that the lookup does not overlap with
			// writers that lock the same object.
			lock (((ICollection)acquisitionSequence.AcquisitionSamples).SyncRoot)
			{
				sample = acquisitionSequence.AcquisitionSamples[sampleId];
			}
			return sample;
		}

		/// <summary>
		/// This function copies a remote method file to the local acquisition directory on the acquisition machine.
		/// This makes the acquisition process faster because we don't have to copy from the server during processing.
		/// The methods are then deleted from the local machine after acquisition.
		/// </summary>
		private static Dictionary<string, string> CopyRemoteMethodFiles(WindowsIdentity user, AcquisitionSequence sequence)
		{
			// Stays null when there is no final destination folder, and callers treat a null map
			// as "use the original method paths".
			Dictionary<string, string> methodFileMap = null;

			try
			{

				if (sequence.AcquisitionParameters.HasFinalDestinationFolder)
				{
					methodFileMap = new Dictionary<string, string>();
					// Method copies go next to the working sequence file, so that file must
					// already be created before this runs.
					string tmpSequenceFolder = Path.GetDirectoryName(sequence.AcquisitionParameters.WorkingSequenceFileName);
					UserId submitter = new UserId(user);
					// Copying runs as the submitting user, who may have access to the remote share
					// that the service account lacks.
					submitter.Impersonate();
					try
					{
					foreach (AcquisitionSample row in sequence.AcquisitionSamples)
					{
						string rowMethod = row.InstrumentMethodFileName;
						// The extension is added before the lookup so that "abc" and
						// "abc.meth"-style names map to the same key, matching the change
						// IsValidSubmission makes to each row.
						if (!rowMethod.EndsWith(MethodFileExtension, StringComparison.OrdinalIgnoreCase))
						{
							rowMethod = rowMethod + MethodFileExtension;
						}
						// Each distinct method file is copied only once; later rows that use the
						// same method reuse the first local copy.
						if (!methodFileMap.TryGetValue(rowMethod, out var workingMethodFile))
						{
							workingMethodFile = Path.Combine(tmpSequenceFolder, Path.GetFileName(rowMethod));
							bool attemptCopySuccess = false;
							// Up to 5 attempts, with 200 ms between failures. If every attempt
							// fails, the method gets no map entry.
							for (int attemptId = 0; attemptId < 5 && !attemptCopySuccess; attemptId++)
							{
								// The name is changed until it is free, for example "abc.meth"
								// becoming "abc_<guid>.meth", so an existing local file is never
								// overwritten.
								while (File.Exists(workingMethodFile))
								{
									workingMethodFile = GenerateUniqueFileName(tmpSequenceFolder, workingMethodFile);
								}
								try
								{
									// With overwrite set to false, a file that appears with the
									// same name between the check and the copy throws, and the
									// loop retries under a new name.
									File.Copy(rowMethod, workingMethodFile, false);
									methodFileMap.Add(rowMethod, workingMethodFile);
									attemptCopySuccess = true;
								}
								catch
								{

									// It is possible that the second attempt copy may
									// succeed or that another file may have been written
									// with the current name.  So, wait a little bit
									// and go back and check for a new name before
									// trying to copy for the second time.
									Thread.Sleep(200);
								}
							}
						}
					}

					}
					finally
					{
						submitter.Undo();
					}
				}
			}
			catch (Exception e)
			{
				//this is a non-critical exception, that is able to be guarded against, therefore
				//we will handle this exception by logging to the trace.log
				Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.CopyRemoteMethodFiles", e.Message);
			}
			return methodFileMap;

		}

		/// <summary>
		/// Keeps the original base name and extension and inserts a new GUID between them, placed
		/// in the given folder.
		/// </summary>
		private static string GenerateUniqueFileName(string path, string baseFileName)
		{
			string fileNoExt = Path.GetFileNameWithoutExtension(baseFileName),
				ext = Path.GetExtension(baseFileName);
			Guid uniqueId = Guid.NewGuid();
			string uniqueFileName = string.Format(CultureInfo.InvariantCulture, "{0}_{1}{2}", fileNoExt, uniqueId, ext),
				result = Path.Combine(path, uniqueFileName);
			return result;
		}


		/// <summary>
		/// This function checks against final destination folder to make sure that no existing raw file has the same raw file name as the current one.
		/// If found, a timestamp (yymmddHHMMSS format) is to be appended to the raw file name to make it unique.
		/// </summary>
		private static string InsureUniqueRawFileNameForFinalDestinationFolder(Submission submission, Sample sample)
		{
			string seedRawFileName = sample.RawFileName;
			try
			{
				AcquisitionParameters acquisitionParameters = submission.Sequence.AcquisitionParameters;
				if (acquisitionParameters.HasFinalDestinationFolder)
				{
					string seedRawFilePathName = Path.Combine(acquisitionParameters.FinalDestinationFolder, sample.RawFileName);
					// The existence check always uses a ".raw" path even when the stored name has
					// no extension.
					if (!seedRawFilePathName.EndsWith(".raw", StringComparison.OrdinalIgnoreCase))
					{
						seedRawFilePathName += ".raw";
					}

					bool exists = false;
					// Each failed or retried probe renames the candidate, so after at most 3
					// passes the last generated path is used.
					const int nAttempts = 3;
					for (int i = 0; i < nAttempts; i++)
					{
						try
						{
							FileStream fs = File.OpenRead(seedRawFilePathName);
							fs.Close(); // if this operation succeeds, raw file exists
						}
						catch(FileNotFoundException e)
						{
							Tracing.WriteLine(Tracing.Severity.Informational, "InstrumentManager.InsureUniqueRawFileNameForFinalDestinationFolder", "FileNotFoundException: " + e.Message);
							exists = true;
							break;
						}
						catch(Exception e)
						{
							//this is a non-critical exception, that is able to be guarded against, therefore
							//we will handle this exception by logging to the trace.log
							Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.InsureUniqueRawFileNameForFinalDestinationFolder", e.Message);
						}

						// The timestamp only has one-second resolution, so waiting just over a
						// second makes each retry produce a different name than the one before.
						Thread.Sleep(1100); // one datetime tick is 100 nanosec; the resolution of datetime is one second
						DateTime dateTimeNow = DateTime.Now;
						// The new candidate is "<name>_yyMMddHHmmss", built from the previous
						// candidate's name with no extension, for example "S1" becoming "S1_"
						// followed by 12 digits.
						string seedRawFileNameWithDateTime = string.Format(CultureInfo.InvariantCulture, "{0}_{1}", Path.GetFileNameWithoutExtension(seedRawFilePathName), dateTimeNow.ToString("yyMMddHHmmss", CultureInfo.InvariantCulture));
						seedRawFilePathName = Path.Combine(acquisitionParameters.FinalDestinationFolder, seedRawFileNameWithDateTime);
					}
					// When the flag is set the free candidate's name is returned; otherwise the
					// caller gets the unmodified sample name.
					seedRawFileName = exists ? Path.GetFileNameWithoutExtension(seedRawFilePathName) : sample.RawFileName;
				}
			}
			catch(Exception e)
			{
				//this is a non-critical exception, that is able to be guarded against, therefore
				//we will handle this exception by logging to the trace.log
				Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.InsureUniqueRawFileNameForFinalDestinationFolder", e.Message);
			}
			return seedRawFileName;
		}
		/// <summary>
		/// This function checks to see if a method was copied from a remote machine and if it was, it
		/// returns the local path where that file is located.  That's so we can use the local copy
		/// of the method when we open the instrument versus the remote version.  That will make it
		/// faster.
		/// </summary>
		private static string CheckForLocalCopyOfARemoteMethodFile(Submission submission, string instrumentMethodFileName)
		{
			string instrumentMethodFile = null;
			try
			{
				// The remote-to-local map is only consulted when a final destination folder is
				// set, which is also the only case in which CopyRemoteMethodFiles fills it.
				if (submission.Sequence.AcquisitionParameters.HasFinalDestinationFolder && submission.MethodFileMap != null)
				{
					string tmp = submission.MethodFileMap[instrumentMethodFileName];
					// An empty mapped value falls back to the original remote path.
					if (string.IsNullOrEmpty(tmp))
					{
						tmp = instrumentMethodFileName;
					}
					instrumentMethodFile = tmp;
				}
				else
				{
					instrumentMethodFile = instrumentMethodFileName;
				}
			}
			catch(Exception e)
			{
				//this is a non-critical exception, that is able to be guarded against, therefore
				//we will handle this exception by logging to the trace.log
				Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.CheckForLocalCopyOfARemoteMethodFile", e.Message);
			}
			// Stays null if the lookup throws, for example when the name has no map entry.
			return instrumentMethodFile;
		}

		/// <summary>
		/// This function creates a new sequence file that will be used internally by Foundation to read/write
		/// the current active sequence.  We don't use the one that the client passes in because it could be in
		/// read only mode since clients don't need to know how to write to a real sequence file in order to be able
		/// to create and submit one. Because of this, we need to create a sequence on the local file system that
		/// we can write to and read from as we process instrument methods.  Otherwise, we would have to do a remote
		/// write back to the client computer every time we made a change and that could be very slow.  Also, this is
		/// the only way to guarantee that we have a sequence for raweasy to process and report to Empower for processing.
		/// </summary>
		private string CreateWorkingSequenceFile(WindowsIdentity user, AcquisitionSequence sequence, CfrAuditData auditData, out Dictionary<Guid, int> sampleToRowMap)
		{
			string fileName = string.Empty;
			sampleToRowMap = null;
			try
			{
				// Maps sample id to a zero-based row in the written file; startup and shutdown
				// samples are never added.
				sampleToRowMap = new Dictionary<Guid, int>();

				// Create a new user token you can use to write the associated file.  It may not
				// have access to write to the user specified path.

				UserId sequenceWriter = new UserId(user);
				// The working file is written as the requesting user because the service account
				// may not be able to write the target folder.
				sequenceWriter.Impersonate();
				try
				{
					string destFile = sequence.AcquisitionParameters.OriginalSequenceFileName;
					string path;

					if (!string.IsNullOrEmpty(destFile))
					{
						// With no samples, the original sequence path is kept unchanged.
						if (sequence.AcquisitionSamples.Count > 0)
						{
							AcquisitionSample dataFile = (AcquisitionSample)sequence.AcquisitionSamples[0];

							path = dataFile.Path;
							destFile = Path.Combine(path, Path.GetFileName(destFile));

						}
					}
					else
					{
						// Without an original name, the file is named after the sequence and
						// placed in the first sample's folder, or in the data path when there are
						// no samples.
						destFile = Path.Combine(sequence.AcquisitionSamples.Count > 0
														? ((AcquisitionSample)sequence.AcquisitionSamples[0]).Path
														: ConfigInfo.DataPath,
														sequence.Name + SequenceFileExtension);


					}


					ISequenceFileWriter writer = SequenceFileWriterFactory.CreateSequenceFileWriter(destFile, false);
					if (!writer.IsError)
					{
						//Set the headers.
						writer.Bracket = sequence.BracketType;
						writer.TrayConfiguration = sequence.AcquisitionParameters.TrayName;

						//Set the user text labels.
						for (int x = 0; x < sequence.AcquisitionParameters.UserLabels.Length; x++)
							writer.SetUserColumnLabel(x, sequence.AcquisitionParameters.UserLabels[x]);

						//read the sequence from our sequence container into the ISequenceFileWriter instance.
						foreach (AcquisitionSample dataFile in sequence.AcquisitionSamples)
						{
							//Do not save startup and shutdown methods.
							if (!dataFile.IsStartUpMethod && !dataFile.IsShutDownMethod)
							{
								try
								{
									SampleInformation sampleInfo = new SampleInformation();
									{
										sampleInfo.Barcode = dataFile.Barcode;
										sampleInfo.BarcodeStatus = dataFile.BarcodeStatus;
										sampleInfo.CalibrationFile = dataFile.CalibrationFileName;
										sampleInfo.Comment = dataFile.Comment;
										sampleInfo.DilutionFactor = dataFile.DilutionFactor;
										sampleInfo.RawFileName = dataFile.RawFileName;
										sampleInfo.InjectionVolume = dataFile.InjectionVolume;
										sampleInfo.InstrumentMethodFile = dataFile.InstrumentMethodFileName;
										sampleInfo.IstdAmount = dataFile.IstdAmount;
										sampleInfo.CalibrationLevel = dataFile.Level;
										sampleInfo.Path = dataFile.Path;
										sampleInfo.Vial = dataFile.Vial;
										sampleInfo.ProcessingMethodFile = dataFile.ProcessingMethodFileName;
										// RowNumber is the 1-based position in the full sample
										// list, so it counts skipped startup and shutdown rows,
										// unlike the map value written below.
										sampleInfo.RowNumber = sequence.AcquisitionSamples.IndexOf(dataFile) + 1;
										sampleInfo.SampleId = dataFile.SampleId;
										sampleInfo.SampleName = dataFile.SampleName;
										sampleInfo.SampleType = dataFile.SampleType;
										sampleInfo.SampleVolume = dataFile.SampleVolume;
										sampleInfo.SampleWeight = dataFile.SampleWeight;
										// Exactly 20 user text columns are copied, and both arrays
										// must hold at least that many entries.
										for (int x = 0; x < 20; x++)
											sampleInfo.UserText [x] = dataFile.UserText [x];
									};
									writer.Samples.Add(sampleInfo);

									// The row index is taken after Add, so it is zero-based within
									// the saved rows.
									int     rowNumber = writer.Samples.Count - 1;
									sampleToRowMap.Add(dataFile.Id, rowNumber);
								}
								catch(Exception e)
								{
									//this is a non-critical exception, that is able to be guarded against, therefore
									//we will handle this exception by logging to the trace.log
									Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.CreateWorkingSequenceFile", e.Message);
								}
							}
						}

						fileName = writer.FileName;
						if (writer.Save())
						{
							//capture audit trail regarding the creation of a sequence file
							_manager.LogFileChangesToCfrAudit(fileName, CFRAuditFileStatus.CREATED, auditData);
						}

						writer.Dispose();
					}
				}
				catch(Exception e)
				{
					// An empty name tells the caller that no working file exists.
					fileName = string.Empty;
					//this is a non-critical exception, that is able to be guarded against, therefore
					//we will handle this exception by logging to the trace.log
					Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.CreateWorkingSequenceFile", e.Message);
				}
				finally
				{
					sequenceWriter.Undo();
				}
			}
			catch(Exception e)
			{
				//this is a non-critical exception, that is able to be guarded against, therefore
				//we will handle this exception by logging to the trace.log
				Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.CreateWorkingSequenceFile", e.Message);
			}
			return fileName;

		}

		private bool InsertRowInSequenceFile(UserId user, string sequenceFileName, int rowIndex, Sample acquisitionSample, CfrAuditData auditData)
		{
			bool result = false;
			// Impersonation is undone in the outer finally, so it is reverted even if the writer
			// cannot be created.
			user.Impersonate();
			try
			{
				// The writer opens the existing file in place rather than creating a new one.
				ISequenceFileWriter writer = SequenceFileWriterFactory.CreateSequenceFileWriter(sequenceFileName, true);
				try
				{
					if(!writer.IsError)
					{
						try
						{
							SampleInformation newRow = new SampleInformation
							{
								Barcode = acquisitionSample.Barcode,
								BarcodeStatus = acquisitionSample.BarcodeStatus,
								CalibrationFile = acquisitionSample.CalibrationFileName,
								Comment = acquisitionSample.Comment,
								DilutionFactor = acquisitionSample.DilutionFactor,
								RawFileName = acquisitionSample.RawFileName,
								InjectionVolume = acquisitionSample.InjectionVolume,
								InstrumentMethodFile = acquisitionSample.InstrumentMethodFileName,
								IstdAmount = acquisitionSample.IstdAmount,
								CalibrationLevel = acquisitionSample.Level,
								Path = acquisitionSample.Path,
								Vial = acquisitionSample.Vial,
								ProcessingMethodFile = acquisitionSample.ProcessingMethodFileName,
								RowNumber = rowIndex + 1,
								SampleId = acquisitionSample.SampleId,
								SampleName = acquisitionSample.SampleName,
								SampleType = acquisitionSample.SampleType,
								SampleVolume = acquisitionSample.SampleVolume,
								SampleWeight = acquisitionSample.SampleWeight
							};
							for(int i = 0; i < 20; i++)
								newRow.UserText[i] = acquisitionSample.UserText[i];

							var initialCount = writer.Samples.Count;
							// Inserting at exactly the current count is treated as an append; any
							// other index uses Insert.
							if (initialCount == rowIndex)
							{
								writer.Samples.Add(newRow);
								// Success means the new row landed at the requested zero-based
								// index.
								result = rowIndex == writer.Samples.Count - 1;
							}
							else
							{
								writer.Samples.Insert(rowIndex, newRow);
								result = writer.Samples.Count > initialCount;
							}
						}
						catch (Exception e)
						{
							//this is a non-critical exception, that is able to be guarded against, therefore
							//we will handle this exception by logging to the trace.log
							Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.InsertRowInSequenceFile", e.Message);
						}
						// The file is saved even if building the row failed, so the audit entry is
						// logged whenever the save reports success.
						if (writer.Save())
						{
							//capture audit trail regarding the modification of a sequence file
							_manager.LogFileChangesToCfrAudit(sequenceFileName, CFRAuditFileStatus.PROCESSING_CHANGED, auditData);
						}
						writer.Dispose();
					}
				}
				catch (Exception e)
				{
					//this is a non-critical exception, that is able to be guarded against, therefore
					//we will handle this exception by logging to the trace.log
					Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.InsertRowInSequenceFile", e.Message);
				}
			}
			finally
			{
				user.Undo();
			}
			return result;
		}

		private bool IsValidSubmission(Submission submission)
		{
			Tracing.WriteLine(Tracing.Severity.Verbose, "InstrumentManager.IsValidSubmission", "Validating submitted sequence");
			bool result = false;
			// Temporary copies recorded in the two maps below are deleted in the finally block,
			// including after every early return false.
			var validationCompletedForMethodFiles = new List<string>();
			var deviceToWorkingMethodFileMap      = new Dictionary<string, string>();
			var deviceToWorkingMethodFileMap2     = new Dictionary<string, string>();

			try
			{
				AcquisitionSequence sequence = submission.Sequence;
				AcquisitionParameters acquisitionParameters = sequence.AcquisitionParameters;
				string[] devicesToUse = acquisitionParameters.DeviceNames;

				// Check all user submitted devices to see if they are connected and the devicelist
				// contains the necessary configuration.  If this function validates, then we know our
				// devices list is good.
				List<string> errorDevices;
				// The device list is checked first, so later steps may assume every named device
				// is connected and configured.
				if (!_instrument.IsValidDeviceList(devicesToUse, out errorDevices))
				{
					OnRunEventNotify(submission, RunEvent.InvalidDevice, true, errorDevices);
					return false;
				}
				// Some devices need to validate the method for each raw file in the sequence.
				// For the devices that have this attribute, they will all have a unique method
				// file for this submission.
				List<string> devicesToValidate = new List<string>();
				foreach (string deviceName in devicesToUse)
				{
					var device = new DeviceInfo(deviceName);
					if (device.ShouldValidateMethodForAllRows)
					{
						devicesToValidate.Add(deviceName);
					}

					//This should be OK for the devices that are in use for this sequence because when
					//the list is keyed by device, the proper file name will be returned.
					var methodCopyFile = Path.Combine(Path.GetDirectoryName(sequence.AcquisitionParameters.WorkingSequenceFileName),
						Guid.NewGuid() + Path.GetExtension(sequence.AcquisitionParameters.WorkingSequenceFileName));
					File.Copy(sequence.AcquisitionParameters.WorkingSequenceFileName, methodCopyFile, true);
					deviceToWorkingMethodFileMap.Add(deviceName, methodCopyFile);
				}
				foreach (AcquisitionSample row in sequence.AcquisitionSamples)
				{

					// Check to make sure that there is a valid Sample Path
					// specified
					//
					// NOTE: This only works if the sequence is created in a local
					// directory on the acquiring machine (not across the network).
					if (!IsValidPath(row.Path))
					{
						OnRunEventNotify(submission, RunEvent.InvalidPath, true, String.Empty);
						Tracing.WriteLine(Tracing.Severity.Verbose, "InstrumentManager.IsValidSubmission", "Invalid Sample Path: " + row.Path);
						return false;
					}

					// The row itself is modified so that later code and the remote-copy map see
					// the same extended name.
					if (!row.InstrumentMethodFileName.EndsWith(MethodFileExtension, StringComparison.OrdinalIgnoreCase))
					{
						row.InstrumentMethodFileName = row.InstrumentMethodFileName + MethodFileExtension;
					}
					string rowInstrumentMethodFileName = CheckForLocalCopyOfARemoteMethodFile(submission, row.InstrumentMethodFileName);

					// We need to know that there are devices that validate the method for every row
					// and that the methods are not equal.
					bool useUniqueDeviceNames = false;
					var  deviceNameToWorkingMethodFileMap = new Dictionary<string, string>();

					// If it is the first time we have seen this instrument Method, validate it too and use
					// the unique method file.  If not validate it since it is a different row.
					if (!validationCompletedForMethodFiles.Contains(rowInstrumentMethodFileName))
					{
						foreach (string deviceName in devicesToUse)
						{
							//create a unique copy of the method file, this will help to reduce being able to lock the
							//update queue file, due to simultaneous access.
							var method = Path.Combine(Path.GetDirectoryName(rowInstrumentMethodFileName),
								Guid.NewGuid() + Path.GetExtension(rowInstrumentMethodFileName));
							File.Copy(rowInstrumentMethodFileName, method, true);
							Tracing.WriteLine(Tracing.Severity.Verbose, "InstrumentManager.IsValidSubmission", "Cloned method " + method);
							deviceNameToWorkingMethodFileMap.Add(deviceName, method);
							deviceToWorkingMethodFileMap2.Add(deviceName + rowInstrumentMethodFileName, method);

						}
						validationCompletedForMethodFiles.Add(rowInstrumentMethodFileName);
						useUniqueDeviceNames = true;
						Tracing.WriteLine(Tracing.Severity.Verbose, "InstrumentManager.IsValidSubmission", "Validation of unique instrument method: " + rowInstrumentMethodFileName);
					}
					else if (0 < devicesToValidate.Count)
					{
						Tracing.WriteLine(Tracing.Severity.Verbose, "InstrumentManager.IsValidSubmission", "Force validation of duplicate instrument method: " + rowInstrumentMethodFileName);
						// The method file has already been validated. Need to use the modified method files for devices
						// that require validation for every injection. Their unique methods were created during the
						// first validation phase.
						foreach (string deviceName in devicesToUse)
						{
							if (devicesToValidate.Contains(deviceName))
							{
								// This key always exists because the method was added to the
								// completed list only after copies were made for every device.
								deviceNameToWorkingMethodFileMap.Add(deviceName, deviceToWorkingMethodFileMap2[deviceName + rowInstrumentMethodFileName]);
							}
						}
					}
					else
					{
						Tracing.WriteLine(Tracing.Severity.Verbose, "InstrumentManager.IsValidSubmission", "Skip validation of duplicate instrument method: " + rowInstrumentMethodFileName);
					}

					// Vial and volume checks apply only to injecting rows that are not startup or
					// shutdown methods.
					if (row.RequiresInjection && !row.IsStartUpMethod && !row.IsShutDownMethod)
					{
						string errorList;
						if (!_instrument.ValidateVial(devicesToUse, row.Vial, acquisitionParameters.TrayName, out errorList))
						{
							Tracing.WriteLine(Tracing.Severity.Verbose, "InstrumentManager.IsValidSubmission", "Vial validation failed, vial:" + row.Vial + ", tray:" + acquisitionParameters.TrayName);
							OnRunEventNotify(submission, RunEvent.InvalidVial, true, errorList);
							return false;
						}
						string maxCapacityDeviceList;
						if (!_instrument.ValidateInjectionVolume(devicesToUse, row.InjectionVolume, rowInstrumentMethodFileName, out maxCapacityDeviceList, out errorList))
						{
							OnRunEventNotify(submission, RunEvent.InvalidInjectionVolume, true, errorList);
							return false;
						}
					}


					// Startup and shutdown rows have no entry in the row map, so they keep -1.
					int index = -1;
					if (!row.IsStartUpMethod && !row.IsShutDownMethod)
					{
						index = submission.SampleToSequenceRowMap[row.Id];
					}

					// If it is the first time we have seen this instrument Method, validate it too.
					// OR, if some devices need it, validate it for every row.
					if (useUniqueDeviceNames || (0 < devicesToValidate.Count))
					{
						string methodValidationFailureMessage; // Should be a more detailed reason why we failed.
						string deviceErrorList;                // A list of devices that failed to acknowledge the method.
						bool   formatFailure;                  // determines whether the method validation failure was due to format issue.

						// On first use of a method, all devices validate it; otherwise only the
						// per-row devices do.
						if(!_instrument.ValidateMethod2(useUniqueDeviceNames ? devicesToUse : devicesToValidate.ToArray(), deviceToWorkingMethodFileMap, deviceNameToWorkingMethodFileMap, index, out methodValidationFailureMessage, out deviceErrorList, out formatFailure))
						{
							row.AppendError(Properties.Resources.ErrInstMethodFail);
							if (formatFailure)
							{
								//error dialog must be multiline for messaging view to work with multiline format
								var instrumentMessage = string.Format(CultureInfo.InvariantCulture, "Sequence Row #{0}{4}Method: {1}{4}{2}{3}", index + 1, rowInstrumentMethodFileName, deviceErrorList, "$$$123", Environment.NewLine);

								var statusMessage = new InstrumentMessage(false, 0, instrumentMessage, 0, 0, 0);
								OnRunEventNotify(submission, RunEvent.InstrumentMethodFail, true, methodValidationFailureMessage, statusMessage);
							}
							else
							{
								var instrumentMessage = string.Format(CultureInfo.InvariantCulture,
									"Sequence Row #{0}{4}Method: {1}{4}Method is missing for the following device:{4}{2}{4}Unable to open the substorage{4}IStorage: OpenStorage() return HRESULT of 80030002{3}", index + 1, rowInstrumentMethodFileName, methodValidationFailureMessage, "$$$123", Environment.NewLine);
								var statusMessage = new InstrumentMessage(false, 0, instrumentMessage, 0, 0, 0);
								OnRunEventNotify(submission, RunEvent.ProcessingMethodNotFound, true, methodValidationFailureMessage, statusMessage);
							}
							return false;
						}
					}
				}
				// Reached only when every row has passed every check.
				result = true;
			}
			catch (Exception e)
			{
				//this is a non-critical exception, that is able to be guarded against, therefore
				//we will handle this exception by logging to the trace.log
				Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.IsValidSubmission", e.Message);
			}
			finally
			{
				foreach (var fileName in deviceToWorkingMethodFileMap)
				{
					try
					{
						if (File.Exists(fileName.Value))
							File.Delete(fileName.Value);
					}
					catch (Exception e)
					{
						//this is a non-critical exception, that is able to be guarded against, therefore
						//we will handle this exception by logging to the trace.log
						Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.IsValidSubmission", e.Message);
					}
				}
				foreach (var fileName in deviceToWorkingMethodFileMap2)
				{
					try
					{
						if (File.Exists(fileName.Value))
							File.Delete(fileName.Value);
					}
					catch (Exception e)
					{
						//this is a non-critical exception, that is able to be guarded against, therefore
						//we will handle this exception by logging to the trace.log
						Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.IsValidSubmission", e.Message);
					}
				}
			}
			return result;
		}

		public bool SubmitSequence(ref int submissionId, WindowsIdentity user, bool enforceUser, AcquisitionSequence sequence, bool hasPriority, CfrAuditData auditData, IExtension extension)
		{
			bool result = false;

			try
			{
				// A sequence is accepted only when its status reads Unknown; any other status is
				// taken to mean it is already known, and the submission is rejected.
				if (sequence == null || (GetSequenceStatus(sequence.Id) != SequenceStatus.Unknown))
				{
					Tracing.WriteLine(Tracing.Severity.Informational, "InstrumentManager.SubmitSequence", "Invalid or non-unique sequence");
					return false;
				}

				// This must run before the remote method copy and validation, because both use the
				// working file's folder and IsValidSubmission copies the file itself.
				sequence.AcquisitionParameters.WorkingSequenceFileName = CreateWorkingSequenceFile(user, sequence, auditData, out Dictionary<Guid, int> sampleToRowMap);

				var methodFileMap = CopyRemoteMethodFiles(user, sequence);
				var submission = new Submission(sequence, new UserId(user), enforceUser, hasPriority, auditData, extension, sampleToRowMap, methodFileMap);
				submissionId = submission.SubmissionId;
				Tracing.WriteLine(Tracing.Severity.Verbose, "InstrumentManager.SubmitSequence", "Call IsValidSubmission");
				if (!IsValidSubmission(submission))
				{
					return false;
				}

				// The persisted queue counter is increased by one and mirrored in _lastQueueSize.
				int sequenceSubmissionId = ConfigInfo.AcqSvcAcquisitionQueueSize + 1;
				_lastQueueSize = ConfigInfo.AcqSvcAcquisitionQueueSize = sequenceSubmissionId;

				// Locks the same monitor that DeleteSequence holds, so enqueue and removal do not
				// interleave.
				lock (this)
				{
					_queue.Enqueue(submission);
				}

				// A failure in the extension is logged only; the sequence stays queued.
				if (extension != null)
				{
					try
					{
						extension.SequenceQueued(_instrument.Name, sequence.Id);
					}
					catch (Exception e)
					{
						//this is a non-critical exception, that is able to be guarded against, therefore
						//we will handle this exception by logging to the trace.log
						Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.SubmitSequence", e.Message);
					}
				}

				OnRunEventNotify(submission, RunEvent.SequenceQueued, false, string.Empty);
				OnSequenceListChanged();

				//#================ MUX ================//
				if (IsMuxDeviceConnected)
				{
					_instrumentManagerAccessor.OnNotifiedUserSubmitSequence(hasPriority, XmlSequenceHelper.CreateXmlSequence(sequence));

					// This flag triggers a start request only once, on the first submission after
					// it was set.
					if (_issueStartCommandForMuxUponUserSubmitionAfterRecoveringFromDeviceError)
					{
						_issueStartCommandForMuxUponUserSubmitionAfterRecoveringFromDeviceError = false;
						_instrumentManagerAccessor.OnNotifiedUserStartRunAttempt();
					}
				}

				//#================ MUX ================//

				result = true;
			}
			catch (Exception e)
			{
				//this is a non-critical exception, that is able to be guarded against, therefore
				//we will handle this exception by logging to the trace.log
				Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.SubmitSequence", e.Message);
			}
			return result;
		}

		/// <summary>
		/// This function will remove a sequence from the queue (or cancel it if it is running).
		/// </summary>
		public bool RemoveSequence(Guid sequenceId)
		{
			//#================ MUX ================//
			if (IsMuxDeviceConnected)
			{
				// With a MUX device connected, removal is handed off and reported as successful
				// without touching the local queue.
				_instrumentManagerAccessor.OnNotifiedUserDeleteSequenceAttempt(sequenceId);
				return true;
			}
			//#================ MUX ================//

			return DeleteSequence(sequenceId);
		}

		private bool DeleteSequences(Guid[] sequenceIds)
		{
			bool success = false;
			if(0 < sequenceIds.Length)
				success = sequenceIds.Aggregate(true, (current, t) => current & DeleteSequence(t));
			return success;
		}

		private bool DeleteSequence(Guid sequenceId)
		{
			bool success = false;
			try
			{
				bool lockTaken = false;
				try
				{
					Monitor.Enter(this, ref lockTaken);

					// The running sequence is stopped instead of being dequeued; the finally block
					// still releases the lock, and no list-changed event is raised on this path.
					if (_currentSubmission != null && _currentSubmission.Sequence.Id == sequenceId)
					{
						//Cancel the current run, this would causing the associated thread to throw an exception
						//as it was blocked on a request to the instrument.
						return StopCurrentRun();
					}

					// If we didn't stop the run, try to delete it from the queue.
					if (_queue.Remove(sequenceId))
					{
						success = true;
					}
				}
				finally
				{
					if(lockTaken)
						Monitor.Exit(this);
				}
				if (success)
				{
					// Raised after the lock is released, so handlers that call back into the
					// manager do not run while the lock is held.
					OnSequenceListChanged();
				}
			}
			catch (Exception e)
			{
				//this is a non-critical exception, that is able to be guarded against, therefore
				//we will handle this exception by logging to the trace.log
				Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.RemoveSequence", e.Message);
			}
			return success;
		}

		#endregion // IInstrument Implementation

	}
}
