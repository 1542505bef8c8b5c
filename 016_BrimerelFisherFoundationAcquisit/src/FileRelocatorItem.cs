/*
 * Holds one queued relocation job: either a file move with its paths, sequence row and user, or a
 * sequence closed or paused signal. It also carries the retry state for the copy, sequence row
 * update and local delete steps. Copy retries are bounded by time since the first attempt, and the
 * other two by attempt counts.
 */
using System;
using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.Utilities;

namespace BrimerelFisher.Foundation.AcquisitionService
{
    class FileRelocatorItem
    {
        public enum ActionType
        {
            Unknown,
            MoveFile,
            SignalSequenceClosed,
            SignalSequencePaused
        }

        /// <summary>
        /// Used for the signal actions: paths, row index and UserId stay at their defaults.
        /// </summary>
        public FileRelocatorItem(ActionType action, Guid sequenceId, Guid sampleId, string instrumentName)
        {
            Action = action;
            SequenceId = sequenceId;
            SampleId = sampleId;
            InstrumentName = instrumentName;
        }

        public FileRelocatorItem(ActionType action, string rawFileName, string sourcePath, string destinationPath, string sequenceFile, int rowIndex, Guid sequenceId, Guid sampleId, UserId userId, string instrumentName)
        {
            Action = action;
            RawFileName = rawFileName;
            SourcePath = sourcePath;
            DestinationPath = destinationPath;
            SequenceFile = sequenceFile;
            SequenceRowIndex = rowIndex;
            SequenceId = sequenceId;
            SampleId = sampleId;
            // Stores a clone, so later changes to the caller's UserId object do not reach this
            // item; a null userId throws here.
            UserId = (UserId)userId.Clone();
            InstrumentName = instrumentName;
        }

        const int FileCopyRetryMaxTime = 180000; // 3 minutes
        const int MaxSequenceRowUpdateRetries = 5;
        const int MaxDeleteLocalFileRetries = 5;
        int _sequenceRowUpdateRetryCount;
        int _fileDeletedRetryCount;
        DateTime _firstFileCopyTime = DateTime.MinValue;

        public ActionType Action { get; private set; }
        public string RawFileName { get; set; }
        public string SourcePath { get; private set; }
        public string DestinationPath { get; private set; }
        public string SequenceFile { get; private set; }
        public int SequenceRowIndex { get; private set; }
        public Guid SequenceId { get; private set; }
        public Guid SampleId { get; private set; }
        public UserId UserId { get; private set; }
        public string InstrumentName { get; private set; }

        public bool IsSequenceRowUpdated { get; set; }
        public bool IsFileCopyComplete { get; set; }
        public bool IsLocalFileDeleted { get; set; }

        public bool CanTryFileCopy
        {
            get
            {
                // True before the first attempt is recorded, then only until FileCopyRetryMaxTime
                // has passed since that first attempt; later attempts do not extend the window.
                return _firstFileCopyTime == DateTime.MinValue || !TimeUtilities.TimeHasPassed(_firstFileCopyTime, FileCopyRetryMaxTime);
            }
        }
        public void SetFileCopyTime()
        {
            // Only the first call records a time, so the window is measured from the first try.
            if (_firstFileCopyTime == DateTime.MinValue)
            {
                _firstFileCopyTime = DateTime.Now;
            }
        }

        public bool CanTrySequenceRowUpdate
        {
            // Counts 0 to 4 allow an attempt; after the fifth IncrementSequenceRowUpdateRetryCount
            // call it turns false.
            get { return _sequenceRowUpdateRetryCount < MaxSequenceRowUpdateRetries; }
        }
        public void IncrementSequenceRowUpdateRetryCount()
        {
            _sequenceRowUpdateRetryCount++;
        }

        public bool CanTryLocalFileDelete
        {
            // Same rule as the row update: five increments end the local delete retries.
            get { return _fileDeletedRetryCount < MaxDeleteLocalFileRetries; }
        }
        public void IncrementLocalFileDeleteRetryCount()
        {
            _fileDeletedRetryCount++;
        }
    }
}
