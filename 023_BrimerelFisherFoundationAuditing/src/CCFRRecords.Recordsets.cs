/*
 * Reads audit records (history, event, file tracking and instrument error) for a CCFRRecords
 * instance and reshapes them for callers. Every query here picks its database the same way: an
 * Access source built from _localDataSource when that is set, otherwise _alternateDbSource, which
 * GetDBProvider may fill from the service manager's source for Oracle providers. The Query
 * overloads check the QueryConditions, build SQL through ConstructFilterSQL, run it through the
 * service manager and turn its error text into result codes, either copying rows into an object
 * array or leaving them in a paged DataSet. GetRecordCount uses AddDataColumn to find a record's
 * 1-based position in date-descending order, and the static helpers merge, filter and sort
 * DataSets that were already fetched. The last error message is kept between calls through
 * ClearLastError and LastError.
 */
using System;
using System.Collections;
using System.Data;
using OleDbStandIn;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.Remoting.Lifetime;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Security;
using System.Threading;

using BrimerelFisher.Foundation.Auditing.CFRDBResources;
using BrimerelFisher.Foundation.Auditing.IPCRemotableObjects;
using BrimerelFisher.Foundation.Auditing.IPCRemotableObjects.Enums;


namespace BrimerelFisher.Foundation.Auditing.RemoteObjectLayer
{
    public partial class CCFRRecords
    {
        #region Connection maintenance
        /// <summary>
        /// Returns the DBProvider currently being used,
        /// </summary>
        /// <returns></returns>
        private DBProvider GetDBProvider()
        {
            // Jet is the default result, and it is also what comes back when only a local data
            // source is set and the alternate source is empty.
            DBProvider eType = DBProvider.MicrosoftJetOleDbProvider;

            // Only when neither source has been chosen is the service manager asked for its
            // provider.
            if (_alternateDbSource.IsEmptySource() && string.IsNullOrEmpty(_localDataSource))
            {
                eType = GetServiceManager().GetDBProvider;
                if (eType == DBProvider.OracleOleDbProvider || eType == DBProvider.MicrosoftOracleOleDbProvider)
                {
                    // For either Oracle provider, the service manager's source is copied into
                    // _alternateDbSource, so later calls take the else branch and read the
                    // provider from that copy instead.
                    _alternateDbSource.CopyObject(GetServiceManager().DatabaseSource);
                }
            }
            else
            {
				if (!_alternateDbSource.IsEmptySource())
                {
					eType = _alternateDbSource.GetDBProvider;
                } 
            }
   
            return eType;
        }
        #endregion

        #region Public Methods

        // returns true if succeed
        private static bool CopyRecordsetToHistory(DataTableReader pFld, DBHistoryRecord rRec)
        {
            // The date is parsed with the current thread culture, so the stored text must match
            // that culture's format or Convert throws.
            rRec.DateTime = Convert.ToDateTime(pFld["date_time"], Thread.CurrentThread.CurrentCulture);
            // The remaining columns go through GetStringFromVariant; any column name missing from
            // the reader makes the indexer throw, and that exception propagates.
            rRec.ComputerName = CommonClass.GetStringFromVariant(pFld["computer_name"]);
            rRec.UserName = CommonClass.GetStringFromVariant(pFld["user_name"]);
            rRec.UserFullName = CommonClass.GetStringFromVariant(pFld["full_name"]);
            rRec.ApplicationName = CommonClass.GetStringFromVariant(pFld["application_name"]);
            rRec.DataSetName = CommonClass.GetStringFromVariant(pFld["dataset_name"]);
            rRec.Overflow = CommonClass.GetStringFromVariant(pFld["over_flow"]);
            rRec.FileName = CommonClass.GetStringFromVariant(pFld["file_name"]);
            rRec.FilePath = CommonClass.GetStringFromVariant(pFld["path"]);
            rRec.OldRow = CommonClass.GetStringFromVariant(pFld["old_row"]);
            rRec.NewRow = CommonClass.GetStringFromVariant(pFld["new_row"]);
            rRec.ChangeType = CommonClass.GetStringFromVariant(pFld["change_type"]);
            rRec.ItemChanged = CommonClass.GetStringFromVariant(pFld["item_changed"]);
            rRec.OldValue = CommonClass.GetStringFromVariant(pFld["old_value"]);
            rRec.NewValue = CommonClass.GetStringFromVariant(pFld["new_value"]);
            rRec.UserData1 = CommonClass.GetStringFromVariant(pFld["user_data_1"]);
            rRec.UserData2 = CommonClass.GetStringFromVariant(pFld["user_data_2"]);
            rRec.UserData3 = CommonClass.GetStringFromVariant(pFld["user_data_3"]);
            rRec.UserData4 = CommonClass.GetStringFromVariant(pFld["user_data_4"]);
            rRec.UserData5 = CommonClass.GetStringFromVariant(pFld["user_data_5"]);

            // Success is the only outcome reported: every failure shows up as an exception, never
            // as false.
            return true;
        }

