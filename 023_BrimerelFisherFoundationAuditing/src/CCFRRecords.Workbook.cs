/*
 * Connects callers that pass loosely typed object arrays or delimited strings to the auditing
 * database service. Query methods wrap the arrays in a QueryConditions, build SQL from it, and run
 * it through the service manager. They map the manager's error text to numeric status codes and
 * reshape the rows into arrays for the caller. Write methods (event logging, file-tracking
 * deletion) fill a CFRRecordTask and queue it, then queue a CommitChange and raise
 * WE_DATA_AVAILABLE so the service processes the work. State shared across calls lives in fields:
 * _alternateDbSource, set by SetDBSource; _localDataSource, set by SetLocalDBFile and cleared by
 * SetDBSource or RemoveLocalDBFile; and the session user and instance names stamped onto records.
 */
using System;
using BrimerelFisher.Foundation.Auditing.CFRDBResources;
using BrimerelFisher.Foundation.Auditing.IPCRemotableObjects;
using BrimerelFisher.Foundation.Auditing.IPCRemotableObjects.Enums;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Security;
using System.Security.Principal;
using System.Security.AccessControl;
using System.IO;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace BrimerelFisher.Foundation.Auditing.RemoteObjectLayer
{
    public partial class CCFRRecords
	{
		///////////////////////////////////////////////////////////////////////////////
		//
		//  Methods
		//
		[SuppressMessage("Microsoft.Reliability", "CA2002:DoNotLockOnObjectsWithWeakIdentity")]
        public int GetFileNamePathFromFileTrackingTable(long maximumNumberOfRecords, object stringCondition,
           object sortCondition, object dateTimeCondition, ref object objResults, long parameterNumberOfRecord)
		{
            // rr starts as E_FAIL and stays that way when QueryConditions rejects the input, so
            // the caller gets a failure code without any query having run.
            int                                         rr = Convert.ToInt32(E_FAIL);
            // These casts accept null, which stays null, but throw InvalidCastException if a
            // caller passes anything other than an object array.
            object[]                                    pvStringCondition = (object[])stringCondition;
            object[]                                    pvSortCondition = (object[])sortCondition;
            object[]                                    pvDateTimeCondition = (object[])dateTimeCondition;
            object[]                                    pvResults = (object[])objResults;
            // Resets the stored error text so that a LastError call further down reflects only
            // this query.
            ClearLastError();
            // The conditions use the provider of the alternate source, and IsOk below decides
            // whether any SQL is built at all.
            QueryConditions                             c = new QueryConditions(_alternateDbSource.GetDBProvider,false,maximumNumberOfRecords,
                pvStringCondition , pvSortCondition,pvDateTimeCondition,pvResults);

            if (c.IsOk())  
            {
                string sqlQueryString = String.Empty;
                DataSet dataSet = null ;
                XcaliburFileArrayCollection fileCollection = new XcaliburFileArrayCollection();

                // Builds the complete file-tracking query from the conditions into sqlQueryString,
                // which is passed by ref and filled by the helper.
                ConstructFilterSQL(c, DBServiceTableType.FILE_TRACK, ref sqlQueryString);
                // The data set is created here with a row limit and then filled by
                // ExecuteQuerySQL. This overload passes no explicit source, unlike the paging
                // query further down.
                CommonClass.CreateRecordSet(ref dataSet, maximumNumberOfRecords);
                string errors = GetServiceManager().ExecuteQuerySQL(ref sqlQueryString, ref dataSet, DatabaseType.XCALIBUR_DB);
                // An empty string means success. The connection-failure text maps to
                // ConnectionFailed without being recorded. Any other text is saved through
                // LastError and reported as an SQL syntax error.
                if (errors.Length != 0)   // Handle Errors
                {
                    if (errors == "Failed to connect to Daltelix database")
                        return CFRDBDeclarations.DatabaseServiceConnectionFailed;
                    LastError(ref errors);
                    return CFRDBDeclarations.DatabaseServiceSqlSyntaxError;
                }

                // Two readers are opened because a DataTableReader only moves forward.
                // GetRecordCount consumes the first one, so the second still starts at the first
                // row for the file-name extraction.
                DataTableReader tableReader1 = dataSet.CreateDataReader();
                DataTableReader tableReader2 = dataSet.CreateDataReader();
                parameterNumberOfRecord = GetRecordCount(tableReader1);

                // Extraction runs only when there are rows. If it fails, the method returns
                // GeneralError and leaves objResults as the caller passed it.
                if ((parameterNumberOfRecord > 0) && (!GetFileNameFromFileTrackingRecords(tableReader2, ref fileCollection, parameterNumberOfRecord, ref pvResults)))
                    return (CFRDBDeclarations.DatabaseServiceGeneralError);
                // pvResults went to the helper by ref, so objResults receives whatever array the
                // helper left in it.
                objResults = pvResults;
                parameterNumberOfRecord = fileCollection.Count;                
                fileCollection.Clear();
                if (tableReader1.IsClosed)
                {
                    tableReader1.Close();
                    tableReader1 = null;
                }
                
                // Success is reported only once the conditions were valid and both the query and
                // the extraction succeeded.
                rr = 0 ;
            }
            return rr; 
		}


        /// <summary>
        /// String overload: turns the textual filter, sort and date-time conditions into object
        /// arrays and preallocates a result array with maximumNumberOfRecords slots. It calls the
        /// object overload, then converts the results to a string array. For example, a maximum of
        /// 3 gives an object[3]; if the first slot is still null afterwards, objResults becomes
        /// null.
        /// </summary>
        public int GetFileNamePathFromFileTrackingTable(long maximumNumberOfRecords, string condition,
          string sortCondition, string dateTimeCondition, ref object objResults, long parameterNumberOfRecord)
        {
            int result;
            
            object stringCondition = CastDBFilterToObjectArray(condition);
            object sortC = CastCSortArrayToObjectArray(sortCondition);
            object dTimeCondition = CastDateTimeConditionToObjectArray(dateTimeCondition);
            // A negative maximumNumberOfRecords makes this array creation throw OverflowException
            // before any query is built.
            object tempResults = new object[maximumNumberOfRecords];
            object results = tempResults;
            result = GetFileNamePathFromFileTrackingTable(maximumNumberOfRecords, stringCondition, sortC, dTimeCondition, ref results, parameterNumberOfRecord);
            // The conversion runs whatever result code came back, so a failed query usually yields
            // null here because the preallocated first slot is still empty.
            string[] finalResults = CastObjectArrayToStringArray(ref results);
            objResults = finalResults;
            return result;
        }

        /// <summary>
        /// Returns null when the array is null or its first slot is null. Otherwise it calls
        /// ToString on every element, so a null in any later slot throws, and so does an empty
        /// array, at the index 0 check. For example, {"a","b"} becomes ["a","b"] and {null,"b"}
        /// becomes null.
        /// </summary>
        private static string[] CastObjectArrayToStringArray(ref object tempResults)
        {
            object[] intResults = (object[])tempResults;
            string[] finalResults = null;
            if (intResults != null && intResults[0] != null)
            {
                int count = intResults.Length;
                finalResults = new string[count];
                for (int i = 0; i < count; i++)
                {
                    finalResults[i] = intResults[i].ToString();
                }
            }
            return finalResults;
        }

        /// <summary>
        /// Accepts either one DBEventRecord in slot 0 or a flat array of event fields. It stamps
        /// the record with session values, queues it as an EVENT_LOG task, and then queues a commit
        /// and signals the service. It returns 0 once queued and -1 or a configuration code
        /// otherwise.
        /// </summary>
        public int LogSystemEvent(ref object objRecords)
        {
            object[] pvResults = (object[])objRecords;
            DBEventRecord record = null;

            // More than one element is read as a field array. Exactly one element must be a
            // DBEventRecord, otherwise the cast throws. An empty array throws at index 0.
            if (pvResults.Length > 1)
            {
                record = GetEventRecordFromObjectArray(pvResults);
            }
            else
            {
                record = (DBEventRecord)pvResults[0];
            }
            // This check comes after the input is parsed, so malformed input still throws even
            // when no database is configured.
            if (!m_bDatabaseConfigured)
                return CFRDBDeclarations.DatabaseServiceNoConfiguration;

            m_sComputerName = Environment.MachineName;
            try
            {
                // A single-record EVENT_LOG task carrying the instance name and an empty source
                // string.
                CFRRecordTask task = new CFRRecordTask(DBServiceTableType.EVENT_LOG, 1, ref m_sInstanceName, string.Empty);

                // A null record reaches this point only from a null in slot 0 of a one-element
                // array. In that case nothing is queued.
                if (record == null)
                    return -1;
                // Caller-supplied identity fields and the timestamp are overwritten with the
                // session's computer, user and instance names and with local time now.
                record.ComputerName = m_sComputerName;
                record.UserName = m_sUserName;
                record.UserFullName = m_sUserFullName;
                record.DateTime = DateTime.Now;
                record.DataSetName = "";
                record.InstanceName = m_sInstanceName;
                task.InstanceName = m_sInstanceName;

                task.RecordType = DBServiceTableType.EVENT_LOG;
                task.HasCommitted = true;
                task.TimestampTask();
                task.EventCollection.Add(record);
                GetServiceManager().AddToTaskQueue(task);
            }
            catch (Exception ex)
            {
                // The exception is wrapped only to take its message. Message and stack trace are
                // written to the service log, and -1 is returned without queuing a commit.
                RemoteObjectLayerException roe = new RemoteObjectLayerException(ex.Message);
                GetServiceManager().WriteToFile("CFRRecords.LogSystemEvent() :: " + roe.Message + "\n" + ex.StackTrace, this);
                return -1;
            }
            // Pauses at least one millisecond between TimestampTask above and
            // TimestampCommitChange below.
            Thread.Sleep(1);
            // Builds an EVENT_LOG commit against the local data source, marks it for immediate
            // execution, queues it after the task, then raises WE_DATA_AVAILABLE so the service
            // wakes and processes both queues.
            CommitChange commitChange = new CommitChange(true, DBServiceTableType.EVENT_LOG, ref m_sInstanceName,"","",_localDataSource);
            commitChange.SetDBSource(ref _localDataSource);
            commitChange.TimestampCommitChange();
            commitChange.ExecuteCommittedNow();
            GetServiceManager().AddToCommitChangeQueue(commitChange);
            GetServiceManager().SetServiceWorkEvent(WorkEvent.WE_DATA_AVAILABLE);
            return 0;
        }

        /// <summary>
        /// Reads the field array by position: 0 user full name, 2 application name, 3 event, 4 user
        /// response, 5 comments; slot 1 is skipped. At least six non-null elements are needed. A
        /// two-element array passes the Length &gt; 1 test above but throws here at index 2.
        /// </summary>
        private static DBEventRecord GetEventRecordFromObjectArray(object[] pvResults)
        {
            DBEventRecord record = null;
            if (pvResults != null)
            {
                record = new DBEventRecord();
                record.UserFullName = pvResults[0].ToString();
                record.ApplicationName = pvResults[2].ToString();
                record.Event = pvResults[3].ToString();
                record.UserResponse = pvResults[4].ToString();
                record.Comments = pvResults[5].ToString();
            }
            return record;
        }

        /// <summary>
        /// Stores the provider, data source and credentials in _alternateDbSource. The long is cast
        /// to DBProvider without a range check. A non-empty data source clears _localDataSource, so
        /// later queries and GetActiveDatabase use the alternate source. An empty one leaves any
        /// local file selection in place.
        /// </summary>
        public int SetDBSource(long enumDBProvider, string parameterDataSource, string parameterUserName, string parameterPassword)
        {
            _alternateDbSource.Provider = (DBProvider)enumDBProvider;
            _alternateDbSource.DataSource = parameterDataSource;
            _alternateDbSource.UserName = parameterUserName;
            _alternateDbSource.Password = parameterPassword;
            if (!string.IsNullOrEmpty(_alternateDbSource.DataSource))
            {
                _localDataSource = string.Empty;
            }
            return 0;
        }
 
        /// <summary>
        /// Precedence when both alternate and local are empty: the service manager's own source.
        /// Otherwise the alternate source if IsEmptySource says it is set, and the local file after
        /// that. For example, an empty alternate source and a local file x.mdb report x.mdb. Always
        /// returns 0.
        /// </summary>
        public int GetActiveDatabase(ref string activeDatabase)
        {
            if (string.IsNullOrEmpty(_alternateDbSource.DataSource) && string.IsNullOrEmpty(_localDataSource))
            {
                CFRDBSource activeDBSource = GetServiceManager().GetDBSource;
                activeDatabase = activeDBSource.DataSource;
            }
            else if (!_alternateDbSource.IsEmptySource())
            {
                activeDatabase = _alternateDbSource.DataSource;
            }
            else
            {
                activeDatabase = _localDataSource;
            }
            return 0 ;
        }

        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "string")]
        public int VerifyDatabaseIsValid(ref String errorMessage)
        {
            // The alternate source goes by ref, so the manager's check may replace it. A non-empty
            // message means the database failed verification and the method returns 1.
            errorMessage= GetServiceManager().VerifyDatabaseIsValid(ref _alternateDbSource);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                return 1;
            }
            return 0;
        }

        [SuppressMessage("Microsoft.Reliability", "CA2004:AddTheMethodMetadataOnTheMethodWhereSafeHandleIsCreated")]
        public int QueryForPagingIDs(ref long maximumNumberOfRecords, ref object objStringCondition, ref object objSortCondition, 
            ref object objDateTimeCondition, ref object objResults, ref long parameterNumberOfRecord , ref string parameterSqlString)
        {
            // Same casting rules as the file-tracking query: null stays null, and a non-array
            // throws.
            object[]                       pvStringCondition = (object[])objStringCondition;
            object[]                       pvSortCondition = (object[])objSortCondition;
            object[]                       pvDateTimeCondition = (object[])objDateTimeCondition;
            object[]                       pvResults = (object[])objResults;
            // Stays E_FAIL only when the conditions are rejected. Once they pass, every path that
            // gets past execution returns 0.
            int                            functionReturn = Convert.ToInt32(E_FAIL);

            ClearLastError();
            QueryConditions                c = new QueryConditions(_alternateDbSource.GetDBProvider,false,maximumNumberOfRecords,
                pvStringCondition , pvSortCondition,pvDateTimeCondition,pvResults);

            if (c.IsOk())  
            {
                long recordCount       = 0 ;
                DataSet dataSet        = null ;
                // The outer query starts with " SELECT ", and the paging SQL constants are
                // appended after it.
                string sqlQueryString  = " SELECT " ;
                string sqlquerySuffix  = string.Empty ;
                string sqlWhereClause  = string.Empty ;
                BrimerelFisher.Foundation.Auditing.CFRDBResources.DBProvider provider = GetDBProvider() ;
    
                // The WHERE clause is built once from the string filters and the date-time
                // condition, then reused unchanged for every SELECT in the union.
                ConstructStringFilterSQL(ref sqlWhereClause, c.Filters, provider);                
                ConstructDateTimeSQL(provider,ref sqlWhereClause, c.DateTime());

                // All-tables mode joins four paging SELECTs (history, event, file tracking,
                // instrument error) with UNION. In each constant, %s is replaced by a comma plus
                // the sort-field list so every branch selects the sort columns. For example, sort
                // fields date_time give ",date_time". No sort fields leave just ",", which becomes
                // null, and Replace with null removes %s.
                if (c.IsAllTables())
                {
                    string sortFields = "," + c.GetSortFieldsAsCsv;
                    if ("," == sortFields)
                    {
                        sortFields = null;
                    }
                    string pagingSql = CFRDBDeclarations.CSHistoryPagingIDsAll;
                    string querySql = pagingSql.Replace("%s", sortFields);
                    // The first branch does not repeat " SELECT " because sqlQueryString is added
                    // in front of the whole suffix later on. Each following branch adds its own "
                    // SELECT " before the constant.
                    sqlquerySuffix = querySql + sqlWhereClause + " UNION ";
                    pagingSql      = CFRDBDeclarations.CSEventPagingIDsAll;
                    querySql       = pagingSql.Replace("%s", sortFields);
                    sqlquerySuffix = sqlquerySuffix + sqlQueryString + querySql + sqlWhereClause + " UNION ";
                    pagingSql      = CFRDBDeclarations.CSFileTrackingPagingIDsAll;
                    pagingSql      = pagingSql.Replace("%s", sortFields);
                    sqlquerySuffix = sqlquerySuffix + sqlQueryString + pagingSql + sqlWhereClause + " UNION ";
                    pagingSql      = CFRDBDeclarations.CSInstErrorPagingIDsAll;
                    pagingSql      = pagingSql.Replace("%s", sortFields);
                    sqlquerySuffix = sqlquerySuffix + sqlQueryString + pagingSql + sqlWhereClause;
                }
                else
                {
                    // Single-table mode picks one paging constant. Any type that is not history,
                    // event or file tracking falls through to instrument errors.
                    if (c.IsHistory())
                    {
                        sqlquerySuffix = CFRDBDeclarations.GeneralHistoryPagingSql;
                    }
                    else if (c.IsEvent())
                    {
                        sqlquerySuffix  = CFRDBDeclarations.GeneralEventPagingSql;
                    }
                    else if (c.IsFileTrack())
                    {
                        sqlquerySuffix = CFRDBDeclarations.GeneralFileTrackPagingSql;
                    }
                    else
                    {
                        sqlquerySuffix = CFRDBDeclarations.GeneralInstErrorPagingSql;
                    }
                    sqlquerySuffix = sqlquerySuffix + sqlWhereClause;
                }

                if (sqlquerySuffix != null)
                {
                    sqlQueryString = sqlQueryString + sqlquerySuffix;
                    // The sort is added after the whole statement, so in all-tables mode it orders
                    // the combined union.
                    ConstructSortSQL(ref sqlQueryString, c.Sort());
                    // The final SQL is handed back before execution, so the caller receives it
                    // even when the query then fails.
                    parameterSqlString               = sqlQueryString ;
                    CommonClass.CreateRecordSet(ref dataSet, maximumNumberOfRecords);
                    // A local file, when set, takes priority and is wrapped as an Access source.
                    // Otherwise the alternate source is used.
                    CFRDBSource dbSource = _alternateDbSource;
                    if (!string.IsNullOrEmpty(_localDataSource))
                    {
                        dbSource = ServiceManagerClass.CreateAccessDBSource(ref _localDataSource);
                    }
                    // The provider from GetDBProvider, not from dbSource, decides whether the
                    // instrument table is created in the chosen source before querying.
                    if (provider == DBProvider.AccessDb)
                    {
                        CreateInstrumentTableIfNotExists(dbSource);
                    }
                    GetServiceManager().WriteToFile("IN QueryForPagingID - Before ExecuteQuerySQL", this);
                    string errors                    = GetServiceManager().ExecuteQuerySQL(ref sqlQueryString,ref dataSet,DatabaseType.XCALIBUR_DB,ref dbSource);
                    GetServiceManager().WriteToFile("IN QueryForPagingID - After ExecuteQuerySQL", this);
                    // Same error mapping as above: connection failure returns its own code, and
                    // any other text is recorded and returned as an SQL syntax error.
                    if (errors.Length != 0)   // Handle Errors
                    {
                        if (errors == "Failed to connect to Daltelix database")
                            return CFRDBDeclarations.DatabaseServiceConnectionFailed;
                        LastError(ref errors);
                        return CFRDBDeclarations.DatabaseServiceSqlSyntaxError;
                    }

                    // The row count comes from the first table and also bounds the loop below.
                    parameterNumberOfRecord = dataSet.Tables[0].Rows.Count;
                    recordCount             = parameterNumberOfRecord;
                }

                pvResults = null;
                // DBResults is a second name for the same list, which is returned as the
                // five-element result.
                ArrayList TaskTypeArray = new ArrayList();
                const string TASKTYPE = "Type";
                ArrayList DBResults = TaskTypeArray;

                functionReturn = 0 ;
                // hIds, eIds, fIds and sIds collect the ids of history, event, file-tracking and
                // other records. tempList keeps every id in row order with a one-letter type
                // suffix.
                List<string>    hIds = new List<string>() ;
                List<string>    eIds = new List<string>() ;
                List<string>    fIds = new List<string>() ;
                List<string>    sIds = new List<string>() ;
                List<string>    tempList = new List<string>() ;

                if ((recordCount > 0) && (dataSet != null))
                {
                    for (int ind = 0 ; ind < recordCount ; ind ++)
                    {
                        if (c.IsAllTables())
                        {
                            // In all-tables mode the trimmed Type column decides the bucket by its
                            // first character. For example, id 42 with type "Event" adds "42E" to
                            // tempList and "42" to eIds. A type starting with any other letter
                            // lands in sIds, and an empty type throws at index 0.
                            string taskType = CommonClass.GetStringFromVariant(dataSet.Tables[0].Rows[ind][TASKTYPE].ToString().Trim());
                            tempList.Add(dataSet.Tables[0].Rows[ind][0].ToString() + taskType[0]);
                            switch (taskType[0])
                            {
                                case 'E': 
                                    eIds.Add(dataSet.Tables[0].Rows[ind][0].ToString());
                                    break ;
                                case 'F':
                                    fIds.Add(dataSet.Tables[0].Rows[ind][0].ToString());
                                    break ;
                                case 'H':
                                    hIds.Add(dataSet.Tables[0].Rows[ind][0].ToString());
                                    break ;
                                default:
                                    sIds.Add(dataSet.Tables[0].Rows[ind][0].ToString());
                                    break ;
                            }
                        }
                        else if (c.IsHistory())
                        {
                            // Single-table modes use a fixed suffix. Records that are neither
                            // history, event nor file tracking are suffixed 'I'.
                            hIds.Add(dataSet.Tables[0].Rows[ind][0].ToString());
                            tempList.Add(dataSet.Tables[0].Rows[ind][0].ToString() + 'H');
                        }
                        else if (c.IsEvent())
                        {
                            eIds.Add(dataSet.Tables[0].Rows[ind][0].ToString());
                            tempList.Add(dataSet.Tables[0].Rows[ind][0].ToString() + 'E');
                        }
                        else if (c.IsFileTrack())
                        {
                            fIds.Add(dataSet.Tables[0].Rows[ind][0].ToString());
                            tempList.Add(dataSet.Tables[0].Rows[ind][0].ToString() + 'F');
                        }
                        else
                        {
                            sIds.Add(dataSet.Tables[0].Rows[ind][0].ToString());
                            tempList.Add(dataSet.Tables[0].Rows[ind][0].ToString() + 'I');
                        }
                    }
                }
                // Callers read the result by position: 0 history ids, 1 event ids, 2 file-tracking
                // ids, 3 other ids, 4 the combined suffixed list. The lists are empty when no rows
                // came back.
                DBResults.Add(hIds);
                DBResults.Add(eIds);
                DBResults.Add(fIds);
                DBResults.Add(sIds);
                DBResults.Add(tempList);
                objResults = DBResults.ToArray(); 
            }
            return functionReturn;
        }

        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "long")]
        public int QueryForPagingIDs(ref long maximumNumberOfRecords, string parameterCondition, 
            string sortCondition, string parameterDateTimeCondition, ref object objResults, 
          ref long parameterNumberOfRecord, ref string parameterSqlString)
        {
            // String overload of the paging query. It converts the textual conditions to object
            // arrays and forwards everything by ref, so the callee's SQL string and record count
            // flow straight back. On success the preallocated array is replaced by the
            // five-element result. On rejected conditions the preallocated array comes back
            // unchanged.
            int result = Convert.ToInt32(E_FAIL);
            object stringCondition = CastDBFilterToObjectArray(parameterCondition);
            object sortC = CastCSortArrayToObjectArray(sortCondition);
            object strDateTimeCondition = CastDateTimeConditionToObjectArray(parameterDateTimeCondition);
            object tempResults = new object[maximumNumberOfRecords];
            object results = tempResults;
            result = QueryForPagingIDs(ref maximumNumberOfRecords, ref stringCondition, ref sortC, ref strDateTimeCondition, ref results, ref parameterNumberOfRecord, ref parameterSqlString);
            objResults = results;
            return result;
        }

        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "bool")]
        public int IsDatabaseConfigured()
        {
            // The result is inverted relative to the name: 1 means not configured and 0 means
            // configured.
            if (!m_bDatabaseConfigured)
                return 1;
            return 0;
        }

        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "string")]
        public int SetLocalDBFile(String localDatabaseFileName, ref int pbNewDBFileCreated)
        {
            // The local file becomes the active source for later queries and commits.
            // SetSessionSource reports whether it created a new file. Clearing the task id list
            // means GetTaskStatus no longer finds tasks from the previous session.
            _localDataSource = localDatabaseFileName;
            pbNewDBFileCreated = SetSessionSource(localDatabaseFileName);
            m_sTaskIdArray.Clear();
            return 0;
        }
        public int RemoveLocalDBFile()
        {
             // Null is treated like an empty string by every IsNullOrEmpty check on this field, so
             // queries fall back to the alternate source.
             _localDataSource = null ;
            return 0;
        }
      
        public int GetWorkbookFileTrackRecords(ref object objResults)
        {
            int result = 0;

            // Without a local file there is nothing to read. The method returns 0 and leaves
            // objResults untouched.
            if (string.IsNullOrEmpty(_localDataSource))
            {
                return 0;
            }
            BrimerelFisher.Foundation.Auditing.CFRDBResources.CFRDBSource    accessDbSource       = ServiceManagerClass.CreateAccessDBSource(ref _localDataSource);
            // Joins tracked files with their log entries on file_id, sorted by file name
            // descending and then newest first.
            String                         sqlQueryString       = "Select file_name,path,crc,date_time from Xcalibur_files,File_tracking_log where Xcalibur_files.file_id = File_tracking_log.file_id ORDER BY file_name DESC ,date_time DESC ";
            DataSet                        dataSet              = null ;
            
            CommonClass.CreateRecordSet(ref dataSet, 0);
            
            string errors = GetServiceManager().ExecuteQuerySQL(ref sqlQueryString, ref dataSet, ref accessDbSource);
            // Errors set a result code but do not stop processing, so the row check below still
            // runs on whatever the data set holds.
            if (!string.IsNullOrEmpty(errors))   // Handle Errors
            {
                if (errors == "Failed to connect to Daltelix database")
                    result = CFRDBDeclarations.DatabaseServiceConnectionFailed;
                else
                {
                    LastError(ref errors);
                    result = CFRDBDeclarations.DatabaseServiceSqlSyntaxError;
                }
            }

            if (dataSet.Tables[0].Rows.Count > 0)
            {
                try
                {
                    ArrayList fileTrackArray=new ArrayList();
                    // The conversion fills fileTrackArray. On failure the code becomes
                    // GeneralError, but objResults is still assigned the partial array.
                    if (!ConvertFileTrackRecord(dataSet, ref fileTrackArray))
                        result = CFRDBDeclarations.DatabaseServiceGeneralError;
                    Object[] fileTrackRecord = fileTrackArray.ToArray();
                    objResults = fileTrackRecord;

                    string  fileTrackingRecords= CastValidateDataToStringStream(dataSet);
                }
                catch
                {
                    // Rethrows the exception unchanged.
                    throw;
                }
            }

            return result;

        }

        public int GetWorkbookFileTrackRecordString(ref string strResults)
        {
            int result = 0;

            // Same guard as the array version: with no local file the method returns 0 and leaves
            // strResults as passed in.
            if (string.IsNullOrEmpty(_localDataSource))
            {
                return 0;
            }
            BrimerelFisher.Foundation.Auditing.CFRDBResources.CFRDBSource accessDbSource = ServiceManagerClass.CreateAccessDBSource(ref _localDataSource);
            String sqlQueryString = "Select file_name,path,crc,date_time from Xcalibur_files,File_tracking_log where Xcalibur_files.file_id = File_tracking_log.file_id ORDER BY file_name DESC ,date_time DESC ";
            DataSet dataSet = null;

            CommonClass.CreateRecordSet(ref dataSet, 0);

            string errors = GetServiceManager().ExecuteQuerySQL(ref sqlQueryString, ref dataSet, ref accessDbSource);
            if (!string.IsNullOrEmpty(errors))   // Handle Errors
            {
                if (errors == "Failed to connect to Daltelix database")
                    result = CFRDBDeclarations.DatabaseServiceConnectionFailed;
                else
                {
                    LastError(ref errors);
                    result = CFRDBDeclarations.DatabaseServiceSqlSyntaxError;
                }
            }

            if (dataSet.Tables[0].Rows.Count > 0)
            {
                try
                {
                    // Converts the joined rows into one string. With no rows strResults is left
                    // unchanged, and the current result code is returned.
                    strResults = CastValidateDataToStringStream(dataSet);
                    GetServiceManager().WriteToFile("RemoteObjectLayer-GetWorkbookFileTrackRecords :: After - ConvertFileTrackRecord", this);
                }
                catch (Exception ex)
                {
                    // Writes the message and stack trace to the service log before the exception
                    // propagates to the caller.
                    result = CFRDBDeclarations.DatabaseServiceGeneralError;
                    GetServiceManager().WriteToFile("RemoteObjectLayer-GetWorkbookFileTrackRecords() :: " + ex.Message + "\n" + ex.StackTrace, this);
                    throw;
                }
            }
            return result;
        }

        public int DeleteWorkbookFileTrackingRecords( string fileTrackingRecords)
        {
            // Parses the text into file-tracking records and forwards them to the object overload
            // below.
            Object[] pvRecords = CastStringToDBFileTrackingArray(fileTrackingRecords);
            Object objRecords1 = pvRecords;
            return DeleteWorkbookFileTrackingRecords(ref objRecords1);
        }

        public int DeleteWorkbookFileTrackingRecords(ref Object objRecords)
        {
            // Queues a REMOVE task for the first file-tracking record, keyed on its name and path,
            // then queues a commit and signals the service. It returns 0 when the task is queued,
            // OverLengthRecord when a text field exceeds its limit, and GeneralError for an empty
            // array.
            Object[]                      pvRecords = (Object[])objRecords;
            String                        errorDescription                   = "CCFRRecords: FAILED - adding File Tracking Record";
            // new ArrayList throws for a null array. An empty array skips the task but still
            // reaches the commit below and returns GeneralError.
            int result                        = CFRDBDeclarations.DatabaseServiceGeneralError;
            ClearLastError();
            // With maxRecords at 1, only the first element of the array is processed.
            int                           maxRecords                         = 1 ;
            ArrayList                     idArray                            = new ArrayList(pvRecords);
            // Runs the consistency check before the task is built against the local data source.
            ConsistencyCheck();
            CFRRecordTask                 task                               = new CFRRecordTask(DBServiceTableType.FILE_TRACK, maxRecords,ref m_sInstanceName,_localDataSource) ;
            DBFileTrackingCollection      records                            = task.GetFileTrackingCollection;
            try { 
                if ( pvRecords != null && pvRecords.Length > 0 ) {
                    // The first element must be a DBFileTrackingRecord, otherwise the cast throws
                    // into the catch below.
                    DBFileTrackingRecord record = (DBFileTrackingRecord)pvRecords[0] ;
                    CopyFromSafeArray(ref record, maxRecords, pvRecords);
                    task.DBOperation = DatabaseOperation.REMOVE;
                    records.Add(record);
                    CDBCommonItems      items      = new CDBCommonItems(m_sComputerName,m_sUserName,m_sUserFullName,m_sApplicationName,m_sInstanceName) ;
                    // Copies the array into the task's collection together with the session's
                    // computer, user, application and instance names.
                    CFRDBServiceResources.CopyFromSafeArray(records, idArray, items);
                    idArray.Clear() ;
                    string errorMessage = string.Empty ;
                    // The loop stops at the first non-empty message. With maxRecords at 1 it
                    // checks only this record.
                    for ( int ind = 0 ; ind < maxRecords && string.IsNullOrEmpty(errorMessage) ; ind ++ )
                    {
                        errorMessage = record.VerifyTextFieldLengthLimits();
                    }
                    if (string.IsNullOrEmpty(errorMessage))
                    {
                        task.DBOperation = DatabaseOperation.REMOVE;
                        // The delete SQL is built from the name and path of the first record in
                        // the task's collection.
                        string fileName = records[0].FileName ;
                        string filePath = records[0].FilePath ;
                        task.Sql = CreateDeleteFTRecordSQL(ref fileName,ref filePath);  
                        task.HasCommitted = true ;
                        task.TimestampTask();
                        GetServiceManager().AddToTaskQueue(task);
                        result = 0;
                    }
                    else
                    {
                        errorDescription += errorMessage;
                        // An over-length record is not queued, but the commit below is still
                        // queued and the service signaled.
                        result = CFRDBDeclarations.DatabaseServiceOverLengthRecord;
                    }
                }
            }
            catch ( Exception e ) {
                // Any exception propagates after this bookkeeping, so no commit is queued on this
                // path.
                result = CFRDBDeclarations.DatabaseServiceGeneralError;
                string dataDescription = e.Message + "\n" + e.StackTrace;
                errorDescription += dataDescription;
                throw;
            }   
            Thread.Sleep(1);          
            // Same commit sequence as LogSystemEvent, but for the file-tracking table: pause,
            // build, timestamp, execute immediately, queue, then signal.
            CommitChange        cmchange               = new CommitChange(true, DBServiceTableType.FILE_TRACK, ref m_sInstanceName,"","",_localDataSource) ; 
            cmchange.SetDBSource(ref _localDataSource);
            cmchange.TimestampCommitChange();
            cmchange.ExecuteCommittedNow();

            GetServiceManager().AddToCommitChangeQueue(cmchange);
            GetServiceManager().SetServiceWorkEvent(WorkEvent.WE_DATA_AVAILABLE);
            return result ;

        }

        public int CalculateFileCRC2(string fileName, ref long parameterValue, ref String fileReference )
        {
            string fileref = String.Empty ;
            string localFileName = fileName;  
            // The CRC comes back as the return value and the file reference through fileref. The
            // client process id is passed along. This method always returns 0.
            parameterValue = CommonClass.CalculateCrcForFile(localFileName, ref fileref, m_dwClientProcessID);
            fileReference = fileref; 
            return 0;
        }

        public int AddFileTrackingRecordRelativePath( ref object objRecords )
        {
            // Forwards to AddFileTrackingRecord with the flag set to true.
            return AddFileTrackingRecord(ref objRecords,true);
        }

        public int AddFileTrackingRecordRelativePath(string objRecords)
        {
            // The string form calls the single-argument AddFileTrackingRecord, which takes no
            // flag.
            return AddFileTrackingRecord(objRecords);
        }




        public int GetLocalDBFile(ref string databaseFile)
        {
            // Returns null after RemoveLocalDBFile and an empty string after SetDBSource with a
            // non-empty source.
            databaseFile = _localDataSource;
            return 0;
        }

        public int GetTaskStatus(string callerId,ref int status)
        {
            string pvCallerId = callerId;
            // Checks every entry. An entry matches when its TaskIdValue Contains the caller id,
            // and with several matches the status of the last one is kept. With no match, status
            // is left as passed in. Always returns 0.
            for (int count = 0; count < m_sTaskIdArray.Count; count ++ )
            {
                if( ((TaskId)m_sTaskIdArray[count]).TaskIdValue.Contains(pvCallerId) )
                {
                    status = (int)((TaskId)m_sTaskIdArray[count]).Status;
                }
            }
            return 0 ;
        }
		
	}
}
