/*
 * Runs audit queries over several record tables and returns the rows as object arrays, as a paged
 * DataSet or as delimited strings. Each object-array entry point casts its ref Object arguments to
 * object[], wraps them in a QueryConditions instance and goes on only when IsOk() passes.
 * QueryAllTables splits the filters per table, builds one SELECT per table and joins them with
 * UNION. It adds a branch for Inst_error_log only when CheckDataBase finds that table, then wraps
 * the union in provider-specific limit and sort text and runs it through the service manager
 * against the committed database. The uncommitted queries have the service manager write
 * uncommitted rows into a fresh DataSet, label them when needed, and copy them into an ArrayList.
 * The String overloads convert text conditions to object arrays, call the matching object-array
 * overload, and flatten the result into "name||value!!" fields with "~|~" after each record.
 */
using System;
using System.Collections;
using System.Text;
using System.Threading;
using System.Data;
using OleDbStandIn;
using System.Runtime.Remoting;
using BrimerelFisher.Foundation.Auditing.IPCRemotableObjects;
using BrimerelFisher.Foundation.Auditing.IPCRemotableObjects.Enums;
using BrimerelFisher.Foundation.Auditing.CFRDBResources;



namespace BrimerelFisher.Foundation.Auditing.RemoteObjectLayer
{
    public partial class CCFRRecords
    {
        /// <summary>
        /// This method is used to query all the tables
        /// </summary>
        public Int32 QueryAllTables(Int64 maximumNumberOfRecords, ref Object objAllConditions, ref Object objDateTime, ref Object objSortCondition
                          , ref Object objResults, ref Int64 parameterNumberOfRecord)
        {            
            // The result starts as E_FAIL. Any path that never reaches a success code or a named
            // error returns this failure value, for example when the conditions fail validation or
            // the query returns an error other than the connection-failure text.
            Int32 returnValue = Convert.ToInt32(E_FAIL);
            // Resets the stored error first, so LastError afterwards reflects only this query.
            ClearLastError();
            // Each ref Object argument must hold an object[] or null. Any other runtime type
            // throws InvalidCastException here, before any database work starts.
            object[] allConditionsArray = (object[])objAllConditions;
            object[] dateTimeConditionArray = (object[])objDateTime;
            object[] sortArray = (object[])objSortCondition;
            object[] resultArray = (object[])objResults;
            // Stores the client's process id on the shared service manager before any query is
            // routed through it.
            GetServiceManager().ProcessID = Convert.ToInt32(m_dwClientProcessID);
            // The conditions are validated against the alternate source's provider, with the flag
            // set to false, the caller's record maximum and the arrays in the order conditions,
            // sort, date/time, results. The uncommitted queries below pass true in the same slot.
            QueryConditions queryConditions = new QueryConditions(_alternateDbSource.GetDBProvider, false, maximumNumberOfRecords,
                                                                allConditionsArray,
                                                                sortArray,
                                                                dateTimeConditionArray,
                                                                resultArray);
            
            // When validation fails, nothing is queried: objResults and parameterNumberOfRecord
            // stay as passed and E_FAIL is returned.
            if (queryConditions.IsOk())
            {
                // The provider that shapes the SQL text, such as TOP versus ROWNUM, comes from
                // GetDBProvider(), not from the provider given to QueryConditions above.
                DBProvider provider = GetDBProvider();
                //Set the Db condition
                DBFilterCollection eventFiters = new DBFilterCollection();
                // There is one filter collection per union branch. Each is filled below from the
                // system-command conditions by its own key.
                DBFilterCollection HistoryFiters = new DBFilterCollection();
                DBFilterCollection FileTrackingFilters = new DBFilterCollection();
                DBFilterCollection instErrorFilters = new DBFilterCollection();
                // SplitOutSystemCmdFilters copies the system-command filters keyed "event",
                // "history_log_id", "file_tracking_log_id" and "inst_error_log_id" into separate
                // collections. A restriction on one key can then reach only the branch that uses
                // that collection, instead of every SELECT in the union.
                QueryConditions.SplitOutSystemCmdFilters(queryConditions.SystemCmd(), "event", ref eventFiters);
                QueryConditions.SplitOutSystemCmdFilters(queryConditions.SystemCmd(), "history_log_id", ref HistoryFiters);
                QueryConditions.SplitOutSystemCmdFilters(queryConditions.SystemCmd(), "file_tracking_log_id"
                                                     , ref FileTrackingFilters);
                QueryConditions.SplitOutSystemCmdFilters(queryConditions.SystemCmd(), "inst_error_log_id"
                                                    , ref instErrorFilters);
                // Every fragment starts empty, so a collection with no filters adds nothing to its
                // branch's WHERE tail.
                string eventCommand = String.Empty;
                string historyCommand = String.Empty;
                string historyLogCommand = String.Empty;
                string fileTrackingCommand = String.Empty;
                string instErrorCommand = String.Empty;
                string allCommandSql = String.Empty;
                // The general filters go into eventCommand, which is prefixed onto every branch.
                // The four calls after it build the per-table fragments from the split
                // collections.
                ConstructStringFilterSQL(ref eventCommand, queryConditions.Filters, provider);
                ConstructStringFilterSQL(ref historyCommand, eventFiters, provider);
                ConstructStringFilterSQL(ref historyLogCommand, HistoryFiters, provider);
                ConstructStringFilterSQL(ref fileTrackingCommand, FileTrackingFilters, provider);
                ConstructStringFilterSQL(ref instErrorCommand, instErrorFilters, provider);
                string dateAndTimeCommand = String.Empty;
                // One date/time fragment is built and appended to all four branches, so every
                // table is held to the same time window.
                ConstructDateTimeSQL(provider, ref dateAndTimeCommand, queryConditions.DateTime());
                string sortCommand = String.Empty;
                // The sort fragment is used only once, in bottomCommand outside the union, so it
                // orders the combined rows rather than any single branch.
                ConstructSortSQL(ref sortCommand, queryConditions.Sort());
                bool containsHistoryFilters = (eventFiters.Count > 0 || HistoryFiters.Count > 0 || FileTrackingFilters.Count >0 || instErrorFilters.Count >0);
                // Each branch's tail is the shared filters, then that branch's own filters, then
                // the date/time range. The "event" split feeds the event-partial branch, and the
                // "history_log_id" split feeds the history-partial branch.
                string historyCommandEvent = eventCommand + historyCommand +  dateAndTimeCommand;
                string historyCommandHistory = eventCommand + historyLogCommand + dateAndTimeCommand;
                string historyCommandFileTracking = eventCommand + fileTrackingCommand + dateAndTimeCommand;
                string historyCommandInstError = eventCommand + instErrorCommand + dateAndTimeCommand;
                // This variable holds the history-partial SELECT, with the history_log_id filters
                // appended to the common columns and joins from CFRDBDeclarations.
                string eventStatementQuery = " SELECT " + CFRDBResources.CFRDBDeclarations.GeneralPartialHistorySqlCommon
                                    + historyCommandHistory;
                // The event-partial SELECT carries the filters split out under the "event" key.
                string committedEventStatementQuery = " SELECT " + CFRDBResources.CFRDBDeclarations.GeneralPartialEventSqlCommon
                                    + historyCommandEvent;
                // The file-tracking SELECT carries the file_tracking_log_id filters.
                string fileTrackingStatementQuery = " SELECT " + CFRDBResources.CFRDBDeclarations.GeneralPartialFileTrackingSqlCommon
                    + historyCommandFileTracking;           
                // The instrument-error branch is written inline. It joins Inst_error_log to the
                // computer, user, application and dataset tables by their id columns, returns the
                // log id as RecID and the literal 'IE' as Type, and ends with its own filter and
                // date/time tail.
                string instErrorLogQuery = " " +
                @"SELECT Inst_error_log.inst_error_log_id AS RecID,'IE' AS Type,date_time, computer_name, user_name, full_name, application_name, dataset_name " +
                @"FROM  Inst_error_log, Computer_info,User_info,Application_type,Dataset_identifier " +
                 "WHERE  Inst_error_log.computer_info_id = Computer_info.computer_info_id " +
                "AND Inst_error_log.user_info_id = User_info.user_info_id " +
                @"AND Inst_error_log.application_type_id = Application_type.application_type_id " +
                @"AND Inst_error_log.dataset_identifier_id = Dataset_identifier.dataset_identifier_id"
                    + historyCommandInstError;
                // A maximum of zero means no caller limit, and 10000 rows is used instead. For
                // example, maximumNumberOfRecords = 0 on Access gives "SELECT TOP 10000 * FROM (",
                // while 250 gives "SELECT TOP 250 * FROM (".
                long recordLimit = (maximumNumberOfRecords != 0) ? maximumNumberOfRecords : 10000;
                string topCommand;
                string bottomCommand;
                // Access limits the outer select with TOP and places the sort after the closing
                // parenthesis. Every other provider nests two selects: the sort sits right after
                // the union inside the innermost parentheses, and the middle select keeps rows
                // with ROWNUM <= limit. The sort is applied before the cut, so the first rows in
                // sort order are kept.
                if (provider == DBProvider.Provider_ACCESS)
                {
                    topCommand = "SELECT TOP " + recordLimit + " * FROM (";
                    bottomCommand = ") " + sortCommand;
                }
                else
                {
                    topCommand = " SELECT * FROM ( SELECT * FROM (";
                    // With recordLimit 250 the non-Access text becomes " SELECT * FROM ( SELECT *
                    // FROM (" + union + sort + ")WHERE ROWNUM <= 250)". The second parenthesis
                    // closes the innermost subquery and the last one closes the outer FROM.
                    bottomCommand = sortCommand + ")WHERE ROWNUM <= " + recordLimit + ")";
                }
                DataSet pRecordSet = null;
                // CreateRecordSet assigns the DataSet the results are loaded into. It receives the
                // raw maximum, which may be zero, not the defaulted recordLimit.
                CommonClass.CreateRecordSet(ref pRecordSet, maximumNumberOfRecords);
                // A null or empty _localDataSource selects the alternate source. Otherwise an
                // Access source is built from the local path, which is passed by ref, so the call
                // can update the field.
                CFRDBSource cfrSource = (string.IsNullOrEmpty(_localDataSource)) ? _alternateDbSource : ServiceManagerClass.CreateAccessDBSource(ref _localDataSource);
                // CheckDataBase opens a connection for the chosen source only to see whether an
                // Inst_error_log table exists. The instrument-error branch is joined in only in
                // that case, so a database without the table still gets a three-branch query that
                // can run.
                if (CheckDataBase(cfrSource))
                {
                    allCommandSql = topCommand + eventStatementQuery
                                    + " UNION " + committedEventStatementQuery
                                    + " UNION " + fileTrackingStatementQuery
                                    + " UNION " + instErrorLogQuery
                                    + bottomCommand;
                }
                else
                {
                    allCommandSql = topCommand + eventStatementQuery
                                    + " UNION " + committedEventStatementQuery
                                    + " UNION " + fileTrackingStatementQuery
                                    + bottomCommand;
                }

               
                // Runs the finished SQL against the committed database type with the chosen
                // source. The returned string is empty on success and holds the error text
                // otherwise.
                string lpszErrorString = GetServiceManager().ExecuteQuerySQL(ref allCommandSql, ref pRecordSet, DatabaseType.Committed,ref cfrSource);
                // The reader is created before the error check, from whatever the execution left
                // in pRecordSet.
                DataTableReader recordReader = pRecordSet.CreateDataReader();

                if (lpszErrorString.Length == 0)
                {
                    // The count returned to the caller comes from the reader over the loaded rows,
                    // not from recordLimit.
                    parameterNumberOfRecord = GetRecordCount(recordReader);
                    returnValue = ErrorConstants.cFDataAccessNoError;
                    // ConvertRecordsetToAll fills resultArray from the DataSet. If it fails, the
                    // success code becomes a general service error, but objResults is still
                    // replaced with whatever resultArray holds.
                    if (!ConvertRecordsetToAll(pRecordSet, ref resultArray))
                    {
                        returnValue = CFRDBDeclarations.DatabaseServiceGeneralError;
                    }
                    else
                    {
                        // The reader is closed only on the path where the conversion succeeded.
                        recordReader.Close();
                    }
                    objResults = resultArray;
                }
                else
                {
                    // Only this exact connection-failure text is stored through LastError and
                    // mapped to the connection-failed code. Any other error text leaves E_FAIL and
                    // stores no last error.
                    if (lpszErrorString == "Failed to connect to Daltelix database")
                    {
                        LastError(ref lpszErrorString);
                        returnValue = CFRDBDeclarations.DatabaseServiceConnectionFailed;
                    }
                }
            }            
            return returnValue;
        }
        /// <summary>
        /// This method is used to query all the tables
        /// </summary>
        public Int32 QueryAllTables(ref Object objAllConditions, ref Object objDateTime, ref Object objSortCondition
                          , ref Object objResults, ref DataSet allTable, int startIndex, int endIndex)
        {
            // This overload returns a DataSet page through allTable and leaves objResults
            // untouched. Its failure defaults, casts and validation match the overload above.
            Int32 returnValue = Convert.ToInt32(E_FAIL);
            ClearLastError();
            object[] allConditionsArray = (object[])objAllConditions;
            object[] dateTimeConditionArray = (object[])objDateTime;
            object[] sortArray = (object[])objSortCondition;
            object[] resultArray = (object[])objResults;
            GetServiceManager().ProcessID = Convert.ToInt32(m_dwClientProcessID);
            // It passes 0 as the maximum record count, because paging by startIndex and endIndex
            // replaces a row limit here.
            QueryConditions queryConditions = new QueryConditions(_alternateDbSource.GetDBProvider, false, 0,
                                                                allConditionsArray,
                                                                sortArray,
                                                                dateTimeConditionArray,
                                                                resultArray);

            // If validation fails, allTable is not assigned and E_FAIL is returned.
            if (queryConditions.IsOk())
            {
                DBProvider provider = GetDBProvider();
                //Set the Db condition
                DBFilterCollection eventFiters = new DBFilterCollection();
                DBFilterCollection HistoryFiters = new DBFilterCollection();
                DBFilterCollection FileTrackingFilters = new DBFilterCollection();
                DBFilterCollection instErrorFilters = new DBFilterCollection();
                // The per-table split and fragment building match the limited overload, so the
                // same filters reach the same branches.
                QueryConditions.SplitOutSystemCmdFilters(queryConditions.SystemCmd(), "event", ref eventFiters);
                QueryConditions.SplitOutSystemCmdFilters(queryConditions.SystemCmd(), "history_log_id", ref HistoryFiters);
                QueryConditions.SplitOutSystemCmdFilters(queryConditions.SystemCmd(), "file_tracking_log_id"
                                                     , ref FileTrackingFilters);
                QueryConditions.SplitOutSystemCmdFilters(queryConditions.SystemCmd(), "inst_error_log_id"
                                                     , ref instErrorFilters);
                string eventCommand = String.Empty;
                string historyCommand = String.Empty;
                string historyLogCommand = String.Empty;
                string fileTrackingCommand = String.Empty;
                string instErrorCommand = String.Empty;
                string allCommandSql = String.Empty;
                ConstructStringFilterSQL(ref eventCommand, queryConditions.Filters, provider);
                ConstructStringFilterSQL(ref historyCommand, eventFiters, provider);
                ConstructStringFilterSQL(ref historyLogCommand, HistoryFiters, provider);
                ConstructStringFilterSQL(ref fileTrackingCommand, FileTrackingFilters, provider);
                ConstructStringFilterSQL(ref instErrorCommand, instErrorFilters, provider);
                string dateAndTimeCommand = String.Empty;
                ConstructDateTimeSQL(provider, ref dateAndTimeCommand, queryConditions.DateTime());
                string sortCommand = String.Empty;
                ConstructSortSQL(ref sortCommand, queryConditions.Sort());
                // Each branch's tail is shared filters, table filters, then the date/time range,
                // as in the limited overload.
                string historyCommandEvent = eventCommand + historyCommand + dateAndTimeCommand;
                string historyCommandHistory = eventCommand + historyLogCommand + dateAndTimeCommand;
                string historyCommandFileTracking = eventCommand + fileTrackingCommand + dateAndTimeCommand;
                string historyCommandInstError = eventCommand + instErrorCommand + dateAndTimeCommand;
                string eventStatementQuery = " SELECT " + CFRDBResources.CFRDBDeclarations.GeneralPartialHistorySqlCommon
                                    + historyCommandHistory;
                string committedEventStatementQuery = " SELECT " + CFRDBResources.CFRDBDeclarations.GeneralPartialEventSqlCommon
                                    + historyCommandEvent;
                string fileTrackingStatementQuery = " SELECT " + CFRDBResources.CFRDBDeclarations.GeneralPartialFileTrackingSqlCommon
                    + historyCommandFileTracking;
                string instErrorLogQuery = " " +
                @"SELECT Inst_error_log.inst_error_log_id AS RecID,'IE' AS Type,date_time, computer_name, user_name, full_name, application_name, dataset_name " +
                @"FROM  Inst_error_log, Computer_info,User_info,Application_type,Dataset_identifier " +
                 "WHERE  Inst_error_log.computer_info_id = Computer_info.computer_info_id " +
                "AND Inst_error_log.user_info_id = User_info.user_info_id " +
                @"AND Inst_error_log.application_type_id = Application_type.application_type_id " +
                @"AND Inst_error_log.dataset_identifier_id = Dataset_identifier.dataset_identifier_id"
                    + historyCommandInstError;
                string topCommand;
                string bottomCommand;
                // Neither provider form puts a TOP or ROWNUM limit in the SQL. On non-Access
                // providers the sort still sits inside the nested selects, followed by two closing
                // parentheses.
                if (provider == DBProvider.Provider_ACCESS)
                {
                    topCommand = "SELECT * FROM (";
                    bottomCommand = ") " + sortCommand;
                }
                else
                {
                    topCommand = " SELECT * FROM ( SELECT * FROM (";
                    bottomCommand = sortCommand + "))";
                }
                // A plain new DataSet is used here, not CreateRecordSet, since no record maximum
                // applies.
                DataSet pRecordSet = new DataSet();
                // The source choice and the Inst_error_log check follow the same rules as the
                // limited overload.
                CFRDBSource cfrSource = (string.IsNullOrEmpty(_localDataSource)) ? _alternateDbSource : ServiceManagerClass.CreateAccessDBSource(ref _localDataSource);
               
                if (CheckDataBase(cfrSource))
                {
                    allCommandSql = topCommand + eventStatementQuery
                                    + " UNION " + committedEventStatementQuery
                                    + " UNION " + fileTrackingStatementQuery
                                    + " UNION " + instErrorLogQuery
                                    + bottomCommand;
                }
                else
                {
                    allCommandSql = topCommand + eventStatementQuery
                                    + " UNION " + committedEventStatementQuery
                                    + " UNION " + fileTrackingStatementQuery
                                    + bottomCommand;
                }

                // This ExecuteQuerySQL overload receives the start and end indexes and the table
                // name "AllTable", so the service manager decides which rows of the unioned result
                // end up in pRecordSet.
                string lpszErrorString = GetServiceManager().ExecuteQuerySQL(ref allCommandSql, ref pRecordSet, DatabaseType.Committed,ref cfrSource,startIndex,endIndex, "AllTable");

                if (lpszErrorString.Length == 0)
                {
                    returnValue = ErrorConstants.cFDataAccessNoError;
                    // On success the loaded DataSet itself goes back to the caller. No row count
                    // or array conversion is done on this path.
                    allTable = pRecordSet;
                }
                else
                {
                    // As above, only the exact connection-failure text is stored and mapped to a
                    // distinct code.
                    if (lpszErrorString == "Failed to connect to Daltelix database")
                    {
                        LastError(ref lpszErrorString);
                        returnValue = CFRDBDeclarations.DatabaseServiceConnectionFailed;
                    }
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Returns true only when the source's connection lists a base table named Inst_error_log,
        /// compared case-insensitively. An OleDbException anywhere inside the try logs its message
        /// and leaves the result false.
        /// </summary>
        private bool CheckDataBase(CFRDBResources.CFRDBSource source)
        {
            bool result = false;
            // isOpen records whether this method opened the connection itself, so the finally
            // block never closes a connection that was already open when it arrived.
            bool isOpen = false;
           
            // Despite its name, this list collects the table names read from the schema, not
            // schema restrictions.
            ArrayList restrictions = new ArrayList();
            OleDbConnection conn = null;

            try
            {
               
                    // An empty source means the committed database, so the service manager's
                    // global connection is reused instead of building a new one.
                    if (source.IsEmptySource())
                    {
                        //section for the Committed Dbase
                        conn = GetServiceManager().GetGlobalDBConnection;

                    }
                    else if (source != null)
                    {
                        // Builds a new connection from the source fields. A provider that matches
                        // no case leaves conn as null.
                        switch (source.Provider)
                        {
                            case DBProvider.Provider_ACCESS:
                                // Access files open through the Jet OLE DB 4.0 provider, with the
                                // file path as data source and the source password as the Jet
                                // database password.
                                string strProvider = "Provider=" + (string)"Microsoft.Jet.OLEDB.4.0" +";";
                                OleDbConnectionStringBuilder tempBuilder = new OleDbConnectionStringBuilder(strProvider);
                                tempBuilder.DataSource = source.DataSource;
                                tempBuilder["Jet OLEDB:Database Password"] = source.Password;
                                conn = new OleDbConnection(tempBuilder.ConnectionString);
                                break;
                            case DBProvider.Provider_SQL_SERVER:
                            case DBProvider.Provider_ORACLE:
                                // SQL Server and Oracle sources share one branch, and both use the
                                // provider name held in the service manager's OracleProvider, with
                                // the source's user id and password.
                                string olebstring = "Provider=" + GetServiceManager().OracleProvider;
                                OleDbConnectionStringBuilder tempBuilder1 = new OleDbConnectionStringBuilder(olebstring);
                                tempBuilder1.DataSource = source.DataSource;
                                tempBuilder1["User Id"] = source.UserName;
                                tempBuilder1["Password"] = source.Password;
                                    conn = new OleDbConnection(tempBuilder1.ConnectionString); 
                                    break;
                            default:
                                break;
                        }
                    }
              

             DataTable dataTableTemp = null;
             // The list is still empty at this point, so the schema is read on every call.
             if (restrictions.Count == 0)
              {
                 // Opens only a closed connection and records that it did so. A global connection
                 // that is already open stays open for its other users.
                 if (conn.State != ConnectionState.Open)
                 {
                     conn.Open();
                     isOpen = true;
                 }
                  // The OLE DB tables schema takes restrictions in the order catalog, schema,
                  // table name, table type. Passing null, null, null, "TABLE" lists every base
                  // table and leaves out views and system tables.
                  dataTableTemp =  conn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] {null, null, null, "TABLE"});
              
              }
             foreach (DataRow row in dataTableTemp.Rows)
             {
                restrictions.Add(row["TABLE_NAME"].ToString());
             }
            const string cFRTABLE_INSTRUMENT_ERROR = "Inst_error_log";
            // The loop scans every name and only ever sets the result to true, so one match
            // anywhere is enough.
            for (int i = 0; i < restrictions.Count; i++)
            {
                // Both sides are upper-cased with the current thread's culture before an
                // ordinal-by-default Compare. For example, "inst_error_log" and "INST_ERROR_LOG"
                // both count as the instrument error table.
                if (string.Compare((restrictions[i].ToString()).ToUpper(System.Threading.Thread.CurrentThread.CurrentCulture), cFRTABLE_INSTRUMENT_ERROR.ToUpper(System.Threading.Thread.CurrentThread.CurrentCulture)) == 0)
                {
                    result = true;
                }
            }
           
            }
            catch (OleDbException oleDbexp)
            {
                // Connection or schema failures are logged through the service manager rather than
                // thrown, and the false result makes callers leave out the instrument-error
                // branch. Other exception types still leave the method after the finally block
                // runs.
                GetServiceManager().WriteToFile(oleDbexp.Message, this);
            }
            finally
            {
                // The connection is closed only if it exists, is open, and was opened by this
                // call.
                if (conn != null)
                {
                    if (conn.State == ConnectionState.Open)
                    {
                        if (isOpen)
                        {
                            conn.Close();
                        
                        }
                    }
                }
             
            }
                return result;
        }
        /// <summary>
        /// Text-condition overload: it converts each string into the object-array form and
        /// delegates to the limited object-array QueryAllTables, then flattens the rows into a
        /// single delimited string.
        /// </summary>
        public Int32 QueryAllTables(Int64 maximumNumberOfRecords, String allConditions, String dateTime, String sortCondition
        , ref Object objResults, ref Int64 parameterNumberOfRecord)
        {
            Int32 returnValue;
            Object allConditionsObject = CastDBFilterToObjectArray(allConditions);
            Object dateTimeObject = CastDateTimeConditionToObjectArray(dateTime);
            Object sortObject = CastCSortArrayToObjectArray(sortCondition);
            // The placeholder result array takes its length from the incoming record count. The
            // callee may replace it through the ref argument.
            Object[] resultStream = new Object[parameterNumberOfRecord];
            Object resultObject = resultStream;
            // The record count goes by ref, so the callee's row count comes back to this method's
            // caller.
            returnValue = QueryAllTables(maximumNumberOfRecords, ref allConditionsObject,
                                         ref dateTimeObject, ref sortObject, ref resultObject, ref parameterNumberOfRecord);

            // The callee may have swapped in a new array, so the flattened rows are taken from
            // resultObject, not from the original resultStream.
            resultStream = (Object[])resultObject;
            objResults = CastAllTableObjectToStringStream(resultStream);
            return returnValue;
        }

        //Convert AllTable Objects To Strings 
        public static String CastAllTableObjectToStringStream(Object[] objAllTables)
        {

            // Each element must be an object[] with at least eight entries, read in the order
            // RecID, date_time, dataset_name, computer_name, user_name, full_name,
            // application_name, type. For example {7, t, "ds", "pc", "u", "F", "app", "H"} becomes
            // "RecID||7!!date_time||t!!dataset_name||ds!!computer_name||pc!!user_name||u!!full_name||F!!application_name||app!!type||H~|~".
            StringBuilder builder = new StringBuilder();

            // A null array gives an empty string. A null element still adds a bare "~|~", so the
            // number of separators always equals the array length.
            if (objAllTables != null)
            {
                for (int i = 0; i < objAllTables.Length; i++)
                {
                    StringBuilder oneRecord = new StringBuilder();
                    object[] currentAllTableItem = (object[])objAllTables[i];

                    if (currentAllTableItem != null)
                    {
                        oneRecord.Append("RecID||" + currentAllTableItem[0] + "!!");
                        oneRecord.Append("date_time||" + currentAllTableItem[1] + "!!");
                        oneRecord.Append("dataset_name||" + currentAllTableItem[2] + "!!");
                        oneRecord.Append("computer_name||" + currentAllTableItem[3] + "!!");
                        oneRecord.Append("user_name||" + currentAllTableItem[4] + "!!");
                        oneRecord.Append("full_name||" + currentAllTableItem[5] + "!!");
                        oneRecord.Append("application_name||" + currentAllTableItem[6] + "!!");
                        oneRecord.Append("type||" + currentAllTableItem[7]);

                    }
                    builder.Append(oneRecord.Append("~|~"));
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// This method is used to query uncommitted history table
        /// </summary>
        public Int32 QueryUncommittedHistoryTable(Int64 maximumNumberOfRecords,
                                                      ref Object stringCondition,
                                                      ref Object sortCondition,
                                                      ref Object dateTimeCondition,
                                                      ref Object objResults,
                                                      ref Int64 parameterNumberOfRecord,
                                                      ref String parameterSqlString)
        {
            // The result starts as E_FAIL and is replaced only by a named success or error code
            // below.
            Int32 returnValue = Convert.ToInt32(E_FAIL);
            try
            {
                ClearLastError();
                // Rows are gathered into this list and turned into the object[] handed back
                // through objResults.
                ArrayList arrayToReturn = new ArrayList();
                object[] stringArray = (object[])stringCondition;
                object[] sortArray = (object[])sortCondition;
                object[] dateTimeArray = (object[])dateTimeCondition;
                object[] resultArray = (object[])objResults;
                // The query runs when an alternate source is set or the caller passes -1 as the
                // record count. Otherwise the method reports success with an empty result array.
                if ((_alternateDbSource != null) || (parameterNumberOfRecord == -1))
                {
                    // Validation here passes true in the flag slot, unlike the committed
                    // QueryAllTables paths, along with the caller's maximum and arrays.
                    QueryConditions queryConditions = new QueryConditions(_alternateDbSource.GetDBProvider, true,
                                                                            maximumNumberOfRecords, stringArray,
                                                                            sortArray, dateTimeArray, resultArray);

                    if (queryConditions.IsOk())
                    {
                        DataSet dpRecordSet = null;
                        // Allocates the DataSet that WriteUncommittedRecords fills with the
                        // pending history rows.
                        CommonClass.CreateRecordSet(ref dpRecordSet, maximumNumberOfRecords);
                        // The service manager supplies the uncommitted history rows directly. A
                        // non-empty error string maps to a general service error, and the result
                        // array stays empty.
                        string lpszErrorString = GetServiceManager().WriteUncommittedRecords(ref dpRecordSet,
                                                                      DBServiceTableType.ETUncommittedHistoryTable);

                        if (lpszErrorString.Length != 0)
                        {
                            returnValue = CFRDBDeclarations.DatabaseServiceGeneralError;
                        }
                        else
                        {
                            string strSqlString = string.Empty;
                            // ConstructFilterSQL turns the conditions into SQL text that is only
                            // returned through parameterSqlString. This method does not run it
                            // against dpRecordSet.
                            ConstructFilterSQL(queryConditions, DBServiceTableType.ETUncommittedHistoryTable, ref strSqlString);
                            parameterSqlString = strSqlString;
                            if (lpszErrorString.Length == 0)
                            {
                                // The count reported back is the number of rows in the first table
                                // the write produced.
                                parameterNumberOfRecord = dpRecordSet.Tables[0].Rows.Count;
                                if (parameterNumberOfRecord > 0)
                                {                                    
                                    // Two untyped columns, string by default, are added so each
                                    // row can carry a RecID of 0 and the Type label "H", the same
                                    // two labels the committed query gives its rows.
                                    DataColumn recIDColumn = new DataColumn("RecID");
                                    DataColumn typeColumn = new DataColumn("Type");
                                    dpRecordSet.Tables[0].Columns.Add(recIDColumn);
                                    dpRecordSet.Tables[0].Columns.Add(typeColumn);

                                    foreach (DataRow row in dpRecordSet.Tables[0].Rows)
                                    {
                                        row["RecID"] = 0;
                                        row["Type"] = "H";
                                    }
                                    // The labelled rows are copied into the list, and the zero-row
                                    // case skips both labelling and copying.
                                    CFRDBServiceResources.CopyHistoryQueryResultsToSafeArray(dpRecordSet, ref arrayToReturn);
                                }
                                returnValue = ErrorConstants.cFDataAccessNoError;
                            }
                            else
                            {
                                LastError(ref lpszErrorString);
                                returnValue = CFRDBDeclarations.DatabaseServiceSqlSyntaxError;

                            }
                        }
                    }
                }
                else
                {
                    returnValue = ErrorConstants.cFDataAccessNoError;
                }

                // This runs on every path that does not throw, so objResults is always replaced,
                // possibly by an empty array, even when an error code is returned.
                resultArray = arrayToReturn.ToArray();
                objResults = resultArray;
                arrayToReturn.Clear();
            }
            catch
            {
                // Rethrows the original exception unchanged. No error code is set and objResults
                // may not have been replaced.
                throw;
            }

            return returnValue;
        }

        /// <summary>
        /// Text-condition overload of the uncommitted history query. It converts the three strings,
        /// delegates to the object-array version and flattens the rows.
        /// </summary>
        public Int32 QueryUncommittedHistoryTable(Int64 maximumNumberOfRecords,
                                                        String condition,
                                                        String sortCondition,
                                                        String dateTimeCondition,
                                                        ref Object objResults,
                                                        ref Int64 parameterNumberOfRecord,
                                                        ref String parameterSqlString)
        {

            Int32 returnValue;
            Object dbCondition = CastDBFilterToObjectArray(condition);
            Object sortObjectCondition = CastCSortArrayToObjectArray(sortCondition);
            Object dateTimeObjCondition = CastDateTimeConditionToObjectArray(dateTimeCondition);
            // The placeholder array is sized from the incoming record count. The callee always
            // replaces it on return without an exception.
            Object[] resultStream = new Object[parameterNumberOfRecord];
            Object resultObject = resultStream;

            returnValue = QueryUncommittedHistoryTable(maximumNumberOfRecords, ref dbCondition,
                                ref sortObjectCondition, ref dateTimeObjCondition, ref resultObject,
                                ref parameterNumberOfRecord, ref parameterSqlString);

            resultStream = (Object[])resultObject;
            // The flattened string, not an array, is what the caller receives through objResults.
            objResults = CastUncommittedHistoryToStringStream(resultStream);
            return returnValue;
        }

        //Cast Output Array to StringStream
        public static String CastUncommittedHistoryToStringStream(Object[] objUncommittedHistoryArray)
        {
            // Each element needs 21 entries in this order: RecID, date_time, Type, the four name
            // fields, dataset_name, file_name, path, old_row, new_row, change_type, item_changed,
            // old_value, new_value and user_data_1 to 5. Type sits third here, unlike the
            // combined-table format.
            StringBuilder builder = new StringBuilder();
            // A null array gives an empty string, and each null element adds a bare "~|~".
            if (objUncommittedHistoryArray != null)
            {
                for (int i = 0; i < objUncommittedHistoryArray.Length; i++)
                {
                    StringBuilder oneRecord = new StringBuilder();
                    object[] currentHistoryItem = (object[])objUncommittedHistoryArray[i];
                    if (currentHistoryItem != null)
                    {
                        oneRecord.Append("RecID||" + currentHistoryItem[0] + "!!");
                        oneRecord.Append("date_time||" + currentHistoryItem[1] + "!!");
                        oneRecord.Append("Type||" + currentHistoryItem[2] + "!!");
                        oneRecord.Append("computer_name||" + currentHistoryItem[3] + "!!");
                        oneRecord.Append("user_name||" + currentHistoryItem[4] + "!!");
                        oneRecord.Append("full_name||" + currentHistoryItem[5] + "!!");
                        oneRecord.Append("application_name||" + currentHistoryItem[6] + "!!");
                        oneRecord.Append("dataset_name||" + currentHistoryItem[7] + "!!");
                        oneRecord.Append("file_name||" + currentHistoryItem[8] + "!!");
                        oneRecord.Append("path||" + currentHistoryItem[9] + "!!");
                        oneRecord.Append("old_row||" + currentHistoryItem[10] + "!!");
                        oneRecord.Append("new_row||" + currentHistoryItem[11] + "!!");
                        oneRecord.Append("change_type||" + currentHistoryItem[12] + "!!");
                        oneRecord.Append("item_changed||" + currentHistoryItem[13] + "!!");
                        oneRecord.Append("old_value||" + currentHistoryItem[14] + "!!");
                        oneRecord.Append("new_value||" + currentHistoryItem[15] + "!!");
                        oneRecord.Append("user_data_1||" + currentHistoryItem[16] + "!!");
                        oneRecord.Append("user_data_2||" + currentHistoryItem[17] + "!!");
                        oneRecord.Append("user_data_3||" + currentHistoryItem[18] + "!!");
                        oneRecord.Append("user_data_4||" + currentHistoryItem[19] + "!!");
                        oneRecord.Append("user_data_5||" + currentHistoryItem[20]);
                    }
                    builder.Append(oneRecord.Append("~|~"));
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// This method is used to query uncommitted event table
        /// </summary>
        public Int32 QueryUncommittedEventTable(Int64 maximumNumberOfRecords,
                                                ref Object stringCondition,
                                                ref Object sortCondition,
                                                ref Object dateTimeCondition,
                                                ref Object objResults,
                                                ref Int64 parameterNumberOfRecord,
                                                ref String parameterSqlString)
        {
            // The flag below records whether event details were found in the second table, which
            // decides whether the rows are copied in a labelled form.
            Int32 returnValue = Convert.ToInt32(E_FAIL);
             bool foundEventMessageDetails = false;
            try
            {
                ClearLastError();
                ArrayList arrayToReturn = new ArrayList();
                object[] stringArray = (object[])stringCondition;
                object[] sortArray = (object[])sortCondition;
                object[] dateTimeArray = (object[])dateTimeCondition;
                object[] resultArray = (object[])objResults;
                // Same gate as the history query: it runs with an alternate source set, or with -1
                // passed as the count.
                if ((_alternateDbSource != null) || (parameterNumberOfRecord == -1))
                {
                    // Conditions are validated the same way as for the history query, with the
                    // flag set to true.
                    QueryConditions queryConditions = new QueryConditions(_alternateDbSource.GetDBProvider, true,
                                                                        maximumNumberOfRecords, stringArray,
                                                                        sortArray, dateTimeArray, resultArray);

                    if (queryConditions.IsOk())
                    {
                        DataSet dpRecordSet = null;
                        CommonClass.CreateRecordSet(ref dpRecordSet, maximumNumberOfRecords);
                        // The service manager writes the uncommitted event rows into the DataSet.
                        // A non-empty error string maps to a general service error.
                        string lpszErrorString = GetServiceManager().WriteUncommittedRecords(ref dpRecordSet,
                                                                      DBServiceTableType.ETUncommittedEventTable);

                        if (lpszErrorString.Length != 0)
                        {
                            returnValue = CFRDBDeclarations.DatabaseServiceGeneralError;
                        }
                        else
                        {
                            string strSqlString = string.Empty;
                            // The filter SQL is only built and returned to the caller. It is not
                            // applied to the rows written above.
                            ConstructFilterSQL(queryConditions, DBServiceTableType.ETUncommittedEventTable, ref strSqlString);
                            parameterSqlString = strSqlString;
                            if (lpszErrorString.Length == 0)
                            {
                                // When the write produces exactly three tables, the event rows are
                                // read from the table at index 1 and the count comes from it. With
                                // any other table count, the count comes from the first table
                                // instead.
                                if (dpRecordSet.Tables.Count == 3)
                                {
                                    if (dpRecordSet.Tables[1] != null)
                                    {
                                        parameterNumberOfRecord = dpRecordSet.Tables[1].Rows.Count;
                                        foundEventMessageDetails = true;
                                    }
                                }
                                else
                                {
                                    parameterNumberOfRecord = dpRecordSet.Tables[0].Rows.Count;
                                }
                                // A zero count skips copying, so the method reports success with
                                // an empty array.
                                if (parameterNumberOfRecord > 0)
                                {
                                    if (foundEventMessageDetails)
                                    {
                                        // The event table is merged into a new DataSet that uses
                                        // the current culture, so it becomes that DataSet's only
                                        // table. RecID 0 and Type "E" can then be added without
                                        // changing the service manager's DataSet.
                                        DataSet tempDataSet = new DataSet();
                                        tempDataSet.Locale = System.Threading.Thread.CurrentThread.CurrentCulture;
                                        tempDataSet.Merge(dpRecordSet.Tables[1]);
                                        DataColumn recIDColumn = new DataColumn("RecID");
                                        DataColumn typeColumn = new DataColumn("Type");
                                        tempDataSet.Tables[0].Columns.Add(recIDColumn);
                                        tempDataSet.Tables[0].Columns.Add(typeColumn);

                                        foreach (DataRow row in tempDataSet.Tables[0].Rows)
                                        {
                                            row["RecID"] = 0;
                                            row["Type"] = "E";
                                        }
                                        // The labelled copy is what goes into the result list in
                                        // the three-table case.
                                        CFRDBServiceResources.CopyEventQueryResultsToSafeArray(tempDataSet, ref arrayToReturn);
                                        // Resets the flag after use, so it applies only to the
                                        // rows just copied.
                                        foundEventMessageDetails = false;
                                    }
                                    else
                                    {
                                        // Outside the three-table case the whole DataSet is copied
                                        // as written, without RecID or Type columns added here.
                                        CFRDBServiceResources.CopyEventQueryResultsToSafeArray(dpRecordSet, ref arrayToReturn);
                                    }
                                }
                                returnValue = ErrorConstants.cFDataAccessNoError;
                            }
                            else
                            {
                                
                                LastError(ref lpszErrorString);
                                // This branch maps the stored error to the SQL syntax error code.
                                returnValue = CFRDBDeclarations.DatabaseServiceSqlSyntaxError;
                            }
                        }

                    }
                }
                else
                {
                    returnValue = ErrorConstants.cFDataAccessNoError;
                }

                // As in the history query, the result array is replaced on every path that does
                // not throw.
                resultArray = arrayToReturn.ToArray();
                objResults = resultArray;
                arrayToReturn.Clear();
            }
            catch
            {
                throw;
            }

            return returnValue;
        }

        /// <summary>
        /// Text-condition overload of the uncommitted event query. It converts the three strings,
        /// delegates to the object-array version and flattens the result.
        /// </summary>
        public Int32 QueryUncommittedEventTable(Int64 maximumNumberOfRecords,
                                                String condition,
                                                String sortCondition,
                                                String dateTimeCondition,
                                                ref Object objResults,
                                                ref Int64 parameterNumberOfRecord,
                                                ref String parameterSqlString)
        {
            Int32 returnValue;
            Object dbCondition = CastDBFilterToObjectArray(condition);
            Object sortObjectCondition = CastCSortArrayToObjectArray(sortCondition);
            Object dateTimeObjCondition = CastDateTimeConditionToObjectArray(dateTimeCondition);
            // This placeholder is sized from maximumNumberOfRecords rather than the incoming
            // count, unlike the history overload.
            Object[] resultStream = new Object[maximumNumberOfRecords];
            Object resultObject = resultStream;

            returnValue = QueryUncommittedEventTable(maximumNumberOfRecords, ref dbCondition,
                                ref sortObjectCondition, ref dateTimeObjCondition, ref resultObject,
                                ref parameterNumberOfRecord, ref parameterSqlString);

            resultStream = (Object[])resultObject;
            objResults = CastUncommittedEventToStringStream(resultStream);
            return returnValue;
        }
        /// <summary>
        /// Each element needs 11 entries: RecID, date_time, Type, computer_name, user_name,
        /// full_name, application_name, dataset_name, event, response and comments, with the last
        /// written without a trailing "!!". For example a null element adds only "~|~".
        /// </summary>
        public static String CastUncommittedEventToStringStream(Object[] objUncommittedEventRecords)
        {
            StringBuilder builder = new StringBuilder();
            if (objUncommittedEventRecords != null)
            {
                for (int i = 0; i < objUncommittedEventRecords.Length; i++)
                {
                    StringBuilder oneRecord = new StringBuilder();
                    object[] currentEventItem = (object[])objUncommittedEventRecords[i];

                    if (currentEventItem != null)
                    {
                        oneRecord.Append("RecID||" + currentEventItem[0] + "!!");
                        oneRecord.Append("date_time||" + currentEventItem[1] + "!!");

                        oneRecord.Append("Type||" + currentEventItem[2] + "!!");
                        oneRecord.Append("computer_name||" + currentEventItem[3] + "!!");
                        oneRecord.Append("user_name||" + currentEventItem[4] + "!!");
                        oneRecord.Append("full_name||" + currentEventItem[5] + "!!");
                        oneRecord.Append("application_name||" + currentEventItem[6] + "!!");
                        oneRecord.Append("dataset_name||" + currentEventItem[7] + "!!");
                        oneRecord.Append("event||" + currentEventItem[8] + "!!");
                        oneRecord.Append("response||" + currentEventItem[9] + "!!");
                        oneRecord.Append("comments||" + currentEventItem[10]);
                    }
                    builder.Append(oneRecord.Append("~|~"));
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// This method is used to query uncommitted file tracking table
        /// </summary>
        public Int32 QueryUncommittedFileTrackingTable(Int64 maximumNumberOfRecords,
                                                           ref Object stringCondition,
                                                           ref Object sortCondition,
                                                           ref Object dateTimeCondition,
                                                           ref Object objResults,
                                                           ref Int64 parameterNumberOfRecord,
                                                           ref String parameterSqlString)
        {
            // This uses the same flow as the event query, but the detail table sits at index 2 and
            // the copy goes through an instance of CFRDBServiceResources.
            Int32 returnValue = Convert.ToInt32(E_FAIL);
            bool foundFileTrackingDetails = false;
            try
            {
                ClearLastError();
                ArrayList arrayToReturn = new ArrayList();
                object[] stringArray = (object[])stringCondition;
                object[] sortArray = (object[])sortCondition;
                object[] dateTimeArray = (object[])dateTimeCondition;
                object[] resultArray = (object[])objResults;
                // Same gate as the other uncommitted queries: an alternate source is set, or -1 is
                // passed as the count.
                if ((_alternateDbSource != null) || (parameterNumberOfRecord == -1))
                {
                    QueryConditions queryConditions = new QueryConditions(_alternateDbSource.GetDBProvider, true,
                                                                        maximumNumberOfRecords, stringArray,
                                                                        sortArray, dateTimeArray, resultArray);

                    if (queryConditions.IsOk())
                    {
                        DataSet dpRecordSet = null;
                        // The file-tracking copy method is called on this instance, while the
                        // history and event copies are static calls.
                        CFRDBServiceResources serviceResources = new CFRDBServiceResources();
                        CommonClass.CreateRecordSet(ref dpRecordSet, maximumNumberOfRecords);
                        // The service manager writes the uncommitted file-tracking rows into the
                        // DataSet. A non-empty error string maps to a general service error.
                        string lpszErrorString = GetServiceManager().WriteUncommittedRecords(ref dpRecordSet,
                                                                      DBServiceTableType.ETUncommittedFileTrackingTable);

                        if (lpszErrorString.Length != 0)
                        {
                            returnValue = CFRDBDeclarations.DatabaseServiceGeneralError;
                        }
                        else
                        {
                            string strSqlString = string.Empty;
                            // The filter SQL is only returned through parameterSqlString and is
                            // not run here.
                            ConstructFilterSQL(queryConditions, DBServiceTableType.ETUncommittedFileTrackingTable, ref strSqlString);
                            parameterSqlString = strSqlString;
                            if (lpszErrorString.Length == 0)
                            {
                                // With exactly three tables, the count and the rows come from the
                                // table at index 2. Otherwise the count comes from the first table
                                // and the whole DataSet is copied unchanged.
                                if (dpRecordSet.Tables.Count == 3)
                                {
                                    if (dpRecordSet.Tables[2] != null)
                                    {
                                        parameterNumberOfRecord = dpRecordSet.Tables[2].Rows.Count;
                                        foundFileTrackingDetails = true;
                                    }
                                }
                                else
                                {
                                    parameterNumberOfRecord = dpRecordSet.Tables[0].Rows.Count;
                                }
                                if (parameterNumberOfRecord > 0)
                                {
                                    if (foundFileTrackingDetails)
                                    {
                                        // The file-tracking table is merged into a new DataSet
                                        // that uses the current culture, so it becomes that
                                        // DataSet's first table, ready for the RecID 0 and Type
                                        // "F" columns.
                                        DataSet tempDataSet = new DataSet();
                                        tempDataSet.Locale = System.Threading.Thread.CurrentThread.CurrentCulture;
                                        tempDataSet.Merge(dpRecordSet.Tables[2]);
                                        DataColumn recIDColumn = new DataColumn("RecID");
                                        DataColumn typeColumn = new DataColumn("Type");
                                        tempDataSet.Tables[0].Columns.Add(recIDColumn);
                                        tempDataSet.Tables[0].Columns.Add(typeColumn);

                                        foreach (DataRow row in tempDataSet.Tables[0].Rows)
                                        {
                                            row["RecID"] = 0;
                                            row["Type"] = "F";
                                        }
                                        // The labelled rows are copied into the result list. The
                                        // flag is then cleared so it applies only to this copy.
                                        serviceResources.CopyFileTrackingQueryResultsToSafeArray(tempDataSet, ref arrayToReturn);
                                        foundFileTrackingDetails = false;
                                    }
                                    else
                                    {
                                        serviceResources.CopyFileTrackingQueryResultsToSafeArray(dpRecordSet, ref arrayToReturn);
                                    }
                                }
                                // Success is reported whether or not any rows were copied.
                                returnValue = ErrorConstants.cFDataAccessNoError;
                            }
                            else
                            {
                                LastError(ref lpszErrorString);
                                returnValue = CFRDBDeclarations.DatabaseServiceSqlSyntaxError;
                            }
                        }

                    }
                }
                else
                {
                    returnValue = ErrorConstants.cFDataAccessNoError;
                }

                // Replaced on every path that does not throw, so callers always get a fresh,
                // possibly empty, object[].
                resultArray = arrayToReturn.ToArray();
                objResults = resultArray;
                arrayToReturn.Clear();


            }
            catch
            {
                foundFileTrackingDetails = false;

                // Rethrows the original exception unchanged after resetting the local flag.
                throw;
            }                    
            return returnValue;
        }
    }
}
