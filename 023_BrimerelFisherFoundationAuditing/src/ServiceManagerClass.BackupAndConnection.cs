/*
 * Moves audit records between an Access backup file and the main database, and supplies the shared
 * OleDb query, insert and lookup plumbing the rest of the class relies on. ReadBackupInstError
 * pulls Inst_error_log rows from m_pBackupConnection into a DBInstErrorCollection. The WriteBackup
 * methods replay collections into m_pConnection through one pattern: open an empty schema query
 * into the shared m_pRecordSet1, append one row per record, then push all rows in a single adapter
 * update. OpenDatabase, OpenXcalLocalDatabase and OpenDatabaseForBatchUpdate take lockObj while
 * they fill, and Monitor is reentrant, so GetUserId and GetComputerId can hold it and still call
 * them. Most helpers report failure as a returned string, with an empty string meaning success.
 */
using Microsoft.Win32;
using System;
using System.Data;
using OleDbStandIn;
using System.Data.OracleClient;
using System.Data.SqlClient;
using System.Runtime.InteropServices;
using System.Threading;
using BrimerelFisher.Foundation.Auditing.CFRDBResources;
using BrimerelFisher.Foundation.Auditing.CommonUtil;
using BrimerelFisher.Foundation.Auditing.RemoteObjectLayer.Properties;
using BrimerelFisher.Foundation.Auditing.ThreadMessageLoop;

namespace BrimerelFisher.Foundation.Auditing.RemoteObjectLayer
{
    [Serializable]
    public partial class ServiceManagerClass : MarshalByRefObject, IMessageLoop, IDisposable, IServiceManager
    {
        #region Backup databse related methods

        /// <summary>
        /// returns insterrorrecord from Backup file.
        /// </summary>
        /// <param name="parameterRecordSet">Database Recordset</param>
        /// <param name="instErrorRecord">Insterror Records</param>
        /// <param name="parameterNumberOfRecords">returns The count of records from database</param>
        /// <returns></returns>
        ///
        protected string ReadBackupInstError(ref DataSet parameterRecordSet, ref DBInstErrorCollection instErrorRecord, ref long parameterNumberOfRecords)
        {
            string message;
            // The query reads every column, and the loop reads columns by name, so a backup
            // Inst_error_log missing one of them makes the row indexer throw ArgumentException,
            // which the general catch handles.
            string sql = " SELECT * FROM Inst_error_log";


            try
            {
                // Runs on the backup connection with the liveness test on. OpenDatabase assigns a
                // fresh DataSet before filling, except when the liveness test fails; then it
                // returns "Connection fail" and leaves the caller's DataSet as passed.
                message = OpenDatabase(ref sql, ref parameterRecordSet, ref m_pBackupConnection, true);
                // A null DataSet here means nothing was filled and the caller passed null, so the
                // OpenDatabase text is returned as is.
                if (parameterRecordSet != null)
                {
                    int rowCount = parameterRecordSet.Tables[0].Rows.Count;
                    // Records are built only when OpenDatabase reported no error; otherwise the
                    // collection and count stay untouched and the error text reaches the final
                    // return.
                    if (string.IsNullOrEmpty(message))
                    {
                        parameterNumberOfRecords = rowCount;
                        // With zero rows no collection is created, so instErrorRecord keeps
                        // whatever the caller passed in.
                        if (parameterNumberOfRecords == 0)  // if there are no records return
                        {
                            CloseRecordSet(parameterRecordSet);
                            return message;
                        }
                        // A new collection replaces the caller's, so rows are never appended to an
                        // earlier result.
                        instErrorRecord = new DBInstErrorCollection();
                        int index;
                        // Entry i of the collection is row i of the result, in whatever order the
                        // database returns, since the query has no ORDER BY.
                        for (index = 0; index < parameterNumberOfRecords; index++)
                        {
                            var dbInstErrorRecord = new DBInstErrorRecord();

                            // The direct cast throws InvalidCastException when date_time is
                            // DBNull, which ends in the general catch; text columns use ToString,
                            // which turns DBNull into an empty string.
                            dbInstErrorRecord.DateTime = (DateTime)parameterRecordSet.Tables[0].Rows[index]["date_time"];
                            dbInstErrorRecord.ComputerName = parameterRecordSet.Tables[0].Rows[index]["computer_name"].ToString();
                            dbInstErrorRecord.UserName = parameterRecordSet.Tables[0].Rows[index]["user_name"].ToString();
                            dbInstErrorRecord.UserFullName = parameterRecordSet.Tables[0].Rows[index]["full_name"].ToString();
                            dbInstErrorRecord.ApplicationName = parameterRecordSet.Tables[0].Rows[index]["application_name"].ToString();
                            dbInstErrorRecord.DataSetName = parameterRecordSet.Tables[0].Rows[index]["dataset_name"].ToString();
                            dbInstErrorRecord.InstanceName = parameterRecordSet.Tables[0].Rows[index]["instance_name"].ToString();
                            dbInstErrorRecord.InstName = parameterRecordSet.Tables[0].Rows[index]["inst_name"].ToString();
                            // Convert uses the thread culture, which only matters if the provider
                            // returns a string; a DBNull value throws InvalidCastException here.
                            dbInstErrorRecord.ErrorCode = Convert.ToInt64(parameterRecordSet.Tables[0].Rows[index]["inst_error_code"], Thread.CurrentThread.CurrentCulture);
                            dbInstErrorRecord.ErrorSeverity = Convert.ToInt64(parameterRecordSet.Tables[0].Rows[index]["inst_error_severity"], Thread.CurrentThread.CurrentCulture);
                            dbInstErrorRecord.AcquireMode = Convert.ToInt64(parameterRecordSet.Tables[0].Rows[index]["acquire_mode"], Thread.CurrentThread.CurrentCulture);

                            dbInstErrorRecord.TimeOffset = Convert.ToDouble(parameterRecordSet.Tables[0].Rows[index]["time_offset"], Thread.CurrentThread.CurrentCulture);
                            dbInstErrorRecord.ErrorString = parameterRecordSet.Tables[0].Rows[index]["inst_error_string"].ToString();
                            dbInstErrorRecord.UserResponse = parameterRecordSet.Tables[0].Rows[index]["response"].ToString();
                            dbInstErrorRecord.Comments = parameterRecordSet.Tables[0].Rows[index]["comments"].ToString();
                            instErrorRecord.Add(dbInstErrorRecord);
                        }
                    }
                }
                else
                {
                    return message;
                }
            }
            catch (OleDbException genericException)
            {
                // Each catch composes text into message and then rethrows the original exception,
                // so callers receive the exception and never this text.
                message = "DataSet Connection Failed" + genericException.Message;
                throw;
            }
            catch (SqlException sqlException)
            {
                message = "SQLDataReader Connection Failed" + sqlException.Message;
                throw;
            }
            catch (Exception exception)
            {
                // On any other failure a partly built collection is emptied before rethrowing, so
                // the caller never sees a half-filled result; the collection object itself stays
                // assigned.
                if (instErrorRecord != null)
                {
                    instErrorRecord.Clear();
                }
                message = "Error recalling insterror items" + exception.Message;
                throw;
            }
            finally
            {

                // Runs on every path, including the returns above and after a rethrow.
                CloseRecordSet(parameterRecordSet);
            }
            return message;
        }

