/*
 * Loads and saves audit-database records for the service manager, and checks that its database
 * connection is still alive. BackupFileTrackingRecord copies the file-tracking entries of a
 * CFRRecordTask into DataSet rows and writes them back in one batch. The GetDB* lookups read name
 * and id columns either over the shared m_pConnection or over a short-lived connection to a
 * caller-named source, and return them through ref arrays. The ExecuteQuerySQL overloads route a
 * caller's SQL to the main connection, the backup connection or a freshly built remote connection.
 * Every query path reports failure as a returned error string, and an empty string means success.
 */
using System;
using System.Collections;
using System.Data;
using OleDbStandIn;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using BrimerelFisher.Foundation.Auditing.CFRDBResources;
using BrimerelFisher.Foundation.Auditing.IPCRemotableObjects;
using BrimerelFisher.Foundation.Auditing.RemoteObjectLayer.Properties;
using BrimerelFisher.Foundation.Auditing.ThreadMessageLoop;

namespace BrimerelFisher.Foundation.Auditing.RemoteObjectLayer
{
    public partial class ServiceManagerClass : MarshalByRefObject, IMessageLoop, IDisposable, IServiceManager
    {
        #region Methods

        /// <summary>
        /// Returns the error text from opening or updating the table, or an empty string on
        /// success. Database and other exceptions are logged and then rethrown rather than
        /// returned.
        /// </summary>
        protected string BackupFileTrackingRecord(Enums.DBServiceTableType enumeratorServiceTableType, ref CFRRecordTask parameterFileTracking, ref DataSet parameterRecordSet, ref OleDbConnection rpCon)
        {
            string strSql = string.Empty;
            string strError;
            var bBatchUpdate = false;
            try
            {
                m_sMessage = "BackupFileTrackingRecord";
                WriteToFile(m_sMessage);

                //determine sql statement based on recordset type
                switch (enumeratorServiceTableType)
                {
                    // Only the committed file-tracking table is written back here in a batch.
                    // Uncommitted rows are only staged in the caller's DataSet, and another step
                    // has to persist them later.
                    case Enums.DBServiceTableType.fileTracking:
                        strSql = "SELECT * FROM File_tracking_log";
                        bBatchUpdate = true;
                        break;

                    case Enums.DBServiceTableType.uncommitedFileTracking:
                        strSql = "SELECT * FROM Uncommited_file_tracking_log";
                        bBatchUpdate = false;
                        break;
                }

                //determine table in recordset
                var tableRecordSet = 0;

                // The uncommitted path loads into a scratch DataSet and merges it into table 2 of
                // parameterRecordSet. The caller's DataSet must therefore already hold at least
                // three tables, or the indexer throws.
                if (!bBatchUpdate)
                {
                    var recordSetTemp = new DataSet();
                    recordSetTemp.Locale = Thread.CurrentThread.CurrentCulture;
                    strError = OpenDatabaseForBatchUpdate(ref strSql, ref recordSetTemp, ref rpCon);
                    // tableRecordSet stays 0 on the batch path, because there the query fills
                    // parameterRecordSet directly into its first table.
                    tableRecordSet = 2;
                    parameterRecordSet.Tables[tableRecordSet].Merge(recordSetTemp.Tables[0]);
                }
                else
                {
                    // The same SQL text is passed on to UpdateDatabaseBatch below, so the adapter
                    // updates the same table it loaded.
                    strError = OpenDatabaseForBatchUpdate(ref strSql, ref parameterRecordSet, ref rpCon);
                }

                // Rows are appended only if the table loaded. Otherwise the error string travels
                // on to the logging and return steps unchanged.
                if (string.IsNullOrEmpty(strError))
                {
                    var fileTrackingCollection = parameterFileTracking.GetFileTrackingRecords;

                    // The loop is bounded by GetFileTrackingRecordsSize rather than the
                    // collection's own length, so the two must agree. A size larger than the
                    // collection throws on indexing.
                    for (var bCounter = 0; bCounter < parameterFileTracking.GetFileTrackingRecordsSize; bCounter++)
                    {
                        // AddNewRecord appends a row to the chosen table. Its index is then taken
                        // as Count - 1, guarded so that an empty table gives 0 instead of -1. For
                        // example, after the third append Count is 3 and row is 2.
                        this.AddNewRecord(ref parameterRecordSet, tableRecordSet);
                        var row = parameterRecordSet.Tables[tableRecordSet].Rows.Count;
                        row = row == 0 ? row : row - 1;

                        var tempFileTracking = fileTrackingCollection[bCounter];
                        parameterRecordSet.Tables[tableRecordSet].Rows[row]["date_time"] = tempFileTracking.DateTime;
                        parameterRecordSet.Tables[tableRecordSet].Rows[row]["computer_name"] = tempFileTracking.ComputerName;
                        parameterRecordSet.Tables[tableRecordSet].Rows[row]["user_name"] = tempFileTracking.UserName;
                        parameterRecordSet.Tables[tableRecordSet].Rows[row]["full_name"] = tempFileTracking.UserFullName;
                        parameterRecordSet.Tables[tableRecordSet].Rows[row]["application_name"] = tempFileTracking.ApplicationName;
                        parameterRecordSet.Tables[tableRecordSet].Rows[row]["dataset_name"] = tempFileTracking.DataSetName;
                        parameterRecordSet.Tables[tableRecordSet].Rows[row]["instance_name"] = tempFileTracking.InstanceName;
                        parameterRecordSet.Tables[tableRecordSet].Rows[row]["over_flow"] = tempFileTracking.Overflow;
                        // CRC is stored cast to int, so the column receives the 32-bit signed
                        // value of whatever type CRC has.
                        parameterRecordSet.Tables[tableRecordSet].Rows[row]["crc"] = (int)tempFileTracking.CRC;
                        var bFileStatus = 0;
                        // The status text is upper-cased with the current culture, so "Moved" and
                        // "moved" both match "MOVED". Any unlisted text falls through with
                        // bFileStatus still 0, which is the same code as CREATED.
                        switch (tempFileTracking.FileStatus.ToUpper(CultureInfo.CurrentCulture))
                        {
                            // Apart from CREATED = 0, each status is a distinct power of two (1,
                            // 2, 4, 8, 16, 32), so the stored codes do not overlap as bits.
                            case "CREATED":
                                bFileStatus = 0;
                                break;
                            case "LOCKED":
                                bFileStatus = 1;
                                break;
                            case "COPIED":
                                bFileStatus = 2;
                                break;
                            case "MOVED":
                                bFileStatus = 4;
                                break;
                            case "DELETED":
                                bFileStatus = 8;
                                break;
                            case "MODIFIED":
                                bFileStatus = 16;
                                break;
                            case "RENAMED":
                                bFileStatus = 32;
                                break;
                        }

                        parameterRecordSet.Tables[tableRecordSet].Rows[row]["file_status"] = bFileStatus;
                        parameterRecordSet.Tables[tableRecordSet].Rows[row]["file_name"] = tempFileTracking.FileName;
                        parameterRecordSet.Tables[tableRecordSet].Rows[row]["path"] = tempFileTracking.FilePath;
                        parameterRecordSet.Tables[tableRecordSet].Rows[row]["comments"] = tempFileTracking.Comments;
                    }
                }

                // Only the batch path writes to the database here. UpdateDatabaseBatch's return
                // replaces strError, so the later log line and the return value reflect the update
                // result.
                if (bBatchUpdate)
                {
                    strError = this.UpdateDatabaseBatch(ref parameterRecordSet, strSql, rpCon);
                }

                if (string.IsNullOrEmpty(strError))
                {
                    m_sMessage = "Update of BackupFileTrackingRecord sucessful";
                    WriteToFile(m_sMessage);
                }
                else
                {
                    m_sMessage = "Update of BackupFileTrackingRecord  failed";
                    WriteToFile(m_sMessage);
                }
            }
            catch (OleDbException e)
            {
                // The stack trace is logged before rethrowing, so the caller still receives the
                // original exception.
                WriteToFile(e.StackTrace, this);
                throw;
            }
            catch (Exception e)
            {
                WriteToFile(e.StackTrace, this);
                throw;
            }
            return strError;
        }

