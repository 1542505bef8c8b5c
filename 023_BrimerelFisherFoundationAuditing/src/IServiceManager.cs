using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using OleDbStandIn;
using System.Runtime.InteropServices;
using BrimerelFisher.Foundation.Auditing.ThreadMessageLoop;
using BrimerelFisher.Foundation.Auditing.IPCRemotableObjects;
using BrimerelFisher.Foundation.Auditing.SimpleRemoteDataObjects;
using BrimerelFisher.Foundation.Auditing.CFRDBResources;
using BrimerelFisher.Foundation.Auditing.CommonUtil;
using BrimerelFisher.Foundation.Configuration;

namespace BrimerelFisher.Foundation.Auditing.RemoteObjectLayer
{

    #region Interface IServiceManager
    /// <summary>
    /// Defines the interface that is used to access the service object ServiceManager. This interface is used by the service, and the
    /// IPC mechanism used by the service, but is not used directly by the client of the service.
    /// </summary>
    public interface IServiceManager
    {
        /// <summary>
        /// Takes the change by reference, so the implementation may replace the caller's object.
        /// </summary>
        void AbortUncommittedTask(ref BrimerelFisher.Foundation.Auditing.IPCRemotableObjects.CommitChange parameterCommitChange);

        void AddCFRRecordInterfaceObject(
                   ref CFRRecordObj  recordInterfaceObject);

        /// <summary>
        /// The return value reports whether the instance and process pair was added.
        /// </summary>
        bool AddClientProcessToken(string instanceName, long processID);

        void AddJournalFileTrackingRecord(BrimerelFisher.Foundation.Auditing.CFRDBResources.DBFileTrackingRecord parameterFileTracking, string parameterJournalServiceName);

        /// <summary>
        /// Returns a string rather than throwing; the other string-returning calls describe the
        /// result as the last reported OleDb error.
        /// </summary>
        string AddNewRecord(ref DataSet parameterRecordSet, string parameterTableName);

        /// <summary>
        /// Queued changes are read back one at a time through CommitChangeQueuePopFront.
        /// </summary>
        void AddToCommitChangeQueue(BrimerelFisher.Foundation.Auditing.IPCRemotableObjects.CommitChange changes);

        void AddToTaskQueue(BrimerelFisher.Foundation.Auditing.IPCRemotableObjects.CFRRecordTask recordSets);

        /// <summary>
        /// We are adding this method so that the write of this value .
        /// into the array list occurs in a thread-safe manner.
        /// </summary>
        void AddValueToArrayInterfaces(object obj);

        /// <summary>
        /// We are adding this method so that the write of this value .
        /// into the array list occurs in a thread-safe manner.
        /// </summary>
        void AddValueToProcessTokenQueue(object obj);

        /// <summary>
        /// Exposes the shared list itself. Writers are expected to go through
        /// AddValueToArrayInterfaces so that writes stay thread-safe.
        /// </summary>
        ArrayList ArrayInterfaces { get; }

        /// <summary>
        /// Returns a shared list, so callers must follow the same thread-safety rules as the other
        /// shared queues.
        /// </summary>
        ArrayList AuditTaskQueue { get; }

        OleDbConnection BackupConnection { get; }

        /// <summary>
        /// The check for the backup connection that sits beside the ConnectionOk pair used for the
        /// main connection.
        /// </summary>
        bool BackupConnectionOk();
        /// <summary>
        /// The drive is given as a single character, not as a path.
        /// </summary>
        void CheckIfNewJournalNeeded(char chDrive);

        /// <summary>
        /// The setter replaces the whole queue, so changes queued in the old instance are no longer
        /// reachable through this property.
        /// </summary>
        Queue CommitChangeQueue { get; set; }

        /// <summary>
        /// Returns false when nothing was popped. In that case the reference argument should not be
        /// relied on.
        /// </summary>
        bool CommitChangeQueuePopFront(ref BrimerelFisher.Foundation.Auditing.IPCRemotableObjects.CommitChange commitChange);

        /// <summary>
        /// Set the status of the DB connection, true means sucessful connection, false means failed connection.
        /// </summary>
        /// <param name="ok"></param>
        void ConnectionOk(bool ok);
        
        /// <summary>
        /// Test is the DB Coonection is OK.
        /// </summary>
        /// <returns>True if the connection is OK.</returns>
        bool ConnectionOk();

        void ConnectToBackupDatabase();

        /// <summary>
        /// Reports success as a bool, and may replace the caller's connection through the
        /// reference.
        /// </summary>
        bool ConnectToXcalLocalDatabase(ref OleDbConnection parameterConnection, string parameterCon);