        /// <summary>
        /// Write the backup histor
        /// </summary>
        /// <param name="parameterHistoryRecord">History Records</param>
        /// <param name="parameterNumberOfRecords">Count of records avail</param>
        /// <returns></returns>
        ///
        protected string WriteBackupHistory(DBHistoryCollection parameterHistoryRecord, ref long parameterNumberOfRecords)
        {
            // Stays empty when parameterNumberOfRecords is zero or negative; then nothing is
            // opened or written and success is returned.
            var message = string.Empty;

            try
            {
                if (parameterNumberOfRecords > 0)
                {
                    // The always-false WHERE returns History_log's columns with no rows, giving an
                    // empty table shaped like the target; the same string is later passed to
                    // UpdateDatabaseBatch so its command builder can derive the INSERT from it.
                    string sql = "SELECT * FROM History_log WHERE 1 = 0";
                    // Writes go through m_pConnection, not the backup connection, into the field
                    // m_pRecordSet1, which every WriteBackup method reuses, so each call replaces
                    // the DataSet left by the previous one.
                    message = OpenDatabaseForBatchUpdate(ref sql, ref m_pRecordSet1, ref m_pConnection); //Added For batch updates.
                    // Whether the connection was null or the fill failed, the detail is replaced
                    // by a fixed summary; fill failures are already logged inside
                    // OpenDatabaseForBatchUpdate.
                    if (!string.IsNullOrEmpty(message))
                    {
                        message = "Connection to  backup database for writing history records failed";
                        return message;
                    }
                    int index;
                    const string  sTableName = "History_log";
                    // The loop runs parameterNumberOfRecords times and indexes the collection with
                    // it, so the count must not exceed the collection's size, and a null
                    // collection throws on the first record.
                    for (index = 0; index < parameterNumberOfRecords; index++)
                    {
                        // AddNewRecord appends a blank row to Tables[0] first; AddHistoryRecord
                        // then receives the record at the same index together with the connection.
                        AddNewRecord(ref m_pRecordSet1, sTableName);
                        AddHistoryRecord(ref m_pRecordSet1, parameterHistoryRecord[index], ref m_pConnection);
                    }
                    // All rows go to the database in one adapter update. UpdateDatabase logs OleDb
                    // failures and returns them rather than throwing, and they become this
                    // method's result.
                    message = UpdateDatabaseBatch(ref m_pRecordSet1, sql, m_pConnection);//Added For batch updates.
                    // Both outcomes go to the log file and m_sMessage; on failure the returned
                    // message is the stack trace text produced by UpdateDatabase.
                    if (message.Length == 0)
                    {
                        m_sMessage = "Recalled History Records written successfully to the database";
                        WriteToFile(m_sMessage, null);
                    }
                    else
                    {
                        m_sMessage = "Failed writing Recalled History Records to the database";
                        WriteToFile(m_sMessage, null);
                    }
                }
            }
            catch (OleDbException genericException)
            {
                message = "Connection to  Access database for writing history records failed :" + genericException.Message;
                throw;
            }
            catch (SqlException sqlException)
            {
                message = "Connection to  SQL database for writing history records failed : " + sqlException.Message;
                throw;
            }
            catch (OracleException oracleException)
            {
                message = "Connection to  Oracle database for writing history records failed: " + oracleException.Message;
                throw;
            }
            catch (Exception exception)
            {
                message = exception.Message;
                throw;
            }
            return message;
        }
        