        // if key cannot be removed at the Database end, the token will be commited later aysnchrounusly in the data base
        // actually the disposed function just issue command to remove the token. 
        public void CleanUpResources()
        {
            // Without an instance name there is no token to remove, so the method does nothing.
            if (string.IsNullOrEmpty(m_sInstanceName) == false)
            {
                try
                {
                    // The interface object is unregistered first, then a token-removal
                    // CommitChange bound to the instance name and local data source is built.
                    GetServiceManager().RemoveRecordInterfaceObject(m_sInstanceName);
                    var objCommElement = new CommitChange(true, DBServiceTableType.CFRGlobalTableNone, ref
                                                        m_sInstanceName, String.Empty, String.Empty, _localDataSource);

                    // Removal is attempted at once, and the same element is also queued, which
                    // gives the service manager's commit queue a second chance at it.
                    objCommElement.ExecuteRemoveTokenNow();
                    GetServiceManager().AddToCommitChangeQueue(objCommElement);
                }
                catch (Exception e)
                {
                    // Failures are only logged with their stack trace and not rethrown, so cleanup
                    // never raises to its caller.
                    GetServiceManager()
                        .WriteToFile("unexpected exception has occured in clean up process::" + e.StackTrace, null);
                }
            }
        } // end CleanUpResources

        #endregion

        #region Local Private Utility Methods

        /// <summary>
        /// Copies file-tracking fields from the first nArraySize elements of pvRecords into one
        /// target record. Each element must be a DBFileTrackingRecord or the cast throws.
        /// </summary>
        private static void CopyFromSafeArray(ref DBFileTrackingRecord pFileTrk, int nArraySize, object[] pvRecords)
        {
            // Every pass overwrites the same pFileTrk, so on return it holds the fields of element
            // nArraySize - 1. With nArraySize 0 it is left untouched.
            for (int nCount = 0; nCount < nArraySize; nCount++)
            {
                var fileTrackingRecord = (DBFileTrackingRecord)pvRecords[nCount];
                pFileTrk.ComputerId = fileTrackingRecord.ComputerId;
                pFileTrk.ComputerName = fileTrackingRecord.ComputerName;
                pFileTrk.CRC = fileTrackingRecord.CRC;
                pFileTrk.DateTime = fileTrackingRecord.DateTime;
                pFileTrk.FileId = fileTrackingRecord.FileId;
                pFileTrk.FileName = fileTrackingRecord.FileName;
                pFileTrk.FilePath = fileTrackingRecord.FilePath;
                pFileTrk.FileStatus = fileTrackingRecord.FileStatus;
                pFileTrk.FileRefNumber = fileTrackingRecord.FileRefNumber;
                pFileTrk.UserName = fileTrackingRecord.UserName;
                pFileTrk.ApplicationName = fileTrackingRecord.ApplicationName;
                pFileTrk.ApplicationId = fileTrackingRecord.ApplicationId;
            }
        }

        /// <summary>
        /// Makes rName the session's local data source and returns the service manager's result for
        /// finding or creating that workbook database.
        /// </summary>
        private int SetSessionSource(string rName)
        {
            int iRet = -1;
            // The field is set before the call because it is passed by ref, so the service manager
            // may replace it with the path it settled on.
            _localDataSource = rName;
            iRet = GetServiceManager().FindOrCreateXcaliburWorkbookDB(ref _localDataSource, Convert.ToInt32(m_dwClientProcessID));
            return iRet;
        }
        