        bool CreateClientToken(ref string parameterInstanceName, long dwProcessId);

        /// <summary>
        /// Returns a string and may replace both the connection and the file name through their
        /// references.
        /// </summary>
        string CreateXcalLocalDBConnection(ref OleDbConnection con, ref string parameterDatabaseFileName);

        CFRDBSource DatabaseSource { get; set; }

        void DatabaseThreadProc();

        /// <summary>
        /// Returns a string in the same way as the other record-writing calls.
        /// </summary>
        string DeleteUncommittedRecords(ref DataSet parameterRecordSet, Enums.DBServiceTableType enumeratorServiceTableType);

        /// <summary>
        /// All three names are passed by reference, so the implementation may rewrite them.
        /// </summary>
        void DuplicateUncommittedTasksForNewWorkbook(ref string parameterInstanceName, ref string parameterOldDatabaseSource, ref string parameterNewDatabaseSource);

        void ExecuteMessageLoop();

        /// <summary>
        /// Returns one page of results. startIndex and pageSize choose the page and tableName names
        /// the result table in the DataSet.
        /// </summary>
        string ExecuteQuerySQL(ref string parameterSql, ref DataSet parameterRecordSet, ref CFRDBSource parameterDatabaseSource, int startIndex, int pageSize, string tableName);
        
        /// <summary>
        /// Selects the database by its type rather than by a CFRDBSource.
        /// </summary>
        string ExecuteQuerySQL(ref string sql, ref DataSet parameterRecordSet, BrimerelFisher.Foundation.Auditing.IPCRemotableObjects.Enums.DatabaseType enumeratorDatabaseType, int startIndex, int pageSize, string tableName);                                              
        /// <summary>
        /// This versions of ExecuteQuerySql uses the parameterDatabaseSource to determine
        /// the database of interest and returns one page of the results.
        /// </summary>
        /// <param name="sql">SQL statement used with database.</param>
        /// <param name="parameterRecordSet">Holds the results of the SQL statement.</param>
        /// <param name="enumeratorDatabaseType">Database type: backup, local, or workbook.</param>
        /// <returns>A string holding the LAST reported .NET Framework OleDbErrorCollection.</returns>
        string ExecuteQuerySQL(ref string sql, ref DataSet parameterRecordSet, BrimerelFisher.Foundation.Auditing.IPCRemotableObjects.Enums.DatabaseType enumeratorDatabaseType, ref CFRDBSource parameterDatabaseSource, int startPosition, int pageSize, string tableName);
        
        /// <summary>
        /// The unpaged form, which selects the database by type only.
        /// </summary>
        string ExecuteQuerySQL(ref string sql, ref DataSet parameterRecordSet, BrimerelFisher.Foundation.Auditing.IPCRemotableObjects.Enums.DatabaseType enumeratorDatabaseType);                                              
        /// <summary>
        /// This versions of ExecuteQuerySql uses the parameterDatabaseSource to determine
        /// the type of database to search.
        /// </summary>
        /// <param name="sql">SQL statement used with database.</param>
        /// <param name="parameterRecordSet">Holds the results of the SQL statement.</param>
        /// <param name="enumeratorDatabaseType">Database type: backup, local, or workbook.</param>
        /// <returns>A string holding the LAST reported .NET Framework OleDbErrorCollection.</returns>
        string ExecuteQuerySQL(ref string sql, ref DataSet parameterRecordSet, BrimerelFisher.Foundation.Auditing.IPCRemotableObjects.Enums.DatabaseType enumeratorDatabaseType, ref CFRDBSource parameterDatabaseSource);
        /// <summary>
        /// Selects the database only from the given source.
        /// </summary>
        string ExecuteQuerySQL(ref string parameterSql, ref DataSet parameterRecordSet, ref CFRDBSource parameterDatabaseSource);

        /// <summary>
        /// Builds an error message from a COM exception. Both arguments are passed by reference.
        /// </summary>
        string ExtractErrorMsg(ref DataSet recordSet, ref COMException error);

        bool SetServiceWorkEvent(BrimerelFisher.Foundation.Auditing.IPCRemotableObjects.Enums.WorkEvent parameterWorkEvent);

        /// <summary>
        /// Returns an int status rather than an error string.
        /// </summary>
        int FindOrCreateXcaliburWorkbookDB(ref string parameterDatabaseSource, long dwClientProcessId);