        /// <summary>
        /// Write the backup Event
        /// </summary>
        /// <param name="parameterEventRecord">Event Records</param>
        /// <param name="parameterNumberOfRecords">Count of records avail</param>
        /// <returns></returns>
        ///
        protected string WriteBackupEvent(DBEventCollection parameterEventRecord, ref long parameterNumberOfRecords)
        {
            var message = string.Empty;
            try
            {
                if (parameterNumberOfRecords > 0)
                {
                    string sql = "SELECT * FROM Event_log WHERE 1 = 0";
                    message = OpenDatabaseForBatchUpdate(ref sql, ref m_pRecordSet1, ref m_pConnection); //Added For batch updates.
                    if (!string.IsNullOrEmpty(message))
                    {
                        message = "Connection to  backup database for writing event records failed";
                        return message;
                    }
                    int index;
                    // Here the null check wraps the whole loop: with a null collection no rows are
                    // added, the batch update has nothing to insert, and success is logged for a
                    // write that stored nothing.
                    if (parameterEventRecord != null)
                    {
                        for (index = 0; index < parameterNumberOfRecords; index++)
                        {
                            AddNewRecord(ref m_pRecordSet1, "Event_log");
                            AddEventRecord(ref m_pRecordSet1, parameterEventRecord[index], ref m_pConnection);
                        }
                    }
                    message = UpdateDatabaseBatch(ref m_pRecordSet1, sql, m_pConnection);//Added For batch updates.
					
					if (message.Length == 0)
                    {
                        m_sMessage = "Recalled EventCollection Records written successfully to the database";
                        WriteToFile(m_sMessage, null);
                    }
                    else
                    {
                        m_sMessage = "Failed writing Recalled EventCollection Records to the database";
                        WriteToFile(m_sMessage, null);
                    }
                }
            }
            catch (OleDbException genericException)
            {
                message = "Connection to  Access database for writing history records failed" + genericException.Message;
                throw;
            }
            catch (SqlException sqlException)
            {
                message = "Connection to  SQL database for writing history records failed" + sqlException.Message;
                throw;
            }
            catch (OracleException oracleException)
            {
                message = "Connection to  Oracle database for writing history records failed " + oracleException.Message;
                throw;
            }
            catch (Exception exception)
            {
                message = "" + exception.Message;
                throw;
            }
            return message;
        }
        
        /// <summary>
        /// Write the backup File Tracking
        /// </summary>
        /// <param name="parameterFileTrackingRecord">File Tracking Records</param>
        /// <param name="parameterNumberOfRecords">Count of records avail</param>
        /// <returns></returns>
        ///
        protected string WriteBackupFileTracking(DBFileTrackingCollection parameterFileTrackingRecord, ref long parameterNumberOfRecords)
        {
            var message = string.Empty;
            try
            {
                if (parameterNumberOfRecords > 0)
                {
                    string sql = "SELECT * FROM File_tracking_log WHERE 1 = 0";
                    message = OpenDatabaseForBatchUpdate(ref sql, ref m_pRecordSet1, ref m_pConnection); //Added For batch updates.
                    if (!string.IsNullOrEmpty(message))
                    {
                        message = "Connection to  backup database for writing event records failed";
                        return message;
                    }
                    int index;
                    for (index = 0; index < parameterNumberOfRecords; index++)
                    {
                        AddNewRecord(ref m_pRecordSet1, "File_tracking_log");
                        // The null check sits inside the loop, so with a null collection a blank
                        // row is still appended for each count and all of them go to the batch
                        // update, whose outcome decides the logged result.
                        if (parameterFileTrackingRecord != null)
                        {
                            AddFileTrackingRecord(ref m_pRecordSet1, parameterFileTrackingRecord[index], ref m_pConnection);
                        }
                    }
                    message = UpdateDatabaseBatch(ref m_pRecordSet1, sql, m_pConnection);//Added For batch updates.
                    if (message.Length == 0)
                    {
                        m_sMessage = "Recalled File Tracking Records written successfully to the database";
                        WriteToFile(m_sMessage, null);
                    }
                    else
                    {
                        m_sMessage = "Failed writing Recalled File Tracking Records to the database";
                        WriteToFile(m_sMessage, null);
                    }
                }
            }
            catch (OleDbException genericException)
            {
                message = "Connection to  Access database for writing File Tracking records failed. " + genericException.Message;
                throw;
            }
            catch (SqlException sqlException)
            {
                message = "Connection to  SQL database for writing File Tracking records failed. " + sqlException.Message;
                throw;
            }
            catch (OracleException oracleException)
            {
                message = "Connection to  Oracle database for writing File Tracking records failed. " + oracleException.Message;
                throw;
            }
            catch (Exception exception)
            {
                message = "" + exception.Message;
                throw;
            }
            return message;
        }
        
