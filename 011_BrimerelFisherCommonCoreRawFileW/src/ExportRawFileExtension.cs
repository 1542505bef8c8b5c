using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrimerelFisher.CommonCore.Data;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.CommonCore.Data.Extensions;
using BrimerelFisher.CommonCore.Data.Interfaces;

namespace BrimerelFisher.CommonCore.RawFileWriter
{
    /// <summary>
    /// Extension methods that copy an MS device's data and logs from an open source file into a new
    /// data file. Every entry point checks the source first, which also selects MS device 1 on it
    /// as a side effect.
    /// </summary>
    public static class ExportRawFileExtension
    {
        /// <summary>
        /// Extracts the scans in the file to the given raw datafile name
        /// </summary>
        /// <param name="srcRawFile">The source RawDataPlus interface pointer referring to the same data file or stream as the
        /// existing RawFileWriter</param>
        /// <param name="exportFileName">The file name where the exported scan will be saved</param>
        /// <param name="scansToWrite">The source scan numbers to write</param>
        /// <param name="massSpecRunHeaderInfo">File Header Information specific for Mass Spec instruments</param>
        /// <param name="additionalStatusEntries">
        /// An optional vector of additional status log header items that are to be added to the
        /// exported file status log header.  If this field is specified if must equal the size of the
        /// extraStatusLogData field.
        /// </param>
        /// <returns><c>true</c> on success; otherwise, <c>false</c> is returned on error or failure</returns>
        public static bool ExportToRawFile(
            this IRawDataPlus srcRawFile,
            string exportFileName,
            IEnumerable<int> scansToWrite,
            IMassSpecRunHeaderInfo massSpecRunHeaderInfo = null,
            KeyValuePair<IHeaderItem[], object[]> additionalStatusEntries = default(KeyValuePair<IHeaderItem[], object[]>))
        {
            // Only becomes true when every export step succeeds. The file is still saved when a
            // step fails, so a partial file can be left on disk while the method returns false.
            var outputResult = false;

            // Validation runs before the output file is created, so a bad source or a mismatched
            // extra-entry pair throws without leaving a new file behind.
            ValidateImportRawFile(srcRawFile);
            ValidateStatusLogAdditionalItems(additionalStatusEntries);

            using (var outputWriter = RawFileWriterFactory.GetRawFileWriter(exportFileName))
            {
                if (!outputWriter.IsError)
                {
                    var extraStatusLogHeaderItems = additionalStatusEntries.Key;
                    var extraStatusLogData = additionalStatusEntries.Value;
                    // A missing run header is built from the source's mass resolution and filter
                    // mass precision, with both comments empty.
                    if (massSpecRunHeaderInfo == null) massSpecRunHeaderInfo = CreateDefaultMassSpecRunHeaderInfo(srcRawFile);

                    using (var massSpecWriter = ExportRawFileInitializer(outputWriter, srcRawFile, massSpecRunHeaderInfo, extraStatusLogHeaderItems))
                    {
                        // The order matters: the status log, tune data and error logs are written
                        // before any scan. The && chain stops at the first failure, and later
                        // steps are then skipped.
                        if (massSpecWriter != null &&
                            !massSpecWriter.HasError &&
                            ExportAllStatusLogEntries(massSpecWriter, srcRawFile, extraStatusLogData) &&
                            ExportTuneData(massSpecWriter, srcRawFile) &&
                            ExportErrorLogs(massSpecWriter, srcRawFile) &&
                            ExportMassSpecData(massSpecWriter, srcRawFile, scansToWrite))
                        {
                            outputResult = true;
                        }
                    }
                }

                // SaveRawFile is called even when the writer reported an error or an export step
                // failed, and its result is combined with the export result.
                var saveCheck = outputWriter.SaveRawFile();

                return outputResult && saveCheck;
            }
        }