        /// <summary>
        /// Probes the Oracle connection. It reopens m_pConnection if it was dropped, and records a
        /// service event when a previously failed connection works again. A failure from COM or OLE
        /// DB tears the connection down, so the next call starts fresh.
        /// </summary>
        public void PerformingLifeConnectionTest()
        {
            var bPrevFailed = false;

            try
            {
                // Only Oracle databases are probed. For any other database this method has no
                // effect.
                if (!this.IsOracleDB())
                {
                    return;
                }

                // ConnectionOk() with no argument reads the previous state. That state is captured
                // before the probe, so a recovery can be detected after ConnectionOk(true)
                // overwrites it.
                if (!this.ConnectionOk())
                {
                    bPrevFailed = true;
                }

                // Without valid registration info nothing is probed, and the stored connection
                // state is left as it was.
                if (m_bRegInfoOk)
                {
                    WriteToFile("PerformingLifeConnectionTest Entered into the IF loop");
                    // The stored password is sent only for the oracleNative provider. Any other
                    // provider connects with an empty password, so the login depends on the
                    // provider's own authentication.
                    var passWord = m_DBSource.Provider == DBProvider.oracleNative ? m_DBSource.Password : string.Empty;

                    // A null connection means an earlier failure in this method discarded it, or
                    // that none was opened yet. In that case a new one is built and opened, and
                    // opening it counts as the probe.
                    if (m_pConnection == null)
                    {
                        WriteToFile("PerformingLifeConnectionTest m_pConnection is null");
                        //'Create Connection
                        m_pConnection = new OleDbConnection();
                        // The provider name comes from OracleProvider. The data source and the
                        // credential keys are added through the builder, so the builder handles
                        // quoting of the values.
                        var connBuilder = new OleDbConnectionStringBuilder { ConnectionString = "Provider=" + this.OracleProvider, DataSource = m_DBSource.DataSource };
                        connBuilder["User Id"] = m_DBSource.UserName;
                        connBuilder["Password"] = passWord;
                        m_pConnection.ConnectionString = connBuilder.ConnectionString;
                        m_pConnection.Open();
                        WriteToFile("PerformingLifeConnectionTest m_pConnection is opened");
                    }
                    else
                    {
                        // For an existing connection, a trivial query against Application_type
                        // serves as the liveness check. Fill throws on a dead connection, which
                        // routes control to the catch blocks below.
                        var oAdapter = new OleDbDataAdapter("SELECT DISTINCT 1 FROM Application_type", m_pConnection);
                        DataSet rec;
                        var recordSetTemp = new DataSet();
                        recordSetTemp.Locale = Thread.CurrentThread.CurrentCulture;
                        rec = recordSetTemp;
                        oAdapter.Fill(rec);
                        if (rec != null)
                        {
                            WriteToFile("cServiceManager.PerformingLifeConnectionTest() - Connection OK", this);
                        }
                    }

                    // Reached only when opening or querying succeeded, so the stored state is
                    // marked healthy.
                    ConnectionOk(true);

                    // The recovery event is logged once per transition from failed to working, not
                    // on every successful probe.
                    if (bPrevFailed)
                    {
                        WriteToFile("PerformingLifeConnectionTest Before Adding Service Event");
                        var theEventRecord = new DBEventRecord();
                        ServiceManagerClass.CreateServiceEventRecord(ref theEventRecord);

                        this.AddServiceEvent(ref theEventRecord);
                        WriteToFile("PerformingLifeConnectionTest After Adding Service Event");
                    }
                }
            }
            catch (COMException e)
            {
                // ExtractErrorMsg receives the connection and the exception so the logged message
                // can include details from both.
                m_sMessage = "cServiceManager.PerformingLifeConnectionTest().Life connection failed ";
                m_sMessage += ExtractErrorMsg(ref m_pConnection, ref e);

                WriteToFile(m_sMessage);
                ConnectionOk(false);
                // The connection is closed, disposed and nulled. The next call then takes the
                // branch that opens a new connection instead of reusing a broken one.
                m_pConnection.Close();
                m_pConnection.Dispose();
                m_pConnection = null;
                DBConnected = false;
            }
            catch (OleDbException e)
            {
                // Only COMException and OleDbException are caught here. Any other exception type
                // leaves this method without the connection being reset.
                m_sMessage = "cServiceManager.PerformingLifeConnectionTest().Life connection failed - trapped an unknown exception" + e.Message;
                WriteToFile(m_sMessage);
                ConnectionOk(false);
                m_pConnection.Close();
                m_pConnection.Dispose();
                m_pConnection = null;
                DBConnected = false;
            }
        }