        /// <summary>
        /// Write the backup Insterror
        /// </summary>
        /// <param name="parameterInstErrorRecord">Insterror Records</param>
        /// <param name="parameterNumberOfEventRecords">Count of records avail</param>
        /// <returns></returns>
        ///
        protected string WriteBackupInstError(DBInstErrorCollection parameterInstErrorRecord, ref long parameterNumberOfEventRecords)
        {
            var message = string.Empty;
            // sql gets the schema query only inside the count check; with a count of zero or less
            // nothing runs and an empty message is returned.
            var sql = string.Empty;
            try
            {
                if (parameterNumberOfEventRecords > 0)
                {
                     sql = "SELECT * FROM Inst_error_log WHERE 1 = 0";
                    message = OpenDatabaseForBatchUpdate(ref sql, ref m_pRecordSet1, ref m_pConnection);
                    if (!string.IsNullOrEmpty(message))
                    {
                        message = "Connection to  backup database for writing insterror records failed";
                        return message;
                    }
                    // Holds the result of AddInstErrorRecord; it stays empty when the collection
                    // is null, which lets the batch update run.
                    var userErrorString = string.Empty;
                    int index;
                    for (index = 0; index < parameterNumberOfEventRecords; index++)
                    {
                        AddNewRecord(ref m_pRecordSet1, "Inst_error_log");
                        if (parameterInstErrorRecord != null)
                        {
                            // Each iteration overwrites userErrorString, so only the result for
                            // the last record decides below whether the batch is written; an error
                            // from an earlier record is lost if a later one succeeds.
                            userErrorString = AddInstErrorRecord(ref m_pRecordSet1, parameterInstErrorRecord[index], ref m_pConnection);
                          
                        }
                    }
                    // When that result is not empty, none of the added rows reach the database,
                    // and that result is the failure this method logs and returns.
                    if (string.IsNullOrEmpty(userErrorString))
                    {
                        message = UpdateDatabaseBatch(ref m_pRecordSet1, sql, m_pConnection);
                    }
                    else
                    {
                        message = userErrorString;
                    }

                    if (message.Length == 0)
                    {
                        m_sMessage = "Recalled insterror Records written successfully to the database";
                        WriteToFile(m_sMessage, null);
                    }
                    else
                    {
                        m_sMessage = "Failed writing Recalled insterror Records to the database";
                        WriteToFile(m_sMessage, null);
                    }
                }
            }
            catch (OleDbException genericException)
            {
                message = "Connection to  Access database for writing insterror records failed" + genericException.Message;
                throw;
            }
            catch (SqlException sqlException)
            {
                message = "Connection to  SQL database for writing insterror records failed" + sqlException.Message;
                throw;
            }
            catch (OracleException oracleException)
            {
                message = "Connection to  Oracle database for writing insterror records failed " + oracleException.Message;
                throw;
            }
            catch (Exception exception)
            {
                message = "" + exception.Message;
                throw;
            }
            return message;
        }

        #endregion

        #region Connection Methods

        /// <summary>
        /// To include a provision to start the database connection from XCali side .Call this method when starting the XCali app.
        /// </summary>
        public bool ConnectToXcalLocalDatabase(ref OleDbConnection parameterConnection, String parameterCon)
        {
            var result = false;
            try
            {
                // The connection is created and stored in the caller's reference before Open, so
                // when Open throws OleDbException the catch finds it non-null and closes, disposes
                // and nulls it. An exception from the connection string setter itself is not an
                // OleDbException and propagates with the caller's reference unchanged.
                parameterConnection = new OleDbConnection { ConnectionString = parameterCon };
                parameterConnection.Open();
                
                result = true;

            }
            catch (OleDbException exception)
            {
                if (parameterConnection != null)
                {
                    parameterConnection.Close();
                    parameterConnection.Dispose();
                    parameterConnection = null;
                    // The logged line carries the connection string and stack trace; result stays
                    // false, so callers should test the return value.
                    WriteToFile("Exception thrown in ConnectToXcalLocalDatabase method ,While Connecting to the " + parameterCon + "::" + exception.StackTrace, this);
                }
            }
            return result;
        }
        /// <summary>
        /// Configures to the access database and assigns the primary key for the active connection.
        /// </summary>
        /// <returns> True or False</returns>
        ///
        protected bool ConnectToDatabase()
        {
            try
            {
                m_pConnection = new OleDbConnection();
                
                m_pConnection.ConnectionString = m_sConnectionStr;
                m_pConnection.Open();

                // The null test always passes after a successful Open, so reaching the block means
                // the connection is open; the success flag and ConnectionOk(true) are set only
                // here.
                if (m_pConnection != null)
                {
                    m_sMessage = "Established Connection to Xcalibur database";
                    WriteToFile(m_sMessage, null);
                    m_bRegInfoOk = true;
                    ConnectionOk(true);
                }
            }
            catch (Exception exception)
            {
                // Any exception lands here, not only OleDbException: the state is reported as
                // failed and m_pConnection is closed, disposed and set to null, so later null
                // checks, as in OpenDatabaseForBatchUpdate and ExtractErrorMsg, see no connection.
                ConnectionOk(false);
                m_bRegInfoOk = false;
                m_sMessage = "Failed to establish connection to XCaliber(Access) database " + exception.Message;
                WriteToFile(m_sMessage, null);
                m_pConnection.Close();
                m_pConnection.Dispose();
                m_pConnection = null;
            }
            // Returns m_bRegInfoOk, which this call has just set true or false.
            return m_bRegInfoOk;
        }

        /// <summary>
        /// Configures to the Backup file (Access database) and assigns the primary key for the active connection.
        /// </summary>
        ///
        public void ConnectToBackupDatabase()
        {
            try
            {
                // Same sequence as ConnectToDatabase for m_pBackupConnection, which
                // ReadBackupInstError queries, with the outcome going to BackupConnectionOK. Only
                // OleDbException is caught; any other exception escapes and leaves the new,
                // unopened connection in m_pBackupConnection.
                m_pBackupConnection = new OleDbConnection();
                m_pBackupConnection.ConnectionString = m_sBackupConnectionStr;
                m_pBackupConnection.Open();

                if (m_pBackupConnection != null)
                {
                    m_sMessage = "Established Connection to Backup database";
                    WriteToFile(m_sMessage, null);
                    BackupConnectionOK(true);
                }
            }
            catch (OleDbException exception)
            {
                BackupConnectionOK(false);
                m_sMessage = "Failed to establish connection to Backup database";
                WriteToFile(m_sMessage + ":" + exception.Message, null);
                m_pBackupConnection.Close();
                m_pBackupConnection.Dispose();
                m_pBackupConnection = null;
            }

        }

        #endregion

        #region Database methods
        #region CreateRecordSet
        /// <summary>
        /// Creates a dataset instance for 1.
        /// </summary>
        /// <returns>True or False</returns>
        ///
        protected bool CreateRecordSet()
        {
            try
            {
                // CommonClass.CreateRecordSet prepares the shared m_pRecordSet1; failures are
                // logged and rethrown, so the method returns true or throws, never false.
                CommonClass.CreateRecordSet(ref m_pRecordSet1, 0);
                return true;
            }
            catch (Exception exception)
            {
                WriteToFile("Error CreatingRecordSets", exception.Message);
                throw;
            }
        }
        #endregion