        /// <summary>
        /// Average the specified scans from the open RAW file and save the resulting
        /// averaged mass spectra (as centroid data or profile data depending on the
        /// existing scan format) to the specified output file.  The scan header is
        /// created based on the RAW file.
        /// </summary>
        /// <param name="srcRawFile">The open IRawDataPlus object from which the spectral data will be averaged.</param>
        /// <param name="exportFileName">The output file name that the averaged centroid or profile data and its related information
        /// will be saved.</param>
        /// <param name="avgScans">The specified scans that will be averaged</param>
        /// <param name="massOptions">Settings for the averaging</param>
        /// <param name="massSpecRunHeaderInfo">File Header Information specific for Mass Spec instruments</param>
        /// <param name="additionalStatusEntries">
        /// An optional vector of additional status log header items that are to be added to the
        /// exported file status log header.  If this field is specified if must equal the size of the
        /// extraStatusLogData field.
        /// </param>
        /// <returns><c>true</c> on success; otherwise, returns <c>false</c> on error or failure</returns>
        public static bool ExportAveragedScansToRawFile
            (
            this IRawDataPlus srcRawFile,
            string exportFileName,
            List<int> avgScans,
            MassOptions massOptions = null,
            IMassSpecRunHeaderInfo massSpecRunHeaderInfo = null,
            KeyValuePair<IHeaderItem[], object[]> additionalStatusEntries = default(KeyValuePair<IHeaderItem[], object[]>))
        {
            // Validation also selects the MS device, so the averaging below reads MS scans.
            ValidateImportRawFile(srcRawFile);

            if (massOptions == null) massOptions = srcRawFile.DefaultMassOptions();

            // The FT noise table is used whenever the source has one. A null result makes the
            // export return false without creating a file.
            var averagedScan =
                srcRawFile.AverageScans(
                    avgScans,
                    massOptions,
                    new FtAverageOptions()
                    {
                        UseNoiseTableWhenAvailable
                            = true
                    }
                    );

            return ExportAveragedScanResult(srcRawFile, exportFileName, massSpecRunHeaderInfo, additionalStatusEntries, averagedScan);
        }

        /// <summary>
        /// Average the specified scans from the open RAW file and save the resulting
        /// averaged mass spectra (as centroid data or profile data depending on the
        /// existing scan format) to the specified output file.  The scan header is
        /// created based on the RAW file.
        /// </summary>
        /// <param name="srcRawFile">The open IRawDataPlus object from which the spectral data will be averaged.</param>
        /// <param name="exportFileName">The output file name that the averaged centroid or profile data and its related information
        /// will be saved.</param>
        /// <param name="startTime">Start time</param>
        /// <param name="endTime">End time</param>
        /// <param name="filter">User filter to use</param>
        /// <param name="massOptions">Settings for the averaging</param>
        /// <param name="massSpecRunHeaderInfo">File Header Information specific for Mass Spec instruments</param>
        /// <param name="additionalStatusEntries">
        /// An optional vector of additional status log header items that are to be added to the
        /// exported file status log header.  If this field is specified if must equal the size of the
        /// extraStatusLogData field.
        /// </param>
        /// <returns><c>true</c> on success; otherwise, returns <c>false</c> on error or failure</returns>
        public static bool ExportAveragedScansToRawFile
            (
            this IRawDataPlus srcRawFile,
            string exportFileName,
            double startTime, 
            double endTime,
            IScanFilter filter,
            MassOptions massOptions = null,
            IMassSpecRunHeaderInfo massSpecRunHeaderInfo = null,
            KeyValuePair<IHeaderItem[], object[]> additionalStatusEntries = default(KeyValuePair<IHeaderItem[], object[]>))
        {
            ValidateImportRawFile(srcRawFile);

            if (massOptions == null) massOptions = srcRawFile.DefaultMassOptions();

            var averagedScan =
                srcRawFile.AverageScansInTimeRange(
                    startTime,
                    endTime,
                    filter,
                    massOptions,
                    new FtAverageOptions()
                    {
                        UseNoiseTableWhenAvailable
                            = true
                    }
                    );

            return ExportAveragedScanResult(srcRawFile, exportFileName, massSpecRunHeaderInfo, additionalStatusEntries, averagedScan);
        }

        /// <summary>
        /// Average and subtract the specified scans from the open RAW file and save the resulting
        /// averaged and subtracted mass spectra (as centroid data or profile data depending on the
        /// existing scan format) to the specified output file.  The scan header is
        /// created based on the RAW file.
        /// </summary>
        /// <param name="srcRawFile">The open IRawDataPlus object from which the spectral data will be averaged.</param>
        /// <param name="exportFileName">The output file name that the averaged centroid or profile data and its related information
        /// will be saved.</param>
        /// <param name="scansToAverage">The list of scans that will be averaged</param>
        /// <param name="backgroundScans">The list of scans that will be subtracted from the averaged scans</param>
        /// <param name="massOptions">Settings for the averaging</param>
        /// <param name="massSpecRunHeaderInfo">File Header Information specific for Mass Spec instruments</param>
        /// <param name="additionalStatusEntries">
        /// An optional vector of additional status log header items that are to be added to the
        /// exported file status log header.  If this field is specified if must equal the size of the
        /// extraStatusLogData field.
        /// </param>
        /// <returns><c>true</c> on success; otherwise, returns <c>false</c> on error or failure</returns>
        public static bool ExportAveragedAndSubtractedScansToRawFile
            (
            this IRawDataPlus srcRawFile,
            string exportFileName,
            List<int> scansToAverage,
            List<int> backgroundScans,
            MassOptions massOptions = null,
            IMassSpecRunHeaderInfo massSpecRunHeaderInfo = null,
            KeyValuePair<IHeaderItem[], object[]> additionalStatusEntries = default(KeyValuePair<IHeaderItem[], object[]>))
        {
            ValidateImportRawFile(srcRawFile);

            if (massOptions == null) massOptions = srcRawFile.DefaultMassOptions();

            var averagedScan =
                srcRawFile.AverageAndSubtractScans(
                    scansToAverage,
                    backgroundScans,
                    massOptions,
                    new FtAverageOptions()
                    {
                        UseNoiseTableWhenAvailable
                            = true
                    }
                    );

            return ExportAveragedScanResult(srcRawFile, exportFileName, massSpecRunHeaderInfo, additionalStatusEntries, averagedScan);
        }