        /// <summary>
        /// Disposes the DataSet if there is one. It returns true for null input too, so callers
        /// cannot tell the two cases apart.
        /// </summary>
        public static bool CloseRecordSet(DataSet parameterRecordSet)
        {
            if (parameterRecordSet != null)
            {
                parameterRecordSet.Dispose();
            }
            return true;
        }

        #region Interface Methods

        /// <summary>
        /// Get list of computer names in database.
        /// </summary>
        /// <param name="ppSNames"></param>
        /// <param name="ppId"></param>
        /// <param name="parameterNumberNames"></param>
        /// <param name="parameterDatabaseSource"></param>
        public string GetDBComputerNames(ref string[] ppSNames, ref long[] ppId, ref long parameterNumberNames, ref string parameterDatabaseSource)
        {
            string strSql, strError;
            DataSet oRecordSet = null;
            OleDbConnection oConn = new OleDbConnection();

            // The record set is prepared by CommonClass with a size argument of 0, which the
            // data-set query further down replaces with a real limit.
            CommonClass.CreateRecordSet(ref oRecordSet, 0);

            strSql = " SELECT computer_info_id,computer_name" + " FROM Computer_info";
            // An empty source string means the service's own shared connection, m_pConnection. Any
            // other value names a source that CreateXcalLocalDBConnection opens into the local
            // oConn.
            if (string.IsNullOrEmpty(parameterDatabaseSource))
            {
                strError = this.OpenDatabase(ref strSql, ref oRecordSet, ref m_pConnection, true);
            }
            else
            {
                strError = this.CreateXcalLocalDBConnection(ref oConn, ref parameterDatabaseSource);
                if (string.IsNullOrEmpty(strError))
                {
                    // This lookup passes false as OpenDatabase's last flag on the local-source
                    // path, while the other lookups pass true there.
                    strError = this.OpenDatabase(ref strSql, ref oRecordSet, ref oConn, false);
                }
            }

            if (string.IsNullOrEmpty(strError))
            {
                // The ref outputs are assigned only when rows come back. On an empty table or an
                // error, the caller's arrays and count keep whatever values they held before the
                // call.
                if (oRecordSet.Tables[0].Rows.Count > 0)
                {
                    parameterNumberNames = oRecordSet.Tables[0].Rows.Count;
                    ppSNames = new string[parameterNumberNames];
                    ppId = new long[parameterNumberNames];
                    for (var i = 0; i < parameterNumberNames; i++)
                    {
                        ppSNames[i] = CommonClass.GetStringFromVariant(oRecordSet.Tables[0].Rows[i]["computer_name"]);
                        // Ids are parsed as Int32 with the current culture and widened to long. An
                        // id outside the Int32 range throws OverflowException.
                        ppId[i] = Convert.ToInt32(CommonClass.GetStringFromVariant(oRecordSet.Tables[0].Rows[i]["computer_info_id"]), Thread.CurrentThread.CurrentCulture);
                    }
                }
            }
            return strError;
        }