        #region OpenDatabase
        /// <summary>
        /// Constructor in the Data Layer is flexible enough to build a SQL statement internally
        /// if we are operating on a 1,2 or 3 DS-Table
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public string OpenDatabase(ref string sql, ref DataSet parameterRecordSet,ref OleDbConnection parameterCon, bool parameterPerformLifeTest)
        {
            // The lock is released in the finally on every exit, including the "Connection fail"
            // return. Monitor is reentrant, so GetUserId and GetComputerId, which already hold
            // lockObj, can call this without deadlocking.
            Monitor.Enter(lockObj);
            var oleAdapter = new OleDbDataAdapter(sql, parameterCon);
            try
            {
                // Reset per call so the returned string describes only this query; empty means the
                // fill succeeded.
                m_sLatestError = string.Empty;
         
                // When the liveness test is requested and ConnectionOk() reports false, the method
                // returns "Connection fail" without touching parameterRecordSet, and
                // m_sLatestError stays empty.
                if (parameterPerformLifeTest)
                {
                    PerformingLifeConnectionTest();
                    if (!ConnectionOk())
                    {
                        return "Connection fail";
                    }
                }


                parameterRecordSet = new DataSet();
                parameterRecordSet.Locale = Thread.CurrentThread.CurrentCulture;
                if (oleAdapter.SelectCommand.Connection == null)
                {
                    oleAdapter.SelectCommand.Connection = parameterCon;
                }

                // Fill places the result in a new table named "Table", which becomes Tables[0],
                // with every row Unchanged; if the connection was closed, the adapter opens it for
                // the fill and closes it again.
                oleAdapter.Fill(parameterRecordSet);
            }
            catch (Exception exception)
            {
                // Every exception is caught, logged and returned as text, so callers see failures
                // only as a non-empty string, and the new DataSet may then hold no tables.
                m_sLatestError = "CServiceManager::OpenDatabase() FAILED - trapped a com exception.\n" + exception.Message;
                WriteToFile(m_sLatestError, this);
            }
            finally
            {
                Monitor.Exit(lockObj);
            }
            return m_sLatestError;
        }

        /// <summary>
        /// Paged variant of OpenDatabase with the same lock and liveness test. Only OleDbException
        /// is caught, so other failures propagate after the finally releases the lock.
        /// </summary>
        public string OpenDatabase(ref string sql, ref DataSet parameterRecordSet, ref OleDbConnection parameterCon, bool parameterPerformLifeTest, int startIndex, int endIndex, string tableName)
        {
            Monitor.Enter(lockObj);
            var oleAdapter = new OleDbDataAdapter(sql, parameterCon);
            try
            {
                m_sLatestError = string.Empty;

                if (parameterPerformLifeTest)
                {
                    PerformingLifeConnectionTest();
                    if (!ConnectionOk())
                    {
                        return "Connection fail";
                    }
                }


                parameterRecordSet = new DataSet();
                parameterRecordSet.Locale = Thread.CurrentThread.CurrentCulture;
                if (oleAdapter.SelectCommand.Connection == null)
                {
                    oleAdapter.SelectCommand.Connection = parameterCon;
                }

                // Fill keeps at most endIndex records starting at zero-based record startIndex, in
                // a table named tableName: for startIndex 100 and endIndex 50 it keeps records 100
                // to 149, though the provider still reads the earlier ones.
                oleAdapter.Fill(parameterRecordSet, startIndex, endIndex, tableName);
            }
            catch (OleDbException exception)
            {
                m_sLatestError = "CServiceManager::OpenDatabase() FAILED - trapped a com exception.\n" + exception.Message;
                WriteToFile(m_sLatestError, this);
            }
            finally
            {
                Monitor.Exit(lockObj);
            }
            return m_sLatestError;
        }

        /// <summary>
        /// To post the messages when the service is trying to relay it back to LocalDatabases.
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="parameterRecordSet"></param>
        /// <param name="parameterConnection"></param>
        protected string OpenXcalLocalDatabase(ref string sql, ref DataSet parameterRecordSet, ref OleDbConnection parameterConnection)
        {
            // Runs a query against a local database under the same lock, with no liveness test.
            // The returned string is m_sLatestError, reset first as OpenDatabase does, so it holds
            // only this query's error.
            Monitor.Enter(lockObj);
            var oleAdapter = new OleDbDataAdapter(sql, parameterConnection);
            try
            {
                m_sLatestError = string.Empty;
                parameterRecordSet = new DataSet();
                parameterRecordSet.Locale = Thread.CurrentThread.CurrentCulture;

                // No liveness test and no fallback for the select connection; only OleDbException
                // is caught, so other exceptions propagate after the lock is released.
                oleAdapter.Fill(parameterRecordSet);

            }
            catch (OleDbException exception)
            {
                m_sLatestError = "CServiceManager::OpenXcalLocalDatabase() FAILED - trapped an exception"
                           + exception.Message;
                WriteToFile(m_sLatestError, this);
            }
            finally
            {
                Monitor.Exit(lockObj);
            }
            return m_sLatestError;
        }