        /// <summary>
        /// Average and subtract the specified scans from the open RAW file and save the resulting
        /// averaged and subtracted mass spectra (as centroid data or profile data depending on the
        /// existing scan format) to the specified output file.  The scan header is
        /// created based on the RAW file.
        /// </summary>
        /// <param name="srcRawFile">The open IRawDataPlus object from which the spectral data will be averaged.</param>
        /// <param name="exportFileName">The output file name that the averaged centroid or profile data and its related information
        /// will be saved.</param>
        /// <param name="foregroundTimeRange">Retention-time range to average</param>
        /// <param name="backgroundTimeRanges">Retention-time range to subtract</param>
        /// <param name="filter">User filter to use</param>
        /// <param name="massOptions">Settings for the averaging</param>
        /// <param name="massSpecRunHeaderInfo">File Header Information specific for Mass Spec instruments</param>
        /// <param name="additionalStatusEntries">
        /// An optional vector of additional status log header items that are to be added to the
        /// exported file status log header.  If this field is specified if must equal the size of the
        /// extraStatusLogData field.
        /// </param>
        /// <returns><c>true</c> on success; otherwise, returns <c>false</c> on error or failure</returns>
        public static bool ExportAveragedAndSubtractedScansToRawFile
            (
            this IRawDataPlus srcRawFile,
            string exportFileName,
            Range foregroundTimeRange,
            IList<Range> backgroundTimeRanges,
            IScanFilter filter,
            MassOptions massOptions = null,
            IMassSpecRunHeaderInfo massSpecRunHeaderInfo = null,
            KeyValuePair<IHeaderItem[], object[]> additionalStatusEntries = default(KeyValuePair<IHeaderItem[], object[]>))
        {
            ValidateImportRawFile(srcRawFile);

            if (massOptions == null) massOptions = srcRawFile.DefaultMassOptions();

            var averagedScan =
                srcRawFile.AverageAndSubtractScans(
                    foregroundTimeRange,
                    backgroundTimeRanges,
                    filter,
                    massOptions,
                    new FtAverageOptions()
                    {
                        UseNoiseTableWhenAvailable
                            = true
                    }
                    );

            return ExportAveragedScanResult(srcRawFile, exportFileName, massSpecRunHeaderInfo, additionalStatusEntries, averagedScan);
        }

        /// <summary>
        /// Average and subtract the specified scans from the open RAW file and save the resulting
        /// averaged and subtracted mass spectra (as centroid data or profile data depending on the
        /// existing scan format) to the specified output file.  The scan header is
        /// created based on the RAW file.
        /// </summary>
        /// <param name="srcRawFile">The open IRawDataPlus object from which the spectral data will be averaged.</param>
        /// <param name="exportFileName">The output file name that the averaged centroid or profile data and its related information
        /// will be saved.</param>
        /// <param name="foregroundTimeRange">Retention-time range to average</param>
        /// <param name="backgroundTimeRanges">Retention-time range to subtract</param>
        /// <param name="filter">The user scan filter to decide which scans will be averaged</param>
        /// <param name="massOptions">Settings for the averaging</param>
        /// <param name="massSpecRunHeaderInfo">File Header Information specific for Mass Spec instruments</param>
        /// <param name="additionalStatusEntries">
        /// An optional vector of additional status log header items that are to be added to the
        /// exported file status log header.  If this field is specified if must equal the size of the
        /// extraStatusLogData field.
        /// </param>
        /// <returns><c>true</c> on success; otherwise, returns <c>false</c> on error or failure</returns>
        public static bool ExportAveragedAndSubtractedScansToRawFile
            (
            this IRawDataPlus srcRawFile,
            string exportFileName,
            Range foregroundTimeRange,
            IList<Range> backgroundTimeRanges,
            string filter,
            MassOptions massOptions = null,
            IMassSpecRunHeaderInfo massSpecRunHeaderInfo = null,
            KeyValuePair<IHeaderItem[], object[]> additionalStatusEntries = default(KeyValuePair<IHeaderItem[], object[]>))
        {
            ValidateImportRawFile(srcRawFile);

            if (massOptions == null) massOptions = srcRawFile.DefaultMassOptions();

            var averagedScan =
                srcRawFile.AverageAndSubtractScans(
                    foregroundTimeRange,
                    backgroundTimeRanges,
                    filter,
                    massOptions,
                    new FtAverageOptions()
                    {
                        UseNoiseTableWhenAvailable
                            = true
                    }
                    );

            return ExportAveragedScanResult(srcRawFile, exportFileName, massSpecRunHeaderInfo, additionalStatusEntries, averagedScan);
        }