        /// <summary>
        /// Get list of names of users in database.
        /// </summary>
        /// <param name="ppSNames"></param>
        /// <param name="ppSFullNames"></param>
        /// <param name="ppId"></param>
        /// <param name="parameterNumberOfNames"></param>
        /// <param name="parameterDatabaseSource"></param>
        public string GetDBUserNames(ref string[] ppSNames, ref string[] ppSFullNames, ref long[] ppId, ref long parameterNumberOfNames, ref string parameterDatabaseSource)
        {
            // Returns three parallel arrays in which index i of names, full names and ids all
            // describe the same User_info row.
            string strError;
            DataSet oRecordSet = null;
            OleDbConnection oConn = new OleDbConnection();

            try
            {
                CommonClass.CreateRecordSet(ref oRecordSet, 0);
                var strSql = "SELECT user_info_id,user_name,full_name" + " FROM User_info";
                if (string.IsNullOrEmpty(parameterDatabaseSource))
                {
                    strError = this.OpenDatabase(ref strSql, ref oRecordSet, ref m_pConnection, true);
                }
                else
                {
                    strError = this.CreateXcalLocalDBConnection(ref oConn, ref parameterDatabaseSource);
                    if (string.IsNullOrEmpty(strError))
                    {
                        strError = this.OpenDatabase(ref strSql, ref oRecordSet, ref oConn, true);
                    }
                }

                if (string.IsNullOrEmpty(strError))
                {
                    if (oRecordSet.Tables[0].Rows.Count > 0)
                    {
                        parameterNumberOfNames = oRecordSet.Tables[0].Rows.Count;
                        ppSFullNames = new string[parameterNumberOfNames];
                        ppSNames = new string[parameterNumberOfNames];
                        ppId = new long[parameterNumberOfNames];
                        for (var i = 0; i < parameterNumberOfNames; i++)
                        {
                            ppSNames[i] = CommonClass.GetStringFromVariant(oRecordSet.Tables[0].Rows[i]["user_name"]);
                            ppSFullNames[i] = CommonClass.GetStringFromVariant(oRecordSet.Tables[0].Rows[i]["full_name"]);
                            ppId[i] = Convert.ToInt32(CommonClass.GetStringFromVariant(oRecordSet.Tables[0].Rows[i]["user_info_id"]), Thread.CurrentThread.CurrentCulture);
                        }
                    }
                }
            }
            finally
            {
                // The local connection is released only if it reached the Open state. The shared
                // m_pConnection used when no source is given is never closed here.
                if (oConn != null && oConn.State == ConnectionState.Open)
                {
                    oConn.Close();
                    oConn.Dispose();
                }
            }
            return strError;
        }

        /// <summary>
        /// Retrieve the list of possible application names that log data into the database.
        /// </summary>
        /// <param name="ppSNames"></param>
        /// <param name="ppId"></param>
        /// <param name="parameterNumberOfNames"></param>
        /// <param name="parameterDatabaseSource"></param>
        public string GetDBApplicationNames(ref string[] ppSNames, ref long[] ppId, ref long parameterNumberOfNames, ref string parameterDatabaseSource)
        {
            // Follows the same source selection and fill-on-rows-only rule as the user lookup,
            // reading names and ids from Application_type.
            string strError;
            DataSet oRecordSet = null;
            OleDbConnection oConn = new OleDbConnection();

            try
            {
                CommonClass.CreateRecordSet(ref oRecordSet, 0);
                var strSql = "SELECT application_type_id,application_name" + " FROM Application_type";
                if (string.IsNullOrEmpty(parameterDatabaseSource))
                {
                    strError = this.OpenDatabase(ref strSql, ref oRecordSet, ref m_pConnection, true);
                }
                else
                {
                    strError = this.CreateXcalLocalDBConnection(ref oConn, ref parameterDatabaseSource);
                    if (string.IsNullOrEmpty(strError))
                    {
                        strError = this.OpenDatabase(ref strSql, ref oRecordSet, ref oConn, true);
                    }
                }

                if (string.IsNullOrEmpty(strError))
                {
                    if (oRecordSet.Tables[0].Rows.Count > 0)
                    {
                        parameterNumberOfNames = oRecordSet.Tables[0].Rows.Count;
                        ppSNames = new string[parameterNumberOfNames];
                        ppId = new long[parameterNumberOfNames];
                        for (var i = 0; i < parameterNumberOfNames; i++)
                        {
                            ppSNames[i] = CommonClass.GetStringFromVariant(oRecordSet.Tables[0].Rows[i]["application_name"]);
                            ppId[i] = Convert.ToInt32(CommonClass.GetStringFromVariant(oRecordSet.Tables[0].Rows[i]["application_type_id"]), Thread.CurrentThread.CurrentCulture);
                        }
                    }
                }
            }
            finally
            {
                if (oConn != null && oConn.State == ConnectionState.Open)
                {
                    oConn.Close();
                    oConn.Dispose();
                }
            }
            return strError;
        }