        /// <summary>
        /// To open a Database connection for BatchWriting of the Data
        /// </summary>
        /// <param name="parameterSql"></param>
        /// <param name="parameterRecordSet"></param>
        /// <param name="parameterCon"></param>
        protected string OpenDatabaseForBatchUpdate(ref string parameterSql, ref DataSet parameterRecordSet,
                                                           ref OleDbConnection parameterCon)
        {
            var errorString = string.Empty;
            
            // A null connection is rejected without taking the lock or creating a DataSet, so
            // parameterRecordSet keeps its previous contents.
            if (parameterCon != null)
            {
                Monitor.Enter(lockObj);
                try
                {
					// The adapter is discarded after the fill; UpdateDatabase builds its own from
					// the SQL it is given, so callers pass it the same string to make the
					// generated INSERT target the same table and columns.
					var oleAdapter = new OleDbDataAdapter(parameterSql, parameterCon);
                    parameterRecordSet = new DataSet();
                    parameterRecordSet.Locale = Thread.CurrentThread.CurrentCulture;
                    oleAdapter.Fill(parameterRecordSet);
                }
                catch (OleDbException oleDbException)
                {
                    // The error text joins message and stack trace; only OleDbException is caught.
                    errorString = oleDbException.Message + "\n" + oleDbException.StackTrace;
                    WriteToFile("IN OpenDatabaseForBatchUpdate() method" +errorString, this);
                }
                finally
                {
                    Monitor.Exit(lockObj);
                }
                return errorString;
            }
            else
            {
                errorString = "Database Connection Error";
            }
            return errorString;
        }

        #endregion

        #region ExtractErrorMsg
        /// <summary>
        /// Returns the same fixed text whatever exception is passed.
        /// </summary>
        public static string ExtractErrorMsg(ref COMException parameterComException)
        {

            var message = "CServiceManager::ExtractErrorMsg(ref COMException e) - is not implemented at this time.";
            return message;
        }

        /// <summary>
        /// The result depends only on m_pConnection: when it is set the static overload returns an
        /// empty string, and when it is null the text is "Unspecified Error"; neither argument
        /// changes the outcome.
        /// </summary>
        public string ExtractErrorMsg(ref DataSet recordSet, ref COMException error)
        {
            string message ;
            if (m_pConnection != null)
            {
                message = ExtractErrorMsg(ref m_pConnection, ref error);
            }
            else
            {
                message = @"Unspecified Error";
            }
            return message;
        }
        /// <summary>
        /// Returns text only for a null connection and an empty string otherwise; the exception
        /// argument is not read.
        /// </summary>
        public static string ExtractErrorMsg(ref OleDbConnection connection, ref COMException parameterComException)
        {
            var message = string.Empty;

            if (connection == null)
            {
                message = @"Connection paramater is null";
            }
            return message;
        }
        #endregion

        #region Oracle methods
        /// <summary>
        /// Selects the expression in parameterPrimaryKey from Oracle's one-row dual table and reads
        /// the column named by sNextVal from the first row into id, so the expression's result
        /// column must carry that name.
        /// </summary>
        protected string GetOraclePrimaryKey(string parameterPrimaryKey, ref long id)
        {
            string message;
            DataSet dataSet = null;
            try
            {
                // The DataSet created here is replaced by OpenDatabase, which assigns a new one
                // before filling.
                CommonClass.CreateRecordSet(ref dataSet, 0);
                string sql = "SELECT " + parameterPrimaryKey + " FROM dual";
                // Uses m_pConnection with the liveness test on, whatever connection the caller is
                // otherwise working with.
                message = OpenDatabase(ref sql, ref dataSet, ref m_pConnection,true);
                if (string.IsNullOrEmpty(message))
                {
                    // Convert.ToInt32 bounds the value, so a result above Int32.MaxValue throws
                    // OverflowException, and an empty result makes Rows[0] throw
                    // IndexOutOfRangeException; neither is caught here.
                    id = Convert.ToInt32(dataSet.Tables[0].Rows[0][sNextVal], Thread.CurrentThread.CurrentCulture);
                }

            }
            catch (OleDbException genericException)
            {
                // An OleDbException yields its stack trace as the message, and id keeps its
                // previous value.
                message = genericException.StackTrace;
            }
            return message;
        }
        #endregion
        #region AddNewRecord
        /// <summary>
        /// Appends a blank row to Tables[0] whatever parameterTableName holds; the row is marked
        /// Added, so the next adapter Update sends it as an INSERT. A null DataSet is logged and
        /// reported with the resource message without throwing, while any exception, such as a
        /// DataSet with no tables, is logged as its stack trace and rethrown.
        /// </summary>
        public string AddNewRecord(ref DataSet parameterRecordSet,string parameterTableName)
        {
            var message = string.Empty;
            try
            {
                if (parameterRecordSet != null)
                {
                    DataRow dataRow = parameterRecordSet.Tables[0].NewRow();
                    parameterRecordSet.Tables[0].Rows.Add(dataRow);
                }
                else
                {
                    message = Resources.ErrmsgDatasetIsNull;
                    WriteToFile(message,this);

                }
            }
            catch (Exception exception)
            {

                message = exception.StackTrace;
                WriteToFile(message, this);
                throw;
            }
            return message;
        }
        /// <summary>
        /// Index-based private overload with no null check, so a null DataSet throws
        /// NullReferenceException, which is logged and rethrown.
        /// </summary>
        private string AddNewRecord(ref DataSet pRecordset,int index)
        {
            var message = string.Empty;
            try
            {
                DataRow dataRow = pRecordset.Tables[index].NewRow();
                pRecordset.Tables[index].Rows.Add(dataRow);
            }
            catch (Exception exception)
            {

                message = exception.StackTrace;
                WriteToFile(message, this);
                throw;
            }
            return message;
        }
        #endregion