        /// <summary>
        /// Writes one averaged or subtracted spectrum. Its scan event and logs are taken from the
        /// source scan whose number the averaged scan reports.
        /// </summary>
        private static bool ExportAveragedScanResult(IRawDataPlus srcRawFile, string exportFileName, IMassSpecRunHeaderInfo massSpecRunHeaderInfo, KeyValuePair<IHeaderItem[], object[]> additionalStatusEntries, Scan averaged)
        {
            // A failed average gives null. Returning here means no output file is created.
            if (averaged == null) return false;

            var scanNum = averaged.ScanStatistics.ScanNumber;

            var scanData = CreateMsScanData(srcRawFile, averaged, scanNum);

            return ExportMsScanData(
                srcRawFile,
                exportFileName,
                massSpecRunHeaderInfo,
                additionalStatusEntries,
                scanNum,
                scanData
                );
        }

        /// <summary>
        /// Save the mass spectrum (as centroid data or profile data depending on the
        /// existing scan format) to the specified output file.  The scan header is
        /// created based on the RAW file.
        /// </summary>
        /// <param name="sourceRawFile">The open IRawDataPlus object from which the spectral data will be averaged.</param>
        /// <param name="exportFileName">The output file name that the averaged centroid or profile data and its related information
        /// will be saved.</param>
        /// <param name="massSpecRunHeaderInfo">File Header Information specific for Mass Spec instruments</param>
        /// <param name="additionalStatusEntries">
        /// An optional vector of additional status log header items that are to be added to the
        /// exported file status log header.  If this field is specified if must equal the size of the
        /// extraStatusLogData field.
        /// </param>
        /// <param name="scanNumber">The scan number</param>
        /// <param name="scanDataToWrite">The scan data</param>
        /// <returns><c>true</c> on success; otherwise, returns <c>false</c> on error or failure</returns>
        public static bool ExportMsScanData(
            this IRawDataPlus sourceRawFile,
            string exportFileName,
            IMassSpecRunHeaderInfo massSpecRunHeaderInfo,
            KeyValuePair<IHeaderItem[], object[]> additionalStatusEntries,
            int scanNumber,
            IMsInstrumentData scanDataToWrite)
        {
            // Only the scan data is checked here. A null source or run header is caught later,
            // inside ExportRawFileInitializer.
            if (scanDataToWrite == null) throw new ArgumentNullException(nameof(scanDataToWrite));

            ValidateStatusLogAdditionalItems(additionalStatusEntries);

            var outputResult = false;

            using (var outputWriter = RawFileWriterFactory.GetRawFileWriter(exportFileName))
            {
                if (!outputWriter.IsError)
                {
                    var extraStatusLogHeaderItems = additionalStatusEntries.Key;
                    var extraStatusLogData = additionalStatusEntries.Value;
                    if (massSpecRunHeaderInfo == null) massSpecRunHeaderInfo = CreateDefaultMassSpecRunHeaderInfo(sourceRawFile);

                    using (var massSpecWriter = ExportRawFileInitializer(
                        outputWriter,
                        sourceRawFile,
                        massSpecRunHeaderInfo,
                        extraStatusLogHeaderItems))
                    {
                        // The logs are written before the instrument data. The status log contains
                        // only the entry for this one scan number, not the whole source log.
                        if (massSpecWriter != null &&
                                !massSpecWriter.HasError &&
                                ExportMsLogs(sourceRawFile, massSpecWriter, extraStatusLogData, scanNumber) &&
                                massSpecWriter.WriteInstData(scanDataToWrite))
                        {
                            outputResult = true;
                        }

                    }

                }

                var saveCheck = outputWriter.SaveRawFile();
                return outputResult && saveCheck;
            }
        }

        /// <summary>
        /// The event comes from the source scan with the same number, so a scan number outside the
        /// source's range yields an unmatched event.
        /// </summary>
        private static MsInstrumentData CreateMsScanData(IRawDataPlus srcRawFile, Scan averaged, int scanNum)
        {
            var massEvent = srcRawFile.GetScanEventForScanNumber(scanNum);
            var scanData = MsInstrumentData.FromScanAndEvent(averaged, massEvent);
            return scanData;
        }

