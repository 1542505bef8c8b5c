/*
 * Moves finished raw files from a local folder to their destination on one worker thread. Each
 * move runs as three steps: copy the file, repoint its row in the sequence file, then delete the
 * local copy. Callers queue move requests and sequence end points (closed or paused) and then set
 * _newRequest. The worker drains a sequence's moves before it reports that sequence's end point to
 * the RunManager. Deletes that ran out of tries are kept in a list and retried whenever the wait
 * times out. Start must run before any queued work is processed, and Stop drains what is still
 * pending.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.CommonCore.Data.Interfaces;

// Ignore Spelling: relocator

namespace BrimerelFisher.Foundation.AcquisitionService
{
    internal class FileRelocator : IDisposable
    {
        /// <summary>
        /// Pending moves keyed by sequence; items stay here until they are drained while their
        /// sequence's end point is processed.
        /// </summary>
        private readonly FileRelocatorItemQueue _moveRequests;
        /// <summary>
        /// Close and pause markers, handled oldest first, one per ProcessSequenceEndPoint call.
        /// </summary>
        private readonly FileRelocatorItemQueue _endPoints;
        /// <summary>
        /// Local paths whose delete gave up; guarded by _lockFailedDeletes because the worker adds
        /// to it and also retries it.
        /// </summary>
        private readonly List<string> _failedDeletes;
        private readonly EventWaitHandle _newRequest;
        private readonly EventWaitHandle _endThread;

        private readonly ReaderWriterLock _lockFailedDeletes = new ReaderWriterLock();
        
        private Thread _thread;
        private readonly RunManager _manager;

        public FileRelocator(RunManager runManager)
        {
            _manager = runManager;

            _moveRequests = new FileRelocatorItemQueue();
            _endPoints = new FileRelocatorItemQueue();
            _failedDeletes = new List<string>();

            // Both events are auto-reset, so several Sets before a wait cause a single wake-up;
            // each wake-up still handles everything that is queued.
            _newRequest = new EventWaitHandle(false, EventResetMode.AutoReset);
            _endThread = new EventWaitHandle(false, EventResetMode.AutoReset);
        }

        ~FileRelocator()
        {
            Dispose(false);
        }

        /// <summary>
        /// Only the two event handles are released, and only on an explicit Dispose; the finalizer
        /// path does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _newRequest?.Close();
                _endThread?.Close();
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        #endregion

        private void FileRelocatorThread()
        {
            try
            {
                while(true)
                {
                    // The wait lasts 20 seconds. Index 0 means new work, index 1 means stop, and
                    // 258 is WaitHandle.WaitTimeout.
                    var signaled = WaitHandle.WaitAny(new WaitHandle[] {_newRequest, _endThread}, 20 * 1000, false);
                    if (signaled == 1) break;

                    if (signaled == 0)
                    {
                        // End points are drained first, so every sequence that has closed or
                        // paused gets its moves finished and its event raised before the general
                        // pass.
                        while(ProcessSequenceEndPoint()) { }
                        ProcessCurrentMoveRequests();
                    }
                    else if (signaled == 258)
                    {
                        // Timeout
                        ProcessFailedDeletes();
                    }
                }
            }
            finally 
            {
                // Flush out any pending 
                ProcessCurrentMoveRequests();
                // Runs even when the loop exits through an exception, so queued end points are
                // still reported.
                while (ProcessSequenceEndPoint()) {}
            } 
        }

        private void ProcessFailedDeletes()
        {
            // A timeout of -1 waits indefinitely for the lock.
            _lockFailedDeletes.AcquireWriterLock(-1);
            try
            {
                if (_failedDeletes.Count > 0)
                {
                    // A copy is walked because entries are removed from the list during the loop.
                    // An entry that fails again stays in the list for the next timeout.
                    var to_remove = new string[_failedDeletes.Count];

                    _failedDeletes.CopyTo(to_remove);

                    foreach (var file in to_remove)
                    {
                        try
                        {
                            File.Delete(file);
                            _failedDeletes.Remove(file);
                        }
                        catch (Exception ex)
                        {
                            Tracing.WriteLine(Tracing.Severity.Error, "FileRelocator.ProcessFailedDeletes", ex.Message);
                        }
                    }
                }
            }
            finally 
            {
                _lockFailedDeletes.ReleaseWriterLock();
            }
        }

        private void ProcessCurrentMoveRequests()
        {
            if (_moveRequests.Count > 0)
            {
                // The result is ignored here. Requests leave the queue only through
                // ProcessSequenceEndPoint. A copy is walked: other threads add requests meanwhile.
                FileRelocatorItem[] requests;
                lock (((System.Collections.ICollection)_moveRequests).SyncRoot)
                {
                    requests = new FileRelocatorItem[_moveRequests.Count];
                    ((System.Collections.ICollection)_moveRequests).CopyTo(requests, 0);
                }
                // Each pass gives every request one attempt at its next step, so one call advances
                // a request at most through copy, row update and delete.
                foreach (FileRelocatorItem request in requests)
                {
                    ProcessMoveItem(request);
                }
            }
        }

        private bool ProcessSequenceEndPoint()
        {
            // Only the oldest end point is handled per call; a null item leaves the queue as it
            // is.
            var item = _endPoints.Peek();
            if (item != null)
            {
                FileRelocatorItem request;
                // When ProcessMoveItem returns false the request is not dequeued, and the same
                // request is peeked and tried again until it finishes or exhausts a step.
                while((request = _moveRequests.Peek(item.SequenceId)) != null)
                {
                    if (ProcessMoveItem(request))
                    {
                        _moveRequests.Dequeue(request.SequenceId);
                    }

                    // The copy and row update succeeded but no delete tries remain, so the file is
                    // kept for the periodic retry in ProcessFailedDeletes.
                    if (request.IsFileCopyComplete 
                        && request.IsSequenceRowUpdated 
                        && !request.IsLocalFileDeleted 
                        && !request.CanTryLocalFileDelete)
                    {
                        var filePath = Path.Combine(request.SourcePath, request.RawFileName);
                        _lockFailedDeletes.AcquireWriterLock(-1);
                        try
                        {
                            _failedDeletes.Add(filePath);
                        }
                        finally 
                        {
                            _lockFailedDeletes.ReleaseWriterLock();
                        }
                    }
                }

                // The end point is dequeued and announced only after all of its sequence's moves
                // have left the queue.
                if (item.Action == FileRelocatorItem.ActionType.SignalSequenceClosed)
                {
                    _endPoints.Dequeue();
                    _manager.OnRunEventNotify(item.InstrumentName, new RunEventInfo(RunEvent.SequenceClosed, false, item.SequenceId, item.SampleId, null));
                }
                else if (item.Action == FileRelocatorItem.ActionType.SignalSequencePaused)
                {
                    _endPoints.Dequeue();
                    _manager.OnRunEventNotify(item.InstrumentName, new RunEventInfo(RunEvent.SequencePaused, false, item.SequenceId, item.SampleId, null));
                }
            }

            // Returning true lets callers loop until every queued end point has been handled.
            return (_endPoints.Count > 0);
        }

        /// <summary>
        /// Returns true when the request can leave the queue, either because the local file is gone
        /// or because some step reports it can no longer be tried. Each step runs only after the
        /// step before it has succeeded.
        /// </summary>
        private static bool ProcessMoveItem(FileRelocatorItem item)
        {
            if (item.Action == FileRelocatorItem.ActionType.MoveFile)
            {
                if (!item.IsFileCopyComplete && item.CanTryFileCopy)
                {
                    item.IsFileCopyComplete = CopyRawFile(item);
                    // The copy time is recorded after every attempt, whether or not it succeeded.
                    item.SetFileCopyTime();
                }

                if (item.IsFileCopyComplete)
                {
                    if (!item.IsSequenceRowUpdated && item.CanTrySequenceRowUpdate)
                    {
                        item.IsSequenceRowUpdated = UpdateSequenceRow(item);
                        item.IncrementSequenceRowUpdateRetryCount();
                    }

                    if (item.IsSequenceRowUpdated && !item.IsLocalFileDeleted && item.CanTryLocalFileDelete)
                    {
                        item.IsLocalFileDeleted = DeleteLocalFile(item);
                        item.IncrementLocalFileDeleteRetryCount();
                        
                    }
                }
                
                // Remove work item           
                if (item.IsLocalFileDeleted || !item.CanTryFileCopy || !item.CanTrySequenceRowUpdate || !item.CanTryLocalFileDelete)
                {
                    return true;
                }
            }

            return false;
        }
        
        /// <summary>
        /// Copies the raw file to its final folder as the submitting user; false while it cannot.
        /// </summary>
        private static bool CopyRawFile(FileRelocatorItem item)
        {
            try
            {
                item.UserId.Impersonate();
                File.Copy(Path.Combine(item.SourcePath, item.RawFileName), Path.Combine(item.DestinationPath, item.RawFileName), true);
                return true;
            }
            catch (Exception ex)
            {
                Tracing.WriteLine(Tracing.Severity.Error, "FileRelocator.CopyRawFile", ex.Message);
                return false;
            }
            finally
            {
                // Reverting the impersonation in finally keeps the worker thread from staying
                // under the user's identity after a failed copy.
                item.UserId.Undo();
            }
        }

        /// <summary>
        /// Points the raw file's row of the working sequence file at the final folder.
        /// </summary>
        private static bool UpdateSequenceRow(FileRelocatorItem item)
        {
            try
            {
                using (ISequenceFileWriter writer = SequenceFileWriterFactory.CreateSequenceFileWriter(item.SequenceFile, true))
                {
                    // A writer in error gives false, so the row update counts as a failed attempt
                    // and may be retried.
                    if (writer.IsError)
                    {
                        return false;
                    }
                    writer.Samples[item.SequenceRowIndex].Path = item.DestinationPath;
                    return writer.Save();
                }
            }
            catch (Exception ex)
            {
                Tracing.WriteLine(Tracing.Severity.Error, "FileRelocator.UpdateSequenceRow", ex.Message);
                return false;
            }
        }

        private static bool DeleteLocalFile(FileRelocatorItem item)
        {
            try
            {
                File.Delete(Path.Combine(item.SourcePath, item.RawFileName));
                return true;
            }
            catch (Exception ex)
            {
                Tracing.WriteLine(Tracing.Severity.Error, "FileRelocator.DeleteLocalFile", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Calling Start again while a thread exists does nothing. The thread is a foreground
        /// thread, so the process does not exit while it is running.
        /// </summary>
        public void Start()
        {
            if (_thread != null) return;

            _thread = new Thread(FileRelocatorThread)
            {
                IsBackground = false,
                Name = @"BrimerelFisher.Foundation Acquisition File Relocator",
                Priority = ThreadPriority.Normal
            };
            _thread.SetApartmentState(ApartmentState.MTA);
            _thread.Start();
        }

        public void Stop()
        {
            if (_thread == null)
                return;


            // This will shut down the processing thread
            _endThread.Set();

            // Give thread chance to complete
            for (var i = 0; i < 600; i++)
            {
                if (!_thread.IsAlive) break;
                Thread.Sleep(1000);
            }

            if (_thread.IsAlive)
            {
                _thread.Abort();
            }
            
            _thread.Join();
            // Clearing the field lets Start create a new worker later.
            _thread = null;
        }

        public void IndicateSequenceClosed(string instrumentName, Guid sequenceId)
        {
            // A closed sequence carries no sample, so Guid.Empty is passed as the sample id.
            var item = new FileRelocatorItem(FileRelocatorItem.ActionType.SignalSequenceClosed, sequenceId, Guid.Empty, instrumentName);

            _endPoints.Enqueue(item);
            _newRequest.Set();
        }

        public void IndicateSequencePaused(string instrumentName, Guid sequenceId, Guid sampleId)
        {
            var item = new FileRelocatorItem(FileRelocatorItem.ActionType.SignalSequencePaused, sequenceId, sampleId, instrumentName);

            _endPoints.Enqueue(item);
            _newRequest.Set();
        }

        public void AddFileMoveRequest(string rawFileName, string sourcePath, string destinationPath, string sequenceFile, int rowIndex, Guid sequenceId, Guid sampleId, 
            string instrumentName, UserId userId)
        {
            var fileName = rawFileName;
            // The check ignores case: "Sample01" becomes "Sample01.raw", while "Sample01.RAW" is
            // left as it is.
            if (!fileName.EndsWith(".raw", StringComparison.OrdinalIgnoreCase))
            {
                fileName += ".raw";
            }

            var request = new FileRelocatorItem(FileRelocatorItem.ActionType.MoveFile, fileName, sourcePath, destinationPath, sequenceFile, rowIndex, sequenceId, sampleId, userId,
                instrumentName);
            _moveRequests.Enqueue(request);
            // Queuing before signalling ensures the woken worker sees the request.
            _newRequest.Set();
        }

    }
}