        /// <summary>
        /// Retrieve the user label names.  There are only 5 defined user labels.
        /// </summary>
        /// <param name="parameterAppName"></param>
        /// <param name="ppSLabels"></param>
        /// <param name="parameterDatabaseSource"></param>
        public string GetDBApplicationLabels(ref string parameterAppName, ref string[] ppSLabels, ref string parameterDatabaseSource)
        {
            // The labels are read from the first Application_type row whose application_name
            // equals parameterAppName.
            string strError;
            DataSet oRecordSet = null;
            OleDbConnection oConn = new OleDbConnection();

            try
            {
                CommonClass.CreateRecordSet(ref oRecordSet, 0);

                // The application name is passed through CommonClass.GetLegalSqlString before
                // being placed between the quotes of the WHERE literal.
                var strSql = "SELECT user_label_1,user_label_2,user_label_3,user_label_4,user_label_5" + " FROM Application_type" + " WHERE application_name = '" + CommonClass.GetLegalSqlString(parameterAppName) + "'";
                if (string.IsNullOrEmpty(parameterDatabaseSource))
                {
                    strError = this.OpenDatabase(ref strSql, ref oRecordSet, ref m_pConnection, true);
                }
                else
                {
                    strError = this.CreateXcalLocalDBConnection(ref oConn, ref parameterDatabaseSource);
                    if (string.IsNullOrEmpty(strError))
                    {
                        strError = this.OpenDatabase(ref strSql, ref oRecordSet, ref oConn, true);
                    }
                }

                if (string.IsNullOrEmpty(strError))
                {
                    // Once the query succeeds, the caller always gets exactly five entries,
                    // pre-filled with empty strings. An unknown application name therefore yields
                    // five empty labels rather than a shorter array.
                    ppSLabels = new string[5];
                    for (var i = 0; i < ppSLabels.Length; i++)
                    {
                        ppSLabels[i] = string.Empty;
                    }
                    // If several rows share the name, only the first is read.
                    if (oRecordSet.Tables[0].Rows.Count > 0)
                    {
                        ppSLabels[0] = CommonClass.GetStringFromVariant(oRecordSet.Tables[0].Rows[0]["user_label_1"]);
                        ppSLabels[1] = CommonClass.GetStringFromVariant(oRecordSet.Tables[0].Rows[0]["user_label_2"]);
                        ppSLabels[2] = CommonClass.GetStringFromVariant(oRecordSet.Tables[0].Rows[0]["user_label_3"]);
                        ppSLabels[3] = CommonClass.GetStringFromVariant(oRecordSet.Tables[0].Rows[0]["user_label_4"]);
                        ppSLabels[4] = CommonClass.GetStringFromVariant(oRecordSet.Tables[0].Rows[0]["user_label_5"]);
                    }
                }
            }
            finally
            {
                if (oConn != null && oConn.State == ConnectionState.Open)
                {
                    oConn.Close();
                    oConn.Dispose();
                }
            }
            return strError;
        }

        /// <summary>
        /// Get a list of dataset names.  The dataset name is the primary key for most of the instrument methods (LCQ, TSQ, etc.).
        /// </summary>
        /// <param name="ppSNames"></param>
        /// <param name="ppId"></param>
        /// <param name="parameterNumberOfNames"></param>
        /// <param name="databaseSource"></param>
        public string GetDBDataSetNames(ref string[] ppSNames, ref long[] ppId, ref long parameterNumberOfNames, ref string databaseSource)
        {
            // parameterNumberOfNames is an input as well as an output. On entry it is the
            // requested maximum. It is then reset to 0, and both arrays are set to null, so a
            // failed or empty query leaves zero and nulls behind.
            DataSet oRecordSet = null;
            string strError, sqlStatement;
            OleDbConnection connection = null;
            var lDataSetCount = parameterNumberOfNames;
            parameterNumberOfNames = 0;
            ppSNames = null;
            ppId = null;

            // Out-of-range requests are clamped to one million. For example, 0 or -5 become
            // 1000000, and 250 stays 250.
            if (lDataSetCount < 1 || lDataSetCount > 1000000)
            {
                lDataSetCount = 1000000;
            }
            CommonClass.CreateRecordSet(ref oRecordSet, lDataSetCount);

            // Only the non-oracleNative query gets a TOP clause. On oracleNative every row is
            // selected, and the count is passed only to CreateRecordSet.
            if (m_DBSource.Provider == DBProvider.oracleNative)
            {
                sqlStatement = "SELECT dataset_identifier_id , dataset_name FROM Dataset_identifier";
            }
            else
            {
                // For 250 the statement reads "SELECT TOP 250 dataset_identifier_id , dataset_name
                // FROM Dataset_identifier".
                sqlStatement = "SELECT TOP " + lDataSetCount + " dataset_identifier_id , dataset_name FROM Dataset_identifier";
            }

            WriteToFile(sqlStatement);

            if (string.IsNullOrEmpty(databaseSource))
            {
                strError = this.OpenDatabase(ref sqlStatement, ref oRecordSet, ref m_pConnection, true);
            }
            else
            {
                // connection starts as null here and is filled in by CreateXcalLocalDBConnection
                // through its ref parameter. Unlike the other lookups, this method does not close
                // it afterwards.
                strError = this.CreateXcalLocalDBConnection(ref connection, ref databaseSource);
                if (string.IsNullOrEmpty(strError))
                {
                    strError = this.OpenDatabase(ref sqlStatement, ref oRecordSet, ref connection, true);
                }
            }
            if (string.IsNullOrEmpty(strError))
            {
                if (oRecordSet.Tables[0].Rows.Count > 0)
                {
                    parameterNumberOfNames = oRecordSet.Tables[0].Rows.Count;
                    ppSNames = new string[parameterNumberOfNames];
                    ppId = new long[parameterNumberOfNames];
                    for (var i = 0; i < parameterNumberOfNames; i++)
                    {
                        ppSNames[i] = CommonClass.GetStringFromVariant(oRecordSet.Tables[0].Rows[i]["dataset_name"]);
                        ppId[i] = Convert.ToInt32(CommonClass.GetStringFromVariant(oRecordSet.Tables[0].Rows[i]["dataset_identifier_id"]), Thread.CurrentThread.CurrentCulture);
                    }
                }
            }
            return strError;
        }