        /// <summary>
        /// The function will write the status, tune, and error logs to the specified output.
        /// </summary>
        /// <param name="srcRawFile">The source RawDataPlus interface pointer referring to the same data file or stream as the
        /// existing RawFileWriter</param>
        /// <param name="massSpecWriter">The output mass spectra device from RAW file writer</param>
        /// <param name="extraStatusLogHeaderData">The additional status log header data</param>
        /// <param name="scanNum">The scan number of the mass spectrum</param>
        /// <returns><c>true</c> on success; otherwise, <c>false</c> is returned on error or failure</returns>
        public static bool ExportMsLogs(IRawDataPlus srcRawFile, IMassSpecDeviceWriter massSpecWriter, object[] extraStatusLogHeaderData, int scanNum)
        {
            // The trailer extra values are written only when the source has trailer extra fields.
            // Otherwise that step counts as success, which matches the null trailer header set at
            // preparation.
            return ExportStatusLogEntries(massSpecWriter, srcRawFile, extraStatusLogHeaderData, new[] { scanNum }) &&
                   ExportTuneData(massSpecWriter, srcRawFile) &&
                   ExportErrorLogs(massSpecWriter, srcRawFile) &&
                   (srcRawFile.RunHeaderEx.TrailerExtraCount <= 0 || massSpecWriter.WriteTrailerExtraData((object[])srcRawFile.GetTrailerExtraValues(scanNum)));
        }

        /// <summary>
        /// Creates a memory mapped Raw File ready to accept a new mass spectrometry data with its instrument data,
        /// scan event, and trailer data. In addition, status, tune and error logs can be written.
        /// This method does not export scans or instrument meta data.
        /// </summary>
        /// <remarks>
        /// The rawFileWriter raw file name must not exist prior to this writer.
        /// The user must call writers in the following way:
        ///
        /// - CreateMsFile
        ///
        /// With each new instrument types user must select it:
        ///
        /// - SelectInstrument
        ///
        /// POWERUSER: For each method value:
        ///
        /// - SetInstrumentMethod
        ///
        /// Then for each scan call:
        ///
        /// - AddInstrumentMsData
        ///
        /// At the end of the analysis or acquisition call (POWERUSERS):
        ///
        ///  - SaveRawFile or
        ///  - CommitToReadOnly
        ///
        /// </remarks>
        /// <param name="rawFileWriter">An open instance of RawFileWriter for export/instrument file creation</param>
        /// <param name="importRawFile">The open IRawDataPlus object to export instrument data from</param>
        /// <param name="runHeaderInfo">The header info to export instrument data to</param>
        /// <param name="extraStatusLogHeaderItems">Additional optional status log header items</param>
        /// <param name="isAveragingSubtraction">This boolean will indicated whether the averaging or subtraction feature that uses a custom instrument method has been requested</param>
        /// <returns>
        /// The interface to write mass spec data.
        /// Or null if there is an error or failure
        /// to create the variable method (instrument) file.
        /// </returns>
        public static IMassSpecDeviceWriter ExportRawFileInitializer(this IRawFileWriter rawFileWriter, IRawDataPlus importRawFile, IMassSpecRunHeaderInfo runHeaderInfo, IHeaderItem[] extraStatusLogHeaderItems, bool isAveragingSubtraction = false)
        {
            // Order of steps: a sequence row and user labels are set, then the file is saved once
            // so the device writer can open it by name, then the writer is prepared and the file
            // view is refreshed.
            ValidateImportRawFile(importRawFile);

            if (runHeaderInfo == null) throw new ArgumentNullException(nameof(runHeaderInfo));

            if (rawFileWriter.UpdateSequenceRow(new SampleInformation() { RawFileName = rawFileWriter.RawFileName, RowNumber = 1 }) &&
                rawFileWriter.UpdateUserLabels(importRawFile.UserLabel) &&
                rawFileWriter.SaveRawFile(true))
            {
                var massSpecWriter = DeviceWriterFactory.CreateMassSpecWriter(rawFileWriter.RawFileName);
                if (!massSpecWriter.HasError)
                {
                    // Extra header items are placed in front of the source's status header fields.
                    // Each status entry written later must put its extra values in the same front
                    // positions.
                    var newStatusHeader = AddAdditionalHeaderItems(extraStatusLogHeaderItems, importRawFile.GetStatusLogHeaderInformation(), importRawFile.RunHeaderEx.StatusLogCount);
                    var runHeaders = importRawFile.RunHeaderEx;
                    var genericHeaders = new MassSpecGenericHeaders()
                    {
                        StatusLogHeader = newStatusHeader,
                        TrailerExtraHeader = runHeaders.TrailerExtraCount == 0 ? null : importRawFile.GetTrailerExtraHeaderInformation().ToArray(),
                        TuneHeader = runHeaders.TuneDataCount == 0 ? null : importRawFile.GetTuneDataHeaderInformation().ToArray(),

                    };

                    // Run time is always overwritten with -1, which replaces any value the caller
                    // supplied.
                    runHeaderInfo.ExpectedRunTime = -1.0;

                    // Averaging or subtraction gets an empty instrument method instead of the
                    // source's method.
                    var instrumentMethod = isAveragingSubtraction ? new InstrumentData() : importRawFile.GetInstrumentData();

                    if (massSpecWriter.PrepareForRun(
                        instrumentMethod,
                        genericHeaders,
                        runHeaderInfo,
                        importRawFile.ScanEvents) &&
                        rawFileWriter.RefreshViewOfFile())
                    {
                        return massSpecWriter;
                    }
                }

                // Reached on any failure after the writer was created. The writer is disposed
                // before null is returned.
                massSpecWriter.Dispose();
            }

            return null;
        }