        #region UpdateDatabase
        /// <summary>
        /// Sends the pending row changes in record through a fresh adapter built from sql and
        /// connection. Update(DataSet) works on the table mapped to the default name "Table", which
        /// is what Fill names Tables[0] in the fill methods taking no table name. A null DataSet
        /// returns an empty string and writes nothing.
        /// </summary>
        protected string UpdateDatabase(ref DataSet record, string sql,OleDbConnection connection)
        {
            var message = string.Empty;
            try
            {
                if (record != null)
                {
                    var historyAdapter = new OleDbDataAdapter(sql,connection);
                    // The command builder derives INSERT, UPDATE and DELETE from the adapter's
                    // SELECT, so sql must read a single table; the WHERE clause does not shape the
                    // INSERT, which lets the lookups below reuse their filtered query, while
                    // UPDATE and DELETE need key columns in the select.
                    var commandBulider = new OleDbCommandBuilder(historyAdapter);
                    // When the data source name does not end in "mdb", compared ignoring case,
                    // modified rows are sent with the generated INSERT in place of an UPDATE, its
                    // parameters named after the columns; for a .mdb file the builder's own UPDATE
                    // is used.
                    if (!connection.DataSource.EndsWith("mdb",StringComparison.OrdinalIgnoreCase))
                    {
                        historyAdapter.UpdateCommand = commandBulider.GetInsertCommand(true); ;
                    }

                    historyAdapter.Update(record);
                    // AcceptChanges marks all rows Unchanged after a successful update, so a
                    // second Update does not insert them again; after an OleDbException it is
                    // skipped and the rows stay pending.
                    record.AcceptChanges();
                }
            }
            catch (OleDbException genericException)
            {
                   // The error text is the stack trace, not the message; exception types other
                   // than OleDbException propagate.
                   message = genericException.StackTrace;
                WriteToFile(message, this);
            }
            return message;
        }
        protected string UpdateDatabaseBatch(ref DataSet parameterRecordSet, string sql,OleDbConnection parameterCon)
        {
            // Direct pass-through to UpdateDatabase for the WriteBackup methods.
            string message = UpdateDatabase(ref parameterRecordSet, sql, parameterCon);
            return message;
        }
        #endregion

        #region GetUserId
        public long GetUserId(ref string parameterUserName, ref string parameterFullName,ref OleDbConnection parameterConnection)
        {
            long result = 0;
            DataSet dataSet = null;
            // Holds lockObj across the lookup, the insert and the recursive re-read, so two
            // threads in this object cannot both insert the same user; the nested query calls
            // re-enter the same lock.
            Monitor.Enter(lockObj);
            try {
            // Returns -1 for a missing name or full name; the finally still releases the lock.
            if (string.IsNullOrEmpty(parameterUserName) || string.IsNullOrEmpty(parameterFullName))
                return -1;

                // Both values pass through GetLegalSqlString before being placed in quotes. The
                // values are stored as given below, which is what the quoted literals match.
                string sql = @"SELECT user_info_id, user_name, full_name FROM User_info WHERE user_name = '" + CommonClass.GetLegalSqlString(parameterUserName) +
                             "' AND full_name = '" + CommonClass.GetLegalSqlString(parameterFullName) + @"'";
                // This DataSet is replaced by the fill below, which assigns a new one.
                CommonClass.CreateRecordSet(ref dataSet, 0);
                string error;

                // m_bGlobalDB picks the path: OpenDatabase without a liveness test, or
                // OpenXcalLocalDatabase for a local database.
                if (m_bGlobalDB)
                    error = OpenDatabase(ref sql, ref dataSet, ref parameterConnection,false);
                else
                    error = OpenXcalLocalDatabase(ref sql, ref dataSet, ref parameterConnection);
                    
                // A non-empty error skips both lookup and insert and ends at the final return of
                // -1.
                if (string.IsNullOrEmpty(error))
                {
                    if (dataSet.Tables[0].Rows.Count > 0)
                    {
                        // The id is read as text and parsed to Int32, so a value above
                        // Int32.MaxValue throws OverflowException, which the OleDbException catch
                        // does not handle.
                        int id = Convert.ToInt32(dataSet.Tables[0].Rows[0]["user_info_id"].ToString(), Thread.CurrentThread.CurrentCulture);
                        return id;
                    }
                    // We do not have the user info we are looking for, so create a new one
                    AddNewRecord(ref dataSet, "User_info");
                    // With no match, the query result has the selected columns and no rows, so the
                    // row just appended is Rows[0]. On Oracle the key comes from
                    // GetOraclePrimaryKey and a failure returns -1 before writing; elsewhere
                    // user_info_id is left unset on the row.
                    if (m_bGlobalDB && IsOracleDB())
                    {
                        error = GetOraclePrimaryKey(sUserID_Oracle, ref result);
                        if (string.IsNullOrEmpty(error))
                        {
                            dataSet.Tables[0].Rows[0]["user_info_id"] = result;
                        }
                        else
                        {
                            return -1;
                        }
                    }
                    dataSet.Tables[0].Rows[0]["user_name"] = parameterUserName;
                    dataSet.Tables[0].Rows[0]["full_name"] = parameterFullName;
                    // The same SELECT goes to UpdateDatabase, whose command builder turns the
                    // Added row into an INSERT into User_info.
                    error = UpdateDatabase(ref dataSet, sql, parameterConnection);
                    if (!string.IsNullOrEmpty(error))
                    {
                        return -1;
                    }

                    // Re-runs the lookup to return the stored id: the first call finds zero rows
                    // and inserts one, the second finds that row and returns its user_info_id.
                    // Each level re-enters lockObj and its finally releases one level.
                    return GetUserId(ref parameterUserName, ref parameterFullName, ref parameterConnection); // recursive call
                }
           
            }
            catch (OleDbException oleDbException)
            {
                // Only OleDbException is logged and mapped to -1; other exceptions propagate after
                // the lock is released.
                WriteToFile(oleDbException.StackTrace, this);
            }
            finally
            {
                Monitor.Exit(lockObj);
            }
            return -1;
        }
        #endregion