        // Query records only, no instance specific records will be used!!!
        private int Query(QueryConditions QC, DBServiceTableType eType,
                                         ref object[] pvResults, ref long lNumRecord, ref string sSQLStr)
        {

            // The result starts as a failure code, so an unsupported table type, which skips every
            // branch, returns this value together with an empty pvResults.
            int hr = unchecked((int)0x80004005);

            // Clears any earlier message so that LastError after this call only reflects this
            // query.
            ClearLastError();

            var alRecords = new ArrayList();

            // The service manager is shared, so the client process ID is written to it before it
            // runs the query.
            GetServiceManager().ProcessID = Convert.ToInt32(m_dwClientProcessID);
            try
            {
                // only proceed event, history and file cregory query one at one time
                if (eType == DBServiceTableType.CFRFileTrackingTable ||
                    eType == DBServiceTableType.CFRGlobalTableHistory || DBServiceTableType.CFREventTable == eType
                    || DBServiceTableType.CFRInstrumentErrorTable == eType)
                {
                    // Invalid conditions skip SQL building; their own code and message become the
                    // result.
                    if (QC.IsOk())
                    {
                        string szSQL = String.Empty;
                        // A nonzero code from ConstructFilterSQL is returned unchanged, and no
                        // query is run.
                        hr = ConstructFilterSQL(QC, eType, ref szSQL);
                        if (hr == 0)
                        {
                            sSQLStr = szSQL;

                            DataSet pRs = null;

                            // The recordset is prepared with QC.MaxRecords as its limit before the
                            // service manager fills it.
                            CommonClass.CreateRecordSet(ref pRs, QC.MaxRecords());

                            // When a local data source name is set, an Access source is built from
                            // it for this call; otherwise the alternate source chosen by
                            // GetDBProvider is used.
                            CFRDBSource source = string.IsNullOrEmpty(_localDataSource) ? _alternateDbSource : ServiceManagerClass.CreateAccessDBSource(ref _localDataSource);

                            // An empty returned string means success; any other text is the error
                            // message.
                            string sRet = GetServiceManager().ExecuteQuerySQL(ref szSQL, ref pRs, DatabaseType.AccessDB, ref source);

                            var aChanges = new CFRDBServiceResources();


                            if (sRet.Length == 0) // normalcase
                            {
                                // lNumRecord is only written on this success path, so callers see
                                // their old value after a failure.
                                lNumRecord = pRs.Tables[0].Rows.Count;

                                if (lNumRecord > 0)
                                {
                                    // Each table type has its own copier. The file-tracking and
                                    // instrument-error copiers are instance methods on aChanges,
                                    // while the history and event copiers are static.
                                    if (eType == DBServiceTableType.CFRFileTrackingTable)
                                    {
                                        aChanges.CopyFileTrackingQueryResultsToSafeArray(pRs, ref alRecords);
                                    }
                                    else if (eType == DBServiceTableType.CFRGlobalTableHistory)
                                    {
                                        CFRDBServiceResources.CopyHistoryQueryResultsToSafeArray(pRs, ref alRecords);
                                    }
                                    else if (DBServiceTableType.CFREventTable == eType)
                                    {
                                        CFRDBServiceResources.CopyEventQueryResultsToSafeArray(pRs, ref alRecords);
                                    }
                                    else if (DBServiceTableType.CFRInstrumentErrorTable == eType)
                                    {
                                        aChanges.CopyInstErrorQueryResultsToSafeArray(pRs, ref alRecords);
                                    }

                                }
                                hr = 0;
                            }
                            else
                            {
                                LastError(ref sRet);

                                // Only this exact message maps to the connection-failure code;
                                // every other message is reported as a SQL syntax error.
                                if (sRet == "Failed to connect to Daltelix database")
                                {
                                    hr = CFRDBDeclarations.DatabaseServiceConnectionFailed;
                                }
                                else
                                {
                                    hr = CFRDBDeclarations.DatabaseServiceSqlSyntaxError;
                                }
                            }
                        }
                    } // end QC.Is
                    else
                    {
                        hr = QC.HResult();
                        string sTemp = QC.ErrMsg();

                        LastError(ref sTemp);
                    }
                }
            }
            catch (Exception err)
            {
                // Unexpected exceptions are logged and rethrown, so pvResults is not assigned on
                // that path.
                GetServiceManager().WriteToFile(err.Message, this);

                throw;
            }

            // The array is built after the try block, so every non-throwing path, failures
            // included, leaves pvResults set (empty when nothing was copied).
            pvResults = alRecords.ToArray();
            alRecords.Clear();

            return hr;
        } // end Query          

