/*
 * Holds one acquisition sequence submission (who sent it, which rows to run, startup and shutdown
 * methods, pre and post acquisition commands, processing flags, devices and per-row status) and
 * converts it to and from a flat object array. A new submission comes from the long constructor,
 * which also draws a process-wide sequence number; the other constructor rebuilds an instance from
 * slots that Pack wrote. Pack and Unpack must use the same fixed slot order: a 36-slot header,
 * then the row statuses, then a device count, the device descriptions and finally the processing
 * data. PackedSize gives how many slots that takes, so a caller can size the array before packing.
 */
namespace BrimerelFisher.Foundation.AcquisitionService.XCaliburAcqServer
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Threading;
    using BrimerelFisher.Foundation.Acquisition;
    using BrimerelFisher.Foundation.Acquisition.AcquisitionServer;

    class SequenceInfo
    {
        /// <summary>
        /// Rebuilds an instance from packed slots. RowStatus is created before Unpack runs because
        /// Unpack clears and appends to it. Unpack then overwrites the defaults set here, and the
        /// sequence number comes from the data without advancing the static counter.
        /// </summary>
        internal SequenceInfo(object[] sequenceData, int offset)
        {
            this.RowStatus = new List<SequenceRowStatus>();

            this.ShouldRunShutdownMethod = false;
            this.ShouldRunStartupMethod = false;
            this.WorkingSequenceFileName = string.Empty;

            this.Unpack(sequenceData, offset);
        }

        /// <summary>
        /// Builds a new submission. RowStatus starts empty, the pre and post acquisition method
        /// file names keep their empty-string initializers, and the processing and report flags not
        /// passed here stay false. deviceDescriptions must not be null, or PackedSize and Pack
        /// throw.
        /// </summary>
        internal SequenceInfo(
            int clientId,
            int submissionId,
            string clientGenericName,
            string clientSpecificName,
            string userName,
            string sequenceName,
            int startRow,
            int stopRow,
            bool hasPriority,
            bool shouldStartWhenReady,
            string startUpIm,
            string shutDownIm,
            string preAcquisitionProgramCommand,
            string postAcquisitionProgramCommand,
            bool shouldSynchronouslyRunPre,
            bool shouldSynchronouslyRunPost,
            string[] deviceDescriptions,
            string startDeviceDescription,
            DeviceOperatingMode postSequenceOperatingState,
            Object dataProcessing)
        {
            this.RowStatus = new List<SequenceRowStatus>();

            this.WorkingSequenceFileName = string.Empty;

            // Interlocked keeps numbers unique when several threads create sequences at once; the
            // first sequence in the process gets 1.
            this.SequenceNumber = Interlocked.Increment(ref _nextSequenceNumber);

            this.ClientId = clientId;
            this.SubmissionId = submissionId;
            this.ClientGenericName = clientGenericName;
            this.ClientSpecificName = clientSpecificName;
            this._userName = userName;
            this.SequenceFileName = sequenceName;
            this.StartRow = startRow;
            this.StopRow = stopRow;

            this._hasPriority = hasPriority;
            this._shouldStartWhenReady = shouldStartWhenReady;

            this.StartupMethodFileName = startUpIm;
            // A null or empty startup method name turns the startup run off, and the shutdown
            // method works the same way below.
            this.ShouldRunStartupMethod = !string.IsNullOrEmpty(this.StartupMethodFileName);

            // When a startup method runs it takes the first run slot, so sequence rows begin at
            // index 1; otherwise they begin at 0.
            this._firstSequenceRowIndex = this.ShouldRunStartupMethod ? 1 : 0;

            this.ShutdownMethodFileName = shutDownIm;
            this.ShouldRunShutdownMethod = !string.IsNullOrEmpty(this.ShutdownMethodFileName);

            this._preAcquisitionProgramCommand = preAcquisitionProgramCommand;
            this._postAcquisitionProgramCommand = postAcquisitionProgramCommand;

            this._shouldSyncRunPreAcquisitionProgram = shouldSynchronouslyRunPre;
            this._shouldSyncRunPostAcquisitionProgram = shouldSynchronouslyRunPost;

            this._deviceDescriptions = deviceDescriptions;
            this._startDeviceDescription = startDeviceDescription;

            this._operatingMode = postSequenceOperatingState;

            this.ProcessingData = dataProcessing;
        }

        /// <summary>
        /// Counts the 36 fixed header slots, one slot for the device count, one for the processing
        /// data, and one slot per row status and device description. Example: 3 rows and 2 devices
        /// give 36 + 2 + 3 + 2 = 43 slots, so the array needs at least offset + 43 entries.
        /// </summary>
        internal int PackedSize
        {
            get
            {
                return 36 + 2 + this.RowStatus.Count + this._deviceDescriptions.Length;
            }
        }

        /// <summary>
        /// The numeric and flag slots must hold boxed uint values, as Pack writes them, because the
        /// casts unbox and throw InvalidCastException for any other boxed type. Both counts are
        /// read before anything else because the device count lies after the variable-length row
        /// block.
        /// </summary>
        internal void Unpack(object[] sequenceData, int offset)
        {
            uint sequenceRowStatusCount = (uint)sequenceData[offset];
            // The device count sits right after the header and the rows; with 3 rows it is at
            // offset + 39.
            uint deviceDescriptionsCount = (uint)sequenceData[offset + 36 + sequenceRowStatusCount];
            this._firstSequenceRowIndex = Convert.ToInt32((uint)sequenceData[++offset]);
            // Rows are stored zero-based and restored as one-based here: a stored 0 becomes
            // StartRow 1.
            this.StartRow = Convert.ToInt32((uint)sequenceData[++offset]) + 1;
            this.StopRow = Convert.ToInt32((uint)sequenceData[++offset]) + 1;
            this._operatingMode = (DeviceOperatingMode)System.Convert.ToInt32((uint)sequenceData[++offset]);
            this.SequenceNumber = Convert.ToInt32((uint)sequenceData[++offset]);
            this.ClientId = System.Convert.ToInt32((uint)sequenceData[++offset]);
            this.SubmissionId = System.Convert.ToInt32((uint)sequenceData[++offset]);
            this.SequenceFileName = (string)(sequenceData[++offset]);
            this.WorkingSequenceFileName = (string)(sequenceData[++offset]);
            this._userName = (string)(sequenceData[++offset]);
            this.StartupMethodFileName = (string)(sequenceData[++offset]);
            this.ShutdownMethodFileName = (string)(sequenceData[++offset]);
            this._preAcquisitionMethodFileName = (string)(sequenceData[++offset]);
            this._postAcquisitionMethodFileName = (string)(sequenceData[++offset]);
            this._preAcquisitionProgramCommand = (string)(sequenceData[++offset]);
            this._postAcquisitionProgramCommand = (string)(sequenceData[++offset]);
            this._startDeviceDescription = (string)(sequenceData[++offset]);
            this.ClientGenericName = (string)(sequenceData[++offset]);
            this.ClientSpecificName = (string)(sequenceData[++offset]);
            this._shouldStartWhenReady = System.Convert.ToBoolean((uint)sequenceData[++offset]);
            this._hasPriority = System.Convert.ToBoolean((uint)sequenceData[++offset]);
            this._shouldQuanProcessAll = System.Convert.ToBoolean((uint)sequenceData[++offset]);
            this._shouldQualProcessAll = System.Convert.ToBoolean((uint)sequenceData[++offset]);
            this._shouldQuanProcessSample = System.Convert.ToBoolean((uint)sequenceData[++offset]);
            this._shouldQualProcessSample = System.Convert.ToBoolean((uint)sequenceData[++offset]);
            this._hasSampleReports = System.Convert.ToBoolean((uint)sequenceData[++offset]);
            this._hasSummaryReports = System.Convert.ToBoolean((uint)sequenceData[++offset]);
            this._shouldRunPrograms = System.Convert.ToBoolean((uint)sequenceData[++offset]);
            this._shouldPrintMethods = System.Convert.ToBoolean((uint)sequenceData[++offset]);
            this._shouldCreateSummary = System.Convert.ToBoolean((uint)sequenceData[++offset]);
            this._shouldSyncRunPreAcquisitionProgram = System.Convert.ToBoolean((uint)sequenceData[++offset]);
            this._shouldSyncRunPostAcquisitionProgram = System.Convert.ToBoolean((uint)sequenceData[++offset]);
            this.ShouldRunStartupMethod = System.Convert.ToBoolean((uint)sequenceData[++offset]);
            this.ShouldRunShutdownMethod = System.Convert.ToBoolean((uint)sequenceData[++offset]);
            this._shouldTargetProcessAll = System.Convert.ToBoolean((uint)sequenceData[++offset]);
            // offset now points at the first row status, 36 slots past where the header began.
            ++offset;
            
            // The processing data is the last slot. With 3 rows and 2 devices it lies at the
            // header start + 36 + 1 + 3 + 2 = +42, the 43rd slot that PackedSize counts.
            this.ProcessingData = sequenceData[offset + 1 + sequenceRowStatusCount + deviceDescriptionsCount];
            // Clearing first stops a repeated Unpack on the same instance from appending to the
            // old row statuses.
            this.RowStatus.Clear();
            
            for (int sequenceRowIndex = 0; sequenceRowIndex < sequenceRowStatusCount; sequenceRowIndex++)
            {
                Tracing.WriteLine(
                    Tracing.Severity.Verbose,
                    "SequenceInfo.Unpack",
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Sequence Row Index = {0}, Row Status= {1}",
                        sequenceRowIndex,
                        (SequenceRowStatus)sequenceData[offset + sequenceRowIndex]));
                this.RowStatus.Add((SequenceRowStatus)sequenceData[offset + sequenceRowIndex]);
            }

            this._deviceDescriptions = new string[deviceDescriptionsCount];
            for (int deviceIndex = 0; deviceIndex < deviceDescriptionsCount; deviceIndex++)
            {
                // Device descriptions start one slot past the device count.
                this._deviceDescriptions[deviceIndex] = (string)sequenceData[offset + 1 + sequenceRowStatusCount + deviceIndex];
            }
        }

        /// <summary>
        /// Writes every field into sequenceData from offset onward. The array must have at least
        /// offset + PackedSize slots, or an IndexOutOfRangeException is thrown. Integers and enums
        /// are stored as uint, booleans as uint 1 or 0, and strings as they are.
        /// </summary>
        internal void Pack(object[] sequenceData, int offset)
        {
            var sequenceRowStatusCount = this.RowStatus.Count;
            var deviceDescriptionsCount = this._deviceDescriptions.Length;
            sequenceData[offset] = Convert.ToUInt32(sequenceRowStatusCount);
            sequenceData[++offset] = Convert.ToUInt32(this._firstSequenceRowIndex);
            // Rows are stored zero-based. Convert.ToUInt32 throws OverflowException on a negative
            // value, so StartRow and StopRow must be at least 1, and ClientId, SubmissionId and
            // SequenceNumber must not be negative.
            sequenceData[++offset] = Convert.ToUInt32(this.StartRow - 1);
            sequenceData[++offset] = Convert.ToUInt32(this.StopRow - 1);
            sequenceData[++offset] = Convert.ToUInt32(this._operatingMode, CultureInfo.InvariantCulture);
            sequenceData[++offset] = Convert.ToUInt32(this.SequenceNumber);
            sequenceData[++offset] = Convert.ToUInt32(this.ClientId);
            sequenceData[++offset] = Convert.ToUInt32(this.SubmissionId);
            sequenceData[++offset] = this.SequenceFileName;
            sequenceData[++offset] = this.WorkingSequenceFileName;
            sequenceData[++offset] = this._userName;
            sequenceData[++offset] = this.StartupMethodFileName;
            sequenceData[++offset] = this.ShutdownMethodFileName;
            sequenceData[++offset] = this._preAcquisitionMethodFileName;
            sequenceData[++offset] = this._postAcquisitionMethodFileName;
            sequenceData[++offset] = this._preAcquisitionProgramCommand;
            sequenceData[++offset] = this._postAcquisitionProgramCommand;
            sequenceData[++offset] = this._startDeviceDescription;
            sequenceData[++offset] = this.ClientGenericName;
            sequenceData[++offset] = this.ClientSpecificName;
            sequenceData[++offset] = Convert.ToUInt32(this._shouldStartWhenReady);
            sequenceData[++offset] = Convert.ToUInt32(this._hasPriority);
            sequenceData[++offset] = Convert.ToUInt32(this._shouldQuanProcessAll);
            sequenceData[++offset] = Convert.ToUInt32(this._shouldQualProcessAll);
            sequenceData[++offset] = Convert.ToUInt32(this._shouldQuanProcessSample);
            sequenceData[++offset] = Convert.ToUInt32(this._shouldQualProcessSample);
            sequenceData[++offset] = Convert.ToUInt32(this._hasSampleReports);
            sequenceData[++offset] = Convert.ToUInt32(this._hasSummaryReports);
            sequenceData[++offset] = Convert.ToUInt32(this._shouldRunPrograms);
            sequenceData[++offset] = Convert.ToUInt32(this._shouldPrintMethods);
            sequenceData[++offset] = Convert.ToUInt32(this._shouldCreateSummary);
            sequenceData[++offset] = Convert.ToUInt32(this._shouldSyncRunPreAcquisitionProgram);
            sequenceData[++offset] = Convert.ToUInt32(this._shouldSyncRunPostAcquisitionProgram);
            sequenceData[++offset] = Convert.ToUInt32(this.ShouldRunStartupMethod);
            sequenceData[++offset] = Convert.ToUInt32(this.ShouldRunShutdownMethod);
            sequenceData[++offset] = Convert.ToUInt32(this._shouldTargetProcessAll);
            // From here the layout is: row statuses, device count, device descriptions, processing
            // data.
            ++offset;
            // Each position is computed from the counts rather than taken in sequence, so writing
            // the count before the rows that come before it is harmless.
            sequenceData[offset + sequenceRowStatusCount] = Convert.ToUInt32(deviceDescriptionsCount);
            sequenceData[offset + 1 + sequenceRowStatusCount + deviceDescriptionsCount] = this.ProcessingData;
            
            for (int sequenceRowIndex = 0; sequenceRowIndex < sequenceRowStatusCount; sequenceRowIndex++)
            {
                sequenceData[offset + sequenceRowIndex] =
                    Convert.ToUInt32(this.RowStatus[sequenceRowIndex], CultureInfo.InvariantCulture);
            }

            for (int deviceIndex = 0; deviceIndex < deviceDescriptionsCount; deviceIndex++)
            {
                sequenceData[offset + 1 + sequenceRowStatusCount + deviceIndex] = this._deviceDescriptions[deviceIndex];
            }
        }

        public int ClientId { get; private set; }

        /// <summary>
        /// Unlike most identifiers it can be changed after construction, and Pack and Unpack carry
        /// it through.
        /// </summary>
        public int SubmissionId { get; set; }

        public int StartRow { get; private set; }

        public int StopRow { get; private set; }

        public string ClientGenericName { get; private set; }

        public string ClientSpecificName { get; private set; }

        public string SequenceFileName { get; private set; }

        /// <summary>
        /// Empty until a caller sets it, and it is carried through Pack and Unpack like the other
        /// names.
        /// </summary>
        public string WorkingSequenceFileName { get; set; }

        public string StartupMethodFileName { get; private set; }

        public string ShutdownMethodFileName { get; private set; }

        public int SequenceNumber { get; private set; }

        public bool ShouldRunStartupMethod { get; private set; }

        public bool ShouldRunShutdownMethod { get; private set; }

        /// <summary>
        /// Passed through as an opaque object in the final packed slot with no conversion.
        /// </summary>
        public object ProcessingData { get; private set; }

        private static int _nextSequenceNumber;

        private string[] _deviceDescriptions;
        private string _startDeviceDescription;

        /// <summary>
        /// One entry per unpacked row. The Is...Status checks below compare only its low 16 bits.
        /// </summary>
        public List<SequenceRowStatus> RowStatus { get; private set; }

        private int _firstSequenceRowIndex;
        private string _userName;
        private string _preAcquisitionProgramCommand;
        private string _postAcquisitionProgramCommand;
        private bool _hasPriority;
        private bool _shouldStartWhenReady;

        private bool _shouldSyncRunPreAcquisitionProgram;
        private bool _shouldSyncRunPostAcquisitionProgram;
        private bool _shouldQuanProcessAll;
        private bool _shouldQualProcessAll;
        private bool _shouldQuanProcessSample;
        private bool _shouldQualProcessSample;
        private bool _hasSampleReports;
        private bool _hasSummaryReports;
        private bool _shouldRunPrograms;
        private bool _shouldPrintMethods;
        private bool _shouldCreateSummary;
        private bool _shouldTargetProcessAll;

        private DeviceOperatingMode _operatingMode;

        /// <summary>
        /// The range is inclusive at both ends: StartRow 1 and StopRow 5 give 5 rows.
        /// </summary>
        public int SequenceRowCount
        {
            get
            {
                return this.StopRow - this.StartRow + 1;
            }
        }

        /// <summary>
        /// Adds 1 for a startup run and 1 for a shutdown run, so it is 0, 1 or 2.
        /// </summary>
        public int OtherMethodCount
        {
            get
            {
                return (this.ShouldRunStartupMethod ? 1 : 0) + (this.ShouldRunShutdownMethod ? 1 : 0);
            }
        }

        /// <summary>
        /// Example: 5 sequence rows with both a startup and a shutdown method give 7 runs.
        /// </summary>
        public int RunCount
        {
            get { return this.SequenceRowCount + this.OtherMethodCount; }
        }

        /// <summary>
        /// Only the low 16 bits are compared, so bits set in the upper half do not change the
        /// result. The index must lie within RowStatus, or the list throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public bool IsRowStatusSkipped(int index)
        {
            var rowStatus = this.RowStatus[index];
            return ((int)rowStatus & 0xFFFF) == (int)SequenceRowStatus.Skipped;
        }

        /// <summary>
        /// Uses the same low-16-bit comparison as IsRowStatusSkipped.
        /// </summary>
        public bool IsRowStatusDeletePending(int index)
        {
            var rowStatus = this.RowStatus[index];
            return ((int)rowStatus & 0xFFFF) == (int)SequenceRowStatus.DeletePending;
        }

        public Guid[] RowToSampleMap { get; set; }

        /// <summary>
        /// Scans RowToSampleMap from the start and takes the first matching position. That position
        /// is returned only when it is below RowStatus.Count - 1; otherwise the result is -1.
        /// Example: with a map of 4 entries and 5 row statuses, a match at position 2 returns 2,
        /// while no match leaves the index at 4, which fails the check and gives -1. RowToSampleMap
        /// must be set first, or the scan throws NullReferenceException.
        /// </summary>
        public int SampleIdToRowIndex(Guid sampleId)
        {
            int index = 0;
            while (index < this.RowToSampleMap.Length && sampleId != this.RowToSampleMap[index]) index++;
            if (index >= 0 && index < this.RowStatus.Count - 1) return index;
            else return -1;
        }

        /// <summary>
        /// The long constructor never sets these two fields, so they stay empty unless Unpack loads
        /// them; Pack always writes them.
        /// </summary>
        private string _preAcquisitionMethodFileName = string.Empty;
        private string _postAcquisitionMethodFileName = string.Empty;
    }
}