        /// <summary>
        /// To fetch the distinct list of file names from Xcalibur_files table
        /// </summary> 
        /// <param name="ppSNames">file list in Datbase</param>
        /// <param name="ppsPath">path where the file resides</param>
        /// <param name="ppId">list of File Ids</param>
        /// <param name="parameterNumberOfNames">total number of file names in datbase</param>
        /// <param name="parameterDatabaseSource">Source of the database which contains the file name list</param>
        /// <returns></returns>
        public string GetDBFileNames(ref ArrayList ppSNames, ref ArrayList ppsPath, ref ArrayList ppId, ref long parameterNumberOfNames, ref string parameterDatabaseSource)
        {
            // Returns file names, paths and ids as parallel ArrayLists, one entry per
            // Xcalibur_files row.
            DataSet oRecordSet = null;
            string strError, strSql;
            OleDbConnection oConn = new OleDbConnection();

            try
            {
                CommonClass.CreateRecordSet(ref oRecordSet, 0);
                //Check if a non empty string is given for database source
                strSql = "SELECT file_id,file_name,path FROM Xcalibur_files";

                if (string.IsNullOrEmpty(parameterDatabaseSource))
                {
                    strError = this.OpenDatabase(ref strSql, ref oRecordSet, ref m_pConnection, true);
                }
                else
                {
                    strError = this.CreateXcalLocalDBConnection(ref oConn, ref parameterDatabaseSource);
                    if (string.IsNullOrEmpty(strError))
                    {
                        strError = this.OpenDatabase(ref strSql, ref oRecordSet, ref oConn, true);
                    }
                }

                if (string.IsNullOrEmpty(strError))
                {
                    if (oRecordSet.Tables[0].Rows.Count > 0)
                    {
                        //Populate output parameters with the corresponding result sets
                        parameterNumberOfNames = oRecordSet.Tables[0].Rows.Count;
                        // New lists are created only when rows exist, so with no rows the caller's
                        // ArrayList references stay as they were.
                        ppSNames = new ArrayList();
                        ppsPath = new ArrayList();
                        ppId = new ArrayList();

                        for (var i = 0; i < parameterNumberOfNames; i++)
                        {
                            ppSNames.Add(CommonClass.GetStringFromVariant(oRecordSet.Tables[0].Rows[i]["file_name"]));
                            ppsPath.Add(CommonClass.GetStringFromVariant(oRecordSet.Tables[0].Rows[i]["path"]));
                            // Ids are added as strings, not numbers, so callers must convert them
                            // before any numeric use.
                            ppId.Add(CommonClass.GetStringFromVariant(oRecordSet.Tables[0].Rows[i]["file_id"]));
                        }
                    }
                }
            }
            finally
            {
                if (oConn != null && oConn.State == ConnectionState.Open)
                {
                    oConn.Close();
                    oConn.Dispose();
                }
            }
            return strError;
        }

        /// <summary>
        /// Executes a SQL query against the main or backup database, or against the given database source.
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="parameterRecordSet"></param>
        /// <param name="enumeratorDatabaseType"></param>
        /// <param name="parameterDatabaseSource"></param>
        public string
        ExecuteQuerySQL(ref string sql, ref DataSet parameterRecordSet, Enums.DatabaseType enumeratorDatabaseType, ref CFRDBSource parameterDatabaseSource)
        {
            // A null source returns an empty string without running any query, which looks the
            // same as success.
            var strError = string.Empty;
            if (parameterDatabaseSource != null)
            {
                // An empty source means the query goes to the service's own main or backup
                // connection, chosen by enumeratorDatabaseType. Otherwise the source describes a
                // separate database to connect to.
                if (parameterDatabaseSource.IsEmptySource())
                {
                    strError = this.ExecuteQuerySQL(ref sql, ref parameterRecordSet, enumeratorDatabaseType);
                }
                else
                {
                    strError = this.ExecuteQuerySQL(ref sql, ref parameterRecordSet, ref parameterDatabaseSource);
                }
            }
            return strError;
        }

        public string
        ExecuteQuerySQL(ref string sql, ref DataSet parameterRecordSet, Enums.DatabaseType enumeratorDatabaseType, ref CFRDBSource parameterDatabaseSource, int startPosition,
            int pageSize, string tableName)
        {
            // The paged counterpart of the dispatcher above. It applies the same null and
            // empty-source rules and forwards startPosition, pageSize and tableName to the paged
            // overloads.
            var strError = string.Empty;
            if (parameterDatabaseSource != null)
            {
                if (parameterDatabaseSource.IsEmptySource())
                {
                    strError = this.ExecuteQuerySQL(ref sql, ref parameterRecordSet, enumeratorDatabaseType, startPosition, pageSize, tableName);
                }
                else
                {
                    strError = this.ExecuteQuerySQL(ref sql, ref parameterRecordSet, ref parameterDatabaseSource, startPosition, pageSize, tableName);
                }
            }
            return strError;
        }

        /// <summary>
        /// Executes a SQL query against the main or the backup database.
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="parameterRecordSet"></param>
        /// <param name="enumeratorDatabaseType"></param>
        public string ExecuteQuerySQL(ref string sql, ref DataSet parameterRecordSet, Enums.DatabaseType enumeratorDatabaseType)
        {
            // main runs over m_pConnection and backup over m_pBackupConnection, with different
            // final flags to OpenDatabase. Any other enum value runs nothing and returns an empty
            // string.
            var strError = string.Empty;
            switch (enumeratorDatabaseType)
            {
                case Enums.DatabaseType.main:
                    strError = this.OpenDatabase(ref sql, ref parameterRecordSet, ref m_pConnection, true);
                    break;
                case Enums.DatabaseType.backup:
                    strError = this.OpenDatabase(ref sql, ref parameterRecordSet, ref m_pBackupConnection, false);
                    break;
            }
            return strError;
        }