        /// <summary>
        /// Returns an IntPtr, so the caller must be ready for no token being found for the
        /// instance.
        /// </summary>
        System.IntPtr FindProcessToken(ref string parameterInstanceName);

        void FindTask(string session);

        /// <summary>
        /// The reference list collects the application's labels as well as returning the id.
        /// </summary>
        long GetApplicationId(ref string parameterAppName, ref OleDbConnection parameterCon, ref ArrayList parameterApplicationLabel);

        long GetComputerId(ref string parameterReferenceComputerName, ref OleDbConnection rpCon);

        long GetDataSetId(ref string dataSetName, ref OleDbConnection rpCon);

        string GetDBApplicationLabels(ref string parameterAppName, ref string[] ppSLabels, ref string parameterDatabaseSource);

        /// <summary>
        /// This method returns the application names and their associated database IDs that
        /// appear in the database identified by the parameterDatabaseSource directive.
        /// </summary>
        string GetDBApplicationNames(ref string[] ppSNames, ref long[] ppId, ref long parameterNumberOfNames, ref string parameterDatabaseSource);

        /// <summary>
        /// This method returns the computer names and their associated database IDs that
        /// appear in the database identified by the parameterDatabaseSource directive.
        /// </summary>
        string GetDBComputerNames(ref string[] ppSNames, ref long[] ppId, ref long parameterNumberNames, ref string parameterDatabaseSource);

        /// <summary>
        /// This method returns the data set names and their associated database IDs that
        /// appear in the database identified by the databaseSource directive.
        /// </summary>
        string GetDBDataSetNames(ref string[] ppSNames, ref long[] ppId, ref long parameterNumberOfNames, ref string databaseSource);

        /// <summary>
        /// This method returns the file names, their paths and their associated database IDs that
        /// appear in the database identified by the parameterDatabaseSource directive.
        /// </summary>
        string GetDBFileNames(ref ArrayList ppSNames, ref ArrayList ppsPath, ref ArrayList ppId, ref long parameterNumberOfNames, ref string parameterDatabaseSource);

        /// <summary>
        /// The requested number of records sets how many entries may be placed in the collection.
        /// </summary>
        string GetDBLatestFileRecord(ref string parameterFilePath, ref string parameterFileName, ref DBFileTrackingCollection fileTrackRecordArray, long parameterNumberOfRecordsRequested);

        DBProvider GetDBProvider { get; }

        CFRDBSource GetDBSource { get; }

        /// <summary>
        /// This method returns the user names and their associated database IDs that
        /// appear in the database identified by the parameterDatabaseSource directive.
        /// </summary>
        string GetDBUserNames(ref string[] ppSNames, ref string[] ppSFullNames, ref long[] ppId, ref long parameterNumberOfNames, ref string parameterDatabaseSource);

        string GetExistingQuanRecords(string fileName, ref DataSet parameterRecordSet, Enums.DBServiceTableType tableType);

        /// <summary>
        /// isNewFile separates lookup of an existing file from creation of a new one. The id
        /// arguments are passed by reference.
        /// </summary>
        long GetFileId(ref OleDbConnection parameterCon, string parameterFileName, string parameterPath, ref DateTime parameterDateTime, ref long parameterComputerId, ref long parameterUserId, ref long parameterApplicationId, ref long parameterDataSetId, string parameterFileReferenceNumber, bool parameterIsNewFile);

        OleDbConnection GetGlobalDBConnection { get; }

        long GetInstId(ref string parameterInstName, ref OleDbConnection rpCon);

        /// <summary>
        /// The long result goes with the paths gathered into the reference list.
        /// </summary>
        long GetPathList(string computerName, ref List<string> uniquePathList);

        long GetUserId(ref string parameterUserName, ref string parameterFullName, ref OleDbConnection parameterConnection);

        bool IsAccessDB();
        
        bool IsConfigured();
        
        bool IsOracleDB();

        /// <summary>
        /// Overload taking a file reference number; it gives back the file id through a reference.
        /// </summary>
        string IsXcaliburFile(ref long fileReferenceNumber, long computerId, ref string fileName, ref string filePath, ref long fileId);

        /// <summary>
        /// Overload that answers yes or no through parameterYesNo.
        /// </summary>
        string IsXcaliburFile(long parameterComputerId, ref string parameterFileName, ref string parameterFilePath, ref bool parameterYesNo);

        bool IsXcalLocalDatabase(ref string parameterDatabaseSource);
        
        /// <summary>
        /// The second argument is passed as an object and is not typed further by this interface.
        /// </summary>
        void LogMessage(string msg, object underscoreThis);