        /// <summary>
        /// Export only the status log items associated with the given scans.
        /// </summary>
        /// <param name="writer">The output stream to write to</param>
        /// <param name="importRawFile">The file that the data is coming from</param>
        /// <param name="additionalData">Items to write when a log item is not present.</param>
        /// <param name="scansToWrite">Scan numbers of interest.</param>
        /// <returns><c>true</c> on success, <c>false</c> otherwise.</returns>
        public static bool ExportStatusLogEntries(this IMassSpecDeviceWriter writer, IRawDataPlus importRawFile, object[] additionalData, IEnumerable<int> scansToWrite)
        {
            // Duplicate status entries are suppressed by time. For example, scans 5 and 6 that map
            // to the same status time of 1.2 min write only one entry.
            ValidateImportRawFileAndScansList(importRawFile, scansToWrite);

            var numOfStatus = importRawFile.RunHeaderEx.StatusLogCount;
            var writeFlag = true;
            if (numOfStatus == 0)
            {
                // Write additional status log header data if no status log entry.
                writeFlag = WriteAdditionalStatusLogItemsOnly(writer, additionalData);
            }
            else
            {
                var wroteTimes = new HashSet<double>();
                var firstSpec = importRawFile.RunHeaderEx.FirstSpectrum;
                var lastSpec = importRawFile.RunHeaderEx.LastSpectrum;

                foreach (var scanNum in scansToWrite)
                {
                    // An out-of-range scan throws partway through the loop, after earlier entries
                    // may already have been written.
                    ValidateScanNumber(scanNum, firstSpec, lastSpec);

                    var stats = importRawFile.GetScanStatsForScanNumber(scanNum);
                    // The status entry is looked up by the scan's start time, not by its index.
                    var status = importRawFile.GetStatusLogEntry(stats.StartTime);

                    // If time allows, suppress duplicates.
                    if (wroteTimes.Add(status.Time))
                    {
                        // Write extra data and the status log data.
                        var values = AddExtraGenericData(additionalData, status.Values);
                        writeFlag = writer.WriteStatusLog(status.Time, values);
                    }

                    // Break out of processing loop if error or failure occurs.
                    if (!writeFlag) break;
                }
            }

            return writeFlag;
        }

        /// <summary>
        /// Exports the status log entries.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="importRawFile">The import raw file.</param>
        /// <param name="additionalData">The additional data.</param>
        /// <returns>Returns success or not.</returns>
        public static bool ExportAllStatusLogEntries(this IMassSpecDeviceWriter writer, IRawDataPlus importRawFile, object[] additionalData)
        {
            ValidateImportRawFile(importRawFile);

            var numOfStatus = importRawFile.RunHeaderEx.StatusLogCount;
            var writeFlag = true;
            if (numOfStatus == 0)
            {
                // Write additional status log header data if no status log entry.
                writeFlag = WriteAdditionalStatusLogItemsOnly(writer, additionalData);
            }
            else
            {
                // The loop stops at the first failed write. Every entry gets the same extra values
                // in front.
                for (var logCount = 0; writeFlag && logCount < numOfStatus; ++logCount)
                {
                    var status = importRawFile.GetStatusLogEntry(logCount);

                    var values = AddExtraGenericData(additionalData, status.Values);
                    writeFlag = writer.WriteStatusLog(status.Time, values);
                }
            }

            return writeFlag;
        }

        /// <summary>
        /// Export only the tune data.
        /// </summary>
        /// <param name="writer">The output stream to write to</param>
        /// <param name="importRawFile">The file that the data is coming from</param>
        /// <returns><c>true</c> on success, <c>false</c> otherwise.</returns>
        public static bool ExportTuneData(this IMassSpecDeviceWriter writer, IRawDataPlus importRawFile)
        {
            ValidateImportRawFile(importRawFile);

            var numOfTuneData = importRawFile.RunHeaderEx.TuneDataCount;
            var writeFlag = true;
            for (var dataCount = 0; writeFlag && dataCount < numOfTuneData; ++dataCount)
            {
                var values = importRawFile.GetTuneDataValues(dataCount);

                // Write the tune data.
                writeFlag = writer.WriteTuneData((object[])values);
            }

            return writeFlag;
        }