        public string ExecuteQuerySQL(ref string sql, ref DataSet parameterRecordSet, Enums.DatabaseType enumeratorDatabaseType, int startIndex, int pageSize, string tableName)
        {
            // Paged form of the main/backup switch. The start index, page size and table name pass
            // straight through to OpenDatabase.
            var strError = string.Empty;
            switch (enumeratorDatabaseType)
            {
                case Enums.DatabaseType.main:
                    strError = this.OpenDatabase(ref sql, ref parameterRecordSet, ref m_pConnection, true, startIndex, pageSize, tableName);
                    break;
                case Enums.DatabaseType.backup:
                    strError = this.OpenDatabase(ref sql, ref parameterRecordSet, ref m_pBackupConnection, false, startIndex, pageSize, tableName);
                    break;
            }
            return strError;
        }

        /// <summary>
        /// Executes a query against a database residing on another computer.  This is generally used for backup destinations only.
        /// </summary>
        /// <param name="parameterSql"></param>
        /// <param name="parameterRecordSet"></param>
        /// <param name="parameterDatabaseSource"></param>
        public string ExecuteQuerySQL(ref string parameterSql, ref DataSet parameterRecordSet, ref CFRDBSource parameterDatabaseSource)
        {
            // Logs the managed thread id and the raw SQL before anything else.
            WriteToFile(string.Format("{0}::{1}", "ExecuteQuerySQL-ThreadId", Thread.CurrentThread.ManagedThreadId.ToString()));
            WriteToFile("ExecuteQuerySQL - Sql Query::" + parameterSql);
            var iPers = new ImpersonateObject();
            var holdingUsers = false;
            // Impersonation is attempted only for a nonzero ProcessID. holdingUsers records
            // whether it actually started, so RevertToSelf in finally runs only when there is
            // something to revert.
            if (this.ProcessID != 0)
            {
                WriteToFile("ExecuteQuerySQL - Imperosnated with Process ID" + this.ProcessID.ToString());
                holdingUsers = iPers.StartImpersonate(this.ProcessID);
            }

            var connection = new OleDbConnection();

            // m_sLatestError is an instance field that is cleared, set and returned by this call,
            // so the value returned is whatever the field holds at the end.
            m_sLatestError = string.Empty;
            var connectionString = string.Empty;
            var providerString = string.Empty;
            OleDbConnectionStringBuilder temp, stBuilder, connectionStringBuilder;

            // The connection string is built from the source's provider, data source and
            // credentials. A provider outside the listed cases leaves connectionString empty.
            if (parameterDatabaseSource != null)
            {
                switch (parameterDatabaseSource.Provider)
                {
                    case DBProvider.oracle:
                        const string oracleProviderString = "Provider=Microsoft.Jet.OLEDB.4.0;";
                        temp = new OleDbConnectionStringBuilder(oracleProviderString);
                        temp.DataSource = parameterDatabaseSource.DataSource;
                        temp["Jet OLEDB:Database Password"] = parameterDatabaseSource.Password;
                        connectionString = temp.ConnectionString;
                        break;
                    // Both Oracle provider kinds share one branch that sets the OracleProvider
                    // name, the data source, User Id and Password.
                    case DBProvider.oracleNative:
                    case DBProvider.oracleODP:
                        providerString = "Provider=" + this.OracleProvider;
                        stBuilder = new OleDbConnectionStringBuilder(providerString) { DataSource = parameterDatabaseSource.DataSource };
                        connectionStringBuilder = stBuilder;
                        connectionStringBuilder["User Id"] = parameterDatabaseSource.UserName;
                        connectionStringBuilder["Password"] = parameterDatabaseSource.Password;
                        connectionString = connectionStringBuilder.ConnectionString;
                        break;
                }
            }
            else
                m_sLatestError = Resources.ErrMsgDbProviderNull;

            try
            {
                // A copy of the connection string is logged with both password keys removed.
                // Removing a key that is absent from the copy has no effect.
                var logBuilder = new OleDbConnectionStringBuilder(connectionString);
                logBuilder.Remove("Password");
                logBuilder.Remove("Jet OLEDB:Database Password");
                WriteToFile(logBuilder.ConnectionString);
                connection.ConnectionString = connectionString;
                connection.Open();
                // The connection is opened here, and OpenDatabase is then called with false as its
                // final flag. The error string from OpenDatabase becomes the return value.
                m_sLatestError = this.OpenDatabase(ref parameterSql, ref parameterRecordSet, ref connection, false);
            }
            catch (Exception e)
            {
                // Any exception, including a failed Open on an empty connection string, is turned
                // into the returned error text with its full ToString output. Nothing is thrown to
                // the caller.
                m_sLatestError = "Exeception from ExcuteQuerySQL method" + e.ToString();
                WriteToFile(m_sLatestError, this);
            }
            finally
            {
                // This overload closes any connection that is not in the Closed state, which also
                // covers states other than Open.
                if (connection != null && connection.State != ConnectionState.Closed)
                {
                    connection.Close();
                }
                // Impersonation is reverted after the connection is closed, so the close still
                // runs under the impersonated identity.
                if (holdingUsers)
                {
                    iPers.RevertToSelf();
                }
            }
            return m_sLatestError;
        }

