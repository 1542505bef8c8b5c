/*
 * Handles uncommitted audit records kept in a backup database, and looks up file CRCs, dataset
 * names and application labels through the service manager. The string-based overloads turn their
 * string conditions into object arrays with the Cast helpers, call the object-based overloads, and
 * turn the returned object arrays into delimited text. In that text each field is "name||value",
 * fields are separated by "!!", and each record ends with "~|~". The two backup-table methods do
 * database work only when _alternateDbSource is set or parameterNumberOfRecord is -1. Failures are
 * reported as CFRDBDeclarations codes, often with the message stored through LastError after
 * ClearLastError has reset it at the start of the call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using System.Security.Permissions;
using OleDbStandIn;
using System.IO;
using System.Threading;
using BrimerelFisher.Foundation.Auditing.IPCRemotableObjects.Enums;
using BrimerelFisher.Foundation.Auditing.CFRDBResources;

namespace BrimerelFisher.Foundation.Auditing.RemoteObjectLayer
{
    /// <summary>
    ///  CCFRRecords class.
    /// </summary>
    public partial class CCFRRecords
    {
        /// <summary>
        /// QueryUncommittedFileTrackingTable method is responsible for getting set demanded Uncommitted File
        /// Tracking records.
        /// </summary>
        /// <param name="maximumNumberOfRecords"></param>
        /// <param name="condition"></param>
        /// <param name="sortCondition"></param>
        /// <param name="dateTimeCondition"></param>
        /// <param name="objResults"></param>
        /// <param name="parameterNumberOfRecord"></param>
        /// <param name="parameterSqlString"></param>
        /// <returns></returns>
        public int QueryUncommittedFileTrackingTable(Int64 maximumNumberOfRecords,
            String condition, String sortCondition, String dateTimeCondition,
             ref object objResults, ref Int64 parameterNumberOfRecord, ref String parameterSqlString)
        {
            // Receives the status code from the object-based overload, which is returned unchanged
            // after the results are serialized.
            int retVal;

            // The filter, sort and date-time strings are turned into the boxed object forms that
            // the ref overload expects; the string format is set by the Cast helpers.
            object filterVar = CastDBFilterToObjectArray(condition);
            object sortVar = CastCSortArrayToObjectArray(sortCondition);
            object dateTimeVar = CastDateTimeConditionToObjectArray(dateTimeCondition);

            // One slot is preallocated for each record the caller allows; 0 gives an empty array,
            // and a negative count makes the array creation throw OverflowException.
            object[] resultObj = new object[maximumNumberOfRecords];

            // The array is boxed into an object variable so it can be passed by ref, and the
            // callee may replace it with another array.
            object resultVar = (resultObj);

            retVal = QueryUncommittedFileTrackingTable(maximumNumberOfRecords, ref filterVar, ref sortVar, ref dateTimeVar,
                ref resultVar, ref parameterNumberOfRecord, ref parameterSqlString);

            // Casts the possibly replaced value back; a null stays null and is serialized as an
            // empty string.
            resultObj = (object[])resultVar;

            // The caller gets a single delimited string in objResults, not the array.
            objResults = (CastUnCommittedFileTrackArrayToStringStreams(resultObj));
            return retVal;
        }

        /// <summary>
        /// CastUnCommittedFileTrackArrayToStringStreams method is responsible for typecasting the 
        /// UnCommittedfileRecords object array into string stream.
        /// </summary>
        /// <param name="objUncommittedFileTrackingRrcords"></param>
        /// <returns></returns>
        static String CastUnCommittedFileTrackArrayToStringStreams(object[] objUncommittedFileTrackingRrcords)
        {
            // The whole result is built in one buffer; a null array produces an empty string.
            StringBuilder allRecords = new StringBuilder();
            if (objUncommittedFileTrackingRrcords != null)
            {
                // Every slot is visited, including unfilled ones, so a three-slot array holding
                // one record gives that record's text followed by "~|~~|~".
                for (int i = 0; i < objUncommittedFileTrackingRrcords.Length; i++)
                {
                    StringBuilder tmpRecord = new StringBuilder();

                    // Each slot must hold an object[] or be null; any other type throws
                    // InvalidCastException here.
                    object[] fileTrack = (object[])objUncommittedFileTrackingRrcords[i];
                    // A null slot adds no fields but still gets the "~|~" terminator, so the
                    // number of terminators always equals the array length.
                    if (fileTrack != null)
                    {
                        // Fields are read by position 0 to 11, so every non-null record needs at
                        // least twelve items in this order, e.g. {5,"F",...} starts as
                        // "RecID||5!!Type||F!!".
                        tmpRecord.Append("RecID" + "||" + fileTrack[0] + "!!");
                        tmpRecord.Append("Type" + "||" + fileTrack[1] + "!!");
                        tmpRecord.Append("date_time" + "||" + fileTrack[2] + "!!");
                        tmpRecord.Append("computer_name" + "||" + fileTrack[3] + "!!");
                        tmpRecord.Append("user_name" + "||" + fileTrack[4] + "!!");
                        tmpRecord.Append("application_name" + "||" + fileTrack[5] + "!!");
                        tmpRecord.Append("dataset_name" + "||" + fileTrack[6] + "!!");
                        tmpRecord.Append("file_name" + "||" + fileTrack[7] + "!!");
                        tmpRecord.Append("path" + "||" + fileTrack[8] + "!!");
                        tmpRecord.Append("crc" + "||" + fileTrack[9] + "!!");
                        tmpRecord.Append("file_status" + "||" + fileTrack[10] + "!!");
                        // The last field has no "!!" after it because the record terminator
                        // follows directly.
                        tmpRecord.Append("comments" + "||" + fileTrack[11]);
                    }
                    // The terminator is appended even to an empty record so that the slot
                    // positions stay aligned for whoever splits the string.
                    allRecords.Append(tmpRecord.Append("~|~"));
                }
            }
            return allRecords.ToString();
        }
        /// <summary>
        /// CleanUpBackupTables method is responsible for cleaning up the ALT server tables.
        /// </summary>
        /// <param name="maximumNumberOfRecords"></param>
        /// <param name="objAllConditions"></param>
        /// <param name="objDateTime"></param>
        /// <param name="sortCondition"></param>
        /// <param name="objResults"></param>
        /// <param name="parameterNumberOfRecord"></param>
        /// <returns></returns>
        public int CleanUpBackupTables(Int64 maximumNumberOfRecords, ref object objAllConditions, ref object objDateTime,
             ref object sortCondition,
             ref object objResults, ref Int64 parameterNumberOfRecord)
        {
            // Every path below assigns this before the single return at the end.
            int returnVal;
            // errors holds the text from the service; an empty string means the call succeeded.
            string errors = string.Empty;
            // errorDetails is only passed by ref to BuildErrorString when an error message is
            // formatted.
            string errorDetails = string.Empty;

            // The last error is reset first, so a message left by an earlier call is not reported
            // for this one.
            ClearLastError();

            // These casts happen before the gate, so arguments that are not object arrays throw
            // InvalidCastException even when no database work would follow.
            object[] allConditions = (object[])objAllConditions;
            object[] resultDateTime = (object[])objDateTime;
            object[] sortConditions = (object[])sortCondition;

            // Nothing is deleted unless an alternate data source is set or the caller passes -1 as
            // parameterNumberOfRecord; otherwise the method returns 0 with "S_OK".
            if (_alternateDbSource != null || (parameterNumberOfRecord == -1))
            {
                // A missing service manager is reported as the E_FAIL value, without a LastError
                // message.
                var remotingObj = GetServiceManager();
                if (remotingObj == null)
                {
                    // E_FAIL is converted to int so it can be returned through the same int status
                    // as the CFRDBDeclarations codes.
                    returnVal = Convert.ToInt32(E_FAIL);
                }
                else
                {
                    // First, let's verify that we can connect to the backup database
                    if (!remotingObj.BackupConnectionOk())
                    {
                        // This exact text is also what GetFileCRC compares service errors against
                        // to detect a connection failure.
                        string szErrorMsg = "Failed to connect to Daltelix database";
                        LastError(ref szErrorMsg);
                        returnVal = CFRDBDeclarations.DatabaseServiceConnectionFailed;
                    }
                    else
                    {
                        // All the SQL fragments in this method are built for the MSACCESS dialect.
                        DBProvider dbStoreType = DBProvider.MSACCESS;
                        String conditionForSearch = String.Empty;

                        // The collection is seeded with one default DatabaseFilter before
                        // CopyToFilterArrayFreeSafeArray fills it through its ref argument.
                        DBFilterCollection dbFilter = new DBFilterCollection();
                        DatabaseFilter tempFilter = new DatabaseFilter();
                        dbFilter.Add(tempFilter);

                        // copy object[] to dbFilterCollection
                        CFRDBServiceResources.CopyToFilterArrayFreeSafeArray(allConditions, ref dbFilter);

                        // Removing System Command Filters from the Lists
                        QueryConditions.RemoveSystemCmdFilters(ref dbFilter);

                        // Construct String Filter
                        ConstructStringFilterSQL(ref conditionForSearch, dbFilter, dbStoreType);


                        string dbDateTimeCondition = String.Empty;

                        // Construct dateTime Filter
                        DBFilterCollection dbDateTimeFilter = new QueryConditions(dbStoreType, false, maximumNumberOfRecords, null, null, resultDateTime, null).DateTime();
                        ConstructDateTimeSQL(dbStoreType, ref dbDateTimeCondition, dbDateTimeFilter);

                        // Construct Sort Filter
                        string conditionForSort = String.Empty;
                        // The sort array is copied into a SortCriteriaCollection and rendered as
                        // the ORDER BY fragment that ends each statement.
                        SortCriteriaCollection searchCollection = new SortCriteriaCollection();
                        CFRDBServiceResources.CopyToSortCriteriaArrayFreeSafeArray(sortConditions, searchCollection);
                        ConstructSortSQL(ref conditionForSort, searchCollection);

                        // build sql statement
                        string commonSqlPrologue = GetSQLStmtPrologueBasedOnDBType(maximumNumberOfRecords, dbStoreType);

                        // get UncommittedHistory
                        string sqlStmtH = commonSqlPrologue + " history_log_id AS RecID,'H' AS Type,date_time, computer_name, user_name, full_name, application_name, dataset_name FROM Uncommited_history_log WHERE 1=1" +
                                            conditionForSearch + dbDateTimeCondition + conditionForSort;

                        // Each statement starts with "WHERE 1=1", so the search, date-time and
                        // sort fragments are appended as they are, and an empty fragment leaves
                        // valid SQL; the result set is allocated with the same record cap before
                        // the backup query fills it.
                        DataSet historyRecords = null;
                        CommonClass.CreateRecordSet(ref historyRecords, maximumNumberOfRecords);

                        // The history query runs first; the event and file queries run only if it
                        // returns no error text.
                        errors = remotingObj.ExecuteQuerySQL(ref sqlStmtH, ref historyRecords, DatabaseType.Backup);

                        // get UncommittedEvents
                        if (errors.Length == 0)
                        {
                            // Same column list and conditions as the history query, with 'E' as
                            // the Type so that rows from the different tables can be told apart.
                            string sqlStmtE = commonSqlPrologue + " event_log_id AS RecID,'E' AS Type,date_time, computer_name, user_name, full_name, application_name, dataset_name FROM Uncommited_event_log WHERE 1=1" +
                                                conditionForSearch + dbDateTimeCondition + conditionForSort;

                            DataSet eventRecords = null;
                            CommonClass.CreateRecordSet(ref eventRecords, maximumNumberOfRecords);

                            errors = remotingObj.ExecuteQuerySQL(ref sqlStmtE, ref eventRecords, DatabaseType.Backup);

                            // get UncommittedFiles

                            if (errors.Length == 0)
                            {
                                // The file-tracking query runs only after the history and event
                                // queries have both succeeded.
                                string sqlStmtF = commonSqlPrologue + " file_tracking_log_id AS RecID,'F' AS Type,date_time, computer_name, user_name, full_name, application_name, dataset_name FROM Uncommited_file_tracking_log WHERE 1=1" +
                                                    conditionForSearch + dbDateTimeCondition + conditionForSort;

                                DataSet fileTrackingRecords = null;
                                CommonClass.CreateRecordSet(ref fileTrackingRecords, maximumNumberOfRecords);
                                errors = remotingObj.ExecuteQuerySQL(ref sqlStmtF, ref fileTrackingRecords, DatabaseType.Backup);

                                // Deletion starts only after all three selects have succeeded, so
                                // a failed query leaves all three uncommitted tables unchanged.
                                if (errors.Length == 0)
                                {
                                    // delete historyRecords if not empty
                                    if (GetRecordCount(historyRecords) > 0)
                                        remotingObj.DeleteUncommittedRecords(ref historyRecords, DBServiceTableType.UncommittedHistoryLogTable);

                                    // delete eventRecords if not empty
                                    if ((GetRecordCount(eventRecords) > 0))
                                        remotingObj.DeleteUncommittedRecords(ref eventRecords, DBServiceTableType.UncommittedEventLogTable);

                                    // delete filetrackingRecords if not empty
                                    if ((GetRecordCount(fileTrackingRecords) > 0))
                                        remotingObj.DeleteUncommittedRecords(ref fileTrackingRecords, DBServiceTableType.UncommittedFileTrackingLogTable);

                                    // 0 is returned once the deletes have been issued; each delete
                                    // is skipped when its set has no records.
                                    returnVal = 0;
                                }
                                else
                                {
                                    // The service error text is formatted with BuildErrorString
                                    // before it is stored for the client.
                                    errors = CommonClass.BuildErrorString(ref errorDetails, errors);
                                    // Send error string to client
                                    LastError(ref errors);
                                    returnVal = CFRDBDeclarations.DatabaseServiceSqlSyntaxError;
                                }
                            }
                            else
                            {
                                // A failed event query returns DatabaseServiceGeneralError and,
                                // unlike the other two query failures, records no message.
                                returnVal = CFRDBDeclarations.DatabaseServiceGeneralError;
                            }
                        }
                        else
                        {
                            errors = CommonClass.BuildErrorString(ref errorDetails, errors);
                            // Send error string to client
                            LastError(ref errors);
                            // A failed history query is reported as an SQL syntax error, with its
                            // message stored through LastError.
                            returnVal = CFRDBDeclarations.DatabaseServiceSqlSyntaxError;
                        } // end if (errors.Length == 0)
                    } // end if (!remotingObj.BackupConnectionOk())
                } // end if (remotingObj == null)
            }
            else
            {
                // When the gate is closed the call counts as a success, and the tables are not
                // touched.
                returnVal = 0;
            }

            // objResults is set to "S_OK" on every path that returns normally, whatever returnVal
            // holds.
            objResults = "S_OK";
            return returnVal;
        }




        /// <summary>
        /// Builds record sets from the uncommitted history, event and file-tracking tables through
        /// WriteUncommittedRecords, numbers each set, combines and filters them, and writes the
        /// outcome into the caller's result array. Record sets are fetched in the order history,
        /// event, file tracking, and each step runs only if the one before returned no error text.
        /// objResults must hold an object[] with at least one slot when the gate passes.
        /// </summary>
        public int QueryUncommittedAllTable(Int64 maximumNumberOfRecords, ref object objAllConditions, ref object objDateTime,
             ref object sortCondition,
             ref object objResults, ref Int64 parameterNumberOfRecord)
        {
            // Starts as E_FAIL, so a false result from CreateCommonItemsDataSet or
            // ApplyFilterToDataSets leaves this value as the return code.
            int returnVal = Convert.ToInt32(E_FAIL);
            try
            {


                ClearLastError();

                string errors = string.Empty;
                string errorDetails = string.Empty;

                object[] allConditions = (object[])objAllConditions;
                object[] resultDateTime = (object[])objDateTime;
                object[] sortConditions = (object[])sortCondition;
                // The caller's preallocated array is used as the output buffer;
                // ConvertRecordSetToIndividual may replace it through its ref argument.
                object[] resultRecords = (object[])objResults;

                // Same gate as CleanUpBackupTables; when it is closed the method returns 0 and
                // sets objResults to null.
                if (_alternateDbSource != null || (parameterNumberOfRecord == -1))
                {
                    var remotingObj = GetServiceManager();
                    if (remotingObj == null)
                    {
                        returnVal = Convert.ToInt32(E_FAIL);
                    }
                    else
                    {
                        // An empty result array is refused before any database access; a null
                        // objResults would throw NullReferenceException here.
                        if (resultRecords.Length == 0)
                        {
                            returnVal = CFRDBDeclarations.DatabaseServiceNullPointer;
                        }
                        else
                        {
                            // First, let's verify that we can connect to the backup database
                            if (!remotingObj.BackupConnectionOk())
                            {
                                string szErrorMsg = "Failed to connect to Daltelix database";
                                LastError(ref szErrorMsg);
                                returnVal = CFRDBDeclarations.DatabaseServiceConnectionFailed;
                            }
                            else
                            {
                                DBProvider dbStoreType = DBProvider.MSACCESS;
                                String conditionForSearch = String.Empty;


                                DBFilterCollection dbFilter = new DBFilterCollection();
                                DatabaseFilter tempFilter = new DatabaseFilter();
                                dbFilter.Add(tempFilter);

                                // copy object[] to dbFilterCollection
                                CFRDBServiceResources.CopyToFilterArrayFreeSafeArray(allConditions, ref dbFilter);

                                // Removing System Command Filters from the Lists
                                QueryConditions.RemoveSystemCmdFilters(ref dbFilter);

                                // Construct String Filter
                                ConstructStringFilterSQL(ref conditionForSearch, dbFilter, dbStoreType);


                                // This variable is never assigned in this method, so it adds
                                // nothing to the statements or to ApplyFilterToDataSets.
                                string dbDateTimeCondition = String.Empty;

                                // Construct dateTime Filter
                                CFRDBServiceResources.CopyToDateTimeArrayFreeSafeArray(resultDateTime, dbFilter);

                                // Construct Sort Filter
                                string conditionForSort = String.Empty;
                                // The sort criteria are rendered the same way as in
                                // CleanUpBackupTables; the resulting fragment is passed to
                                // ApplyFilterToDataSets later.
                                SortCriteriaCollection searchCollection = new SortCriteriaCollection();
                                CFRDBServiceResources.CopyToSortCriteriaArrayFreeSafeArray(sortConditions, searchCollection);
                                ConstructSortSQL(ref conditionForSort, searchCollection);

                                // build sql statement
                                string commonSqlPrologue = GetSQLStmtPrologueBasedOnDBType(maximumNumberOfRecords, dbStoreType);

                                // get UncommittedHistory
                                string sqlStmtH = commonSqlPrologue + " history_log_id AS RecID,'H' AS Type,date_time, computer_name, user_name, full_name, application_name, dataset_name FROM Uncommited_history_log WHERE 1=1" +
                                                    conditionForSearch + dbDateTimeCondition + conditionForSort;

                                DataSet historyRecords = null;
                                // Each record set is created with the record cap and given the
                                // current thread culture as its Locale.
                                CommonClass.CreateRecordSet(ref historyRecords, maximumNumberOfRecords);

                                if (historyRecords != null)
                                    historyRecords.Locale = Thread.CurrentThread.CurrentCulture;

                                // The service gets the record set by ref together with the history
                                // table type; an empty returned string means success.
                                errors = remotingObj.WriteUncommittedRecords(ref historyRecords, DBServiceTableType.UncommittedHistoryLogTable);

                                // get UncommittedEvents
                                if (errors.Length == 0)
                                {
                                    if (errors.Length == 0)
                                    {
                                        string sqlStmtE = commonSqlPrologue + " event_log_id AS RecID,'E' AS Type,date_time, computer_name, user_name, full_name, application_name, dataset_name FROM Uncommited_event_log WHERE 1=1" +
                                                            conditionForSearch + dbDateTimeCondition + conditionForSort;

                                        DataSet eventRecords = null;
                                        CommonClass.CreateRecordSet(ref eventRecords, maximumNumberOfRecords);

                                        if (eventRecords != null)
                                            eventRecords.Locale = Thread.CurrentThread.CurrentCulture;

                                        // This call runs only after the history call has
                                        // succeeded, and it uses the event table type.
                                        errors = remotingObj.WriteUncommittedRecords(ref eventRecords, DBServiceTableType.UncommittedEventLogTable);

                                        // get UncommittedFiles

                                        if (errors.Length == 0)
                                        {
                                            if (errors.Length == 0)
                                            {
                                                string sqlStmtF = commonSqlPrologue + " file_tracking_log_id AS RecID,'F' AS Type,date_time, computer_name, user_name, full_name, application_name, dataset_name FROM Uncommited_file_tracking_log WHERE 1=1" +
                                                                    conditionForSearch + dbDateTimeCondition + conditionForSort;

                                                DataSet fileTrackingRecords = null;
                                                CommonClass.CreateRecordSet(ref fileTrackingRecords, maximumNumberOfRecords);

                                                if (fileTrackingRecords != null)
                                                    fileTrackingRecords.Locale = Thread.CurrentThread.CurrentCulture;

                                                // The file-tracking record set is handled last, with
                                                // its own table type.
                                                errors = remotingObj.WriteUncommittedRecords(ref fileTrackingRecords, DBServiceTableType.UncommittedFileTrackingLogTable);

                                                if (errors.Length == 0)
                                                {
                                                    if (errors.Length == 0)
                                                    {
    
                                                        #region simplify recordsets

                                                        // Each source set is copied into a new DataSet that
                                                        // uses the current culture, so the numbering below
                                                        // does not change the service's sets.
                                                        DataSet dsHistory = new DataSet();

                                                            dsHistory.Locale = Thread.CurrentThread.CurrentCulture;

                                                        // History rows come from table index 0, while the
                                                        // event and file sets are read from indexes 1 and 2,
                                                        // so those sets must contain at least that many
                                                        // tables.
                                                        dsHistory.Merge(historyRecords.Tables[0], true, MissingSchemaAction.Add);
                                                        // RecID and Type are added as new columns, so the
                                                        // merged table must not already have columns with
                                                        // those names, or Add throws DuplicateNameException.
                                                        DataColumn recnum3 = new DataColumn("RecID", Type.GetType("System.Int32"));
                                                        DataColumn type3 = new DataColumn("Type", Type.GetType("System.String"));
                                                        dsHistory.Tables[0].Columns.Add(recnum3);
                                                        dsHistory.Tables[0].Columns.Add(type3);
                                                        // RecID is renumbered from 1 in row order within
                                                        // each set, e.g. three history rows and two event
                                                        // rows become (1,H),(2,H),(3,H),(1,E),(2,E); the
                                                        // Type letter is what tells equal IDs apart.
                                                        var i = 1;
                                                        foreach (DataRow dr in dsHistory.Tables[0].Rows)
                                                        {
                                                            dr["RecID"] = i++;
                                                            dr["Type"] = "H";
                                                        }

                                                        DataSet dsEvent = new DataSet();

                                                            dsEvent.Locale = Thread.CurrentThread.CurrentCulture;

                                                        // Event rows get the same numbering from 1 and are
                                                        // marked "E".
                                                        dsEvent.Merge(eventRecords.Tables[1], true, MissingSchemaAction.Add);
                                                        DataColumn recnum2 = new DataColumn("RecID", Type.GetType("System.Int32"));
                                                        DataColumn type2 = new DataColumn("Type", Type.GetType("System.String"));
                                                        dsEvent.Tables[0].Columns.Add(recnum2);
                                                        dsEvent.Tables[0].Columns.Add(type2);
                                                        i = 1;
                                                        foreach (DataRow dr in dsEvent.Tables[0].Rows)
                                                        {
                                                            dr["RecID"] = i++;
                                                            dr["Type"] = "E";
                                                        }

                                                        DataSet dsFileTrack = new DataSet();

                                                            dsFileTrack.Locale = Thread.CurrentThread.CurrentCulture;

                                                        // File-tracking rows also start again at 1 and are
                                                        // marked "F".
                                                        dsFileTrack.Merge(fileTrackingRecords.Tables[2], true, MissingSchemaAction.Add);
                                                        DataColumn recnum = new DataColumn("RecID", Type.GetType("System.Int32"));
                                                        DataColumn type = new DataColumn("Type", Type.GetType("System.String"));
                                                        dsFileTrack.Tables[0].Columns.Add(recnum);
                                                        dsFileTrack.Tables[0].Columns.Add(type);
                                                        i = 1;
                                                        foreach (DataRow dr in dsFileTrack.Tables[0].Rows)
                                                        {
                                                            dr["RecID"] = i++;
                                                            dr["Type"] = "F";
                                                        }
                                                        #endregion

                                                        // The combined set is filled by
                                                        // CreateCommonItemsDataSet from the three numbered
                                                        // sets.
                                                        DataSet result = new DataSet();
                                                        result.Locale = Thread.CurrentThread.CurrentCulture;

                                                        // The && short-circuits, so the filters are applied
                                                        // only if the common set was built, and either step
                                                        // returning false leaves the E_FAIL value.
                                                        if ((CreateCommonItemsDataSet(ref dsHistory, ref dsEvent, ref dsFileTrack, ref result)) &&
                                                            (ApplyFilterToDataSets(ref result, ref dsHistory, ref dsEvent, ref dsFileTrack, conditionForSearch, dbDateTimeCondition, conditionForSort)))
                                                        {
                                                            // The individual records are written into
                                                            // resultRecords by ref; a false result becomes
                                                            // DatabaseServiceGeneralError.
                                                            if (ConvertRecordSetToIndividual(dsHistory, dsEvent, dsFileTrack, result, ref resultRecords) == true)
                                                                returnVal = 0;
                                                            else
                                                                returnVal = CFRDBDeclarations.DatabaseServiceGeneralError;

                                                        }
                                                    }
                                                    else
                                                    {
                                                        errors = CommonClass.BuildErrorString(ref errorDetails, errors);
                                                        // Send error string to client
                                                        LastError(ref errors);
                                                        returnVal = CFRDBDeclarations.DatabaseServiceSqlSyntaxError;
                                                    }
                                                }
                                                else
                                                {
                                                    // A failed file-tracking call returns
                                                    // DatabaseServiceGeneralError without storing a
                                                    // message.
                                                    returnVal = CFRDBDeclarations.DatabaseServiceGeneralError;
                                                }
                                            }
                                            else
                                            {
                                                errors = CommonClass.BuildErrorString(ref errorDetails, errors);
                                                // Send error string to client
                                                LastError(ref errors);
                                                returnVal = CFRDBDeclarations.DatabaseServiceSqlSyntaxError;
                                            }
                                        }
                                        else
                                        {
                                            // A failed event call is likewise reported only by its
                                            // code.
                                            returnVal = CFRDBDeclarations.DatabaseServiceGeneralError;
                                        }
                                    }
                                    else
                                    {
                                        errors = CommonClass.BuildErrorString(ref errorDetails, errors);
                                        // Send error string to client
                                        LastError(ref errors);
                                        returnVal = CFRDBDeclarations.DatabaseServiceSqlSyntaxError;
                                    }
                                }
                                else
                                {
                                    // A failed history call returns DatabaseServiceGeneralError
                                    // and sets no LastError text.
                                    returnVal = CFRDBDeclarations.DatabaseServiceGeneralError;
                                }
                            } // end if (!remotingObj.BackupConnectionOk())
                        } // end if (resultRecords.Length == 0)
                    } // end if (remotingObj == null)
                }
                else
                {
                    returnVal = 0;
                    // With the gate closed, null is handed back, and the string overload turns it
                    // into an empty string.
                    resultRecords = null;
                }
                // The caller receives the same array it passed in unless
                // ConvertRecordSetToIndividual replaced it.
                objResults = resultRecords;
            }
            catch
            {
                // Exceptions are rethrown as they are; objResults is then left as the caller
                // passed it, because the assignment above is skipped.
                throw;
            }
            return returnVal;
        }


        /// <summary>
        /// String front end for the object-based query: it turns the three condition strings into
        /// object arrays, allocates maximumNumberOfRecords slots, and serializes the result with
        /// CastUncommittedRecordsToStringStream. A cap of 0 allocates an empty array, which the
        /// object overload refuses with DatabaseServiceNullPointer when its gate passes.
        /// </summary>
        public int QueryUncommittedAllTable(Int64 maximumNumberOfRecords,
          String allConditions, String dateTime, String sortCondition,
           ref object objResults, ref Int64 parameterNumberOfRecord)
        {
            int retVal;
            object filterVar = CastDBFilterToObjectArray(allConditions);

            // The object overload takes its arguments in the order filter, date-time, sort, which
            // differs from this method's parameter order.
            object dtVar = CastDateTimeConditionToObjectArray(dateTime);
            object sortVar = CastCSortArrayToObjectArray(sortCondition);
            object[] resultObj = new object[maximumNumberOfRecords];

            object resultVar = (resultObj);

            retVal = QueryUncommittedAllTable(maximumNumberOfRecords, ref filterVar, ref dtVar, ref sortVar,
                ref resultVar, ref parameterNumberOfRecord);

            resultObj = (object[])resultVar;

            // objResults ends up holding the delimited string built from the possibly replaced
            // array.
            objResults = (CastUncommittedRecordsToStringStream(resultObj));

            return retVal;
        }



        /// <summary>
        /// Serializes uncommitted records into "name||value" fields separated by "!!" and records
        /// ended by "~|~". Each non-null element must be an object[] with at least eight items in
        /// the order RecID, date_time, dataset_name, computer_name, user_name, full_name,
        /// application_name, type. Null elements give a bare "~|~", and a null array gives an empty
        /// string.
        /// </summary>
        public static String CastUncommittedRecordsToStringStream(object[] objUncommittedRecords)
        {
            StringBuilder allRecords = new StringBuilder();
            if (objUncommittedRecords != null)
            {
                for (int i = 0; i < objUncommittedRecords.Length; i++)
                {
                    StringBuilder tmpRecord = new StringBuilder();

                    object[] fileTrack = (object[])objUncommittedRecords[i];
                    if (fileTrack != null)
                    {
                        tmpRecord.Append("RecID" + "||" + fileTrack[0] + "!!");
                        tmpRecord.Append("date_time" + "||" + fileTrack[1] + "!!");
                        tmpRecord.Append("dataset_name" + "||" + fileTrack[2] + "!!");
                        tmpRecord.Append("computer_name" + "||" + fileTrack[3] + "!!");
                        tmpRecord.Append("user_name" + "||" + fileTrack[4] + "!!");
                        tmpRecord.Append("full_name" + "||" + fileTrack[5] + "!!");
                        tmpRecord.Append("application_name" + "||" + fileTrack[6] + "!!");
                        // Type is the last field, so it is written without "!!" before the
                        // terminator.
                        tmpRecord.Append("type" + "||" + fileTrack[7]);
                    }
                    // The terminator is added for null slots too, so a ten-slot buffer always
                    // gives ten terminators.
                    allRecords.Append(tmpRecord.Append("~|~"));
                }
            }
            return allRecords.ToString();
        }


        /// <summary>
        /// GetDBApplicationLabels method is responsible to get the DBLabels for the given application.
        /// </summary>
        /// <param name="appName"></param>
        /// <param name="objDBLabels"></param>
        /// <returns></returns>
        public int GetDBApplicationLabels(string appName, ref object objDBLabels)
        {
            ClearLastError();

            // The name is copied into a local because the service takes it by ref.
            string applicationName = appName;
            string[] appLabels = null;
            string errors = string.Empty;


            // This isn't obvious, but if we are doing a local history lookup, we end up using the *connection* to look this up.
            // This is because the connection can come from a Daltelix file.  To start off with, we are looking up from Neptune
            // which is always SQL, so this is for backward compatibility.

            if (string.IsNullOrEmpty(_localDataSource))
                errors = GetServiceManager().GetDBApplicationLabels(ref applicationName, ref appLabels, ref errors);
            else
                errors = GetServiceManager().GetDBApplicationLabels(ref applicationName, ref appLabels, ref _localDataSource);

            // When _localDataSource is null or empty, the errors variable is passed in the
            // data-source slot; otherwise the local data source is passed, and the service may
            // change _localDataSource through the ref. Any non-empty error text is stored and ends
            // the call with DatabaseServiceGeneralError.
            if (errors.Length > 0)
            {
                LastError(ref errors);
                // objDBLabels is left unchanged on failure.
                return CFRDBDeclarations.DatabaseServiceGeneralError;
            }

            // The string array is handed back boxed, and it may be null if the service did not
            // fill it.
            objDBLabels = appLabels;
            return 0;
        }

        /// <summary>
        /// GetDBDataSetNames method is responsible to get all the sample set names.
        /// </summary>
        /// <param name="topNumberOfNames"></param>
        /// <param name="objDBDataSetNames"></param>
        /// <returns></returns>
        public int GetDBDataSetNames(ref Int64 topNumberOfNames, ref object objDBDataSetNames)
        {
            // The service gets topNumberOfNames and _localDataSource by ref, so it may change
            // either value.
            ClearLastError();

            string[] datasetNames = null;
            Int64[] datasetIDs = null;


            // This isn't obvious, but if we are doing a local history lookup, we end up using the *connection* to look this up.
            // This is because the connection can come from a Daltelix file.
            string errors = GetServiceManager().GetDBDataSetNames(ref datasetNames, ref datasetIDs, ref topNumberOfNames,
                ref _localDataSource);
            // Here a null error string counts as success as well as an empty one.
            if (!string.IsNullOrEmpty(errors))
            {
                LastError(ref errors);
                return CFRDBDeclarations.DatabaseServiceGeneralError;
            }
            // Only the names go back to the caller.
            objDBDataSetNames = datasetNames;
            return 0;
        }

        /// <summary>
        /// GetLastDBServiceError method is responsible to get the last UDC database error message.
        /// </summary>
        /// <param name="psError"></param>
        /// <returns></returns>
        public int GetLastDBServiceError(ref string psError)
        {
            // Returns the text stored in m_sLatestError and always reports success.
            psError = m_sLatestError;
            return 0;
        }

        /// <summary>
        /// DiscardHistory method is responsible to discard all the Uncommitted History Records.
        /// </summary>
        /// <returns></returns>
        public int DiscardHistory()
        {
            // Discarding is done by calling the commit method with false; its result is ignored
            // and 0 is always returned.
            CommitHistoryRecords(false, "", "");
            return 0;
        }

        /// <summary>
        /// DiscardEvent method is responsible to discard all the Uncommitted  Event Records.
        /// </summary>
        /// <returns></returns>
        public int DiscardEvent()
        {
            // Calls the event commit method with false; the result is 0 whatever that call does.
            CommitEventRecords(false);
            return 0;
        }

        /// <summary>
        /// DiscardFileTracking method is responsible to discard all the Uncommitted File Records.
        /// </summary>
        /// <returns></returns>
        public int DiscardFileTracking()
        {
            // Calls the file-tracking commit method with false.
            CommitFileTrackingRecords(false);
            return 0;
        }

        /// <summary>
        /// DiscardAll method is responsible to discard all the Uncommitted History,Event and File Records.
        /// </summary>
        /// <returns></returns>
        public int DiscardAll()
        {
            // Discards in the order history, event, file tracking; a failure in one does not stop
            // the others, and 0 is always returned.
            CommitHistoryRecords(false, "", "");
            CommitEventRecords(false);
            CommitFileTrackingRecords(false);
            return 0;
        }

        /// <summary>
        /// CalculateFileCRC method is responsible for calculating the file CRC for given file.
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="parameterValue"></param>
        /// <returns></returns>
        public int CalculateFileCRC(string fileName, ref Int64 parameterValue)
        {
            string message = String.Empty;
            // The CRC comes from CommonClass.CalculateCrcForFile, which is given the client
            // process ID; any message it sets is not passed back, and the return code is always 0.
            parameterValue = CommonClass.CalculateCrcForFile(fileName, ref message, m_dwClientProcessID);
            return 0;
        }

        /// <summary>
        /// Fetches crc values for one file name from the local database when _localDataSource is
        /// set, by joining File_tracking_log with Xcalibur_files on file_id. Otherwise ds is left
        /// untouched. A connection that this method did not open is left open.
        /// </summary>
        private void GetCRC(string filename, ref DataSet ds)
        {
            if (!string.IsNullOrEmpty(_localDataSource))
            {
                OleDbConnection conn = null;
                bool closeConn = false;
                try
                {
                    // Only the file name part is matched, e.g. C:\data\run1.raw becomes run1.raw.
                    filename = Path.GetFileName(filename);
                    // OleDb binds the "?" marker by position, so the single value added below
                    // fills it whatever name it is given.
                    string sqlStatement = "SELECT crc FROM File_tracking_log,Xcalibur_files WHERE Xcalibur_files.file_id = File_tracking_log.file_id" +
                                            " AND file_name= ?";

                    // If the local database connection is not open, then open it before executing the query.
                    // If we opened and closed it for every get a UI client is going to be sending, it would slow down and probably lock up
                    // the UI (as I can attest to from my prototype), so instead we will rely on the UI guy to manage open/closing of the client
                    // transaction, and they will invoke this code when there is something to reflect to an audit trail for example.
                    GetServiceManager().CreateXcalLocalDBConnection(ref conn, ref _localDataSource);
                    // closeConn records that this method opened the connection, so only then does
                    // it close it again.
                    if (conn.State == ConnectionState.Closed)
                    {
                        closeConn = true;
                        conn.Open();
                    }
                    OleDbDataAdapter oleDA = new OleDbDataAdapter(sqlStatement, conn);
                    // Path.GetFileName returns null for a null input, so an empty string is bound
                    // in that case.
                    oleDA.SelectCommand.Parameters.AddWithValue("@file_name", filename ?? string.Empty);
                    // ds is replaced by a new set only once the query is about to run.
                    ds = new DataSet();
                    oleDA.Fill(ds);

                    //then don't close it, otherwise they are going to miss the records that we pull, because they aren't accessible anymore!
                    if (closeConn)
                        conn.Close();
                }
                catch (RemoteObjectLayerException ex)
                {
                    // Only RemoteObjectLayerException is logged and swallowed; other exceptions
                    // propagate after the finally block runs.
                    GetServiceManager().WriteToFile("Error IN GetCRC method" + ex.Message, this);
                }
                finally
                {
                    // Closes the connection if an exception came after this method opened it; the
                    // State check avoids closing it a second time after the normal close.
                    if (closeConn && conn != null && conn.State == ConnectionState.Open)
                    {
                        conn.Close();
                    }
                }

            }

        }
        /// <summary>
        /// GetFileCRC method is responsible for getting the previous records CRC for given file.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="fileCRCDataSet"></param>
        /// <returns></returns>
        public int GetFileCRC(string path, ref System.Data.DataSet fileCRCDataSet)
        {

            string sqlStatement;

        // SplitFilePath gives one LIKE clause for each path segment; its output starts with " AND"
        // only when the path begins with a backslash.
        string statementIdentityWord = SplitFilePath(path);
        string whereClauseIndentity;
            if (statementIdentityWord.StartsWith(" AND"))
            {
                // Removes the leading " AND" so that the clause can follow the fixed " AND " in
                // the statement.
                whereClauseIndentity = statementIdentityWord.Remove(0, 4);
            }
            else
            {
                whereClauseIndentity = statementIdentityWord;
            }

        // The provider of the service manager's data source decides which path-matching SQL is
        // used.
        if(GetServiceManager().DatabaseSource.Provider == CFRDBResources.DBProvider.MSACCESS)
            {

        // MSACCESS path: the segment clauses from SplitFilePath match the upper-cased path one
        // segment at a time.
        sqlStatement = "SELECT file_name,crc FROM File_tracking_log,Xcalibur_files WHERE Xcalibur_files.file_id = File_tracking_log.file_id" +
                         " AND " + whereClauseIndentity + " ORDER BY File_tracking_log.file_tracking_log_id DESC ";

            }
        else
            {

        // Other providers: a prefix match on the upper-cased path with quotes doubled; in SQL,
        // REPLACE turns each doubled backslash in the pattern into a single one.
        sqlStatement = "SELECT file_name,crc FROM File_tracking_log,Xcalibur_files WHERE Xcalibur_files.file_id = File_tracking_log.file_id" +
                         " AND UPPER(path) LIKE (REPLACE('" + path.ToUpper(CultureInfo.CurrentCulture).Replace("'", "''") + "%','\\\\','\\')) ORDER BY File_tracking_log.file_tracking_log_id DESC ";
            }

            DataSet dsRecords = null;
            CommonClass.CreateRecordSet(ref dsRecords, 0);
            // The query goes to the HeadOffice database rather than the backup database.
            string errors = GetServiceManager().ExecuteQuerySQL(ref sqlStatement, ref dsRecords, DatabaseType.HeadOffice);

            if (!string.IsNullOrEmpty(errors))
            {
                // The connection-failure message is matched exactly and returned as
                // DatabaseServiceConnectionFailed without being stored; any other error text is
                // stored and reported as an SQL syntax error.
                if (errors == "Failed to connect to Daltelix database")
                    return CFRDBDeclarations.DatabaseServiceConnectionFailed;
                else
                {
                    LastError(ref errors);
                    return CFRDBDeclarations.DatabaseServiceSqlSyntaxError;
                }
            }

            // The caller's set is replaced only when a set came back, so a null result leaves the
            // caller's object in place.
            if (dsRecords != null)
                fileCRCDataSet = dsRecords;

            return 0;
        }

       /// <summary>
       /// Turns a backslash path into SQL LIKE clauses, one for each non-empty segment, with the
       /// segment upper-cased and its single quotes doubled. The first loop pass uses the pattern
       /// segment% with no prefix, and every later pass puts " AND " and % before the clause and
       /// uses %segment% as the pattern. An empty segment writes nothing but still moves later
       /// clauses into that form.
       /// </summary>
       static private string SplitFilePath(string sPath)
        {
            string sFileName = sPath;
            string[] strFileName;

            //Splitting file path
            strFileName = sFileName.Split('\\');

            string sqlQry = string.Empty;
            string isFirstTime = "";
            string patternsign = "";


            foreach (string file in strFileName)
            {
                if (!string.IsNullOrEmpty(file))
                {
                    //Creating query
                    sqlQry = sqlQry + isFirstTime + patternsign + "UCASE(path) LIKE ('" + patternsign + file.ToUpper(CultureInfo.CurrentCulture).Replace("'", "''") + "%')";

                }
                // These are set after every pass, even one with an empty segment, so only the very
                // first segment can produce the anchored form.
                isFirstTime = " AND ";
                patternsign = "%";
            }
            return sqlQry;
        }

        /// <summary>
        /// GetFileCRC method is responsible to get the file CRC for given file.
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="parameterValue"></param>
        /// <returns></returns>
        public int GetFileCRC(string fileName, ref Int64 parameterValue)
        {
            string sqlStatement;
            string fullPath = String.Empty;
            string drive = String.Empty;
            string path = String.Empty;
            string filename = String.Empty;
            string ext = String.Empty;

            // SplitPath splits the name into drive, directory, base name and extension; only the
            // directory, base name and extension are used in the query.
            SplitPath(fileName, ref drive, ref path, ref filename, ref ext);

            // Make the path and filename buffers
            Makepath(ref fullPath, drive, path, null, null);
            // A directory separator is appended so the value matches the stored path column, which
            // ends with one.
            string filePath = path + Path.DirectorySeparatorChar; /* For validating at the database level end*/

            Makepath(ref fullPath, null, null, filename, ext);
            // The stored file name is matched as base name, a dot and the extension.
            string filename_ext = filename + "." + ext;


            // Both values go through CFRDBDeclarations.Quote before they are placed in the SQL,
            // and the rows are ordered newest tracking entry first.
            sqlStatement = "SELECT date_time,crc,file_name,path FROM File_tracking_log,Xcalibur_files WHERE Xcalibur_files.file_id" +
                           " = File_tracking_log.file_id AND file_name = " + CFRDBDeclarations.Quote(filename_ext) + " AND path = " + CFRDBDeclarations.Quote(filePath) +

                           " ORDER BY File_tracking_log.file_tracking_log_id DESC ";

            DataSet dsRecords = null;
            CommonClass.CreateRecordSet(ref dsRecords, 0);
            string errors = GetServiceManager().ExecuteQuerySQL(ref sqlStatement, ref dsRecords, DatabaseType.HeadOffice);

            if (!string.IsNullOrEmpty(errors))
            {
                // The error handling matches the DataSet overload: the connection-failure text
                // gives its own code, and any other text is stored and reported as an SQL syntax
                // error.
                if (errors == "Failed to connect to Daltelix database")
                    return CFRDBDeclarations.DatabaseServiceConnectionFailed;
                else
                {
                    LastError(ref errors);
                    return CFRDBDeclarations.DatabaseServiceSqlSyntaxError;
                }
            }

            int count = GetRecordCount(dsRecords);
            if (count != 0)
            {
                // Row 0 is the newest matching tracking entry because of the DESC order.
                object dtemp = dsRecords.Tables[0].Rows[0]["crc"];

                // The value goes through Convert.ToInt32 before it is widened, so a stored CRC
                // outside the Int32 range throws OverflowException.
                parameterValue = Convert.ToInt32(dtemp, CultureInfo.CurrentCulture);
            }
            else
            { 

                // When no record matches, 0 is returned as the CRC.
                parameterValue = 0;
            }
            return 0;
        }

        /// <summary>
        /// AddDataSetName method is responsible to add new dataset name.
        /// </summary>
        /// <param name="parameterName"></param>
        /// <returns></returns>
        public int AddDataSetName(string parameterName)
        {
            string dataSetName = parameterName;
            // Names longer than 255 characters are refused before the service is called.
            if (dataSetName.Length > 255)
                return CFRDBDeclarations.DatabaseServiceGeneralError;

            OleDbConnection gDBConnection = GetServiceManager().GetGlobalDBConnection;
            
            // The name and the global connection are passed by ref to the service's GetDataSetId;
            // whatever that returns, this method reports 0.
            GetServiceManager().GetDataSetId(ref dataSetName, ref gDBConnection);

            return 0;
        }

        /// <summary>
        /// GetDBLatestFileRecord method is responsible for getting the latest dbfiletrackingrecord for 
        /// given filename and path.
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="path"></param>
        /// <param name="objResult"></param>
        /// <param name="parameterNumberOfRecords"></param>
        /// <returns></returns>
        public int GetDBLatestFileRecord(string fileName, string path, ref object objResult, ref Int64 parameterNumberOfRecords)
        {
            // Copied into locals because the service takes them by ref; parameterNumberOfRecords
            // is passed to the service by value.
            string filename = fileName;
            string filepath = path;
            DBFileTrackingCollection dbFileRecord = new DBFileTrackingCollection();

            GetServiceManager().GetDBLatestFileRecord(ref filename, ref filepath, ref dbFileRecord, parameterNumberOfRecords);
            // The filled collection is handed back as an array inside objResult.
            object[] resultDBFileTracking = dbFileRecord.ToArray();
            objResult = (resultDBFileTracking);

            return 0;
        }



        /// <summary>
        /// GetDBLatestFileRecordString method is responsible for getting and converting the returned 
        /// DBLatestFileRecord to Stringstream.
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="path"></param>
        /// <param name="objResult"></param>
        /// <param name="parameterNumberOfRecords"></param>
        /// <returns></returns>
        public int GetDBLatestFileRecordString(string fileName, string path, ref object objResult, ref Int64 parameterNumberOfRecords)
        {

            string filename = fileName;
            string filepath = path;
            DBFileTrackingCollection dbFileRecord = new DBFileTrackingCollection();

            GetServiceManager().GetDBLatestFileRecord(ref filename, ref filepath, ref dbFileRecord, parameterNumberOfRecords);
            object[] resultDBFileTracking = dbFileRecord.ToArray();
            // Same lookup as GetDBLatestFileRecord, but the records are returned as delimited
            // text.
            objResult = (CastGetDBLatestFileRecordToStringStream(resultDBFileTracking));

            return 0;
        }


          
        /// <summary>
        /// Serializes DBFileTrackingRecord objects into twelve "name||value" fields each, separated
        /// by "!!", and ends each record with "~|~". An empty array gives an empty string, and
        /// every element must be a DBFileTrackingRecord. The date and CRC are formatted with the
        /// current thread culture, so the text differs between locales.
        /// </summary>
        static private String CastGetDBLatestFileRecordToStringStream(object[] objDBFileRecord)
        {
            StringBuilder result = new StringBuilder();
            if (objDBFileRecord.Length > 0)
            {
                // One buffer collects every record and is copied into the result once after the
                // loop.
                StringBuilder tempRecord = new StringBuilder();
                for (int i = 0; i < objDBFileRecord.Length; i++)
                {
                    DBFileTrackingRecord dbFileRecord = (DBFileTrackingRecord)(objDBFileRecord[i]);

                    tempRecord.Append("Computer_Name" + "||" + dbFileRecord.ComputerName + "!!");
                    tempRecord.Append("User_Name" + "||" + dbFileRecord.UserName + "!!");
                    tempRecord.Append("Full_Name" + "||" + dbFileRecord.UserFullName + "!!");
                    tempRecord.Append("Application_Name" + "||" + dbFileRecord.ApplicationName + "!!");
                    tempRecord.Append("Dataset_Name" + "||" + dbFileRecord.DataSetName + "!!");
                    tempRecord.Append("date_time" + "||" + dbFileRecord.DateTime.ToString(Thread.CurrentThread.CurrentCulture) + "!!");
                    tempRecord.Append("Instance_Name" + "||" + dbFileRecord.InstanceName + "!!");
                    tempRecord.Append("File_Name" + "||" + dbFileRecord.FileName + "!!");
                    tempRecord.Append("Path" + "||" + dbFileRecord.FilePath + "!!");
                    tempRecord.Append("CRC" + "||" + dbFileRecord.CRC.ToString(Thread.CurrentThread.CurrentCulture) + "!!");
                    tempRecord.Append("File_Status" + "||" + dbFileRecord.FileStatus + "!!");
                    // Comments is the last field, so it takes the record terminator instead of
                    // "!!".
                    tempRecord.Append("Comments" + "||" + dbFileRecord.Comments + "~|~");
                }
                result.Append(tempRecord);
            }

            return result.ToString();
        }
    }
}
