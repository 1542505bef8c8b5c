/*
 * Builds and stages audit records in ADO.NET DataSets, keeps a list of per-instance record
 * snapshots, removes queued tasks by session, and reacts to change-journal messages from the
 * message loop. The two backup methods copy the event or instrument error objects held by a
 * CFRRecordTask into new rows. For the central table they also pass the rows to
 * UpdateDatabaseBatch. For other targets the rows are only merged into a table of the caller's
 * DataSet. AddFileTrackingRecord and AddInstErrorRecord fill in the last row of table 0, so the
 * caller must append that row first, while AddOrUpdateFileTrackingRecord appends or updates its
 * own row. AddFileTrackingRecord, AddOrUpdateFileTrackingRecord, DeleteRecords and FindTask all
 * take lockObj, and a separate lock, m_InterfaceObjCritSection, guards m_arrInterfaces. The record
 * methods return an empty string on success and an error string otherwise, and they log any
 * exception before rethrowing it.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.Remoting.Lifetime;
using System.Text;
using System.Threading;
using System.Data;
using System.Security.Principal;
using System.Data.SqlClient;
using OleDbStandIn;
using System.Data.OracleClient;
using BrimerelFisher.Foundation.Auditing.IPCRemotableObjects;
using BrimerelFisher.Foundation.Auditing.Configuration;
using BrimerelFisher.Foundation.Auditing.RemoteObjectLayer.Properties;
using BrimerelFisher.Foundation.Auditing.CFRDBResources;
using BrimerelFisher.Foundation.Auditing.ThreadMessageLoop;
using BrimerelFisher.Foundation.Auditing.IPCRemotableObjects.Enums;

namespace BrimerelFisher.Foundation.Auditing.RemoteObjectLayer
{
    /// <summary>
    /// This class implements the ServiceManager and IServiceManager interfaces which have all the remote methods
    /// of CFR Mgr
    /// </summary>
    public partial class ServiceManagerClass : MarshalByRefObject, IMessageLoop, IDisposable, IServiceManager
    {
        ///////////////////////////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// This method backups the Event log record to the central DB or local DB or Central DB backup cache database
        /// </summary>
        /// <param name="enumeratorServiceTableType">Which database record to be added</param>
        /// <param name="parameterEvent">Reference to CFringTask contains array of event objects that will be transfer into Event_log recordset</param>
        /// <param name="parameterRecordSet">Record set object containing backing up of pending Event_log records on central db or backup cache db </param>
        /// <param name="rpCon">Reference to the connection object used</param>
        /// <returns>"" measn did not get any error, other wise sends error string </returns>
        /// 
        protected string BackupEventRecord(
            DBServiceTableType enumeratorServiceTableType, ref CFRRecordTask parameterEvent,
            ref DataSet parameterRecordSet, ref OleDbConnection rpCon)
        {
            // Returns the error string from the open or batch-update step, or an empty string when
            // both succeed. Exceptions are logged with their stack trace and rethrown, so the
            // caller gets either a result string or an exception, never both.
            string sTemp = String.Empty;

            // Left unassigned here because both branches of the open step below assign it before
            // it is read.
            string sResult;
            bool bRead = false;

            try
            {
                m_sMessage = "BackupEventRecord";
                WriteToFile(m_sMessage);

                // Any table type other than the two cases leaves sTemp empty and bRead false, so
                // it takes the same path as the cache case.
                switch (enumeratorServiceTableType)
                {
                    case DBServiceTableType.CENTRAL_DATABASE:
                        {
                            // The condition 1=0 matches no rows, so the open gives the Event_log
                            // columns with an empty table, and that table then holds only the rows
                            // added below.
                            sTemp = "SELECT * FROM Event_log WHERE 1=0";
                            bRead = true;
                        }
                        break;

                    case DBServiceTableType.CENTRAL_DATABASE_CACHE:
                        {
                            // This query reads every row, and bRead false sends it through the
                            // merge branch and skips the batch update, so these rows stay staged
                            // in parameterRecordSet.
                            sTemp = "SELECT * FROM Uncommited_event_log";
                            bRead = false;
                        }
                        break;
                }

                // Chooses which table of parameterRecordSet receives the new rows: table 0 for the
                // central path, table 1 for the cache path.
                int iTable = 0;
                if (!bRead)
                {
                    // A separate DataSet keeps the cache query from replacing the caller's tables.
                    // Its first table is then merged into table 1, which must already exist in
                    // parameterRecordSet.
                    DataSet recordSet = new DataSet();
                    recordSet.Locale = System.Threading.Thread.CurrentThread.CurrentCulture;

                    sResult = OpenDatabaseForBatchUpdate(ref sTemp, ref recordSet, ref rpCon);
                    iTable = 1;
                    if (parameterRecordSet != null)
                    {
                        // With a null parameterRecordSet the merge is skipped. DataTable.Merge
                        // adds the read rows, or updates rows with matching primary keys where the
                        // table defines one.
                        parameterRecordSet.Tables[iTable].Merge(recordSet.Tables[0]);
                    }
                    
                }
                else
                {
                    // The central path opens straight into the caller's DataSet, so the table
                    // filled here is the same table 0 that is later handed to UpdateDatabaseBatch.
                    sResult = OpenDatabaseForBatchUpdate(ref sTemp, ref parameterRecordSet, ref rpCon);
                }

                // Rows are staged only when the open returned an empty string. After a failed
                // open, sResult keeps the error and no row is added.
                if (String.IsNullOrEmpty(sResult))
                {
                    //DB opened
                    //now lets add all our pending records
                    DBEventCollection arrEventRecords = parameterEvent.GetEventRecords;
                    //Add new row to the Event_log tbl and populate thatwith the EventRecords 
                    for (int iCntr = 0; iCntr < parameterEvent.GetNumberOfEventRecords; iCntr++)
                    {
                        // AddNewRecord is expected to append a row to table iTable, and the code
                        // below writes into the last row of that table.
                        AddNewRecord(ref parameterRecordSet, iTable);

                        int iRowCount = parameterRecordSet.Tables[iTable].Rows.Count;

                        // Gives the index of the last row: after a third append the count is 3, so
                        // the index is 2. A count of 0 stays at index 0.
                        iRowCount = (iRowCount == 0) ? iRowCount : iRowCount - 1;

                        //get the actual record
                        DBEventRecord eventObjRecord = arrEventRecords[iCntr];

                        // Values are copied column by column from the event record. A column name
                        // missing from the table schema makes the DataRow indexer throw
                        // ArgumentException, which the catch below logs and rethrows.
                        parameterRecordSet.Tables[iTable].Rows[iRowCount]["date_time"] = eventObjRecord.DateTime;
                        parameterRecordSet.Tables[iTable].Rows[iRowCount]["computer_name"] = eventObjRecord.ComputerName;
                        parameterRecordSet.Tables[iTable].Rows[iRowCount]["user_name"] = eventObjRecord.UserName;
                        parameterRecordSet.Tables[iTable].Rows[iRowCount]["full_name"] = eventObjRecord.UserFullName;
                        parameterRecordSet.Tables[iTable].Rows[iRowCount]["application_name"] = eventObjRecord.ApplicationName;
                        parameterRecordSet.Tables[iTable].Rows[iRowCount]["dataset_name"] = eventObjRecord.DataSetName;
                        parameterRecordSet.Tables[iTable].Rows[iRowCount]["instance_name"] = eventObjRecord.InstanceName;
                        parameterRecordSet.Tables[iTable].Rows[iRowCount]["over_flow"] = eventObjRecord.Overflow;
                        parameterRecordSet.Tables[iTable].Rows[iRowCount]["event"] = eventObjRecord.Event;
                        parameterRecordSet.Tables[iTable].Rows[iRowCount]["response"] = eventObjRecord.UserResponse;
                        parameterRecordSet.Tables[iTable].Rows[iRowCount]["comments"] = eventObjRecord.Comments;
                    }
                }
                
                // Only the central path pushes the staged rows, and only when the open step
                // succeeded, so an earlier open error is kept in sResult.
                if (bRead && String.IsNullOrEmpty(sResult))
                {
                    // Its result replaces sResult, so an empty string here means that both the
                    // open and the update succeeded.
                    sResult = UpdateDatabaseBatch(ref parameterRecordSet, sTemp, rpCon);
                }

                if (String.IsNullOrEmpty(sResult))
                {
                    m_sMessage = "Update of BackupEventRecord sucessful";
                    WriteToFile(m_sMessage);
                }
                else
                {
                    m_sMessage = "Update of BackupEventRecord  failed";
                    WriteToFile(m_sMessage);
                }
            }
            catch (OleDbException odbex)
            {
                // The bare throw keeps the original stack trace, and the return below is not
                // reached on this path.
                WriteToFile(odbex.StackTrace, this); throw;
            }
            catch (Exception excp)
            {
                WriteToFile(excp.StackTrace, this); throw;
            }

            return sResult;
        }
        /// <summary>
        /// Interface method to remove the record interface object of an instance
        /// from the m_arrInterfaces array
        /// </summary>
        /// <param name="parameterInstance"></param>
        public void RemoveRecordInterfaceObject(String parameterInstance)
        {
            // Takes the same lock as AddCFRRecordInterfaceObject, so additions and removals on
            // m_arrInterfaces never interleave.
            try
            {
                Monitor.Enter(m_InterfaceObjCritSection);
                for (int index = 0; index < m_arrInterfaces.Count; index++)
                {
                    // Every element is cast to Records, and the comparison ignores case, so a
                    // request for "INST1" removes an entry named "inst1".
                    if (String.Equals(((Records)m_arrInterfaces[index]).InstanceName, parameterInstance, StringComparison.OrdinalIgnoreCase))
                    {
                        String testInst = "Service interface array obj been removed is" + ((Records)m_arrInterfaces[index]).InstanceName;
                        WriteToFile(testInst);

                        // Only the first match is removed. If an instance name appears twice, each
                        // entry needs its own call.
                        m_arrInterfaces.RemoveAt(index);

                        break;
                    }
                }
            }
            finally
            {
                // Releasing in finally frees the lock even when a cast or the log write throws.
                Monitor.Exit(m_InterfaceObjCritSection);
            }
        }

        /// <summary>
        /// This method adds CFRRecordInterfaceObject reference to m_arrInterfaces array
        /// </summary>
        /// <param name="recordInterfaceObject"></param>
        public void AddCFRRecordInterfaceObject(ref CFRRecordObj recordInterfaceObject)
        {
            // Stores a new Records object filled from the current property values of
            // ObjectRecords, not the CFRRecordObj itself.
            try
            {
                Monitor.Enter(m_InterfaceObjCritSection);

                // A null argument adds nothing. A null ObjectRecords still adds a Records with
                // default values, which RemoveRecordInterfaceObject can match only through that
                // default InstanceName.
                if (recordInterfaceObject != null)
                {
                    CCFRRecords currCFRRecords = recordInterfaceObject.ObjectRecords;

                    Records records = new Records();

                    if (currCFRRecords != null)
                    {
                        records.ApplicationName = currCFRRecords.ApplicationName;
                        records.ClientId = currCFRRecords.ClientId;
                        records.ComputerName = currCFRRecords.ComputerName;
                        records.AlternateDBSource = currCFRRecords.AlternateDBSource;
                        records.DatabaseConfigured = currCFRRecords.DatabaseConfigured;
                        // InstanceName is the field RemoveRecordInterfaceObject matches on when it
                        // removes an entry.
                        records.InstanceName = currCFRRecords.InstanceNameValue;
                        records.LatestError = currCFRRecords.LatestError;
                        records.UserName = currCFRRecords.UserName;
                    }

                    // Runs while m_InterfaceObjCritSection is still held, so the addition is
                    // serialized with removals.
                    AddValueToArrayInterfaces(records);
                }
            }
            finally
            {
                Monitor.Exit(m_InterfaceObjCritSection);
            }
        }

        /// <summary>
        /// Find traks in the queue by session id and delete the originals
        /// </summary>
        public void FindTask(String session)
        {
            // Removes every queued task whose instance name equals the session once digits are
            // stripped from both and case is ignored. For example, session "Acq7" removes tasks
            // named "acq1" and "ACQ22".
            int i=0;
            String str;

            // A null or empty session returns at once, without taking the lock.
            if (!String.IsNullOrEmpty(session))
            {
                session = RemoveNumerics(session);

                bool lockTaken = false;
                try
                {
                    // lockTaken records whether Enter succeeded, so the finally block calls Exit
                    // only for a lock that was actually acquired.
                    Monitor.Enter(lockObj, ref lockTaken);
                    
                    if (m_TaskQueue != null && m_TaskQueue.Count > 0)
                    {
                        // The index advances only when an entry is kept, because RemoveAt(i)
                        // slides the next entry into position i. With the queue [A1, B, A2] and
                        // session "A5", the loop removes A1, keeps B with i becoming 1, then
                        // removes A2, which leaves [B].
                        while (i < m_TaskQueue.Count)
                        {
                            // Null entries are dropped, and continue re-tests the same index,
                            // which now holds the next entry.
                            if (m_TaskQueue[i] == null)
                            {
                                //Uh oh, lost a task
                                m_TaskQueue.RemoveAt(i);
                                continue;
                            }
                            
                            // Each non-null entry must be a CFRRecordTask. Any other type throws
                            // InvalidCastException, and the lock is still released in finally.
                            str = ((CFRRecordTask)m_TaskQueue[i]).InstanceName;
                            str = RemoveNumerics(str);

                            if (String.Equals(str, session, StringComparison.OrdinalIgnoreCase))
                            {
                                //It's a task from the session
                                m_TaskQueue.RemoveAt(i);
                            }
                            else
                            {
                                i++;
                            }
                        }
                    }
                }
                finally
                {
                    if (lockTaken) Monitor.Exit(lockObj);
                }
            }
        }

        /// <summary>
        /// Remove all numerics from the strbuilder
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private string RemoveNumerics(string value)
        {
            // Char.IsNumber accepts every Unicode numeric character, so superscript digits and
            // fractions such as '½' are removed along with 0 to 9.
            StringBuilder builder = new StringBuilder();

            // value must not be null, since reading Length on null throws NullReferenceException.
            for (int i = 0; i < value.Length; i++)
            {
                if (!Char.IsNumber(value[i]))
                {
                    builder.Append(value[i]);
                }
            }
            
            // Trim clears the spaces left around removed digits: " Inst 12 " becomes "Inst".
            return builder.ToString().Trim();
        }

        /// <summary>
        /// This method insert single File Track Record (single file) every time
        /// </summary>
        /// <param name="parameterRecordSet"></param>
        /// <param name="parameterFileTracking"></param>
        /// <param name="rpCon"></param>
        /// <returns></returns>
        protected string AddFileTrackingRecord(
            ref DataSet parameterRecordSet, DBFileTrackingRecord parameterFileTracking,
            ref OleDbConnection rpCon)
        {
            // Fills the last row of table 0, so the caller must append a row before calling. The
            // name, path and ID lookups all run while lockObj is held. The method returns an empty
            // string on success, or an error string when the Oracle key fails or the record is
            // null.
            string sResult = String.Empty;
            //whether file was auto inserted because it did not exist
            //true - if file was auto inserted because it did not exist false if it was found
            ArrayList appAutoInsert = new ArrayList();

            // The lock is taken before try, and the finally block releases it on every exit,
            // including the early Oracle return.
            Monitor.Enter(lockObj);
            //This variable will be used to inform GetFileId() method, 
            //so that if the record is not found it atleast knows whether it is called from AddRecord or Export
            bool bExportCall = false;
            try
            {
                // Index of the last row. An empty table gives -1, so a row must already exist
                // before any column is written.
                int iRows = parameterRecordSet.Tables[0].Rows.Count - 1;
                
                // Only a global Oracle database gets a key written into file_tracking_log_id,
                // taken from GetOraclePrimaryKey with sFileTrackingID_Oracle. Other databases
                // leave that column untouched.
                if (m_bGlobalDB && IsOracleDB())
                {
                    long uiOracleKey = 0;
                    GetOraclePrimaryKey(sFileTrackingID_Oracle, ref uiOracleKey);
                    if (uiOracleKey > 0)
                    {
                        if (parameterRecordSet.Tables[0] != null)
                        {
                            //We dont need the auto number as row number, since the row Number is the key identifire it self in event
                            parameterRecordSet.Tables[0].Rows[iRows]["file_tracking_log_id"] = uiOracleKey;
                        }
                    }
                    else
                    {
                        // A key of zero or less counts as failure. The method returns before any
                        // other column is set, so the row keeps only its defaults.
                        sResult = "Failed to get Oracle primary key";
                        return sResult;
                    }
                }

                //CFRRecordTask knows to check for a null parameterFileTracking object and 
                //just won't add it to the array it is trying to delete.
                char[] cParseString = (parameterFileTracking != null && parameterFileTracking.FilePath != null && parameterFileTracking.FilePath.Length >= 2) ? parameterFileTracking.FilePath.ToCharArray(0, 2) : new char[2];
                // Looks at the first two characters of FilePath: "D:\data\x.raw" gives 'D' and
                // ':', which leads to CheckIfNewJournalNeeded('D'). A path shorter than two
                // characters, a null path or a null record gives two '\0' characters and fails the
                // test. A path starting with "\\" also fails it.
                if (cParseString[1] == ':')
                {
                    char cDrive = cParseString[0];
                    //Change Journal Call
                    CheckIfNewJournalNeeded(cDrive);
                }

                // For a null record the error string is logged and returned, even though an Oracle
                // key may already be in the row.
                if (parameterFileTracking != null)
                {
                    // Copied into locals because the lookups take their arguments by ref, and C#
                    // cannot pass properties by ref.
                    string computerName = parameterFileTracking.ComputerName;
                    string userName = parameterFileTracking.UserName;
                    string userFullName = parameterFileTracking.UserFullName;
                    string application = parameterFileTracking.ApplicationName;
                    string dataSet = parameterFileTracking.DataSetName;

                    //Get the user id
                    long lUserId = GetUserId(ref userName, ref userFullName, ref rpCon);

                    //Get the computer id
                    long lComputerId = GetComputerId(ref computerName, ref rpCon);

                    //Get the application type id
                    long lApplicationId = GetApplicationId(ref application, ref rpCon, ref appAutoInsert);

                    //Get the data set id
                    long lDataSetId = GetDataSetId(ref dataSet, ref rpCon);

                    //set the values in the table
                    if (parameterRecordSet.Tables[0] != null)
                    {
                        // date_time is stamped with the time of this call. The record's own
                        // DateTime goes only to GetFileId.
                        parameterRecordSet.Tables[0].Rows[iRows]["computer_info_id"] = lComputerId;
                        parameterRecordSet.Tables[0].Rows[iRows]["user_info_id"] = lUserId;
                        parameterRecordSet.Tables[0].Rows[iRows]["application_type_id"] = lApplicationId;
                        parameterRecordSet.Tables[0].Rows[iRows]["dataset_identifier_id"] = lDataSetId;
                        parameterRecordSet.Tables[0].Rows[iRows]["date_time"] = DateTime.Now;
                     }

                    // Copied into a local so it can be passed by ref to GetFileId.
                    DateTime dtFileDateTime = parameterFileTracking.DateTime;
                    // Get the File Id from File_info table
                    long lFileId = GetFileId(ref rpCon, parameterFileTracking.FileName ,parameterFileTracking.FilePath, ref dtFileDateTime,
                                                ref lComputerId, ref lUserId, ref lApplicationId, ref lDataSetId, parameterFileTracking.FileRefNumber, bExportCall);
                    if (parameterRecordSet.Tables[0] != null)
                    {
                         parameterRecordSet.Tables[0].Rows[iRows]["file_id"] = lFileId;
                         parameterRecordSet.Tables[0].Rows[iRows]["crc"] = (int)parameterFileTracking.CRC;
                         parameterRecordSet.Tables[0].Rows[iRows]["file_status"] = Convert.ToInt64(parameterFileTracking.FileStatusLong);
                         parameterRecordSet.Tables[0].Rows[iRows]["instance_name"] = parameterFileTracking.InstanceName;
                         parameterRecordSet.Tables[0].Rows[iRows]["comments"] = parameterFileTracking.Comments ;
                     }
                 }
                else
                {
                    sResult = "File Tracking record is Null";
                    
                    WriteToFile(sResult);
                }
            }
            catch (OleDbException oleException)
            {
                // sResult set here never reaches the caller, because the exception is rethrown.
                // Only the log line carries this text.
                sResult = "OleDbException Raised :" + oleException.Message;

                WriteToFile(sResult);
                throw ;
            }
            catch (Exception excp)
            {
                sResult = "Exception trapped in AddEventRecord() " + excp.StackTrace;

                WriteToFile(sResult);
                throw ;
            }
            finally
            {
                Monitor.Exit(lockObj);
            }
            return sResult;
        }

        // There was no method which takes care of updating the file status from wrong to correct
        // for this a new method is added, which will akt like a addrecord. if there is a mismtach in the status of same file.
        /// <summary>
        /// This method adds a FileTracking Record to temporary storage
        /// </summary>
        /// <param name="parameterRecordSet"></param>
        /// <param name="parameterFileTracking"></param>
        /// <param name="parameterConnection"></param>
        /// <returns></returns>
        protected string AddOrUpdateFileTrackingRecord(
            ref DataSet parameterRecordSet, DBFileTrackingRecord parameterFileTracking,
            ref OleDbConnection parameterConnection)
        {
            // Keeps at most one staged row per file id in table 0. It resolves the IDs, then
            // either updates the row that already has this file_id or appends a new one. Unlike
            // AddFileTrackingRecord, it appends its own row and stamps the record's own DateTime.
            // It returns an empty string unless an exception is rethrown.
            string sResult = String.Empty;
            bool bExportCall = false;
            bool isNewRecordToBeAdded = true;
            ArrayList appAutoInsert = new ArrayList();
            // Uses the same lockObj as the other file-tracking methods, DeleteRecords and
            // FindTask, so these never run at the same time.
            Monitor.Enter(lockObj);
            try
            {
                // A null record does nothing and returns an empty string.
                if (parameterFileTracking != null)
                {
                    string computerName = parameterFileTracking.ComputerName;
                    string userName = parameterFileTracking.UserName;
                    string userFullName = parameterFileTracking.UserFullName;
                    string dataSet = parameterFileTracking.DataSetName;
                    DateTime dtFileDateTime = parameterFileTracking.DateTime;
                    string application = parameterFileTracking.ApplicationName;

                    long computerId = GetComputerId(ref computerName, ref parameterConnection);
                    long userId = GetUserId(ref userName, ref userFullName, ref parameterConnection);
                    long applicationId = GetApplicationId(ref application, ref parameterConnection,ref appAutoInsert);
                    long dataSetId = GetDataSetId(ref dataSet, ref parameterConnection);
                    long fileId = GetFileId(ref parameterConnection, parameterFileTracking.FileName, parameterFileTracking.FilePath, ref dtFileDateTime,
                              ref computerId, ref userId, ref applicationId, ref dataSetId, parameterFileTracking.FileRefNumber, bExportCall);

                    // With a null DataSet the lookups still run against the connection, but
                    // nothing is staged.
                    if (parameterRecordSet != null)
                    {
                        if (parameterRecordSet.Tables[0].Rows.Count > 0)
                        {
                            for (int iCntr = 0; iCntr < parameterRecordSet.Tables[0].Rows.Count; iCntr++)
                            {
                                // The scan stops at the first match. Each stored file_id is turned
                                // into a string and parsed with the current culture. With rows
                                // holding file_id 5 and 9 and a fileId of 9, the row at index 1
                                // matches and no new row is added.
                                if (fileId == Convert.ToInt64(parameterRecordSet.Tables[0].Rows[iCntr]["file_id"].ToString() ,System.Threading.Thread.CurrentThread.CurrentCulture))
                                {
                                    isNewRecordToBeAdded = false;
                                    break;
                                }
                            }
                        }

                        if (isNewRecordToBeAdded == true)
                        {
                            // AddNewRecord is called with a table name here, and the values are
                            // written into the last row of table 0, so that is where the new row
                            // is expected to land.
                            AddNewRecord(ref parameterRecordSet, "File_tracking_log");

                            int iRowCount = parameterRecordSet.Tables[0].Rows.Count;

                            // Same last-row rule as above: a count of 4 gives index 3.
                            iRowCount = (iRowCount == 0) ? iRowCount : iRowCount - 1;

                            parameterRecordSet.Tables[0].Rows[iRowCount]["computer_info_id"] = computerId;
                            parameterRecordSet.Tables[0].Rows[iRowCount]["user_info_id"] = userId;
                            parameterRecordSet.Tables[0].Rows[iRowCount]["application_type_id"] = applicationId;
                            parameterRecordSet.Tables[0].Rows[iRowCount]["dataset_identifier_id"] = dataSetId;
                            parameterRecordSet.Tables[0].Rows[iRowCount]["file_id"] = fileId;
                            parameterRecordSet.Tables[0].Rows[iRowCount]["date_time"] = parameterFileTracking.DateTime;
                            parameterRecordSet.Tables[0].Rows[iRowCount]["crc"] = (int)parameterFileTracking.CRC;
                            parameterRecordSet.Tables[0].Rows[iRowCount]["file_status"] = Convert.ToInt64(parameterFileTracking.FileStatusLong);
                            parameterRecordSet.Tables[0].Rows[iRowCount]["instance_name"] = parameterFileTracking.InstanceName;
                            parameterRecordSet.Tables[0].Rows[iRowCount]["comments"] = parameterFileTracking.Comments;

                        }
                        else
                        {
                            // The update rescans for the matching row and changes only date_time,
                            // crc, file_status, instance_name, user_info_id and comments. The
                            // computer, application, dataset and file IDs keep the values they had
                            // when the row was first staged.
                            for (int iCntr = 0; iCntr < parameterRecordSet.Tables[0].Rows.Count; iCntr++)
                            {
                                long fileRecID = Convert.ToInt64(parameterRecordSet.Tables[0].Rows[iCntr]["file_id"]);
                                if (fileRecID == fileId)
                                {
                                    parameterRecordSet.Tables[0].Rows[iCntr]["date_time"] = parameterFileTracking.DateTime;
                                    parameterRecordSet.Tables[0].Rows[iCntr]["crc"] = (int)parameterFileTracking.CRC;
                                    parameterRecordSet.Tables[0].Rows[iCntr]["file_status"] = Convert.ToInt64(parameterFileTracking.FileStatusLong);
                                    parameterRecordSet.Tables[0].Rows[iCntr]["instance_name"] = parameterFileTracking.InstanceName;
                                    parameterRecordSet.Tables[0].Rows[iCntr]["user_info_id"] = userId;
                                    parameterRecordSet.Tables[0].Rows[iCntr]["comments"] = parameterFileTracking.Comments;
                                    // Only the first row with this file_id is updated.
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (OleDbException oleException)
            {
                sResult = "OleDbException Raised" ;

                WriteToFile(sResult + oleException.StackTrace);
                throw ;
            }
            catch (Exception excp)
            {
                sResult = "Exception Raised" ;

                WriteToFile(sResult + excp.StackTrace);
                throw ;
            }
            finally
            {
                Monitor.Exit(lockObj);
            }
            return sResult;
        }

        /// <summary>
        /// Deletes records created
        /// </summary>
        /// <param name="parameterRecordSet">DataSet</param>
        /// <returns>Message if error occurs</returns>
        protected string DeleteRecords(
            ref DataSet parameterRecordSet)
        {
            // Marks every row of table 0 for deletion while holding lockObj. A null DataSet or an
            // empty table returns an empty string without changes.
            String sResult = String.Empty;
            Monitor.Enter(lockObj);

            try
            {
                if (parameterRecordSet != null)
                {
                    int iRows = parameterRecordSet.Tables[0].Rows.Count;
                    if (iRows > 0)
                    {
                        // Delete only marks rows that are still in the database. A row in the
                        // Added state is removed from the collection, so the loop runs from the
                        // last row down to keep the remaining indexes valid.
                        for (int iCntr = iRows - 1; iCntr >= 0; iCntr--)
                        {
                            DataRow dr = parameterRecordSet.Tables[0].Rows[iCntr];
                            // Rows loaded from the database move to the Deleted state and stay in
                            // the collection until the changes are accepted. Rows still in the
                            // Added state leave the collection at once.
                            dr.Delete();
                        }
                    }
                }
            }
            catch (Exception excp)
            {
                sResult = "Exception Raised";

                WriteToFile(sResult + excp.StackTrace);
                throw ;
            }
            finally
            {
                Monitor.Exit(lockObj);
            }
            return sResult;
        }

        /// <summary>
        /// Method which adds an inst error record
        /// </summary>
        /// <param name="parameterRecordSet"></param>
        /// <param name="parameterInstErrorRecord"></param>
        /// <param name="rpCon"></param>
        /// <returns></returns>
        protected string AddInstErrorRecord(
           ref DataSet parameterRecordSet, DBInstErrorRecord parameterInstErrorRecord,
            ref OleDbConnection rpCon)
        {
            // Fills the last row of table 0 like AddFileTrackingRecord, but without taking
            // lockObj. It returns an empty string on success, or an error string when the Oracle
            // key fails, a required field is missing or the table is absent.
            string sTemp = String.Empty;
            try
            {
                if (parameterRecordSet.Tables[0] != null)
                {
                   // An empty table gives -1, so the caller must append the row before this call.
                   int iRows = parameterRecordSet.Tables[0].Rows.Count - 1;
                    
                    if (m_bGlobalDB && IsOracleDB())
                    {
                        long uiOracleKey = 0;
                        // The key comes from GetOraclePrimaryKey with sEventID_Oracle and goes
                        // into inst_error_log_id. Only a global Oracle database takes this path.
                        GetOraclePrimaryKey(sEventID_Oracle, ref uiOracleKey);
                        if (uiOracleKey > 0)
                        {
                            parameterRecordSet.Tables[0].Rows[iRows]["inst_error_log_id"] = uiOracleKey;
                        }
                        else
                        {
                            sTemp = "Fail to get Oracle primary key";
                            return sTemp;
                        }
                    }

                    //This variable will be used to inform GetFileId() method, 
                    //so that if the record is not found it atleast knows whether it is called from AddRecord or Export
                    bool bExportCall = false;

                    // Needs a non-null record with non-empty UserName and ApplicationName. A
                    // record that exists but has either field empty still gets the message "Inst
                    // Error Record is Null".
                    if (parameterInstErrorRecord != null && !String.IsNullOrEmpty(parameterInstErrorRecord.UserName) &&
                        !String.IsNullOrEmpty(parameterInstErrorRecord.ApplicationName))
                    {
                        string userName = parameterInstErrorRecord.UserName;
                        string userFullName = parameterInstErrorRecord.UserFullName;
                        string computerName = parameterInstErrorRecord.ComputerName;
                        string application = parameterInstErrorRecord.ApplicationName;
                        string dataSet = parameterInstErrorRecord.DataSetName;
                        string frm = parameterInstErrorRecord.InstName;
                        DateTime dtFileDateTime = parameterInstErrorRecord.DateTime;

                        long lUserId = GetUserId(ref userName, ref userFullName, ref rpCon);
                        long lComputerId = GetComputerId(ref computerName, ref rpCon);
                        // GetInstId resolves the record's InstName into the inst_info_id stored
                        // below.
                        long frmId = GetInstId(ref frm, ref rpCon);

                        ArrayList appAutoInsert = new ArrayList();
                        long applicationId = GetApplicationId(ref application, ref rpCon, ref appAutoInsert);
                        long dataSetId = GetDataSetId(ref dataSet, ref rpCon);
                        // The file reference number is passed as "0". FileName and FilePath are
                        // the fields that BackupInstErrorRecord copies from its task onto each
                        // error record.
                        long fileId = GetFileId(ref rpCon, parameterInstErrorRecord.FileName, parameterInstErrorRecord.FilePath, ref dtFileDateTime,
                             ref lComputerId, ref lUserId, ref applicationId, ref dataSetId, "0", bExportCall);


                        parameterRecordSet.Tables[0].Rows[iRows]["computer_info_id"] = lComputerId;
                        parameterRecordSet.Tables[0].Rows[iRows]["inst_info_id"] = frmId;
                        parameterRecordSet.Tables[0].Rows[iRows]["user_info_id"] = lUserId;
                        parameterRecordSet.Tables[0].Rows[iRows]["application_type_id"] = applicationId;
                        parameterRecordSet.Tables[0].Rows[iRows]["dataset_identifier_id"] = dataSetId;
                        parameterRecordSet.Tables[0].Rows[iRows]["file_id"] = fileId;
                        parameterRecordSet.Tables[0].Rows[iRows]["date_time"] = parameterInstErrorRecord.DateTime;
                        parameterRecordSet.Tables[0].Rows[iRows]["inst_error_code"] = parameterInstErrorRecord.ErrorCode;
                        parameterRecordSet.Tables[0].Rows[iRows]["inst_error_severity"] = parameterInstErrorRecord.ErrorSeverity;
                        parameterRecordSet.Tables[0].Rows[iRows]["acquire_mode"] = parameterInstErrorRecord.AcquireMode;
                        parameterRecordSet.Tables[0].Rows[iRows]["time_offset"] = parameterInstErrorRecord.TimeOffset;
                        parameterRecordSet.Tables[0].Rows[iRows]["inst_error_string"] = parameterInstErrorRecord.ErrorString;
                        parameterRecordSet.Tables[0].Rows[iRows]["response"] = parameterInstErrorRecord.UserResponse;
                        parameterRecordSet.Tables[0].Rows[iRows]["comments"] = parameterInstErrorRecord.Comments;
                    }
                    else
                    {
                        sTemp = "Inst Error Record is Null";
                    }
                }
                else
                {
                    // Returned when table 0 is null. No lookup runs and nothing is written.
                    sTemp = Resources.ErrmsgDatasetIsNull;
                }
            }
            catch (OleDbException oleException)
            {
                sTemp = "OleDbException Raised :" + oleException.Message;
                WriteToFile(sTemp);
                throw ;
            }
            catch (Exception excp)
            {
                sTemp = "Exception trapped in AddEventRecord() " + excp.StackTrace;
                WriteToFile(sTemp);
                throw ;
            }

            return sTemp;
        }

        /// <summary>
        /// This method backups the Instrument Error log record to the central DB or local DB or Central DB backup cache database
        /// </summary>
        /// <param name="enumeratorServiceTableType">Which database record to be added</param>
        /// <param name="parameterInstError">Reference to CFringTask contains array of event objects that will be transfer into Event_log recordset</param>
        /// <param name="parameterRecordSet">Record set object containing backing up of pending Event_log records on central db or backup cache db </param>
        /// <param name="parameterCon">Reference to the connection object used</param>
        /// <returns>"" measn did not get any error, other wise sends error string </returns>
        /// 
        protected string BackupInstErrorRecord(
            DBServiceTableType enumeratorServiceTableType,
            ref CFRRecordTask parameterInstError, ref DataSet parameterRecordSet,
            ref OleDbConnection parameterCon)
        {
            // Follows the same two-path shape as BackupEventRecord, but the switch handles only
            // CENTRAL_DATABASE_INST_ERROR_LOG_TABLE. That value reads into the caller's DataSet,
            // appends rows and calls UpdateDatabaseBatch. Any other value leaves the query empty,
            // merges into table 3 and skips the update.
            string sTemp = string.Empty;
            string sResult = string.Empty;
            bool bRead = false;

            try
            {
                m_sMessage = "BackupInstErrorRecord";
                WriteToFile(m_sMessage);

                switch (enumeratorServiceTableType)
                {
                    case DBServiceTableType.CENTRAL_DATABASE_INST_ERROR_LOG_TABLE:
                        {
                            // There is no WHERE clause, so every existing Inst_error_log row is
                            // loaded into table 0 next to the new ones.
                            sTemp = "SELECT * FROM Inst_error_log";
                            bRead = true;
                        }
                        break;
                }

                int iTable = 0;
                if (!bRead)
                {
                    DataSet datasetBackup = new DataSet();
                    datasetBackup.Locale = System.Threading.Thread.CurrentThread.CurrentCulture;
                    sResult = OpenDatabaseForBatchUpdate(ref sTemp, ref datasetBackup, ref parameterCon);
                    // Table 3 of parameterRecordSet receives the rows on this path, so the
                    // caller's DataSet must have at least four tables.
                    iTable = 3;
                    if (parameterRecordSet != null)
                    {
                        parameterRecordSet.Tables[iTable].Merge(datasetBackup.Tables[0]);
                    }
                }
                else
                {
                    sResult = OpenDatabaseForBatchUpdate(ref sTemp, ref parameterRecordSet, ref parameterCon);
                }

                // Rows are staged only after a successful open. A failed open leaves its error
                // string in sResult.
                if (String.IsNullOrEmpty(sResult))
                {
                    //DB opened
                    //now lets add all our pending records
                    DBInstErrorCollection arrInstErrors = parameterInstError.GetInstErrors;
                    //Add new row to the Inst_error_log tbl and populate that with the InstErrorRecords 
                    for (int iCntr = 0; iCntr < parameterInstError.GetNumberOfInstErrorRecords; iCntr++)
                    {
                        AddNewRecord(ref parameterRecordSet, iTable);

                        int iRowCount = parameterRecordSet.Tables[iTable].Rows.Count;

                        //To check the index position
                        iRowCount = (iRowCount == 0) ? iRowCount : iRowCount - 1;

                        DBInstErrorRecord instObjRecord = arrInstErrors[iCntr];
                        // Writes the task's file name and path into each error object in the
                        // task's collection. These two fields are not stored in the row here.
                        instObjRecord.FileName = parameterInstError.FileName;
                        instObjRecord.FilePath = parameterInstError.FilePath;
                        // Only the record's own values are stored. Unlike AddInstErrorRecord, no
                        // computer, user or file IDs are resolved here.
                        parameterRecordSet.Tables[iTable].Rows[iRowCount]["date_time"] = instObjRecord.DateTime;
                        parameterRecordSet.Tables[iTable].Rows[iRowCount]["instance_name"] = instObjRecord.InstName;
                        parameterRecordSet.Tables[iTable].Rows[iRowCount]["inst_error_code"] = instObjRecord.ErrorCode;
                        parameterRecordSet.Tables[iTable].Rows[iRowCount]["inst_error_severity"] = instObjRecord.ErrorSeverity;
                        parameterRecordSet.Tables[iTable].Rows[iRowCount]["acquire_mode"] = instObjRecord.AcquireMode;
                        parameterRecordSet.Tables[iTable].Rows[iRowCount]["time_offset"] = instObjRecord.TimeOffset;
                        parameterRecordSet.Tables[iTable].Rows[iRowCount]["inst_error_string"] = instObjRecord.ErrorString;
                        parameterRecordSet.Tables[iTable].Rows[iRowCount]["response"] = instObjRecord.UserResponse;
                        parameterRecordSet.Tables[iTable].Rows[iRowCount]["comments"] = instObjRecord.Comments;
                    }
                }
                
                //To check the enumeratorServiceTableType is central database to update the batch
                if (bRead && String.IsNullOrEmpty(sResult))
                {
                    // Runs only on the central path after a successful open, and its result
                    // becomes the value returned.
                    sResult = UpdateDatabaseBatch(ref parameterRecordSet, sTemp, parameterCon);
                }

                if (String.IsNullOrEmpty(sResult))
                {
                    m_sMessage = "Update of BackupInstErrorRecord sucessful";
                    WriteToFile(m_sMessage);
                }
                else
                {
                    m_sMessage = "Update of BackupInstErrorRecord  failed";
                    WriteToFile(m_sMessage);
                }
            }
            catch (OleDbException odbex)
            {
                WriteToFile(odbex.StackTrace, this); throw;
            }
            catch (Exception excp)
            {
                WriteToFile(excp.StackTrace, this); throw;
            }

            return sResult;
        }

        /// <summary>
        /// Converts the parameters of a message packet to strings
        /// </summary>
        private static bool DisassembleMessage(MessagePacket msg, out string param1, out string param2)
        {
            // Formats both numeric parameters as decimal strings in the current culture. If either
            // result is null, it substitutes "" and returns false. HandleReceivedMessages ignores
            // that return value.
            bool valid = true;

            //parameter1 is a general-purpose 32-bit value
            param1 = msg.MsgLParameter.ToString(System.Threading.Thread.CurrentThread.CurrentCulture);
            if (param1 == null)
            {
                param1 = "" ;
                valid = false ;
            }
            param2 = msg.MsgWParameter.ToString(System.Threading.Thread.CurrentThread.CurrentCulture);
            if (param2 == null)
            {
                param2 = "" ;
                valid = false ;
            }

            return (valid);
        }
        /// <summary>
        /// Handles the change journal messages received by the message loop
        /// </summary>
        /// <param name="msg"></param>
        private void HandleReceivedMessages(MessagePacket msg)
        {
            // Every message is added to lstMsg before any filtering, including messages that match
            // no branch below.
            lstMsg.Add(msg.Msg);

            string param1;
            string param2;
            DisassembleMessage(msg, out param1, out param2);

            // msg.Msg is a string, compared with the plain decimal text of the code, such as
            // "16895". This branch needs MsgLParameter to be 0 and casts MsgWParameter to the
            // drive letter, so 67 gives 'C'. That is the same call AddFileTrackingRecord makes for
            // a path's drive.
            if (msg.Msg == 16895u.ToString(System.Threading.Thread.CurrentThread.CurrentCulture))
            {
                // A nonzero MsgLParameter makes this message a no-op, apart from its entry in
                // lstMsg.
                if (msg.MsgLParameter != 0)
                    return;
                CheckIfNewJournalNeeded((char)msg.MsgWParameter);
            }
            else if ((msg.Msg == 16897u.ToString(System.Threading.Thread.CurrentThread.CurrentCulture))
                && (msg.MsgWParameter == 0) && (msg.MsgLParameter != 0))
            {
                // Here the roles are swapped: MsgWParameter must be 0 and MsgLParameter carries
                // the letter. Because a new ChgJournal is passed, the removal depends on how
                // RemoveChgJournalFromList compares journals.
                ChgJournal cur = new ChgJournal((char)msg.MsgLParameter);
                RemoveChgJournalFromList(cur);
            }
            else if ((msg.Msg == 16896u.ToString(System.Threading.Thread.CurrentThread.CurrentCulture))
                && (msg.MsgWParameter == 0) && (msg.MsgLParameter == 0))
            {
                // Only a message whose two parameters are both 0 starts the change journal. Any
                // other parameter combination for this code is recorded in lstMsg and otherwise
                // ignored.
                StartChangeJournal();
            }
        }

    }


}
