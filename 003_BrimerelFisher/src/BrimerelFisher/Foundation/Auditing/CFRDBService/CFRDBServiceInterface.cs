using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using BrimerelFisher.Foundation.Auditing.RemoteObjectLayer;
using BrimerelFisher.Foundation.Auditing.CFRDBResources;
using BrimerelFisher.Foundation.Auditing.CFRUtil;
using BrimerelFisher.Foundation.Data;
using System.Runtime.InteropServices;
using BrimerelFisher.Foundation.Auditing.CommonUtil;
using System.Data;

namespace BrimerelFisher.Foundation.Auditing.CFRDBService
{
    /// <summary>
    /// Dual interface, so COM clients bind both by DispId and by vtable slot. The vtable follows
    /// declaration order, so inserting, removing or reordering members breaks early-bound clients
    /// even when every DispId is kept. The Guid is the published identity of this contract, so any
    /// incompatible change needs a new Guid rather than an edit in place. Each C# long here is a
    /// 64-bit COM integer, not a 32-bit VB Long.
    /// </summary>
    [ComVisible(true),
    Guid("074FFEF1-7FEF-4201-88DC-6754A3592100"),
    InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Interoperability", "CA1406:AvoidInt64ArgumentsForCharacterWidthTypes",
        Justification = "Type may not change; leave as-is to avoid complications.")]
    public interface ICFRRecords
    {
        #region ICFRRecords Members

        /// <summary>
        /// Registers the application.
        /// </summary>
        /// <param name="parameterApplicationName">Name of the parameter application.</param>
        /// <param name="objLabels">The obj labels.</param>
        /// <returns></returns>
        [DispId(1)]
        int RegisterAppSession(
            string parameterComputerName,
            string parameterUserName,
            string parameterFullName,
            string parameterApplicationName,
            ref object objLabels);

        /// <summary>
        /// Adds the history.
        /// </summary>
        /// <returns></returns>
        [DispId(2)]
        int AddHistoryRecords(
            ref object objRecords,
            long length);

        /// <summary>
        /// Adds the event.
        /// </summary>
        /// <returns></returns>
        [DispId(3)]
        int AddEventRecords(
            ref object objRecords,
            long length);

        /// <summary>
        /// Adds the file tracking.
        /// </summary>
        /// <returns></returns>
        [DispId(4)]
        int AddFileTrackingRecord(
            ref object objRecords);

        /// <summary>
        /// Commits the history.
        /// </summary>
        /// <param name="parameterFileName">Name of the parameter file.</param>
        /// <param name="parameterFilePath">The parameter file path.</param>
        /// <returns></returns>
        [DispId(5)]
        int CommitHistory(
            string parameterFileName,
            string parameterFilePath);

        /// <summary>
        /// Commits the event.
        /// </summary>
        /// <returns></returns>
        [DispId(6)]
        int CommitEvent();

        /// <summary>
        /// Commits the file tracking.
        /// </summary>
        /// <returns></returns>
        [DispId(7)]
        int CommitFileTracking();

        /// <summary>
        /// Commits all.
        /// </summary>
        /// <param name="parameterFileName">Name of the parameter file.</param>
        /// <param name="parameterFilePath">The parameter file path.</param>
        /// <returns></returns>
        [DispId(8)]
        int CommitAll(
            string parameterFileName,
            string parameterFilePath);

        /// <summary>
        /// Gets the DB computer names.
        /// </summary>
        /// <param name="objDBComputerNames">The obj DB computer names.</param>
        /// <param name="namesLength">Length of the names.</param>
        /// <returns></returns>
        [DispId(9)]
        int GetDBComputerNames(
            ref object objDBComputerNames,
            ref long namesLength);

        /// <summary>
        /// Gets the DB user names.
        /// </summary>
        /// <param name="objDBUserNames">The obj DB user names.</param>
        /// <param name="namesLength">Length of the names.</param>
        /// <returns></returns>
        [DispId(10)]
        int GetDBUserNames(
            ref object objDBUserNames,
            ref long namesLength);

        /// <summary>
        /// Gets the DB application names.
        /// </summary>
        /// <param name="objDBApplicationNames">The obj DB application names.</param>
        /// <param name="namesLength">Length of the names.</param>
        /// <returns></returns>
        [DispId(11)]
        int GetDBApplicationNames(
            ref object objDBApplicationNames,
            ref long namesLength);

        /// <summary>
        /// Gets the name of the instance.
        /// </summary>
        /// <param name="objInstanceName">Name of the obj instance.</param>
        /// <returns></returns>
        [DispId(12)]
        int GetInstanceName(
            ref object objInstanceName);

        /// <summary>
        /// Queries the history table.
        /// </summary>
        /// <param name="maxRecords">The max records.</param>
        /// <param name="objStringCondition">The obj string condition.</param>
        /// <param name="objDateTimeCondition">The obj date time condition.</param>
        /// <param name="objResults">The obj results.</param>
        /// <param name="recordsEffected">The records effected.</param>
        /// <returns></returns>
        [DispId(13)]
        int QueryHistoryTable(
            long maxRecords,
            ref object objStringCondition,
            ref object objSortCondition,
            ref object objDateTimeCondition,
            ref object objResults,
            ref long recordsEffected,
            ref string parameterSql);

        /// <summary>
        /// Queries the event table.
        /// </summary>
        /// <param name="maxRecords">The max records.</param>
        /// <param name="objStringCondition">The obj string condition.</param>
        /// <param name="objDateTimeCondition">The obj date time condition.</param>
        /// <param name="objResults">The obj results.</param>
        /// <param name="recordsEffected">The records effected.</param>
        /// <returns></returns>
        [DispId(14)]
        int QueryEventTable(
            long maxRecords,
            ref object objStringCondition,
            ref object objSortCondition,
            ref object objDateTimeCondition,
            ref object objResults,
            ref long recordsEffected,
            ref string parameterSql);

        /// <summary>
        /// Queries the file tracking table.
        /// </summary>
        /// <param name="maxRecords">The max records.</param>
        /// <param name="objStringCondition">The obj string condition.</param>
        /// <param name="objDateTimeCondition">The obj date time condition.</param>
        /// <param name="objResults">The obj results.</param>
        /// <param name="recordsEffected">The records effected.</param>
        /// <returns></returns>
        [DispId(15)]
        int QueryFileTrackingTable(
            long maxRecords,
            ref object objStringCondition,
            ref object objSortCondition,
            ref object objDateTimeCondition,
            ref object objResults,
            ref long recordsEffected,
            ref string parameterSql);

        /// <summary>
        /// Queries all tables.
        /// </summary>
        /// <param name="maxRecords">The max records.</param>
        /// <param name="objAllConditions">All conditions.</param>
        /// <param name="objDateTime">The obj date time.</param>
        /// <param name="objResults">The obj results.</param>
        /// <param name="recordsEffected">The records effected.</param>
        /// <returns></returns>
        [DispId(16)]
        int QueryAllTables(
            long maxRecords,
            ref object objAllConditions,
            ref object objDateTime,
            ref object objSortCondition,
            ref object objResults,
            ref long recordsEffected);

        /// <summary>
        /// Gets the DB application labels.
        /// </summary>
        /// <param name="parameterAppName">Name of the parameter app.</param>
        /// <param name="objDBLabels">The obj DB labels.</param>
        /// <returns></returns>
        [DispId(17)]
        int GetDBApplicationLabels(
            string parameterAppName,
            ref object objDBLabels);

        /// <summary>
        /// Gets the DB data set names.
        /// </summary>
        /// <param name="maxDataSetCount">The max data set count.</param>
        /// <param name="objDBDataSetNames">The obj DB data set names.</param>
        /// <returns></returns>
        [DispId(18)]
        int GetDBDataSetNames(
            ref long maxDataSetCount,
            ref object objDBDataSetNames);

        /// <summary>
        /// Gets the last DB service error.
        /// </summary>
        /// <param name="parameterError">The parameter error.</param>
        /// <returns></returns>
        [DispId(19)]
        int GetLastDBServiceError(ref String parameterError);

        /// <summary>
        /// Discards the history.
        /// </summary>
        /// <returns></returns>
        [DispId(20)]
        int DiscardHistory();

        /// <summary>
        /// Discards the event.
        /// </summary>
        /// <returns></returns>
        [DispId(21)]
        int DiscardEvent();

        /// <summary>
        /// Discards the file tracking.
        /// </summary>
        /// <returns></returns>
        [DispId(22)]
        int DiscardFileTracking();

        /// <summary>
        /// Discards all.
        /// </summary>
        /// <returns></returns>
        [DispId(23)]
        int DiscardAll();

        /// <summary>
        /// Calculates the file CRC.
        /// </summary>
        /// <param name="parameterFileName">Name of the parameter file.</param>
        /// <returns></returns>
        [DispId(24)]
        int CalculateFileCRC(string parameterFileName, ref long crcValue);

        /// <summary>
        /// Gets the file CRC.
        /// </summary>
        /// <param name="parameterFileName">Name of the parameter file.</param>
        /// <returns></returns>
        [DispId(25)]
        int GetFileCRC(
            string parameterFileName,
            ref long crcValue);

        /// <summary>
        /// Adds the name of the data set.
        /// </summary>
        /// <param name="parameterDataSetName">Name of the parameter data set.</param>
        /// <returns></returns>
        [DispId(26)]
        int AddDataSetName(string parameterDataSetName);

        /// <summary>
        /// Queries the uncommitted history table.
        /// </summary>
        /// <param name="maxRecords">The max records.</param>
        /// <param name="objStringCondition">The obj string condition.</param>
        /// <param name="objDateTimeCondition">The obj date time condition.</param>
        /// <param name="objResults">The obj results.</param>
        /// <param name="recordsEffected">The records effected.</param>
        /// <returns></returns>
        [DispId(27)]
        int QueryUncommittedHistoryTable(
            long maxRecords,
            ref object objStringCondition,
            ref object objSortCondition,
            ref object objDateTimeCondition,
            ref object objResults,
            ref long recordsEffected,
            ref string parameterSql);

        /// <summary>
        /// Queries the uncommitted event table.
        /// </summary>
        /// <param name="maxRecords">The max records.</param>
        /// <param name="objStringCondition">The obj string condition.</param>
        /// <param name="objDateTimeCondition">The obj date time condition.</param>
        /// <param name="objResults">The obj results.</param>
        /// <param name="recordsEffected">The records effected.</param>
        /// <returns></returns>
        [DispId(28)]
        int QueryUncommittedEventTable(
            long maxRecords,
            ref object objStringCondition,
            ref object objSortCondition,
            ref object objDateTimeCondition,
            ref object objResults,
            ref long recordsEffected,
            ref string parameterSql);

        /// <summary>
        /// Queries the uncommitted file tracking table.
        /// </summary>
        /// <param name="maxRecords">The max records.</param>
        /// <param name="objStringCondition">The obj string condition.</param>
        /// <param name="objDateTimeCondition">The obj date time condition.</param>
        /// <param name="objResults">The obj results.</param>
        /// <param name="recordsEffected">The records effected.</param>
        /// <returns></returns>
        [DispId(29)]
        int QueryUncommittedFileTrackingTable(
            long maxRecords,
            ref object objStringCondition,
            ref object objSortCondition,
            ref object objDateTimeCondition,
            ref object objResults,
            ref long recordsEffected,
            ref string parameterSql);

        /// <summary>
        /// Queries the uncommitted all table.
        /// </summary>
        /// <param name="maxRecords">The max records.</param>
        /// <param name="objAllConditions">All conditions.</param>
        /// <param name="objResults">The obj results.</param>
        /// <param name="recordsEffected">The records effected.</param>
        /// <returns></returns>
        [DispId(30)]
        int QueryUncommittedAllTable(
            long maxRecords,
            ref object objAllConditions,
            ref object objDateTime,
            ref object objSortCondition,
            ref object objResults,
            ref long recordsEffected);

        /// <summary>
        /// Returns in objResult the most recent file-tracking record for the given file name and
        /// path, and its row count in recordsEffected. DispId 70 is the string-based form of this
        /// lookup.
        /// </summary>
        [DispId(31)]
        int GetDBLatestFileRecord(
            string parameterFileName,
            string parameterPath,
            ref object objResult,
            ref long recordsEffected);

        /// <summary>
        /// Unlike the other query members, the three conditions are passed by value and
        /// recordsEffected is not a ref parameter. A caller therefore gets only objResults back
        /// from this call.
        /// </summary>
        [DispId(32)]
        int GetFileNamePathFromFileTrackingTable(
            long maxRecords,
            object objStringCondition,
            object objSortCondition,
            object objDateTimeCondition,
            ref object objResults,
            long recordsEffected);

        /// <summary>
        /// Takes its record as a VARIANT by reference, in the same way as the other record-adding
        /// members before DispId 55.
        /// </summary>
        [DispId(33)]
        int LogSystemEvent(ref object objRecords);

        /// <summary>
        /// This function reinitializes the DB.  Additionally, it also sets the database source also (should be called from
        /// a single instance DLL).
        /// </summary>
        /// <param name="enumDBProvider">This enumerator.  We are currently supporting SQL Server, MS Access, DB2, Oracle, Sybase</param>
        /// <param name="parameterDataSource">
        /// For SQL Server, we will accept one of the following connection strings, separated by comma
        /// 1) Direct Data Source String
        /// 2) ODBC or UDL Connection string
        /// If the user chose MS Access, we will accept one following 2 different strings
        /// 1) Data Store string (C:\DT\abc.mdb)
        /// 2) ODBC
        /// If the user chose DB2, we will accept the ODBC connection string
        /// if the user chose Oracle, it can be either an ODBC or Data Source (native) connection string.
        /// if the user chose Sybase, it can be either a ODBC or Data Store (native) connection string.
        /// </param>
        /// <param name="parameterUserName">The parameter used for logging into the DB.</param>
        /// <param name="parameterPassword">The parameter used for logging into the DB.</param>
        /// <returns></returns>
        [DispId(34)]
        int SetDBSource(
            long enumDBProvider,
            String parameterDataSource,
            String parameterUserName,
            String parameterPassword);

        /// <summary>
        /// This function queries the CFR of which database it is using currently.
        /// </summary>
        /// <param name="parameterActiveDatabase">The Database we are using it</param>
        /// <returns></returns>
        [DispId(35)]
        int GetActiveDatabase(ref String parameterActiveDatabase);

        /// <summary>
        /// This function verifies the database is valid based on security permissions and table schema.  If the database is invalid
        /// an error message is populated in the parameter that is passed in.
        /// </summary>
        /// <param name="parameterErrorMsg">This is the error msg if it is an invalid database</param>
        /// <returns>
        /// Status of the operation.  Status as defined in the ENUM. Additionally this function logs an event to Windows Event viewer incase of error
        /// For a list of event ID's that are logged, refer to EventLogWriter.CS and entry.WIN32 in the INF file.
        /// </returns>
        [DispId(36)]
        int VerifyDatabaseIsValid(ref String parameterErrorMsg);

        /// <summary>
        /// Queries for paging ID's.
        /// </summary>
        /// <param name="maxRecords">This query functionality is only used for paging, so specifying a value that is 10 or 
        /// a multiple of 10 (20, 30, etc for audit trail paging) is the goal here.  
        /// 0 will return 10</param>
        /// <param name="objStringCondition">The string condition.</param>
        /// <param name="objSortCondition">The sort condition.</param>
        /// <param name="objDateTimeCondition">The date time condition.</param>
        /// <param name="objResults">The results.</param>
        /// <param name="recordsEffected">The records effected.</param>
        /// <param name="parameterSql">The parameter sql.</param>
        /// <returns></returns>
        [DispId(37)]
        int QueryForPagingIDs(
            ref long maxRecords,
            ref Object objStringCondition,
            ref object objSortCondition,
            ref object objDateTimeCondition,
            ref Object objResults,
            ref long recordsEffected,
            ref String parameterSql);

        /// <summary>
        /// Takes no arguments, so its only output is the status code it returns. Callers should
        /// check that code rather than treat every nonzero value as true.
        /// </summary>
        [DispId(38)]
        int IsDatabaseConfigured();

        /// <summary>
        /// newDBFileCreated is an output flag set by the service, not an input. Callers that need
        /// to tell a new local file from an existing one should read it after the call.
        /// </summary>
        [DispId(39)]
        int SetLocalDBFile(
            String parameterLocalDBFileName,
            ref int newDBFileCreated);

        /// <summary>
        /// Pairs with SetLocalDBFile (DispId 39) and GetLocalDBFile (DispId 45), which together
        /// manage the local workbook database file.
        /// </summary>
        [DispId(40)]
        int RemoveLocalDBFile();

        /// <summary>
        /// Returns the workbook file-tracking records as a VARIANT. DispId 76 returns the same kind
        /// of result as a string.
        /// </summary>
        [DispId(41)]
        int GetWorkbookFileTrackRecords(ref Object objResults);

        /// <summary>
        /// Takes the records to delete as a VARIANT. DispId 69 is the string-based counterpart.
        /// </summary>
        [DispId(42)]
        int DeleteWorkbookFileTrackingRecords(ref object objRecords);

        /// <summary>
        /// Extends CalculateFileCRC (DispId 24) with a third output, parameterFileRef. It is a
        /// separate member rather than a change to the existing one, so that callers bound to
        /// DispId 24 keep working.
        /// </summary>
        [DispId(43)]
        int CalculateFileCRC2(
            String parameterFileName,
            ref long crcValue,
            ref String parameterFileRef);

        /// <summary>
        /// Takes a VARIANT of records. DispId 68 is the string-based counterpart.
        /// </summary>
        [DispId(44)]
        int AddFileTrackingRecordRelativePath(ref Object objRecords);

        /// <summary>
        /// parameterDBFile is written by the service. Pass a string by reference so the result can
        /// be read back.
        /// </summary>
        [DispId(45)]
        int GetLocalDBFile(
            ref string parameterDBFile);

        /// <summary>
        /// parameterCallerId identifies the task whose status is wanted. The status is returned
        /// through the ref int, separately from the method's own return code.
        /// </summary>
        [DispId(46)]
        int GetTaskStatus(string parameterCallerId, ref int status);

        /// <summary>
        /// This method will convert records from all history tables in Access 
        /// that contain extension in its name into the database.
        /// </summary>
        /// <param name="parameterTaskId">Id of the calling task.</param>
        /// <returns>0 if it is successful in finding records to convert; otherwise return
        /// 1 if this is the second time this method is called.  Method only converts history
        /// records one time to chance of duplicate records.</returns>
        [DispId(47)]
        int ConvertExistingHistoryRecords(
            string parameterTaskId);

        /// <summary>
        /// This method will convert records from all event tables in Access 
        /// that contain extension in its name into the database.
        /// </summary>
        /// <param name="parameterTaskId">Id of the calling task.</param>
        /// <returns>0 if it is successful in finding records to convert; otherwise return
        /// 1 if this is the second time this method is called.  Method only converts history
        /// records one time to chance of duplicate records.</returns>
        [DispId(48)]
        int ConvertExistingEventRecords(
            string parameterTaskId);

        /// <summary>
        /// This method will convert records from all file tracking tables in Access 
        /// that contain extension in its name into the database.
        /// </summary>
        /// <param name="parameterTaskId">Id of the calling task.</param>
        /// <returns>0 if it is successful in finding records to convert; otherwise return
        /// 1 if this is the second time this method is called.  Method only converts history
        /// records one time to chance of duplicate records.</returns>
        [DispId(49)]
        int ConvertExistingFTRecords(
            string parameterTaskId);

        /// <summary>
        /// Has the same parameter shape as RegisterAppSession (DispId 1) but its own DispId, so the
        /// two registrations stay distinct to late-bound callers. objLabels is exchanged by
        /// reference as a VARIANT.
        /// </summary>
        [DispId(50)]
        int RegisterWorkbookSession(string parameterComputerName,
            string parameterUserName,
            string parameterFullName,
            string parameterAppName,
            ref object objLabels);

        /// <summary>
        /// Gives the service the client's process id. The value is a 32-bit int, unlike the many
        /// 64-bit long parameters in this interface.
        /// </summary>
        [DispId(51)]
        int SetClientProcessId(int processId);

        /// <summary>
        /// parameterOldDBSource names the source the records are taken from. The target is the
        /// current workbook database.
        /// </summary>
        [DispId(52)]
        int DuplicateUncommittedRecordsForNewWorkbook(String parameterOldDBSource);

        /// <summary>
        /// The copy goes from parameterOldDBSource into the current workbook. Keep this distinct
        /// from DispId 54, which copies event records.
        /// </summary>
        [DispId(53)]
        int CopyHistoryRecordsToCurrentWorkbook(String parameterOldDBSource);

        /// <summary>
        /// Event-record counterpart of DispId 53, taking the same source argument.
        /// </summary>
        [DispId(54)]
        int CopyEventRecordsToCurrentWorkbook(String parameterOldDBSource);

        /// <summary>
        /// Members from here on overload earlier names but take plain strings instead of VARIANTs.
        /// COM has no overloading, so type-library export gives these overloads decorated names,
        /// and late-bound callers must reach them by these DispIds. Renaming or removing either
        /// overload can change the exported names that existing callers use.
        /// </summary>
        [DispId(55)]
        int AddFileTrackingRecord(String objRecords);

        /// <summary>
        /// arraySize is a 64-bit long. It is meant to describe the number of records encoded in
        /// objRecords, as length does for DispId 2.
        /// </summary>
        [DispId(56)]
        int AddHistoryRecords(String objRecords, long arraySize);

        [DispId(57)]
        int AddEventRecords(String objRecords, long arraySize);

        /// <summary>
        /// String counterpart of DispId 13. The conditions are passed in by value, and only the
        /// results, count and SQL come back by reference.
        /// </summary>
        [DispId(58)]
        int QueryHistoryTable(
            long maximumNumberOfRecords,
            String parameterCondition,
            String objSortCondition,
            String dateTimeCondition,
            ref Object objResults,
            ref long numberOfRecord,
            ref String parameterSql);

        [DispId(59)]
        int QueryEventTable(
            long maximumNumberOfRecords,
            String parameterCondition,
            String sortCondition,
            String dateTimeCondition,
            ref Object objResults,
            ref long numberOfRecord,
            ref String parameterSql);

        [DispId(60)]
        int QueryFileTrackingTable(
            long maximumNumberOfRecords,
            String parameterCondition,
            String sortCondition,
            String dateTimeCondition,
            ref Object objResults,
            ref long numberOfRecord,
            ref String parameterSql);

        /// <summary>
        /// The parameter order is conditions, then date/time, then sort. This differs from the
        /// single-table queries, which take sort before date/time. Callers must follow this order
        /// because the string arguments cannot be told apart by type.
        /// </summary>
        [DispId(61)]
        int QueryAllTables(
            long maximumNumberOfRecords,
            String parameterAllConditions,
            String dateTimeCondition,
            String sortCondition,
            ref object objResults,
            ref long numberOfRecord);

        [DispId(62)]
        int QueryUncommittedHistoryTable(
            long maximumNumberOfRecords,
            String parameterCondition,
            String sortCondition,
            String dateTimeCondition,
            ref object objResults,
            ref long numberOfRecord,
            ref String parameterSql);

        [DispId(63)]
        int QueryUncommittedEventTable(
            long maximumNumberOfRecords,
            String parameterCondition,
            String sortCondition,
            String dateTimeCondition,
            ref object objResults,
            ref long numberOfRecord,
            ref String parameterSql);

        [DispId(64)]
        int QueryUncommittedFileTrackingTable(
            long maximumNumberOfRecords,
            String parameterCondition,
            String sortCondition,
            String dateTimeCondition,
            ref object objResults,
            ref long numberOfRecord,
            ref String parameterSql);

        /// <summary>
        /// Follows the same conditions, date/time, sort order as DispId 61, not the single-table
        /// order.
        /// </summary>
        [DispId(65)]
        int QueryUncommittedAllTable(
            long maximumNumberOfRecords,
            String parameterAllConditions,
            String dateTimeCondition,
            String sortCondition,
            ref object objResults,
            ref long numberOfRecord);

        /// <summary>
        /// maximumNumberOfRecords stays by reference, as in DispId 37, so the service can report
        /// the page size it actually used.
        /// </summary>
        [DispId(66)]
        int QueryForPagingIDs(
            ref long maximumNumberOfRecords,
            String parameterCondition,
            String sortCondition,
            String dateTimeCondition,
            ref object objResults,
            ref long numberOfRecord,
            ref String parameterSql);

        /// <summary>
        /// As with DispId 32, numberOfRecord is passed by value, so no count is returned.
        /// </summary>
        [DispId(67)]
        int GetFileNamePathFromFileTrackingTable(
            long maximumNumberOfRecords,
            String parameterCondition,
            String sortCondition,
            String dateTimeCondition,
            ref object objResults,
            long numberOfRecord);

        [DispId(68)]
        int AddFileTrackingRecordRelativePath(String objRecords);

        [DispId(69)]
        int DeleteWorkbookFileTrackingRecords(String parameterRecords);

        [DispId(70)]
        int GetDBLatestFileRecordString(
            string parameterFileName,
            string parameterPath,
            ref object objResult,
            ref long numberOfRecord);

        /// <summary>
        /// This overload passes a .NET DataSet by reference rather than a VARIANT or string. It is
        /// therefore reachable only from a client that can handle a managed DataSet through
        /// interop.
        /// </summary>
        [DispId(71)]
        int GetFileCRC(string parameterPath, ref DataSet fileCrcDataSet);

        /// <summary>
        /// Has the same parameter shape as QueryAllTables (DispId 16), including the order
        /// conditions, date/time, sort, but its own DispId.
        /// </summary>
        [DispId(72)]
        int CleanUpBackupTables(
            long maximumNumberOfRecords,
            ref object objAllConditions,
            ref object objDateTime,
            ref object sortCondition,
            ref object objResults,
            ref long recordsEffected);

        /// <summary>
        /// Both this member and DispId 74 report through the ref bool flag. The int return value is
        /// a status code, not the answer to the question.
        /// </summary>
        [DispId(73)]
        int IsUsingAlternateDatabase(ref bool flag);

        [DispId(74)]
        int NotUsingAlternateDatabase(ref bool flag);

        /// <summary>
        /// Follows the string-plus-size shape of DispIds 56 and 57.
        /// </summary>
        [DispId(75)]
        int AddInstErrorRecords(String objRecords, long arraySize);

        /// <summary>
        /// String counterpart of DispId 41.
        /// </summary>
        [DispId(76)]
        int GetWorkbookFileTrackRecordString(ref String objResults);      

        #endregion
    }

    /// <summary>
    /// Event source interface. It is IDispatch-only, so sinks receive OnStatus solely by DispId 1,
    /// and its Guid is what connection points use to find it.
    /// </summary>
    [ComVisible(true),
    InterfaceType(ComInterfaceType.InterfaceIsIDispatch),
    Guid("25FD96C3-80F9-44E0-A74A-20B82C9DB8E3")]
    public interface IDBServiceEvent
    {
        /// <summary>
        /// Carries no arguments. A sink that needs details must query the service itself after the
        /// notification arrives.
        /// </summary>
        [DispId(1)]
        void OnStatus();
    }
}