        /// <summary>
        /// Has a setter, so callers can overwrite or clear the last error.
        /// </summary>
        string LatestError { get; set; }
        
        MessageLoop MsgLoop { get; set; }
        
        /// <summary>
        /// The paged form. performLifeTest asks the implementation to test the connection before
        /// use.
        /// </summary>
        string OpenDatabase(ref string sql, ref DataSet parameterRecordSet, ref OleDbConnection parameterCon, bool parameterPerformLifeTest, int startIndex, int endIndex, string tableName);
        
        string OpenDatabase(ref string sql, ref DataSet parameterRecordSet, ref OleDbConnection parameterCon, bool parameterPerformLifeTest);
       
        string OracleProvider { get; set; }
        
        int ProcessID { get; set; }
        
        string Owner { get; set; }
        
        /// <summary>
        /// Checks that the database connection is still alive.
        /// </summary>
        void PerformingLifeConnectionTest();
        
        void ProcessCommitTask(ref BrimerelFisher.Foundation.Auditing.IPCRemotableObjects.CommitChange parameterCommitChange);
        
        /// <summary>
        /// Shared list; writes go through AddValueToProcessTokenQueue.
        /// </summary>
        ArrayList ProcessTokenQueue { get; }
        
        bool QueryWorkbookTaskStatus(ref string parameterDatabaseSource);
        
        void RemoveChgJournalFromList(ChgJournal parameterChangeJournal);
        
        void RemoveClientToken();
        
        void RemoveRecordInterfaceObject(string parameterInstance);
        
        bool ServiceStopped();
       
        /// <summary>
        /// Replaces the whole list rather than adding to it, unlike AddValueToArrayInterfaces.
        /// </summary>
        void SetArrayInterfaces(ArrayList item);

        /// <summary>
        /// Replaces the whole list, unlike AddValueToProcessTokenQueue, which adds one value.
        /// </summary>
        void SetProcessTokenQueue(ArrayList item);

        /// <summary>
        /// Set the user name that appears in the user name field of the Custom Journaling dialog box.
        /// </summary>
        /// <param name="parameterUserName">The user name to use in the user name field of the Custom Journaling dialog box.</param>
        void SetUserName(string parameterUserName);
        
        void StartChangeJournal();

        void StartRun();
       
        void StopAllChangeJournalActivities();

        void StopServiceThread();

        void TestProtectedMethods(System.Collections.Hashtable ht);

        /// <summary>
        /// Has the event-handler signature used by the message-loop thread.
        /// </summary>
        void ThreadClosingProc(object sender, MessagePacket msg);

        void ThreadMessageProc(object sender, MessagePacket msg);

        void ThreadStartedProc(object sender, MessagePacket msg);

        /// <summary>
        /// deleted marks a removal rather than a rename or move; tracking records are returned in
        /// the collection.
        /// </summary>
        string UpdateDirectoryChanges(bool deleted, ref string oldFolderParent, ref string oldFolderName, ref string newFolderParent, ref string newFolderName, ref DBFileTrackingCollection fileTrackRecordArray);

        /// <summary>
        /// Update the records in the File_Tracking_Log table.
        /// </summary>
        /// <param name="SourceFilePath">Original source file folder path (full).</param>
        /// <param name="SourceFileName">Original file name (without path).</param>
        /// <param name="DestinationFullPath">Destination file folder path (full).</param>
        void UpdateFileStatusforFileTrackingTable(string SourceFilePath, string SourceFileName, string DestinationFullPath);
        
        /// <summary>
        /// Returns an error string; the source is passed by reference.
        /// </summary>
        string VerifyDatabaseIsValid(ref CFRDBSource databaseSource);
        
        /// <summary>
        /// The count records how many records the logged event covered.
        /// </summary>
        bool WriteServiceLog(Enums.ServiceEvent events, ref string parameterInstanceName, Enums.DBServiceTableType enumeratorServiceTableType, long parameterNumberOfRecords);
       
        void WriteToFile(string parameterMessage, object underscoreThis);
        /// <summary>
        /// Returns an error string, with the target table chosen by the service table type.
        /// </summary>
        string WriteUncommittedRecords(ref DataSet parameterRecordSet, Enums.DBServiceTableType enumeratorServiceTableType);

        /// <summary>
        /// An alternative entry point with the same signature as WriteUncommittedRecords.
        /// </summary>
        string WriteUncommittedRecordsEx(ref DataSet parameterRecordSet, Enums.DBServiceTableType enumeratorServiceTableType);
    }
    #endregion Interface IServiceManager
}
