/*
 * Exposes a COM-visible records object whose methods each forward their arguments to a
 * RemoteObjectLayer.CCFRRecords instance created in the constructor and return that object's int
 * result. Before forwarding, a method checks that the remote object exists and then calls
 * IsDBServiceRunning. That method reads the status of the service named in strServiceName and,
 * when the service is not running, has CFRUtility start it; if the service does not come up,
 * InvalidOperationException leaves the calling method. When the forward is skipped, the method
 * returns its preset value, 0 for most and -1 for several. The finalizer discards pending records
 * and releases the remote object's resources, while the OnStatus event only stores subscribers,
 * which SendEvent reports on.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ServiceProcessStandIn;
using BrimerelFisher.Foundation.Auditing.CFRUtil;
using System.Data;

namespace BrimerelFisher.Foundation.Auditing.CFRDBService
{
    /// <summary>
    /// With ClassInterfaceType.None, COM clients reach the members only through the implemented
    /// interfaces, not through a generated class interface; the Guid and ProgId give the registered
    /// identity, and IDBServiceEvent is named as the source interface for the class's events.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid ("AC2A4BF1-E8B5-4919-8820-19D255A8D3A6")]
    [ProgId ("CFRDBService.CFRRecords.1")]
    [ComSourceInterfaces(typeof(IDBServiceEvent))]
    public class CCFRRecords : ICFRRecords
    {
        #region Public Member Section

        /// <summary>
        /// Takes no arguments and returns nothing, so a status notification carries no data;
        /// OnStatus subscribers must match this shape.
        /// </summary>
        public delegate void ComEventHandler();

        #endregion

        /// <summary>
        /// Assigned only in the constructor and never reassigned in this class; every forwarding
        /// method and Clean test it for null. The null test comes before the service check in each
        /// guard, so with a null reference no service query is made at all.
        /// </summary>
        private RemoteObjectLayer.CCFRRecords remObject;
        /// <summary>
        /// Set to true after the first Dispose call whether or not Clean succeeded, so cleanup is
        /// attempted at most once per object.
        /// </summary>
        private bool isDisposed;

        /// <summary>
        /// The event handler delegate to handle the COM code logic.
        /// </summary>
        private CCFRRecords.ComEventHandler EventHandlerDelegate = null;

        /// <summary>
        /// Used both to build the ServiceController and as the name handed to CFRUtility, and it
        /// appears in the exception message when the service does not start.
        /// </summary>
        private string strServiceName = "DaltelixDatabaseService";

        /// <summary>
        /// No service check runs in this constructor; the first forwarding call is where the
        /// service is checked and, if needed, started.
        /// </summary>
        public CCFRRecords()
        {
            remObject = new RemoteObjectLayer.CCFRRecords();
        }

        /// <summary>
        /// Calls Dispose with disposing false, so any exception raised by Clean during finalization
        /// is swallowed instead of leaving the finalizer.
        /// </summary>
        ~CCFRRecords()
        {
            Dispose(false);
        }

        #region Protected Member Section

        /// <summary>
        /// Runs Clean once. On failure, the exception is rethrown only when disposing is true, and
        /// isDisposed is set either way. For example, a Clean that throws under the finalizer is
        /// silently dropped, and a later Dispose(true) does nothing.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (!isDisposed)
            {
                try
                {
                    // Clean calls DiscardAll first; if that throws, CleanUpResources is not
                    // reached for this object.
                    Clean();
                }
                catch
                {
                    if (disposing)
                    {
                        throw;
                    }
                }
            }
            isDisposed = true;
        }

        #endregion


        #region Priavte Member Section

        /// <summary>
        /// DiscardAll forwards through remObject, so it runs before CleanUpResources is called on
        /// that same object. Because DiscardAll goes through IsDBServiceRunning, cleanup can start
        /// the database service or throw when the service cannot be started.
        /// </summary>
        private void Clean()
        {
            DiscardAll();
            if (remObject != null)
            {
                remObject.CleanUpResources();
            }
        }
        #endregion

        #region ICFRRecords Members

        /// <summary>
        /// Explicit accessors keep all subscribers combined in EventHandlerDelegate, which
        /// SendEvent tests. Removing a handler that was never added leaves the delegate unchanged,
        /// and removing the last one sets it back to null.
        /// </summary>
        public event CCFRRecords.ComEventHandler OnStatus
        {
            add
            {
                EventHandlerDelegate = (ComEventHandler)Delegate.Combine(EventHandlerDelegate, value);
            }
            remove
            {
                EventHandlerDelegate = (ComEventHandler)Delegate.Remove(EventHandlerDelegate, value);
            }
        }

        /// <summary>
        /// Returns 0 both when the remote call returns 0 and when the forward is skipped, so a
        /// caller cannot tell the two apart from the result alone.
        /// </summary>
        public int AddDataSetName(string parameterDataSetName)
        {
            int hr = 0;
            // IsDBServiceRunning returns true or throws, so with a non-null remObject this
            // condition never quietly fails. The path that keeps the preset result is taken only
            // when remObject is null, and this holds for every guard of this form below.
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.AddDataSetName(parameterDataSetName);
            }
            return hr;
        }

        /// <summary>
        /// objRecords is passed on by reference, so whatever the remote call assigns to it reaches
        /// the caller; length goes by value.
        /// </summary>
        public int AddEventRecords(ref object objRecords, long length)
        {
            int hr = 0;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.AddEventRecords(ref objRecords, length);
            }
            return hr;
        }

        /// <summary>
        /// Unlike its neighbouring Add methods, this one starts at -1. A null remObject therefore
        /// yields -1 here but 0 from AddFileTrackingRecordRelativePath(ref object).
        /// </summary>
        public int AddFileTrackingRecord(ref object objRecords)
        {
            int hr = -1;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.AddFileTrackingRecord(ref objRecords);
            }
            return hr;
        }

        public int AddFileTrackingRecordRelativePath(ref object objRecords)
        {
            int hr = 0;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.AddFileTrackingRecordRelativePath(ref objRecords);
            }
            return hr;
        }

        public int AddHistoryRecords(ref object objRecords, long length)
        {
            int hr = 0;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.AddHistoryRecords(ref objRecords, length);
            }
            return hr;
        }

        /// <summary>
        /// Takes the records as one string with a separate size; this method does not check the
        /// size against the string.
        /// </summary>
        public int AddInstErrorRecords(string objRecords, long arraySize)
        {
            int hr = 0;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.AddInstErrorRecords(objRecords, arraySize);
            }
            return hr;
        }

        /// <summary>
        /// crcValue is written only by the remote call; when the forward is skipped, the caller's
        /// value comes back unchanged.
        /// </summary>
        public int CalculateFileCRC(string parameterFileName, ref long crcValue)
        {
            int hr = 0;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.CalculateFileCRC(parameterFileName, ref crcValue);
            }
            return hr;
        }

        /// <summary>
        /// Same shape as CalculateFileCRC, plus parameterFileRef, which is also passed by reference
        /// and keeps the caller's value if the forward is skipped.
        /// </summary>
        public int CalculateFileCRC2(string parameterFileName, ref long crcValue, ref string parameterFileRef)
        {
            int hr = 0;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.CalculateFileCRC2(parameterFileName, ref crcValue, ref parameterFileRef);
            }
            return hr;
        }

        /// <summary>
        /// Only CommitAll and CommitHistory take a file name and path; CommitEvent and
        /// CommitFileTracking take no arguments.
        /// </summary>
        public int CommitAll(string parameterFileName, string parameterFilePath)
        {
            int hr = 0;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.CommitAll(parameterFileName, parameterFilePath);
            }
            return hr;
        }

        public int CommitEvent()
        {
            int hr = 0;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.CommitEvent();
            }
            return hr;
        }

        public int CommitFileTracking()
        {
            int hr = 0;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.CommitFileTracking();
            }
            return hr;
        }

        public int CommitHistory(string parameterFileName, string parameterFilePath)
        {
            int hr = 0;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.CommitHistory(parameterFileName, parameterFilePath);
            }
            return hr;
        }

        /// <summary>
        /// The three Convert methods differ only in which remote method receives the task id, which
        /// is forwarded unchanged.
        /// </summary>
        public int ConvertExistingEventRecords(string parameterTaskId)
        {
            int hr = 0;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.ConvertExistingEventRecords(parameterTaskId);
            }
            return hr;
        }

        public int ConvertExistingFTRecords(string parameterTaskId)
        {
            int hr = 0;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.ConvertExistingFTRecords(parameterTaskId);
            }
            return hr;
        }

        public int ConvertExistingHistoryRecords(string parameterTaskId)
        {
            int hr = 0;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.ConvertExistingHistoryRecords(parameterTaskId);
            }
            return hr;
        }

        /// <summary>
        /// CopyEventRecordsToCurrentWorkbook, CopyHistoryRecordsToCurrentWorkbook and
        /// DuplicateUncommittedRecordsForNewWorkbook all take the old data source as a string and
        /// forward it unchanged.
        /// </summary>
        public int CopyEventRecordsToCurrentWorkbook(string parameterOldDBSource)
        {
            int hr = 0;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.CopyEventRecordsToCurrentWorkbook(parameterOldDBSource);
            }
            return hr;
        }

        public int CopyHistoryRecordsToCurrentWorkbook(string parameterOldDBSource)
        {
            int hr = 0;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.CopyHistoryRecordsToCurrentWorkbook(parameterOldDBSource);
            }
            return hr;
        }

        /// <summary>
        /// This object overload starts at 0, while the string overload below starts at -1, so the
        /// two report different values when the forward is skipped.
        /// </summary>
        public int DeleteWorkbookFileTrackingRecords(ref object objRecords)
        {
            int hr = 0;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.DeleteWorkbookFileTrackingRecords(ref objRecords);
            }
            return hr;
        }

        public int DeleteWorkbookFileTrackingRecords(string parameterRecords)
        {
            int hr = -1;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.DeleteWorkbookFileTrackingRecords(parameterRecords);
            }
            return hr;
        }

        /// <summary>
        /// Also reached from Clean during finalization, so it can trigger a service start or throw
        /// from there; under the finalizer, that exception is swallowed by Dispose.
        /// </summary>
        public int DiscardAll()
        {
            int hr = 0;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.DiscardAll();
            }
            return hr;
        }

        public int DiscardEvent()
        {
            int hr = 0;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.DiscardEvent();
            }
            return hr;
        }

        public int DiscardFileTracking()
        {
            int hr = 0;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.DiscardFileTracking();
            }
            return hr;
        }

        public int DiscardHistory()
        {
            int hr = 0;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.DiscardHistory();
            }
            return hr;
        }

        /// <summary>
        /// Takes the old data source like the Copy methods but forwards to the remote method for
        /// uncommitted records.
        /// </summary>
        public int DuplicateUncommittedRecordsForNewWorkbook(string parameterOldDBSource)
        {
            int hr = 0;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.DuplicateUncommittedRecordsForNewWorkbook(parameterOldDBSource);
            }
            return hr;
        }

        public int GetActiveDatabase(ref string parameterActiveDatabase)
        {
            int hr = 0;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.GetActiveDatabase(ref parameterActiveDatabase);
            }
            return hr;
        }

        public int GetDBApplicationLabels(string parameterAppName, ref object objDBLabels)
        {
            int hr = 0;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.GetDBApplicationLabels(parameterAppName, ref objDBLabels);
            }
            return hr;
        }

        /// <summary>
        /// namesLength is passed by reference, so the remote call can report how many names it
        /// placed in objDBApplicationNames; the computer and user name methods use the same pair.
        /// </summary>
        public int GetDBApplicationNames(ref object objDBApplicationNames, ref long namesLength)
        {
            int hr = 0;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.GetDBApplicationNames(ref objDBApplicationNames, ref namesLength);
            }
            return hr;
        }

        public int GetDBComputerNames(ref object objDBComputerNames, ref long namesLength)
        {
            int hr = 0;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.GetDBComputerNames(ref objDBComputerNames, ref namesLength);
            }
            return hr;
        }

        /// <summary>
        /// Here the count comes before the result object, the reverse of the name methods above,
        /// and both are passed by reference.
        /// </summary>
        public int GetDBDataSetNames(ref long maxDataSetCount, ref object objDBDataSetNames)
        {
            int hr = 0;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.GetDBDataSetNames(ref maxDataSetCount, ref objDBDataSetNames);
            }
            return hr;
        }

        public int GetDBLatestFileRecord(string parameterFileName, string parameterPath, ref object objResult, ref long recordsEffected)
        {
            int hr = 0;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.GetDBLatestFileRecord(parameterFileName, parameterPath, ref objResult, ref recordsEffected);
            }
            return hr;
        }

        public int GetDBUserNames(ref object objDBUserNames, ref long namesLength)
        {
            int hr = 0;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.GetDBUserNames(ref objDBUserNames, ref namesLength);
            }
            return hr;
        }

        /// <summary>
        /// Two overloads share this name. This one fills a DataSet for a path, and the next returns
        /// a single CRC for a file name; the type of the second argument selects which one runs.
        /// </summary>
        public int GetFileCRC(string parameterPath, ref DataSet fileCrcDataSet)
        {
            int hr = 0;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.GetFileCRC(parameterPath, ref fileCrcDataSet);
            }
            return hr;
        }

        public int GetFileCRC(string parameterFileName, ref long crcValue)
        {
            int hr = 0;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.GetFileCRC(parameterFileName, ref crcValue);
            }
            return hr;
        }

        /// <summary>
        /// recordsEffected is passed by value, so no count travels back to the caller through it,
        /// unlike the Query methods, whose count is by reference.
        /// </summary>
        public int GetFileNamePathFromFileTrackingTable(long maxRecords, object objStringCondition, object objSortCondition, object objDateTimeCondition, ref object objResults, long recordsEffected)
        {
            int hr = 0;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.GetFileNamePathFromFileTrackingTable(maxRecords, objStringCondition, objSortCondition, objDateTimeCondition, ref objResults, recordsEffected);
            }
            return hr;
        }

        /// <summary>
        /// The instance name comes back through an object reference rather than a string.
        /// </summary>
        public int GetInstanceName(ref object objInstanceName)
        {
            int hr = 0;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.GetInstanceName(ref objInstanceName);
            }
            return hr;
        }

        /// <summary>
        /// Goes through the same service check as every other method, so when the service cannot be
        /// started it throws instead of returning an error text.
        /// </summary>
        public int GetLastDBServiceError(ref string parameterError)
        {
            int hr = 0;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.GetLastDBServiceError(ref parameterError);
            }
            return hr;
        }

        public int GetLocalDBFile(ref string parameterDBFile)
        {
            int hr = 0;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.GetLocalDBFile(ref parameterDBFile);
            }
            return hr;
        }

        public int GetTaskStatus(string parameterCallerId, ref int status)
        {
            int hr = 0;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.GetTaskStatus(parameterCallerId, ref status);
            }
            return hr;
        }

        public int GetWorkbookFileTrackRecords(ref object objResults)
        {
            int hr = 0;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.GetWorkbookFileTrackRecords(ref objResults);
            }
            return hr;
        }

        /// <summary>
        /// The answer travels in the return value itself, so the skipped-forward default of 0 is
        /// what the caller receives as that answer.
        /// </summary>
        public int IsDatabaseConfigured()
        {
            int hr = 0;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.IsDatabaseConfigured();
            }
            return hr;
        }

        /// <summary>
        /// Like the other object-record methods, the record is passed by reference in both
        /// directions.
        /// </summary>
        public int LogSystemEvent(ref object objRecords)
        {
            int hr = 0;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.LogSystemEvent(ref objRecords);
            }
            return hr;
        }

        /// <summary>
        /// The argument order is conditions, date-time, then sort, while the single-table queries
        /// take sort before date-time; the remote call receives them in this same order.
        /// </summary>
        public int QueryAllTables(long maxRecords, ref object objAllConditions, ref object objDateTime, ref object objSortCondition, ref object objResults, ref long recordsEffected)
        {
            int hr = 0;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.QueryAllTables(maxRecords, ref objAllConditions, ref objDateTime, ref objSortCondition, ref objResults, ref recordsEffected);
            }
            return hr;
        }

        public int QueryEventTable(long maxRecords, ref object objStringCondition, ref object objSortCondition, ref object objDateTimeCondition, ref object objResults, ref long recordsEffected, ref string parameterSql)
        {
            int hr = 0;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.QueryEventTable(maxRecords, ref objStringCondition, ref objSortCondition, ref objDateTimeCondition, ref objResults, ref recordsEffected, ref parameterSql);
            }
            return hr;
        }

        public int QueryFileTrackingTable(long maxRecords, ref object objStringCondition, ref object objSortCondition, ref object objDateTimeCondition, ref object objResults, ref long recordsEffected, ref string parameterSql)
        {
            int hr = 0;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.QueryFileTrackingTable(maxRecords, ref objStringCondition, ref objSortCondition, ref objDateTimeCondition, ref objResults, ref recordsEffected, ref parameterSql);
            }
            return hr;
        }

        /// <summary>
        /// maxRecords is passed by reference here, unlike the other queries, so the remote call can
        /// change it and the caller sees the new value.
        /// </summary>
        public int QueryForPagingIDs(ref long maxRecords, ref object objStringCondition, ref object objSortCondition, ref object objDateTimeCondition, ref object objResults, ref long recordsEffected, ref string parameterSql)
        {
            int hr = 0;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.QueryForPagingIDs(ref maxRecords, ref objStringCondition, ref objSortCondition, ref objDateTimeCondition, ref objResults, ref recordsEffected, ref parameterSql);
            }
            return hr;
        }

        public int QueryHistoryTable(long maxRecords, ref object objStringCondition, ref object objSortCondition, ref object objDateTimeCondition, ref object objResults, ref long recordsEffected, ref string parameterSql)
        {
            int hr = 0;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.QueryHistoryTable(maxRecords, ref objStringCondition, ref objSortCondition, ref objDateTimeCondition, ref objResults, ref recordsEffected, ref parameterSql);
            }
            return hr;
        }
		
		/// <summary>
		/// Has the same argument shape as QueryAllTables but starts at -1, so a null remObject
		/// gives -1 rather than 0.
		/// </summary>
		public int CleanUpBackupTables(long maximumNumberOfRecords, ref object objAllConditions, ref object objDateTime, ref object sortCondition, ref object objResults, ref long recordsEffected)
        {
            int hr = -1;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.CleanUpBackupTables(maximumNumberOfRecords, ref objAllConditions, ref objDateTime, ref sortCondition, ref objResults, ref recordsEffected);
            }
            return hr;
        }

        /// <summary>
        /// The Uncommitted queries mirror the committed ones argument for argument and forward to
        /// the remote methods of the matching name.
        /// </summary>
        public int QueryUncommittedAllTable(long maxRecords, ref object objAllConditions, ref object objDateTime, ref object objSortCondition, ref object objResults, ref long recordsEffected)
        {
            int hr = 0;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.QueryUncommittedAllTable(maxRecords, ref objAllConditions, ref objDateTime, ref objSortCondition, ref objResults, ref recordsEffected);
            }
            return hr;
        }

        public int QueryUncommittedEventTable(long maxRecords, ref object objStringCondition, ref object objSortCondition, ref object objDateTimeCondition, ref object objResults, ref long recordsEffected, ref string parameterSql)
        {
            int hr = 0;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.QueryUncommittedEventTable(maxRecords, ref objStringCondition, ref objSortCondition, ref objDateTimeCondition, ref objResults, ref recordsEffected, ref parameterSql);
            }
            return hr;
        }

        public int QueryUncommittedFileTrackingTable(long maxRecords, ref object objStringCondition, ref object objSortCondition, ref object objDateTimeCondition, ref object objResults, ref long recordsEffected, ref string parameterSql)
        {
            int hr = 0;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.QueryUncommittedFileTrackingTable(maxRecords, ref objStringCondition, ref objSortCondition, ref objDateTimeCondition, ref objResults, ref recordsEffected, ref parameterSql);
            }
            return hr;
        }

        public int QueryUncommittedHistoryTable(long maxRecords, ref object objStringCondition, ref object objSortCondition, ref object objDateTimeCondition, ref object objResults, ref long recordsEffected, ref string parameterSql)
        {
            int hr = 0;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.QueryUncommittedHistoryTable(maxRecords, ref objStringCondition, ref objSortCondition, ref objDateTimeCondition, ref objResults, ref recordsEffected, ref parameterSql);
            }
            return hr;
        }
                        
        /// <summary>
        /// Keeps the five-argument form with objLabels; the four-string overload below forwards the
        /// same identity values without labels.
        /// </summary>
        [Obsolete("Method is left for backward compatibility with C++ applications")]
        public int RegisterAppSession(string parameterComputerName, string parameterUserName, string parameterFullName, string parameterApplicationName, ref object objLabels)
        {
            int hr = 0;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.RegisterAppSession(parameterComputerName, parameterUserName, parameterFullName, parameterApplicationName, ref objLabels);
            }
            return hr;
        }

        public int RegisterAppSession(string parameterComputerName, string parameterUserName, string parameterFullName, string parameterApplicationName)
        {
            int hr = 0;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.RegisterAppSession(parameterComputerName, parameterUserName, parameterFullName, parameterApplicationName);
            }
            return hr;
        }

		/// <summary>
		/// Takes the same arguments as the obsolete RegisterAppSession form but forwards to
		/// RegisterWorkbookSession on the remote object.
		/// </summary>
		[System.Runtime.InteropServices.DispId(50)] 
        public int RegisterWorkbookSession(string parameterComputerName, string parameterUserName, string parameterFullName, string parameterAppName, ref object objLabels)
        {
            int hr = 0;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.RegisterWorkbookSession(parameterComputerName, parameterUserName, parameterFullName, parameterAppName, ref objLabels);
            }
            return hr;
        }


        public int RemoveLocalDBFile()
        {
            int hr = 0;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.RemoveLocalDBFile();
            }
            return hr;
        }

        /// <summary>
        /// The process id is forwarded as given; this method makes no check that such a process
        /// exists.
        /// </summary>
        public int SetClientProcessId(int processId)
        {
            int hr = 0;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.SetClientProcessId(processId);
            }
            return hr;
        }

        /// <summary>
        /// The provider arrives as a long and the credentials as plain strings; none of them is
        /// interpreted here before being forwarded.
        /// </summary>
        public int SetDBSource(long enumDBProvider, string parameterDataSource, string parameterUserName, string parameterPassword)
        {
            int hr = 0;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.SetDBSource(enumDBProvider, parameterDataSource, parameterUserName, parameterPassword);
            }
            return hr;
        }

        /// <summary>
        /// newDBFileCreated is set only by the remote call; when the forward is skipped it keeps
        /// the caller's value, so it reflects a new file only after a forwarded call.
        /// </summary>
        public int SetLocalDBFile(string parameterLocalDBFileName, ref int newDBFileCreated)
        {
            int hr = 0;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.SetLocalDBFile(parameterLocalDBFileName, ref newDBFileCreated);
            }
            return hr;
        }

        /// <summary>
        /// The message comes back through parameterErrorMsg and stays as passed in when the forward
        /// is skipped.
        /// </summary>
        public int VerifyDatabaseIsValid(ref string parameterErrorMsg)
        {
            int hr = 0;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.VerifyDatabaseIsValid(ref parameterErrorMsg);
            }
            return hr;
        }
        #endregion

        #region ICFRRecords2 Members

        /// <summary>
        /// Needs neither the remote object nor a running service. It writes a trace line and then
        /// reports whether any OnStatus handler is attached; no handler is invoked here.
        /// </summary>
        public bool SendEvent()
        {

            string traceMessage = "CCFRRecords SendEvent:";
            BrimerelFisher.Foundation.Auditing.RemoteObjectLayer.ServiceManagerClass oSM = BrimerelFisher.Foundation.Auditing.RemoteObjectLayer.ServiceManagerClass.GetInstance;
            oSM.LogMessage(traceMessage, null);

            // The trace is written before this test, so it is logged even when false is returned.
            if (this.EventHandlerDelegate == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// These overloads take records and conditions as strings instead of object references, and
        /// most of them start at -1. A skipped forward therefore reports -1 here, where the
        /// matching object form reports 0.
        /// </summary>
        public int AddEventRecords(string objRecords, long arraySize)
        {
            int hr = -1;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.AddEventRecords(objRecords, arraySize);
            }
            return hr;
        }

        public int AddHistoryRecords(string objRecords, long arraySize)
        {
            int hr = -1;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.AddHistoryRecords(objRecords, arraySize);
            }
            return hr;
        }

        public int AddFileTrackingRecord(string objRecords)
        {
            int hr = -1;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.AddFileTrackingRecord(objRecords);
            }
            return hr;
        }

        /// <summary>
        /// The conditions arrive as strings by value, so they cannot change for the caller;
        /// results, count and SQL text come back by reference.
        /// </summary>
        public int QueryHistoryTable(long maximumNumberOfRecords, string parameterCondition,
            string objSortCondition, string dateTimeCondition, ref object objResults, ref long numberOfRecord, ref string parameterSql)
        {
            int hr = -1;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.QueryHistoryTable(maximumNumberOfRecords, parameterCondition,
                    objSortCondition, dateTimeCondition, ref objResults, ref numberOfRecord, ref parameterSql);
            }
            return hr;
        }

        public int QueryEventTable(long maximumNumberOfRecords, string parameterCondition,
            string sortCondition, string dateTimeCondition, ref object objResults, ref long numberOfRecord, ref string parameterSql)
        {
            int hr = -1;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.QueryEventTable(maximumNumberOfRecords, parameterCondition,
                    sortCondition, dateTimeCondition, ref objResults, ref numberOfRecord, ref parameterSql);
            }
            return hr;
        }

        public int QueryFileTrackingTable(long maximumNumberOfRecords, string parameterCondition,
            string sortCondition, string dateTimeCondition, ref object objResults, ref long numberOfRecord, ref string parameterSql)
        {
            int hr = -1;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.QueryFileTrackingTable(maximumNumberOfRecords, parameterCondition,
                    sortCondition, dateTimeCondition, ref objResults, ref numberOfRecord, ref parameterSql);
            }
            return hr;
        }

        /// <summary>
        /// Keeps the date-time-before-sort order of the object form of QueryAllTables.
        /// </summary>
        public int QueryAllTables(long maximumNumberOfRecords, string parameterAllConditions,
            string dateTimeCondition, string sortCondition, ref object objResults, ref long numberOfRecord)
        {
            int hr = -1;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.QueryAllTables(maximumNumberOfRecords, parameterAllConditions,
                    dateTimeCondition, sortCondition, ref objResults, ref numberOfRecord);
            }
            return hr;
        }

        public int QueryUncommittedHistoryTable(long maximumNumberOfRecords, string parameterCondition,
            string sortCondition, string dateTimeCondition, ref object objResults, ref long numberOfRecord, ref string parameterSql)
        {
            int hr = -1;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.QueryUncommittedHistoryTable(maximumNumberOfRecords, parameterCondition,
                    sortCondition, dateTimeCondition, ref objResults, ref numberOfRecord, ref parameterSql);
            }
            return hr;
        }

        public int QueryUncommittedEventTable(long maximumNumberOfRecords, string parameterCondition,
            string sortCondition, string dateTimeCondition, ref object objResults, ref long numberOfRecord, ref string parameterSql)
        {
            int hr = -1;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.QueryUncommittedEventTable(maximumNumberOfRecords, parameterCondition,
                    sortCondition, dateTimeCondition, ref objResults, ref numberOfRecord, ref parameterSql);
            }
            return hr;
        }

        public int QueryUncommittedFileTrackingTable(long maximumNumberOfRecords, string parameterCondition,
            string sortCondition, string dateTimeCondition, ref object objResults, ref long numberOfRecord, ref string parameterSql)
        {
            int hr = -1;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.QueryUncommittedFileTrackingTable(maximumNumberOfRecords, parameterCondition,
                    sortCondition, dateTimeCondition, ref objResults, ref numberOfRecord, ref parameterSql);
            }
            return hr;
        }

        public int QueryUncommittedAllTable(long maximumNumberOfRecords, string parameterAllConditions,
            string dateTimeCondition, string sortCondition, ref object objResults, ref long numberOfRecord)
        {
            int hr = -1;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.QueryUncommittedAllTable(maximumNumberOfRecords, parameterAllConditions,
                    dateTimeCondition, sortCondition, ref objResults, ref numberOfRecord);
            }
            return hr;
        }

        /// <summary>
        /// As in the object form, maximumNumberOfRecords is passed by reference and may come back
        /// changed.
        /// </summary>
        public int QueryForPagingIDs(ref long maximumNumberOfRecords, string parameterCondition,
            string sortCondition, string dateTimeCondition, ref object objResults, ref long numberOfRecord, ref string parameterSql)
        {
            int hr = -1;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.QueryForPagingIDs(ref maximumNumberOfRecords, parameterCondition, sortCondition, dateTimeCondition, ref objResults, ref numberOfRecord, ref parameterSql);
            }
            return hr;
        }

        /// <summary>
        /// numberOfRecord is passed by value here as well, so no count is returned to the caller
        /// through it.
        /// </summary>
        public int GetFileNamePathFromFileTrackingTable(long maximumNumberOfRecords, string parameterCondition,
            string sortCondition, string dateTimeCondition, ref object objResults, long numberOfRecord)
        {
            int hr = -1;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.GetFileNamePathFromFileTrackingTable(maximumNumberOfRecords, parameterCondition,
                    sortCondition, dateTimeCondition, ref objResults, numberOfRecord);
            }
            return hr;
        }

        public int AddFileTrackingRecordRelativePath(string objRecords)
        {
            int hr = -1;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.AddFileTrackingRecordRelativePath(objRecords);
            }
            return hr;
        }

        /// <summary>
        /// Unlike the other methods in this group, this one starts at 0, so a skipped forward
        /// reports 0.
        /// </summary>
        public int GetWorkbookFileTrackRecordString(ref string objResults)
        {
            int hr = 0;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.GetWorkbookFileTrackRecordString(ref objResults);
            }
            return hr;
        }

        /// <summary>
        /// The result comes back as an object through objResult with the count by reference, the
        /// same shape as GetDBLatestFileRecord but starting at -1.
        /// </summary>
        public int GetDBLatestFileRecordString(string parameterFileName, string parameterPath, ref object objResult, ref long numberOfRecord)
        {
            int hr = -1;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.GetDBLatestFileRecordString(parameterFileName, parameterPath, ref objResult, ref numberOfRecord);
            }
            return hr;
        }

        /// <summary>
        /// The answer is carried in flag; the return value holds only the remote status, or -1 when
        /// the forward is skipped.
        /// </summary>
        public int IsUsingAlternateDatabase(ref bool flag)
        {
            int hr = -1;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.IsUsingAlternateDatabase(ref flag);
            }
            return hr;
        }

        /// <summary>
        /// Same shape as IsUsingAlternateDatabase and forwarded to the remote method of this name;
        /// flag keeps the caller's value when skipped.
        /// </summary>
        public int NotUsingAlternateDatabase(ref bool flag)
        {
            int hr = -1;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.NotUsingAlternateDatabase(ref flag);
            }
            return hr;
        }

        /// <summary>
        /// The three condition objects arrive by value and are handed to the remote call by
        /// reference. Any change the remote object makes to them stays inside this method, so only
        /// results, count and SQL text reach the caller.
        /// </summary>
        public int QueryInstErrorTable(long maximumNumberOfRecords, object stringCondition, object sortCondition, object dateTimeCondition, ref object objResults, ref long numberOfRecord, ref string parameterSql)
        {
            int hr = -1;
            if (remObject != null && IsDBServiceRunning() == true)
            {
                hr = remObject.QueryInstErrorTable(maximumNumberOfRecords, ref stringCondition, ref sortCondition, ref dateTimeCondition, ref objResults, ref numberOfRecord, ref parameterSql);
            }
            return hr;
        }
        #endregion
        /// <summary>
        /// Returns true or throws; it never returns false. A new controller is built on each call,
        /// so every forwarding method reads the service status afresh, and a service stopped
        /// between calls goes through CFRUtility again on the next call.
        /// </summary>
        public bool IsDBServiceRunning()
        {
            bool bRetVal;
            try
            {
                ServiceController oServiceController = new ServiceController(strServiceName);
                
                // Any status other than Running leads to CFRUtility's start and wait below.
                if (oServiceController.Status == ServiceControllerStatus.Running)
                {
                    bRetVal = true;
                }
				else
				{
                    // Start throws InvalidOperationException when the service cannot be started,
                    // for example when it is disabled or the caller lacks the right to start
                    // services.
                    // A stopped service is started and waited for while pending; a service that
                    // does not come up leads to an exception, as a failed Start does.
                    if (!CFRUtility.IsServiceRunning(strServiceName, true))
                    {
                        // The message includes strServiceName, so the service that failed to start
                        // is named in the exception.
                        throw new InvalidOperationException("Service " + strServiceName + " did not start.");
                    }
                    bRetVal = true;					
				}
            }
            catch
            {
                // The bare rethrow keeps the original stack trace, so exceptions from the
                // controller or from CFRUtility leave this method unchanged and pass out through
                // whichever forwarding method called it.
                throw;
            }
            return bRetVal;
        }
    }
}