        #region GetComputerId
        public long GetComputerId(ref string parameterReferenceComputerName, ref OleDbConnection rpCon)
        {
            DataSet dataSet = null;
            // Same lookup-or-insert pattern as GetUserId, keyed on computer_name alone, with
            // lockObj held for the whole operation.
            Monitor.Enter(lockObj);
            try
            {
            // A null or empty name skips everything and returns -1.
            if ((parameterReferenceComputerName != null) &&
                (parameterReferenceComputerName.Length != 0))
                {
                    var sql = "SELECT computer_info_id , computer_name FROM Computer_info WHERE computer_name = '" +
                              CommonClass.GetLegalSqlString(parameterReferenceComputerName) + "'";
                    string error;
                    if (m_bGlobalDB)
                        error = OpenDatabase(ref sql, ref dataSet, ref rpCon,false);
                    else
                        error = OpenXcalLocalDatabase(ref sql, ref dataSet, ref rpCon);
                    if (string.IsNullOrEmpty(error))
                    {
                        if (dataSet.Tables[0].Rows.Count > 0)
                        {
                            // Parsed as Int32 from text, like the user id, then widened to long.
                            long computerID = Convert.ToInt32(dataSet.Tables[0].Rows[0]["computer_info_id"].ToString(), Thread.CurrentThread.CurrentCulture);
                            return computerID;
                        }
                        // We do not have the computer info we are looking for, so create new one
                        var tableName = "Computer_info";
                        AddNewRecord(ref dataSet, tableName);
                        long id;
                        // On Oracle the key comes from the sequence expression in
                        // sComputerID_Oracle; a failure there returns -1 before anything is
                        // written.
                        if (m_bGlobalDB && IsOracleDB())
                        {
                            id = 0;
                            error = GetOraclePrimaryKey(sComputerID_Oracle, ref id);
                            if (string.IsNullOrEmpty(error))
                            {
                                dataSet.Tables[0].Rows[0]["computer_info_id"] = id;
                            }
                            else
                            {
                                return -1;
                            }
                        }

                        dataSet.Tables[0].Rows[0]["computer_name"] = parameterReferenceComputerName;
                        error = UpdateDatabase(ref dataSet, sql, rpCon);
                        if (!string.IsNullOrEmpty(error))
                        {
                            return -1;
                        }

                        // A failed insert has already returned -1, so the re-read follows only a
                        // successful write.
                        return GetComputerId(ref parameterReferenceComputerName, ref rpCon); // recursive call

                    }
                }
            }
            catch (OleDbException oleDbException)
            {
                WriteToFile(oleDbException.StackTrace, this);
            }
            finally
            {
                Monitor.Exit(lockObj);
            }
            return -1;
        }
        #endregion

        #region GetInstId
        public long GetInstId(ref string parameterInstName, ref OleDbConnection rpCon)
        {
            // Same pattern for Inst_info, but without lockObj: the lookup and the insert are
            // separate locked calls, so another thread can run between them.
            DataSet dataSet = null;
            try
            {
            if ((parameterInstName != null) && (parameterInstName.Length != 0))
                {
                    var sql = "SELECT inst_info_id , inst_name FROM Inst_info WHERE inst_name = '" + CommonClass.GetLegalSqlString(parameterInstName) + "'";
                    string error;

                    if (m_bGlobalDB)
                        error = OpenDatabase(ref sql, ref dataSet, ref rpCon, false);
                    else
                        error = OpenXcalLocalDatabase(ref sql, ref dataSet, ref rpCon);
                    
                    // Locks the DataSet just returned by the query, an object created for this
                    // call; it is released after UpdateDatabase on the insert path and in the
                    // catch before rethrowing.
                    System.Threading.Monitor.Enter(dataSet);
                    if (string.IsNullOrEmpty(error))
                    {
                        if (dataSet.Tables[0].Rows.Count > 0)
                        {
                            // Converts the raw value directly, not through ToString as the user
                            // and computer lookups do.
                            long instId = Convert.ToInt32(dataSet.Tables[0].Rows[0]["inst_info_id"], Thread.CurrentThread.CurrentCulture);
                            return instId;
                        }
                        // We do not have the inst info we are looking for, so create new one
                        var tableName = "Inst_info";
                        AddNewRecord(ref dataSet, tableName);
                        long id;
                        if (m_bGlobalDB && IsOracleDB())
                        {
                            id = 0;
                            error = GetOraclePrimaryKey(sInstInfoID_Oracle, ref id);
                            if (string.IsNullOrEmpty(error))
                            {
                                dataSet.Tables[0].Rows[0]["inst_info_id"] = id;
                            }
                            else
                            {
                                return -1;
                            }
                        }

                        
                        dataSet.Tables[0].Rows[0]["inst_name"] = parameterInstName;
                        error = UpdateDatabase(ref dataSet, sql, rpCon);

                        System.Threading.Monitor.Exit(dataSet);

                        if (!string.IsNullOrEmpty(error))
                        {
                            return -1;
                        }
                        // Re-reads after a successful insert to return the stored inst_info_id.
                        return GetInstId(ref parameterInstName, ref rpCon); // recursive call
                    }

                }
            }
            catch
            {

                // The bare catch covers every exception type and rethrows it after releasing the
                // DataSet lock.
                System.Threading.Monitor.Exit(dataSet);
                throw;
            }
            return -1;
        }
        #endregion

        #endregion //Database method end
    }
}