        /// <summary>
        /// Returns the 1-based position of the record whose id is given among rows for applications
        /// whose name contains appName, newest first, or -1 when the table name is unknown, nothing
        /// matches or any step throws.
        /// </summary>
        public int GetRecordCount(string id, String tableName, string appName)
        {
            // The provider only decides whether UPPER stays in the SQL below.
            DBProvider eDBProvideType = GetDBProvider();
            CFRDBSource source = string.IsNullOrEmpty(_localDataSource) ? _alternateDbSource : ServiceManagerClass.CreateAccessDBSource(ref _localDataSource);
            int iCount = -1;
            try
            {
                // Single quotes are doubled because appName is placed directly inside a quoted
                // LIKE pattern; a null appName becomes empty, which matches every application.
                string sAppName = (appName ?? string.Empty).Replace("'", "''");

                // A table name other than History, Event, File or IE leaves the SQL empty, and
                // whatever the service manager does with it ends in -1.
                string szSQL = String.Empty;
                // create dynamic query string
                if (string.Compare("History", tableName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // Each branch selects the log id first and application_name second; that
                    // column order is what the primary key set up below depends on.
                    szSQL =
                       "SELECT History_log.history_log_id,application_name " +
                       "FROM  History_log, Computer_info,User_info,Application_type,Dataset_identifier " +
                       "  WHERE  History_log.computer_info_id = Computer_info.computer_info_id AND History_log.user_info_id = User_info.user_info_id " +
                       "AND History_log.application_type_id = Application_type.application_type_id " +
                       "AND History_log.dataset_identifier_id = Dataset_identifier.dataset_identifier_id " +
                       "AND  ( UPPER  (application_name)  LIKE '%" + sAppName + "%') order by date_time desc";
                }
                else if (string.Compare("Event", tableName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    szSQL =
                         "SELECT Event_log.event_log_id,application_name " +
                         "FROM  Event_log, Computer_info,User_info,Application_type,Dataset_identifier " +
                         "  WHERE  Event_log.computer_info_id = Computer_info.computer_info_id AND Event_log.user_info_id = User_info.user_info_id " +
                         "AND Event_log.application_type_id = Application_type.application_type_id AND Event_log.dataset_identifier_id = Dataset_identifier.dataset_identifier_id " +
                         "AND  ( UPPER  (application_name)  LIKE '%" + sAppName + "%') order by date_time desc";
                }
                else if (string.Compare("File", tableName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    szSQL =
                      "SELECT File_tracking_log.file_tracking_log_id,application_name " +
                      "FROM  File_tracking_log, Computer_info,User_info,Application_type,Dataset_identifier " +
                      "  WHERE  File_tracking_log.computer_info_id = Computer_info.computer_info_id AND File_tracking_log.user_info_id = User_info.user_info_id " +
                      "AND File_tracking_log.application_type_id = Application_type.application_type_id AND File_tracking_log.dataset_identifier_id = Dataset_identifier.dataset_identifier_id AND  " +
                      "( UPPER  (application_name)  LIKE '%" + sAppName + "%') order by date_time desc";
                }
                else if (string.Compare("IE", tableName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    szSQL =
                       "SELECT Inst_error_log.inst_error_log_id,application_name " +
                       "FROM  Inst_error_log, Computer_info,User_info,Application_type,Dataset_identifier " +
                       "WHERE  Inst_error_log.computer_info_id = Computer_info.computer_info_id AND Inst_error_log.user_info_id = User_info.user_info_id " +
                       "AND Inst_error_log.application_type_id = Application_type.application_type_id AND Inst_error_log.dataset_identifier_id = Dataset_identifier.dataset_identifier_id " +
                       "AND  ( UPPER  (application_name)  LIKE '%" + sAppName + "%') order by date_time desc";
                }
                // For Jet, the UPPER keyword is removed and only the parenthesised column name
                // stays, e.g. "UPPER  (application_name)" becomes "  (application_name)".
                if (eDBProvideType == DBProvider.MicrosoftJetOleDbProvider)
                {
                    szSQL = szSQL.Replace("UPPER", "");
                }
                DataSet pRs = null;
                // pRs starts null and is expected to be created by the service manager; the check
                // below covers a null or empty result.
                GetServiceManager().ExecuteQuerySQL(ref szSQL, ref pRs, DatabaseType.AccessDB, ref source);

                if ((pRs != null) && (pRs.Tables.Count > 0) && (pRs.Tables[0].Rows.Count > 0))
                {
                    // Current index   
                    AddDataColumn(ref pRs);
                    var column = new DataColumn[1];
                    column[0] = pRs.Tables[0].Columns[1];
                    // Making the id column the primary key lets Rows.Find look the id up;
                    // duplicate ids make this assignment throw, which ends in -1.
                    pRs.Tables[0].PrimaryKey = column;
                    DataRow foundRow;
                    // Find returns null for an id not present, so the next line throws and the
                    // catch turns that into -1.
                    foundRow = pRs.Tables[0].Rows.Find(id);
                    // Example: ids 7, 5 and 9 returned in that date-descending order with id "5"
                    // give Rownum 2.
                    iCount = Convert.ToInt32(foundRow[0]);
                }
            }
            catch (Exception err)
            {
                // Errors are logged and swallowed; -1 is the only failure signal.
                GetServiceManager().WriteToFile(err.Message, this);
            }


            return iCount;
        }
        /// <summary>
        /// Same position lookup as the overload above but over the whole log table, without the
        /// application filter or the provider-dependent UPPER.
        /// </summary>
        public int GetRecordCount(string id, String tableName)
        {

            // The source is chosen as in the other queries, but GetDBProvider is not called, so
            // the alternate source is not filled in here.
            CFRDBSource source = string.IsNullOrEmpty(_localDataSource) ? _alternateDbSource : ServiceManagerClass.CreateAccessDBSource(ref _localDataSource);
            int iCount = -1;
            try
            {
                string szSQL = String.Empty;
                // create dynamic query string
                if (string.Compare("History", tableName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // Each query selects the id column first and date_time second, newest first,
                    // so after AddDataColumn the id is at index 1 and Rownum at 0.
                    szSQL = "select history_log_id,date_time from history_log order by date_time desc";
                }
                else if (string.Compare("Event", tableName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    szSQL = "select event_log_id,date_time from event_log order by date_time desc";
                }
                else if (string.Compare("File", tableName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    szSQL = "select File_Tracking_log_id,date_time from File_Tracking_log order by date_time desc";
                }
                else if (string.Compare("IE", tableName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // An unrecognised table name leaves szSQL empty, and the result is -1.
                    szSQL = "select inst_error_log_id,date_time from inst_Error_log order by date_time desc";
                }

                DataSet pRs = null;

                GetServiceManager().ExecuteQuerySQL(ref szSQL, ref pRs, DatabaseType.AccessDB, ref source);

                if ((pRs != null) && (pRs.Tables.Count > 0) && (pRs.Tables[0].Rows.Count > 0))
                {
                    // Current index
                    AddDataColumn(ref pRs);
                    var column = new DataColumn[1];
                    column[0] = pRs.Tables[0].Columns[1];
                    // Duplicate ids make the key assignment throw, and a missing id makes Find
                    // return null; both end in the catch and -1.
                    pRs.Tables[0].PrimaryKey = column;
                    DataRow foundRow;
                    foundRow = pRs.Tables[0].Rows.Find(id);
                    // Column 0 is the Rownum added above, so the value is the record's 1-based
                    // rank by date.
                    iCount = Convert.ToInt32(foundRow[0]);
                }
            }
            catch (Exception err)
            {
                GetServiceManager().WriteToFile(err.Message, this);
            }


            return iCount;
        }
        /// <summary>
        /// Adds an Int32 Rownum column numbered 1..n in the table's current row order and moves it
        /// to the first position. A second call on the same table throws, because the column name
        /// already exists.
        /// </summary>
        void AddDataColumn(ref DataSet ds)
        {
            var myDataColumn = new DataColumn("Rownum");
            myDataColumn.DataType = Type.GetType("System.Int32");
            ds.Tables[0].Columns.Add(myDataColumn);
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                // Numbering follows the row order returned by the query, which is why the callers
                // sort by date_time desc.
                ds.Tables[0].Rows[i]["Rownum"] = i + 1;
            }
            // Set the ordinal of the Rownum column.
            ds.Tables[0].Columns["Rownum"].SetOrdinal(0);
        }
        // Query records only, no instance specific records will be used!!!
        private int Query(QueryConditions QC, DBServiceTableType eType, ref string sSQLStr, ref DataSet ds, int startIndex, int endIndex)
        {

            // A table type other than the four below leaves this failure code and an untouched ds.
            int hr = unchecked((int)0x80004005);

            ClearLastError();


            // The shared service manager gets the client process ID before the query runs.
            GetServiceManager().ProcessID = Convert.ToInt32(m_dwClientProcessID);
            try
            {
                // only proceed event, history and file cregory query one at one time
                if (eType == DBServiceTableType.CFRFileTrackingTable ||
                    eType == DBServiceTableType.CFRGlobalTableHistory || DBServiceTableType.CFREventTable == eType
                    || DBServiceTableType.CFRInstrumentErrorTable == eType)
                {
                    if (QC.IsOk())
                    {
                        string szSQL = String.Empty;
                        hr = ConstructFilterSQL(QC, eType, ref szSQL);
                        if (hr == 0)
                        {
                            sSQLStr = szSQL;

                            // ds is prepared with the MaxRecords limit and then filled by the
                            // service manager in place; on failure its contents depend on how far
                            // the service manager got.
                            CommonClass.CreateRecordSet(ref ds, QC.MaxRecords());

                            // A set local data source name produces an Access source for this
                            // call; otherwise the alternate source is used.
                            CFRDBSource source = string.IsNullOrEmpty(_localDataSource) ? _alternateDbSource : ServiceManagerClass.CreateAccessDBSource(ref _localDataSource);
                            // This label is passed along with the page bounds so the service
                            // manager knows which log table the query is for.
                            string tableindex = "";
                            if (eType == DBServiceTableType.CFRFileTrackingTable)
                            {
                                tableindex = "FileTracking";
                            }
                            else if (eType == DBServiceTableType.CFRGlobalTableHistory)
                            {
                                tableindex = "History";
                            }
                            else if (DBServiceTableType.CFREventTable == eType)
                            {
                                tableindex = "Event";
                            }
                            else if (DBServiceTableType.CFRInstrumentErrorTable == eType)
                            {
                                tableindex = "Instrument";
                            }

                            string sRet = GetServiceManager().ExecuteQuerySQL(ref szSQL, ref ds, DatabaseType.AccessDB, ref source, startIndex, endIndex, tableindex);

                            if (sRet.Length == 0) // normalcase
                                hr = 0;
                            else
                            {
                                LastError(ref sRet);

                                // Only this exact message maps to the connection-failure code; any
                                // other text becomes a SQL syntax error.
                                if (sRet == "Failed to connect to Daltelix database")
                                {
                                    hr = CFRDBDeclarations.DatabaseServiceConnectionFailed;
                                }
                                else
                                {
                                    hr = CFRDBDeclarations.DatabaseServiceSqlSyntaxError;
                                }
                            }
                        }
                    } // end QC.Is
                    else
                    {
                        hr = QC.HResult();
                        string sTemp = QC.ErrMsg();

                        LastError(ref sTemp);
                    }
                }
            }
            catch (Exception err)
            {
                // Logged and rethrown, so callers still see the exception.
                GetServiceManager().WriteToFile(err.Message, this);

                throw;
            }

            return hr;
        } // end Query
        #endregion

        #region Query construction
        /// <summary>
        /// Appends to sSQL one " AND  ( ... ) " group built from FilterList, joining the conditions
        /// with each filter's own logical operator. sSQL is unchanged when the list is empty, the
        /// first filter prints as empty, or no filter produces a condition.
        /// </summary>
        private static void ConstructStringFilterSQL(ref string sSQL, DBFilterCollection FilterList,
                                         DBProvider eProvide)
        {
            int iSize = FilterList.Count;

            if ((iSize > 0) && (FilterList[0].ToString().Length != 0))
            {
                var sBuilder = new StringBuilder(" AND  (");
                for (int i = 0; i < iSize; i++)
                {
                    DatabaseFilter pFilter = FilterList[i];

                    var szColumn = new StringBuilder();

                    szColumn.Append(pFilter.DBColumn);

                    // Filter values are uppercased with the current culture so that they match the
                    // UPPER applied to columns on non-Jet providers.
                    string szRight = pFilter.FilterValue.ToUpper(CultureInfo.CurrentCulture);

                    // The first condition has no connector; later ones begin with their filter's
                    // LogicalOperator.
                    string szAndOr = i == 0 ? "" : pFilter.LogicalOperator;

                    string szComparison = pFilter.ComparisonOperator;

                    // A filter without a comparison operator defaults to equality.
                    if (String.IsNullOrEmpty(szComparison))
                    {
                        szComparison = " = ";
                    }

                    // file_status is stored as a number, so the status text is turned into its
                    // numeric code before comparing; this name check is case-sensitive.
                    if ("file_status" == szColumn.ToString())
                    {
                        long lFileStatus = DBFileTrackingRecord.LookupFileStatus(szRight);

                        var szTmp = Convert.ToString(lFileStatus, Thread.CurrentThread.CurrentCulture);
                        szRight = szTmp;
                    }

                    // Providers other than Jet compare case-insensitively by wrapping the column
                    // in UPPER, e.g. user_name becomes " UPPER  (user_name) ".
                    if (eProvide != DBProvider.MicrosoftJetOleDbProvider)
                    {
                        string szColumnName = szColumn.ToString();
                        szColumn.Remove(0, szColumn.Length);
                        szColumn.Append(" UPPER  (" + szColumnName + ") ");
                    }

                    // The column type is looked up from the unwrapped name, since szColumn may now
                    // contain UPPER.
                    string szColumn1 = pFilter.DBColumn;
                    EnumColumnType ctype = ColumnType.LookupColumnType(szColumn1);
                    switch (ctype)
                    {
                        case EnumColumnType.StringColumnType:
                            {
                                // Text columns always use a contains match. For example, value
                                // "bob" on user_name under Jet appends user_name LIKE with the
                                // quoted form of "%BOB%".
                                sBuilder.Append(szAndOr + " " + szColumn + " LIKE " + CFRDBDeclarations.Quote(CommonClass.GetLegalSqlString("%" + szRight + "%")));
                                break;
                            }
                        case EnumColumnType.IntegerColumnType:
                        case EnumColumnType.LongColumnType:
                            {

                                // For Inst_Error_Severity the value follows BETWEEN as it is, so
                                // it must carry both bounds with their AND.
                                if (string.Equals(pFilter.DBColumn, "Inst_Error_Severity", StringComparison.OrdinalIgnoreCase))
                                {
                                    sBuilder.Append(szAndOr + " " + szColumn + " BETWEEN " + szRight);
                                }
                                else
                                {
                                    // Other numeric columns use the comparison operator with the
                                    // value unquoted.
                                    sBuilder.Append(szAndOr + " " + szColumn + szComparison + szRight);
                                }
                                break;
                            }
                    }


                }

                // If every filter had a column type outside the cases above, nothing was added,
                // and the bare prefix is dropped instead of leaving an empty group.
                if (" AND  (" == sBuilder.ToString())
                    return;

                sBuilder.Append(") ");
                sSQL += sBuilder.ToString();
            }

        } // end ConstructStringFilterSQL
        #endregion

        #region Convert Recordset To SafeArray queries. These methods take in the query and the parameter Array
        /// <summary>
        /// Flattens the event, history and file-tracking sets into one array of common-item
        /// records, in that order. It returns false with an empty array when any of the three is
        /// null.
        /// </summary>
        public static bool ConvertRecordSetToAll(DataSet recordSetHistory, DataSet recordSetEvent, DataSet recordSetFileTracking, ref object[] parameterResults)
        {
            bool bRet;

            var alRecords = new ArrayList();

            try
            {
                if (recordSetEvent != null)
                {
                    // Each set must have at least one table; Tables[0] on a set without tables
                    // throws, and parameterResults is then not assigned.
                    int iEventRecordCount = recordSetEvent.Tables[0].Rows.Count;


                    if (recordSetHistory != null)
                    {
                        int iHistoryRecordCount = recordSetHistory.Tables[0].Rows.Count;

                        if (recordSetFileTracking != null)
                        {
                            int iFileTrackingRecordCount = recordSetFileTracking.Tables[0].Rows.Count;



                            int iHistoryFieldCount = recordSetHistory.Tables[0].Columns.Count;
                            int iEventFieldCount = recordSetEvent.Tables[0].Columns.Count;
                            int iFileTrackingFieldCount = recordSetFileTracking.Tables[0].Columns.Count;
                            // The column counts of the three sets are only traced and do not
                            // affect what is copied.
                            Trace.TraceInformation(
                                "Field Counts, History = {0}, Events = {1}, File Tracking = {2}",
                                iHistoryFieldCount, iEventFieldCount, iFileTrackingFieldCount);

                            var aChanges = new CFRDBServiceResources();

                            // Sets with no rows are skipped, so the result holds only rows that
                            // exist, events first.
                            if (iEventRecordCount != 0)
                            {
                                CFRDBServiceResources.CopyCommonItemsResultsToSafeArray(recordSetEvent, ref alRecords);
                            }
                            if (iHistoryRecordCount != 0)
                            {
                                CFRDBServiceResources.CopyCommonItemsResultsToSafeArray(recordSetHistory, ref alRecords);
                            }
                            if (iFileTrackingRecordCount != 0)
                            {
                                CFRDBServiceResources.CopyCommonItemsResultsToSafeArray(recordSetFileTracking, ref alRecords);
                            }
                            bRet = true;
                        }
                        else
                        {
                            bRet = false;
                        }
                    }
                    else
                        bRet = false;
                }
                else
                    bRet = false;
            }
            catch
            {
                throw;
            }

            // Assigned after the try block, so a false result still gives the caller an empty
            // array rather than its old value.
            parameterResults = alRecords.ToArray();
            alRecords.Clear();

            return bRet;

        }

        /// <summary>
        /// Builds one row filter from a general filter clause and a date clause and applies it,
        /// with the given sort, to the default view of all four sets. It returns true, or
        /// propagates the exception raised by an invalid filter or sort.
        /// </summary>
        public static bool ApplyFilterToDataSets(ref DataSet parameterRecordSetAll, ref DataSet parameterRecordSetHistory, ref DataSet parameterRecordSetEvent, ref DataSet parameterRecordSetFileTracking, string parameterAllSql, string parameterDateSql, string parameterSortingSql)
        {
            bool bRet = false;
            string sSQL = string.Empty;
            // Inner " AND " connectors are hidden as " $$ " so that only a dangling AND at the
            // very start or end is stripped. Example: "AND a = 1 AND b = 2" becomes " a = 1 AND b
            // = 2".
            sSQL = parameterAllSql = Regex.Replace(parameterAllSql.Trim().Replace(" AND ", " $$ "), @"^AND\b|\bAND$", "").Replace(" $$ ", " AND ");

            // The date clause is trimmed and lowercased before it is joined to the general filter.
            parameterDateSql = parameterDateSql.Trim().ToLower(CultureInfo.CurrentCulture).Replace(" AND ", " $$ ").Replace("AND", "").Replace(" $$ ", " AND ");

            var charOld = new[] { 'a', 'n', 'd' };
            // Without a general filter, the date clause's leading connector letters are trimmed,
            // e.g. "and date_time > x" becomes " date_time > x", so the filter does not begin with
            // a connector.
            if (string.IsNullOrEmpty(sSQL) && !string.IsNullOrEmpty(parameterDateSql))
                parameterDateSql = parameterDateSql.Trim().TrimStart(charOld);
            // The two clauses are joined with no separator, so a nonempty date clause is expected
            // to begin with its own connector when a general filter is present.
            sSQL += parameterDateSql;

            try
            {
                SetDatasetFilterNSort(ref parameterRecordSetAll, parameterSortingSql, sSQL);
                SetDatasetFilterNSort(ref parameterRecordSetHistory, parameterSortingSql, sSQL);
                SetDatasetFilterNSort(ref parameterRecordSetEvent, parameterSortingSql, sSQL);
                SetDatasetFilterNSort(ref parameterRecordSetFileTracking, parameterSortingSql, sSQL);

                bRet = true;
            }
            catch
            {
                throw;
            }

            return bRet;
        }

        /// <summary>
        /// Applies sFilter as the row filter and the ORDER BY text as the sort on the first table's
        /// default view. A null set, one without tables, columns or rows, or an empty sort string
        /// leaves the view unchanged.
        /// </summary>
        private static void SetDatasetFilterNSort(ref DataSet filterDataSet, string parameterSortingSql, string sFilter)
        {
            if (filterDataSet != null)
            {

                if (filterDataSet.Tables.Count > 0)
                {

                    if (filterDataSet.Tables[0].Columns.Count > 0)
                    {
                        // The filter is only applied together with a sort, so an empty sort string
                        // also leaves the view unfiltered.
                        if (!string.IsNullOrEmpty(parameterSortingSql) && (filterDataSet.Tables[0].Rows.Count > 0))
                        {
                            filterDataSet.Tables[0].DefaultView.RowFilter = sFilter;
                            // The DataView sort takes only column names and directions, so the
                            // ORDER BY keyword is removed; this removal is case-sensitive.
                            filterDataSet.Tables[0].DefaultView.Sort = parameterSortingSql.Replace("ORDER BY", "");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Combines the three sets into parameterResults. The first one with more than two columns,
        /// checked in the order event, history, file tracking, is merged in with its schema, and
        /// the rows of the other two are appended one by one. It returns false only when
        /// recordSetEvent is null.
        /// </summary>
        public static bool CreateCommonItemsDataSet(ref DataSet recordSetHistory, ref DataSet recordSetEvent, ref DataSet recordSetFileTracking, ref DataSet parameterResults)
        {
            bool bRet = false;

            if (recordSetEvent != null)
            {
                try
                {
                    var dsTemp = new ArrayList();
                    // recordSetEvent must have a table here; the history and file-tracking sets
                    // are only null-checked when they are candidates for the base.
                    if (recordSetEvent.Tables[0].Columns.Count > 2)
                    {
                        if (parameterResults != null)
                        {
                            // Merging with MissingSchemaAction.Add brings the base set's columns
                            // into parameterResults, so it already has the columns the copy loop
                            // below writes.
                            parameterResults.Merge(recordSetEvent, true, MissingSchemaAction.Add);
                            dsTemp.Add(recordSetHistory);
                            dsTemp.Add(recordSetFileTracking);
                        }
                    }
                    else if (recordSetHistory != null && recordSetHistory.Tables[0].Columns.Count > 2)
                    {
                        if (recordSetHistory.Tables[0].Columns.Count > 2)
                        {
                            if (parameterResults != null)
                            {
                                parameterResults.Merge(recordSetHistory, true, MissingSchemaAction.Add);
                                dsTemp.Add(recordSetEvent);
                                dsTemp.Add(recordSetFileTracking);
                            }
                        }
                    }
                    else if (recordSetFileTracking != null)
                    {
                        if (recordSetFileTracking.Tables[0].Columns.Count > 2)
                        {
                            if (parameterResults != null)
                            {
                                parameterResults.Merge(recordSetFileTracking, true, MissingSchemaAction.Add);
                                dsTemp.Add(recordSetHistory);
                                dsTemp.Add(recordSetEvent);
                            }
                        }
                    }
                    // When no set qualifies or parameterResults is null, dsTemp stays empty,
                    // nothing is appended and the method still returns true.
                    foreach (DataSet ds in dsTemp)
                    {
                        // Null sets are skipped, so a missing history or file-tracking set adds no
                        // rows.
                        if (ds == null) continue;
                        foreach (DataRow dr in ds.Tables[0].Rows)
                        {
                            if (parameterResults != null)
                            {
                                // An empty row is added first and then filled through the last row
                                // index, so only the eight columns below are copied; any other
                                // column keeps its default.
                                parameterResults.Tables[0].Rows.Add(new object[] { });
                                // Every appended source row must have these eight columns, or the
                                // indexer throws and the exception propagates.
                                parameterResults.Tables[0].Rows[parameterResults.Tables[0].Rows.Count - 1]["RecID"] = dr["RecID"];
                                parameterResults.Tables[0].Rows[parameterResults.Tables[0].Rows.Count - 1]["date_time"] = dr["date_time"];
                                parameterResults.Tables[0].Rows[parameterResults.Tables[0].Rows.Count - 1]["dataset_name"] = dr["dataset_name"];
                                parameterResults.Tables[0].Rows[parameterResults.Tables[0].Rows.Count - 1]["computer_name"] = dr["computer_name"];
                                parameterResults.Tables[0].Rows[parameterResults.Tables[0].Rows.Count - 1]["user_name"] = dr["user_name"];
                                parameterResults.Tables[0].Rows[parameterResults.Tables[0].Rows.Count - 1]["full_name"] = dr["full_name"];
                                parameterResults.Tables[0].Rows[parameterResults.Tables[0].Rows.Count - 1]["application_name"] = dr["application_name"];
                                parameterResults.Tables[0].Rows[parameterResults.Tables[0].Rows.Count - 1]["Type"] = dr["Type"];
                            }
                        }
                    }
                    // Reached even when nothing was merged or copied, so true does not mean rows
                    // were added.
                    bRet = true;
                }
                catch
                {
                    throw;
                }
            }
            return bRet;
        }

        #endregion

    } // end class CCFRRecords
} // end namespace BrimerelFisher.Foundation.Auditing.RemoteObjectLayer