        /// <summary>
        /// Paged variant of the remote query above. It builds the connection the same way but does
        /// not log the connection string, and passes the paging arguments through to OpenDatabase.
        /// </summary>
        public string ExecuteQuerySQL(ref string parameterSql, ref DataSet parameterRecordSet, ref CFRDBSource parameterDatabaseSource, int startIndex, int pageSize, string tableName)
        {
            var iPers = new ImpersonateObject();
            var holdingUsers = false;
            if (this.ProcessID != 0)
            {
                WriteToFile("ExecuteQuerySQL - Imperosnated with Process ID" + this.ProcessID.ToString());
                holdingUsers = iPers.StartImpersonate(this.ProcessID);
            }

            var connection = new OleDbConnection();

            m_sLatestError = string.Empty;
            var connectionString = string.Empty;
            var providerString = string.Empty;
            OleDbConnectionStringBuilder temp, stBuilder, connectionStringBuilder;

            if (parameterDatabaseSource != null)
            {
                switch (parameterDatabaseSource.Provider)
                {
                    case DBProvider.oracle:
                        const string oracleProviderString = "Provider=Microsoft.Jet.OLEDB.4.0;";
                        temp = new OleDbConnectionStringBuilder(oracleProviderString);
                        temp.DataSource = parameterDatabaseSource.DataSource;
                        temp["Jet OLEDB:Database Password"] = parameterDatabaseSource.Password;
                        connectionString = temp.ConnectionString;
                        break;
                    case DBProvider.oracleNative:
                    case DBProvider.oracleODP:
                        providerString = "Provider=" + this.OracleProvider;
                        stBuilder = new OleDbConnectionStringBuilder(providerString) { DataSource = parameterDatabaseSource.DataSource };
                        connectionStringBuilder = stBuilder;
                        connectionStringBuilder["User Id"] = parameterDatabaseSource.UserName;
                        connectionStringBuilder["Password"] = parameterDatabaseSource.Password;
                        connectionString = connectionStringBuilder.ConnectionString;
                        break;
                }
            }
            else
                m_sLatestError = Resources.ErrMsgDbProviderNull;

            try
            {
                connection.ConnectionString = connectionString;
                connection.Open();
                m_sLatestError = this.OpenDatabase(ref parameterSql, ref parameterRecordSet, ref connection, false, startIndex, pageSize, tableName);
            }
            catch (Exception e)
            {
                // Only the exception message goes into the returned text here. The stack trace is
                // appended to the log line alone.
                m_sLatestError = "Exeception from ExcuteQuerySQL method" + e.Message;
                WriteToFile(m_sLatestError + ":" + e.StackTrace, this);
            }
            finally
            {
                // This overload closes the connection only when its state is exactly Open.
                if (connection != null && connection.State == ConnectionState.Open)
                {
                    connection.Close();
                }
                if (holdingUsers)
                {
                    iPers.RevertToSelf();
                }
            }
            return m_sLatestError;
        }

        /// <summary>
        /// Blocks or unblocks internal queries to the database.  Most operations are stalled until this event receives a signal again.
        /// </summary>
        /// <param name="parameterWorkEvent"></param>
        public bool SetServiceWorkEvent(Enums.WorkEvent parameterWorkEvent)
        {
            // The result reports the outcome of Set or Reset on the shared m_WorkEvent. An enum
            // value other than signalled or reset changes nothing and returns true.
            var bSuccess = true;
            var workEvent = m_WorkEvent;
            switch (parameterWorkEvent)
            {
                case Enums.WorkEvent.signalled:
                    bSuccess = workEvent.Set();
                    break;
                case Enums.WorkEvent.reset:
                    bSuccess = workEvent.Reset();
                    break;
            }
            return bSuccess;
        }

        /// <summary>
        /// Stores the pending updates as a pending task to be executed once the event handle is dttr. (Interface)
        /// </summary>
        /// <param name="recordSets"></param>
        public void AddToTaskQueue(CFRRecordTask recordSets)
        {
            // lockTaken is passed to Monitor.Enter by ref, so finally calls Exit only if the lock
            // was really acquired, even when Enter itself is interrupted.
            var lockTaken = false;
            try
            {
                // Other code that touches m_TaskQueue must take the same lockObj for the queue to
                // stay consistent across threads.
                Monitor.Enter(this.lockObj, ref lockTaken);
                m_TaskQueue.Add(recordSets);
            }
            finally
            {
                if (lockTaken) Monitor.Exit(this.lockObj);
            }
        }

        #endregion

        #region "Private/Protected Functions"

        /// <summary>
        /// Fills an event record with fixed system values, marking the entry as coming from the
        /// database service rather than a user. A null record is ignored.
        /// </summary>
        protected static void CreateServiceEventRecord(ref DBEventRecord parameterEvent)
        {
            if (parameterEvent != null)
            {
                parameterEvent.ComputerName = Environment.MachineName;
                parameterEvent.UserName = "System";
                parameterEvent.UserFullName = "System";
                parameterEvent.ApplicationName = "Database service";
                parameterEvent.DataSetName = string.Empty;
                // DateTime.Now stamps the event in the server's local time, not UTC.
                parameterEvent.DateTime = DateTime.Now;
                // The event text is the shared sServiceAssumedConnection value, which
                // PerformingLifeConnectionTest logs when a failed connection recovers.
                parameterEvent.Event = sServiceAssumedConnection;
            }
        }
        #endregion

        #endregion
    }
}