        /// <summary>
        /// Export only the error log.
        /// </summary>
        /// <param name="writer">The output stream to write to.</param>
        /// <param name="importRawFile">The file that the data is coming from.</param>
        /// <returns><c>true</c> on success, <c>false</c> otherwise.</returns>
        public static bool ExportErrorLogs(this IMassSpecDeviceWriter writer, IRawDataPlus importRawFile)
        {
            ValidateImportRawFile(importRawFile);

            var numOfErrors = importRawFile.RunHeaderEx.ErrorLogCount;
            var writeFlag = true;
            for (var errorCount = 0; writeFlag && errorCount < numOfErrors; ++errorCount)
            {
                var errorLog = importRawFile.GetErrorLogItem(errorCount);

                // Write the error log entry.
                writeFlag = writer.WriteErrorLog((float)errorLog.RetentionTime, errorLog.Message);
            }

            return writeFlag;
        }

        /// <summary>
        /// Export only the scans associated with the given scan numbers.
        /// </summary>
        /// <param name="writer">The output stream to write to</param>
        /// <param name="importRawFile">The file that the data is coming from</param>
        /// <param name="scansToWrite">The scan numbers to write</param>
        /// <returns><c>true</c> on success, <c>false</c> otherwise.</returns>
        public static bool ExportMassSpecData(this IMassSpecDeviceWriter writer, IRawDataPlus importRawFile, IEnumerable<int> scansToWrite)
        {
            ValidateImportRawFileAndScansList(importRawFile, scansToWrite);

            var isTrailerExtra = importRawFile.RunHeaderEx.TrailerExtraCount > 0;
            // A single statistics object is reused and refilled for every scan. It is passed to
            // each MsInstrumentData, so the writer must consume it before the next scan is read.
            var stats = new ScanStatistics();

            var writeFlag = true;
            var firstSpec = importRawFile.RunHeaderEx.FirstSpectrum;
            var lastSpec = importRawFile.RunHeaderEx.LastSpectrum;

            foreach (var scanNum in scansToWrite)
            {
                ValidateScanNumber(scanNum, firstSpec, lastSpec);

                // Get the spectrum.
                var spectrum = importRawFile.GetSegmentedScanFromScanNumber(scanNum, stats);

                // Get the mass event.
                var massEvent = importRawFile.GetScanEventForScanNumber(scanNum);

                // Get the advanced packet data.
                var advancedDataPacket = importRawFile.GetAdvancedPacketData(scanNum);

                var scanData = new MsInstrumentData
                {
                    EventData = massEvent,
                    StatisticsData = stats,
                    ScanData = spectrum,
                    CentroidData = advancedDataPacket.CentroidData,
                    NoiseData = advancedDataPacket.NoiseData,
                    Frequencies = advancedDataPacket.Frequencies
                };

                // Write the trailer extra.
                writeFlag = !isTrailerExtra || writer.WriteTrailerExtraData((object[])importRawFile.GetTrailerExtraValues(scanNum));
                // For each scan, the trailer extra is written first and then the instrument data.
                // The loop stops at the first failure.
                if (!writeFlag || !writer.WriteInstData(scanData))
                {
                    writeFlag = false;
                    break;
                }
            }

            return writeFlag;
        }

        /// <summary>
        /// Writes the additional status log items only.
        /// </summary>
        /// <param name="writer">The output stream to write to</param>
        /// <param name="additionalData">Items to write when a log item is not present.</param>
        /// <returns><c>true</c> on success, <c>false</c> otherwise.</returns>
        private static bool WriteAdditionalStatusLogItemsOnly(IMassSpecDeviceWriter writer, object[] additionalData)
        {
            // With no source status entries, the extra values are written once at time 0. Empty or
            // null extras count as success.
            return additionalData == null || additionalData.Length == 0 || writer.WriteStatusLog(0, additionalData);
        }

