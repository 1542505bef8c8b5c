/*
 * Builds an AcquisitionSequence from a sequence file on disk, for a chosen range of rows. The file
 * is read through SequenceFileReaderFactory, which supplies its bracket, tray configuration, 20
 * user column labels and per-row sample data; each selected row is copied into an
 * AcquisitionSample. An optional startup method sample goes before the rows and an optional
 * shutdown method sample goes after them. The remaining arguments, together with optional pre- and
 * post-acquisition programs, go into AcquisitionParameters. The sequence is named after the file
 * name without its extension.
 */
using System;
using System.IO;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.CommonCore.Data.Interfaces;
using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.Data;

namespace BrimerelFisher.Foundation.AcquisitionUtilities
{
    public static class SequenceLoader
    {
        /// <summary>
        /// Returns null when opening or reading the file throws outside the per-row and header
        /// handlers, while a missing file throws FileNotFoundException before any reading starts.
        /// Rows are chosen by zero-based index into the file's Samples.
        /// </summary>
        public static AcquisitionSequence LoadSequenceFromSld(
            string sequenceFileName,
            int startRowNumber,
            int stopRowNumber,
            string userName,
            bool shouldStartWhenReady,
            string startupInstrumentMethod,
            string shutdownInstrumentMethod,
            string preAcquisitionProgramCommand,
            string postAcquisitionProgramCommand,
            bool shouldSynchronouslyRunPre,
            bool shouldSynchronouslyRunPost,
            string[] deviceNames,
            int startDeviceIndex,
            DeviceOperatingMode postSequenceOperatingState,
            string finalDestinationFolder)
        {
            AcquisitionSequence returnValue = null;
            if (!File.Exists(sequenceFileName))
            {
                throw new FileNotFoundException("sequenceFileName", sequenceFileName);
            }

            // These defaults reach the result if the reader returns null or header reading fails:
            // bracket keeps the enum's default value, tray stays empty and the labels stay null.
            var bracket = default(BrimerelFisher.Foundation.Acquisition.BracketType);
            var tray = String.Empty;
            var userLabels = new string[20];

            // Fill in the AcquisitionSamples
            var acqSamples = new AcquisitionSampleCollection();
            try
            {
                // The using block disposes the reader only after all samples are collected,
                // including the shutdown entry.
                using (ISequenceFileAccess seqFileAccess = SequenceFileReaderFactory.ReadFile(sequenceFileName))
                {
                    if (seqFileAccess != null)
                    {
                        // An exception here ends header and row reading, but samples already added
                        // are kept and the shutdown entry is still appended below.
                        try
                        {
                            bracket = seqFileAccess.Info.Bracket;
                            tray = seqFileAccess.Info.TrayConfiguration;

                            for (var j = 0; j < 20; j++)
                            {
                                userLabels[j] = seqFileAccess.GetUserColumnLabel(j);
                            }

                            // The startup sample is added first, so it comes before every data row
                            // in the collection.
                            if (!String.IsNullOrEmpty(startupInstrumentMethod))
                            {
                                var temp = new AcquisitionSample(startupInstrumentMethod)
                                               {IsStartUpMethod = true};
                                acqSamples.Add(temp);
                            }

                            // Both bounds are inclusive, and the loop also stops at the file's
                            // last row. For example, with start 2, stop 5 and 4 samples, only rows
                            // 2 and 3 are loaded. A start above stop or beyond the count yields no
                            // rows.
                            for (var i = startRowNumber; i <= stopRowNumber && i < seqFileAccess.Samples.Count; i++)
                            {
                                // A failure on one row skips only that row, and later rows are
                                // still read.
                                try
                                {
                                    var sampleInfo = seqFileAccess.Samples[i];
                                    var acqSample = new AcquisitionSample
                                                {
                                                    Barcode = sampleInfo.Barcode,
                                                    BarcodeStatus = sampleInfo.BarcodeStatus,
                                                    CalibrationFileName = sampleInfo.CalibrationFile,
                                                    Comment = sampleInfo.Comment,
                                                    DilutionFactor = sampleInfo.DilutionFactor,
                                                    RawFileName = sampleInfo.RawFileName,
                                                    InjectionVolume = sampleInfo.InjectionVolume,
                                                    InstrumentMethodFileName = sampleInfo.InstrumentMethodFile,
                                                    IstdAmount = sampleInfo.IstdAmount,
                                                    Level = sampleInfo.CalibrationLevel,
                                                    Path = sampleInfo.Path,
                                                    Vial = sampleInfo.Vial,
                                                    ProcessingMethodFileName = sampleInfo.ProcessingMethodFile,
                                                    SampleId = sampleInfo.SampleId,
                                                    SampleName = sampleInfo.SampleName,
                                                    SampleType = sampleInfo.SampleType,
                                                    SampleVolume = sampleInfo.SampleVolume,
                                                    SampleWeight = sampleInfo.SampleWeight
                                                };
                                    // Copies all 20 user text columns, matching the 20 labels read
                                    // above.
                                    for (var j = 0; j < 20; j++)
                                    {
                                        acqSample.UserText[j] = sampleInfo.UserText[j];
                                    }

                                    acqSamples.Add(acqSample);
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }

                    // This sits outside the null check, so a shutdown entry is appended after the
                    // rows even when the reader returned null.
                    if (!String.IsNullOrEmpty(shutdownInstrumentMethod))
                    {
                        var temp = new AcquisitionSample(shutdownInstrumentMethod)
                                       {IsShutDownMethod = true};
                        acqSamples.Add(temp);
                    }
                }
            }
            catch (Exception)
            {
                return returnValue;
            }

            // For a file named Batch1.sld the sequence name is Batch1.
            var sequenceName = Path.GetFileNameWithoutExtension(sequenceFileName);

            Program preProg = null;
            Program postProg = null;

            // Each program is created only when its command is non-empty; otherwise null is passed
            // to AcquisitionParameters.
            if (!String.IsNullOrEmpty(preAcquisitionProgramCommand))
            {
                preProg = new Program(preAcquisitionProgramCommand, shouldSynchronouslyRunPre);
            }

            if (!String.IsNullOrEmpty(postAcquisitionProgramCommand))
            {
                postProg = new Program(postAcquisitionProgramCommand, shouldSynchronouslyRunPost);
            }

            // Keeps the full input path as OriginalSequenceFileName alongside the run settings.
            AcquisitionParameters acqParams = new AcquisitionParameters(
                userName, shouldStartWhenReady, postSequenceOperatingState,
                deviceNames, startDeviceIndex,
                tray, userLabels, preProg, postProg, finalDestinationFolder)
                                                  {OriginalSequenceFileName = sequenceFileName};

            returnValue = new AcquisitionSequence(sequenceName, acqSamples, acqParams, bracket);

            return returnValue;
        }
    }
}