        /// <summary>
        /// The method AddAdditionalHeaderItems will add the extra status log
        /// header items to the specified original status log header.  Both
        /// must not be null pointers to be valid.
        /// </summary>
        /// <param name="additionalHeaderItems">Additional header items to put in front of original header items.</param>
        /// <param name="orgHeaderItems">Original header items.</param>
        /// <param name="numOfLoggedData">Number of logged data from original data in added header items.</param>
        /// <returns>
        /// The combined header items
        /// </returns>
        private static IHeaderItem[] AddAdditionalHeaderItems(
            IHeaderItem[] additionalHeaderItems,
            HeaderItem[] orgHeaderItems,
            int numOfLoggedData)
        {
            if (additionalHeaderItems == null || additionalHeaderItems.Length == 0)
            {
                // With no extras, a source whose status count is 0 gets a null header, even if it
                // lists header fields.
                return (numOfLoggedData == 0) ? null : orgHeaderItems.ToArray();
            }

            // With no logged status data, only the extra items form the header. This matches
            // WriteAdditionalStatusLogItemsOnly writing only the extra values.
            if (orgHeaderItems == null || orgHeaderItems.Length == 0 || numOfLoggedData == 0)
            {
                return additionalHeaderItems;
            }

            var numOfAdditional = additionalHeaderItems.Length;
            var newItems = new IHeaderItem[numOfAdditional + orgHeaderItems.Length];

            // Copy additional header items to the front of header item dest.
            additionalHeaderItems.CopyTo(newItems, 0);

            // Copy original header items to dest after the additional items.
            orgHeaderItems.CopyTo(newItems, numOfAdditional);

            return newItems;
        }

        /// <summary>
        /// The method AddExtraGenericData will add the extra status log
        /// data to the specified original status log data.  Both must
        /// not be null pointers to be valid.
        /// </summary>
        /// <param name="extraData">The extra status log data.</param>
        /// <param name="orgData">The original status log data.</param>
        /// <returns>The combined status log data</returns>
        private static object[] AddExtraGenericData(object[] extraData, object[] orgData)
        {
            // orgData must be non-null when extras are present, or CopyTo throws.
            if (extraData == null || extraData.Length == 0) return orgData;

            var extraDataLength = extraData.Length;
            var newData = new object[extraDataLength + orgData.Length];

            // Copy additional data to the front.
            extraData.CopyTo(newData, 0);

            // Copy original data to the new data.
            orgData.CopyTo(newData, extraDataLength);

            return newData;
        }

        private static void ValidateImportRawFile(IRawDataPlus importRawFile)
        {
            if (importRawFile == null)
            {
                throw new ArgumentNullException(nameof(importRawFile));
            }

            if (!importRawFile.IsOpen || importRawFile.IsError)
            {
                throw new InvalidDataException("The import file cannot be read.");
            }

            // Always selects the first MS device. It throws if that device is not MS.
            importRawFile.SelectInstrument(Device.MS, 1);
            if (importRawFile.SelectedInstrument.DeviceType != Device.MS)
            {
                throw new InvalidDataException("Unable to select a MS instrument.");
            }
        }

        private static void ValidateStatusLogAdditionalItems(KeyValuePair<IHeaderItem[], object[]> additionalStatusEntries)
        {
            var extraStatusLogHeaderItems = additionalStatusEntries.Key;
            var extraStatusLogData = additionalStatusEntries.Value;

            // Extra header items and their values must be supplied together and have equal length.
            // A one-sided pair throws ArgumentNullException, and unequal lengths throw
            // ArgumentOutOfRangeException.
            if (extraStatusLogHeaderItems != null && extraStatusLogHeaderItems.Length != 0)
            {
                if (extraStatusLogData == null || extraStatusLogData.Length == 0)
                {
                    throw new ArgumentNullException(nameof(additionalStatusEntries));
                }
            }

            if (extraStatusLogHeaderItems == null || extraStatusLogHeaderItems.Length == 0)
            {
                if (extraStatusLogData != null && extraStatusLogData.Length != 0)
                {
                    throw new ArgumentNullException(nameof(additionalStatusEntries));
                }
            }

            if (extraStatusLogHeaderItems != null && extraStatusLogData != null)
            {
                if (extraStatusLogHeaderItems.Length != extraStatusLogData.Length)
                {
                    throw new ArgumentOutOfRangeException(nameof(additionalStatusEntries));
                }
            }
        }

        private static void ValidateImportRawFileAndScansList(IRawDataPlus importRawFile, IEnumerable<int> scansToWrite)
        {
            // Validate import raw file.
            ValidateImportRawFile(importRawFile);

            if (scansToWrite == null)
            {
                throw new ArgumentNullException(nameof(scansToWrite));
            }
        }

        private static void ValidateScanNumber(int scanNum, int firstSpec, int lastSpec)
        {
            // The range is inclusive at both ends, taken from the source's first and last
            // spectrum.
            if (scanNum < firstSpec || scanNum > lastSpec)
            {
                throw new ArgumentOutOfRangeException(nameof(scanNum), "The scan number is out of range: " + scanNum);
            }
        }

        private static IMassSpecRunHeaderInfo CreateDefaultMassSpecRunHeaderInfo(IRawDataPlus srcRawFile)
        {
            return new MassSpecRunHeaderInfo()
            {
                MassResolution = srcRawFile.RunHeaderEx.MassResolution,
                Precision = srcRawFile.RunHeaderEx.FilterMassPrecision,
                Comment1 = string.Empty,
                Comment2 = string.Empty
            };
        }
    }
}
