namespace BrimerelFisher.Foundation.Auditing.RemoteObjectLayer
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using OleDbStandIn;
    using System.Data.OracleClient;
    using System.Globalization;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Runtime.Remoting.Lifetime;
    using System.Text;
    using System.Threading;
    using BrimerelFisher.Foundation.Auditing.CFRDBResources;
    using BrimerelFisher.Foundation.Auditing.CommonUtil;
    using BrimerelFisher.Foundation.Auditing.IPCRemotableObjects;
    using BrimerelFisher.Foundation.Auditing.IPCRemotableObjects.Enums;
    using BrimerelFisher.Foundation.Auditing.ThreadMessageLoop;

    /// <summary>
    /// THIS CLASS CONTAINS PUBLIC METHODS EXPOSED TO THE MS.NET CLR VIA REMOTING
    /// These methods can be called by a client computer process by means of calling the 
    /// public methods of the static CServiceManager object located in the
    /// class library assembly.
    /// </summary>
    public partial class ServiceManagerClass : MarshalByRefObject, IMessageLoop, IDisposable, IServiceManager
    {
        #region PROTECTED METHODS

        /// <summary>
        /// PROTECTED METHOD AddServiceEvent()
        /// This method is used to write a service event directly 
        /// to the Event_log table. The usual queuing and batching 
        /// procedures are side-stepped because of "about to... 
        /// shut-down the service" type of message.
        /// </summary>
        /// <param name="parameterEventRecord">DBEventRecord struct 
        /// containing the service event message.</param>
        /// <returns>Standard VB like status string.</returns>
        protected string AddServiceEvent(ref DBEventRecord parameterEventRecord)
        {
            string outStr;
            DataSet dataAdapter = null;

            // try database connection
            try
            {
                // test db connection
                if (!ConnectionOk())
                {
                    outStr = "Failed to connect to Daltelix database";
                    return outStr;
                }

                // this is our sql phrase
                string strSql = "SELECT * FROM Event_log WHERE 1 = 0";

                // create a data set for selecting
                CommonClass.CreateRecordSet(ref dataAdapter, 0);
                
                // open database for adding to event_log table
                outStr = OpenDatabase(ref strSql, ref dataAdapter, ref m_pConnection, true);
                if (!string.IsNullOrEmpty(outStr))
                {
                    CloseRecordSet(dataAdapter);
                    return outStr;
                }
                
                // add a new record
                AddNewRecord(ref dataAdapter, "Event_log");

                // add the actual record
                AddEventRecord(ref dataAdapter, parameterEventRecord, ref m_pConnection);

                // update the database
                outStr = UpdateDatabase(ref dataAdapter, strSql, m_pConnection);
                if (string.IsNullOrEmpty(outStr))
                {
                    WriteToFile(sServiceAssumedConnection, null);
                }
            }
            catch (OleDbException OLEex)
            {
                outStr = "OleDbException Raised" + OLEex.StackTrace;
                WriteToFile(outStr, this);
            }

            return outStr;
        }

        #endregion

        #region PUBLIC METHODS
        /// <summary>
        /// PUBLIC METHOD WriteUncommittedRecords
        /// This function takes the second block of tasks that serviceManager is 
        /// holding onto (the tasks that did not make it the first time).  It puts 
        /// these tasks into a record set and waits for WriteUncommittedRecordsEx 
        /// to pass it to a backup database.
        /// </summary>
        /// <param name="parameterRecordSet">Returns the same record 
        /// set containing the equivalent sql statements for appending 
        /// a new record.</param>
        /// <param name="enumeratorServiceTableType">Chooses whether we are 
        /// talking about history log, event log, or file tracking or whatever 
        /// the case may be.</param>
        /// <returns>VB like status string, e.g. valid, string.Empty.</returns>
        public string WriteUncommittedRecords(ref DataSet parameterRecordSet, 
            DBServiceTableType enumeratorServiceTableType)
        {
            return WriteUncommittedRecordsEx(ref parameterRecordSet, enumeratorServiceTableType);
        }

        /// <summary>
        /// PUBLIC METHOD WriteUncommittedRecordsEx
        /// This function takes the second block of tasks that serviceManager 
        /// is holding onto (the tasks that did not make it the first time).  
        /// It puts these tasks into a record set and backs them up to a backup 
        /// database.
        /// </summary>
        /// <param name="parameterRecordSet">Returns the same record 
        /// set containing the equivalent sql statements for appending 
        /// a new record.</param>
        /// <param name="enumeratorServiceTableType">Chooses which type of Server table to access.
        /// This parameter determines where to look in the recordset for the corresponding data 
        /// to the requesting table type.</param>
        /// <returns>VB like status string, e.g. valid, string.Empty.</returns>
        public string WriteUncommittedRecordsEx(ref DataSet parameterRecordSet, 
            DBServiceTableType enumeratorServiceTableType)
        {
            DBServiceTableType enumerator = DBServiceTableType.eUnknownForMerge;
            string statusStr = string.Empty;
            StringBuilder sbUncommitted = new StringBuilder();

            try
            {
                // we must map the DBServiceTableType to 
                // the CFRDBResourcesTableType
                switch (enumeratorServiceTableType)
                {
                    case DBServiceTableType.eBackupHistoryTable:
                        enumerator = DBServiceTableType.eHistoryTable;
                        break;

                    case DBServiceTableType.eBackupEventTable:
                        enumerator = DBServiceTableType.eEventTable;
                        break;

                    case DBServiceTableType.eBackupFileTrackingTable:
                        enumerator = DBServiceTableType.eFT;
                        break;
                    
                    default:
                        break;
                }

                if (enumerator == DBServiceTableType.eUnknownForMerge)
                {
                    sbUncommitted.Append("WriteUncommittedRecords() - " +
                    "caller passed unknown eDBServiceTableType");
                }
                else
                {
                    // add each of these three tables to the recordset
                    if (parameterRecordSet != null)
                    {
                        parameterRecordSet.Tables.Add("Uncommited_history_log");
                        parameterRecordSet.Tables.Add("Uncommited_event_log");
                        parameterRecordSet.Tables.Add("Uncommited_file_tracking_log");
                    }

                    // start testing validity
                    if (m_TaskQueue != null)
                    {
                        // initialize our lock flag:
                        bool isLocked = false;
                        try
                        {
                            // acquire the lock
                            Monitor.Enter(lockObj, ref isLocked);

                            // While the CServiceManager has tasks in its task queue:
                            for (int i = 0; i < m_TaskQueue.Count; i++)
                            {
                                if (m_TaskQueue[i] == null)
                                {
                                    m_TaskQueue.RemoveAt(i);
                                }
                                else if (enumerator == ((CFRRecordTask)m_TaskQueue[i]).RecordType)
                                {
                                    // start pulling apart the tasks
                                    CFRRecordTask taskLocal = (CFRRecordTask)m_TaskQueue[i];

                                    switch (enumeratorServiceTableType)
                                    {
                                        case DBServiceTableType.eBackupHistoryTable:
                                            statusStr = BackupHistoryRecord(
                                                enumeratorServiceTableType, ref taskLocal, 
                                                ref parameterRecordSet, ref m_pBackupConnection);
                                            break;

                                        case DBServiceTableType.eBackupEventTable:
                                            statusStr = BackupEventRecord(
                                                enumeratorServiceTableType, ref taskLocal, 
                                                ref parameterRecordSet, ref m_pBackupConnection);
                                            break;

                                        case DBServiceTableType.eBackupFileTrackingTable:
                                            statusStr = BackupFileTrackingRecord(
                                                enumeratorServiceTableType, ref taskLocal, 
                                                ref parameterRecordSet, ref m_pBackupConnection);
                                            break;
                                        default:
                                            break;
                                    }

                                    sbUncommitted.Append(statusStr);
                                }
                            }
                        }
                        finally
                        {
                            if (isLocked)
                            {
                                Monitor.Exit(lockObj);
                            }
                        }
                    }
                    else
                    {
                        sbUncommitted.Append("Task Queue is Null");
                    }

                    if (sbUncommitted.Length > 0)
                    {
                        WriteToFile(sbUncommitted.ToString(), this);
                    }
                }
            }
            catch (Exception ex)
            {
                sbUncommitted.Append("WriteUncommittedRecords() - trapped generic exception!");
                WriteToFile(sbUncommitted.ToString() + ex.StackTrace, this);
                throw;
            }

            return sbUncommitted.ToString();
        }

        /// <summary>
        /// PUBLIC METHOD DeleteUncommittedRecords
        /// Clears uncommitted records generated in WriteUncommittedRecordsEx().
        /// </summary>
        /// <param name="parameterRecordSet">Hold records to return from InternalSelect().</param>
        /// <param name="enumeratorServiceTableType">Selects a table to put back into the recordset 
        /// to return to WriteBackupRecordsToFileEx().</param>
        /// <returns>VB like status string, e.g. valid, string.Empty for database errors.</returns>
        public string DeleteUncommittedRecords(ref DataSet parameterRecordSet, 
            DBServiceTableType enumeratorServiceTableType)
        {
            string statusStr = string.Empty;
            string strSelect;

            switch (enumeratorServiceTableType)
            {
                case DBServiceTableType.eBackupHistoryTable:
                    strSelect = " SELECT  *" +
                        "  FROM  Uncommited_history_log";
                    break;

                case DBServiceTableType.eBackupEventTable:
                    strSelect = " SELECT  *" +
                        "  FROM  Uncommited_event_log";
                    break;

                case DBServiceTableType.eBackupFileTrackingTable:
                    strSelect = " SELECT  *" +
                        "  FROM  Uncommited_file_tracking_log";
                    break;
                
                default:
                    strSelect = string.Empty;
                    break;
            }

            statusStr = OpenDatabase(ref strSelect, ref parameterRecordSet, ref m_pBackupConnection, false);

            if (parameterRecordSet != null)
            {
                int dataBaseCount = parameterRecordSet.Tables[0].Rows.Count;

                if (dataBaseCount > 0)
                {
                    for (int i = 0; i < dataBaseCount; i++)
                    {
                        DataRow dr = parameterRecordSet.Tables[0].Rows[i];
                        dr.Delete();
                    }
                }
            }

            // Apply to database and return parameter record to server.
            statusStr = UpdateDatabase(ref parameterRecordSet, strSelect, m_pBackupConnection);

            return statusStr;
        }

        /// <summary>
        /// PUBLIC METHOD IsXcaliburFile
        /// This function queries the database to figure out whether the given 
        /// file is already on record as a known Xcalibur file and as having 
        /// already been audited for some edit/write.
        /// </summary>
        /// <param name="parameterComputerId">Passed a computer_info_id indexing integer 
        /// of the computer that the file is located on.</param>
        /// <param name="parameterFileName">Passed in a file name potentially found in 
        /// the database</param>
        /// <param name="parameterFilePath">Passed in the file's path also potentially 
        /// found in the database.</param>
        /// <param name="parameterYesNo">This flag communicates back to the caller whether 
        /// it is already an Xcalibur file.</param>
        /// <returns>VB like status string, e.g. valid, string.Empty.</returns>
        public string IsXcaliburFile(long parameterComputerId, ref string parameterFileName, 
            ref string parameterFilePath, ref bool parameterYesNo)
        {
            DataSet dataAdapter = null;                                 // dataAdapter
            string dbStatusStr = string.Empty;                          // status string
            string fieldName = "file_name";                             // file name
            string pathName = "path";                                   // directory name 

            // try database access
            try
            {
                // ensure database is accesible
                if (!ConnectionOk())
                {
                    // return a failed code
                    dbStatusStr = "Failed to connect to Daltelix database";
                    return dbStatusStr;
                }

                // prepare data we need so we can do a query
                string localFileName = CommonClass.GetLegalSqlString(parameterFileName);
                string localDirectoryName = CommonClass.GetLegalSqlString(
                    CFRDBServiceResources.InsureBackslash(parameterFilePath)).ToUpper(CultureInfo.CurrentCulture);

                // assume false
                parameterYesNo = false;

                // some handling for different DB providers 
                if (IsOracleDB())
                {
                    fieldName = "UPPER(file_name) ";
                    pathName = "UPPER(" + pathName + ") ";
                }

                // prepare sql query
                string sqlString = string.Format(CultureInfo.CurrentCulture, m_cstrIsXcaliburFileQuery,
                    fieldName, localFileName.ToUpper(CultureInfo.CurrentCulture), pathName, localDirectoryName, parameterComputerId);

                // check for database - create DataSet
                CommonClass.CreateRecordSet(ref dataAdapter, 0);

                // open database source
                dbStatusStr = OpenDatabase(ref sqlString, ref dataAdapter, ref m_pConnection, true);

                // FOUND A RECORD IN DATABASE, RETURN WE ARE DONE
                if (string.IsNullOrEmpty(dbStatusStr) && 
                    (dataAdapter.Tables[0].Rows.Count > 0))
                {
                    parameterYesNo = true;
                }
            }
            catch (Exception ex)
            {
                WriteToFile(dbStatusStr + ex.StackTrace, null);
                throw;
            }

            // return our status string
            return dbStatusStr;
        }

        /// <summary>
        /// PUBLIC METHOD FindProcessToken
        /// Test the internal process token queue to see if an instance name exists, then 
        /// return the token handle to the caller.
        /// </summary>
        /// <param name="parameterInstanceName">Instance name to search for.</param>
        /// <returns>Returns a token handle to the client if found.</returns>
        public IntPtr FindProcessToken(ref string parameterInstanceName)
        {
            IntPtr tokenHandle = IntPtr.Zero;

            // lock thread to prevent updates during run
            Monitor.Enter(m_ProcessTokenCritSection);

            try
            {
                // search for an existing 
                for (int i = 0; i < m_ProcessTokenQueue.Count; i++)
                {
                    ProcessToken localProcessToken = (ProcessToken)m_ProcessTokenQueue[i];
                    if (string.Compare(localProcessToken.PInstanceName, parameterInstanceName) == 0)
                    {
                        // assign handle and break do to exiting
                        tokenHandle = localProcessToken.GetTokenHandle;
                        break;
                    }
                }
            }
            finally
            {
                // release critical section regardless of outcome.
                Monitor.Exit(m_ProcessTokenCritSection);
            }

            // zero handle or not returned either way
            return tokenHandle;
        }

        /// <summary>
        /// PUBLIC METHOD RemoveClientToken
        /// This function tests the set of tokens to see if any of the 
        /// clients we know about, but which have their tokens open, are 
        /// no longer running.
        /// </summary>
        public void RemoveClientToken()
        {
            // acquire the critical section object for the duration of this method
            Monitor.Enter(m_ProcessTokenCritSection);

            try
            {
                // scan through all tokens in the queue
                // then find out if each one is still running
                for (int i = 0; i < m_ProcessTokenQueue.Count; i++)
                {
                    ProcessToken localProcessToken = (ProcessToken)m_ProcessTokenQueue[i];
                    
                    // clients are initially false 
                    if (localProcessToken.ProcessClosed())
                    {
                        string targetName = localProcessToken.PInstanceName;
                        
                        // now look on through tasks 
                        bool bRemove = true;
                        if (m_TaskQueue != null)
                        {
                            // test for the presense of a token in our task queue
                            // to ensure that the service manager thread is not trying 
                            // to commit something for this token
                            bool isLocked = false;
                            try
                            {
                                // acquire the lock
                                Monitor.Enter(lockObj, ref isLocked);

                                // scan the task queue for this token handle
                                for (int j = 0; j < m_TaskQueue.Count; j++)
                                {
                                    CFRRecordTask localTask = (CFRRecordTask)m_TaskQueue[j];
                                
                                    // purge bad handles if any!
                                    if (localTask == null)
                                    {
                                        // Delete a bad task handle
                                        m_TaskQueue.RemoveAt(j);
                                        --j;
                                    }
                                    else if (string.Compare(localTask.InstanceName, targetName) == 0)
                                    {
                                        // token handle is pending grab one
                                        bRemove = false;
                                        break;
                                    }
                                }
                            }
                            finally
                            {
                                // release to other threads
                                if (isLocked)
                                {
                                    Monitor.Exit(lockObj);
                                }
                            }
                        }

                        // remove if forced remove to true 
                        if (bRemove)
                        {
                            // cleanup - it is safe to remove now
                            localProcessToken = null;
                            m_ProcessTokenQueue.RemoveAt(i);
                            --i;
                        }
                    }
                }
            }
            finally
            {
                // Make certain critical section gets released for sure.
                Monitor.Exit(m_ProcessTokenCritSection);
            }
        }

        /// <summary>
        /// PUBLIC METHOD AddClientProcessToken
        /// This is an AddReference client method that is exported into the public interface 
        /// of the AuditCore service for the management of client process tokens.
        /// </summary>
        /// <param name="instanceName">Instance name of the client program requesting to add 
        /// their token handle.</param>
        /// <param name="processID">Process Id number.</param>
        /// <returns>Returns true if the token was created (meaning it 
        /// did not already exist).</returns>
        public bool AddClientProcessToken(string instanceName, long processID)
        {
            return CreateClientToken(ref instanceName, processID);
        }

        /// <summary>
        /// PUBLIC METHOD CreateClientToken
        /// This function is an AddReference helper that ensures that a 
        /// client token can be created from a client instance name on the server given 
        /// a process Id number from the client process.
        /// SUPPORT METHOD ONLY FOR AddClientProcessToken().
        /// </summary>
        /// <param name="parameterInstanceName">Instance name 
        /// we'll i.e. "finmail.exe".</param>
        /// <param name="dwProcessId">long int type containing the 
        /// ProcessId number to allow obtaining a token from that 
        /// device.</param>
        /// <returns>True if the token handle does not already exist in the queue.</returns>
        public bool CreateClientToken(ref string parameterInstanceName, long dwProcessId)
        {
            bool bCreated = false;
            ProcessToken processToken = new ProcessToken();
            processToken.PInstanceName = parameterInstanceName;

            // try to create a token
            Monitor.Enter(m_ProcessTokenCritSection);
            try
            {
                // do not allow a duplicate token
                if (FindProcessToken(ref parameterInstanceName) == IntPtr.Zero)
                {
                    // exit function if process id is zero
                    if (dwProcessId == 0)
                    {
                        return false;
                    }

                    // find the process then get the handle - opening the process
                    IntPtr processHandle = SafeNativeMethods.OpenProcessHandle((int)dwProcessId);

                    if (processHandle != IntPtr.Zero)
                    {
                        // this will return a zero handle if named token does not successfully obtain
                        processToken.GetTokenHandle = 
                            SafeNativeMethods.RetrieveClientTokenHandle(processHandle);
                    }

                    // add the token created no matter what 
                    m_ProcessTokenQueue.Add(processToken);

                    // set flag to true - we created one
                    bCreated = true;
                }
            }
            // problem with file map i/o
            catch (FileMapIOException fmIOex)
            {
                string message = fmIOex.Message + "\\.....\\" + fmIOex.StackTrace;
                WriteToFile(message, this);
                throw;
            }
            finally
            {
                // release critical section regardless of outcome.
                Monitor.Exit(m_ProcessTokenCritSection);
            }

            return bCreated;
        }

        /// <summary>
        /// PROTECTED METHOD FindCFRRecordInterfaceObject
        /// This function provides a way to get interface objects by passing in a unique 
        /// name rather than an index into the array of interfaceobject objects.
        /// </summary>
        /// <param name="parameterSName">Name of an interface object message batch.</param>
        /// <returns>Returns a CFRRecord interface object.</returns>
        protected CCFRRecords FindCFRRecordInterfaceObject(ref string parameterSName)
        {
            int interfaceObjectCount = m_arrInterfaces.Count;
            for (int i = 0; i < interfaceObjectCount; i++)
            {
                if (((CFRRecordObj)m_arrInterfaces[i]).HasSameName(ref parameterSName))
                {
                    return ((CFRRecordObj)m_arrInterfaces[i]).ObjectRecords;
                }
            }

            return null;
        }

        /// <summary>
        /// PROTECTED METHOD SendTaskStatusToInterfaceObj
        /// Executes pending status change against a task at the
        /// CFRRecord interface object level.
        /// </summary>
        /// <param name="parameterRecordTask">CFRRecord task object.</param>
        protected void SendTaskStatusToInterfaceObj(ref CFRRecordTask parameterRecordTask)
        {
            CCFRRecords listOfTaskIds = new CCFRRecords();

            // lock thread please
            Monitor.Enter(m_InterfaceObjCritSection);

            try
            {
                if (parameterRecordTask != null)
                {
                    // ASSIGN INTERFACE OBJECT TO WHICH THE TASK ITSELF BELONGS
                    string instanceName = parameterRecordTask.InstanceName;
                    listOfTaskIds = FindCFRRecordInterfaceObject(ref instanceName) ?? listOfTaskIds;

                    // now check the status of the record id'd by this task
                    // remember , we're answering back to the 
                    // interface object:  did the record send out 
                    // the first time, etc
                    int taskIndex = listOfTaskIds.FindTaskId(parameterRecordTask.TaskId);

                    // positively located the target
                    if (taskIndex != -1)
                    {
                        // record the true status
                        TaskId tid = listOfTaskIds.GetTaskIdFromArray(taskIndex);
                        tid.Status = parameterRecordTask.TaskIdStatus;
                    }
                }
            }
            finally
            {
                // release critical section regardless of outcome.
                Monitor.Exit(m_InterfaceObjCritSection);
            }
        }

        #endregion

        /// <summary>
        /// PUBLIC METHOD CreateAccessDBSource
        /// This method creates a default configuration
        /// that can be used to communicate with Microsoft Access 
        /// Jet engine proprietary databases.
        /// </summary>
        /// <param name="parameterFileName">Path and file name of the access 
        /// database extensions *.mdb file.</param>
        /// <returns>Returns a nine string formatted structure used to act as 
        /// a server side user config database setting.</returns>
        public static CFRDBSource CreateAccessDBSource(ref string parameterFileName)
        {
            CFRDBSource dbSrc = new CFRDBSource();
            dbSrc.Provider = DBProvider.eProviderMicrosoftAccess;
            dbSrc.Password = csAccessPassword;
            dbSrc.DataSource = parameterFileName;
            
            return dbSrc;
        }

        /// <summary>
        /// METHOD STUB NOT YET IMPLEMENTED
        /// Test for completed task record whose thread id is given, 
        /// such that this call can be made by a client able to ascertain 
        /// which thread is responsible for putting their historylog etc 
        /// record.
        /// </summary>
        /// <param name="parameterDatabaseSource">Xcalibur.mdb specifically, which file 
        /// to check for newly completed work.</param>
        /// <returns>Always returns true.</returns>
        public bool QueryWorkbookTaskStatus(ref string parameterDatabaseSource)
        {
            return true;
        }

        
        /// <summary>
        /// PUBLIC METHOD DuplicateUncommittedTasksForNewWorkbook
        /// This function is used to duplicate existing uncommited records 
        /// for a new Xcalibur workbook after automation resets the connection.
        /// </summary>
        /// <param name="parameterInstanceName">Instance name ti select uncommitted 
        /// tasks for copying.</param>
        /// <param name="parameterOldDatabaseSource">full filepath to original 
        /// Xcalibur.mdb to construct uncommitted search from.</param>
        /// <param name="parameterNewDatabaseSource">full filepath to newly created Xcalibur.mdb
        /// to re-save task to.</param>
        public void DuplicateUncommittedTasksForNewWorkbook(
            ref string parameterInstanceName, ref string parameterOldDatabaseSource, 
            ref string parameterNewDatabaseSource)
        {
            bool isLocked = false;
            try
            {
                Monitor.Enter(lockObj, ref isLocked);

                // use a stack for modifying contents of the array
                Stack<int> tasksToPop = new Stack<int>();

                int nTaskTotal = m_TaskQueue.Count;
                for (int i = 0; i < nTaskTotal; i++)
                {
                    CFRRecordTask taskLocal = (CFRRecordTask)m_TaskQueue[i];

                    if (taskLocal == null)
                    {
                        // unwanted - remember index for removal
                        tasksToPop.Push(i);
                    }
                    else if (string.Compare(taskLocal.DBSource, parameterOldDatabaseSource,
                        true, CultureInfo.CurrentCulture) == 0)
                    {
                        // copy the old record and switch-up the copy's db source and inst name,
                        // then add it beside the old one
                        CFRRecordTask task = taskLocal.Copy();
                        task.DBSource = parameterNewDatabaseSource;
                        task.InstanceName = parameterInstanceName;
                        task.TimestampTask();

                        // mark record as committed
                        task.HasCommitted = true;

                        // add new task now
                        m_TaskQueue.Add(task);
                    }
                }

                // remove any we identified:
                while (tasksToPop.Count > 0)
                {
                    int nTaskPop = tasksToPop.Pop();
                    m_TaskQueue.RemoveAt(nTaskPop);
                }
            }
            finally
            {
                // unlock thread
                if (isLocked)
                {
                    Monitor.Exit(lockObj);
                }
            }

            // we need to put an event 0 or "commit everything now" message in the blocking queue
            // even if no records were duplicated so that our new workbook is cleaned out...
            CommitChange pChange = new CommitChange(true, DBServiceTableType.eUnknownForMerge, 
                ref parameterInstanceName, String.Empty, String.Empty, parameterNewDatabaseSource);

            pChange.SetDBSource(ref parameterNewDatabaseSource);
            pChange.TimestampCommitChange();
            pChange.ExecuteCommittedNow();

            // Add Message to commit queue 
            AddToCommitChangeQueue(pChange);

            // Flag service manager worker thread
            SetServiceWorkEvent(WorkEvent.eServiceWorkEvent);
        }

        /// <summary>
        /// PUBLIC METHOD GetExistingQuanRecords
        /// This is a helper method designed to get Xcalibur_History_Log records 
        /// that have been previously put into the m_pServiceManager blocking queue 
        /// which is serviced by the main service manager thread.  The tasks are then saved 
        /// into the temporary recordset parameter which is passed into this method.
        /// </summary>
        /// <param name="fileName">Holds name of workbook that potentially contains uncommitted 
        /// task records.</param>
        /// <param name="parameterRecordSet">Server out files records in this recordset.</param>
        /// <param name="tableType">Table to select records from.</param>
        /// <returns>VB like status string, e.g. valid, string.Empty for database errors.</returns>
        public string GetExistingQuanRecords(string fileName, ref DataSet parameterRecordSet, DBServiceTableType tableType)
        {
            string statusStr = "";

            switch (tableType)
            {
                case DBServiceTableType.eHistoryTable:
                    {
                        statusStr = "select * from HistoryLogTable";
                        break;
                    }
                case DBServiceTableType.eEventTable:
                    {
                        statusStr = "select * from AuditLogTable";
                        break;
                    }
                case DBServiceTableType.eFT:
                    {
                        statusStr = "select * from FTTable";
                        break;
                    }
            }

            // now we create a database source for this particular file:
            CFRDBSource databaseSource = ServiceManagerClass.CreateAccessDBSource(ref fileName);
            return ExecuteQuerySQL(ref statusStr, ref parameterRecordSet, ref databaseSource);
        }

        /// <summary>
        /// PUBLIC METHOD CreateXcalLocalDBConnection
        /// Helper function to create Local database connection.
        /// </summary>
        /// <param name="con">Holds connection for access to unmounted local database.</param>
        /// <param name="parameterDatabaseFileName">Local database source, 
        /// full path an file name of local database.</param>
        /// <returns>VB like status string, e.g. valid, string.Empty.</returns>
        public string CreateXcalLocalDBConnection(ref OleDbConnection con, 
            ref string parameterDatabaseFileName)
        {
            string statusStr = string.Empty;
            con = null;

            // Open up Local MDB without mounting it.
            string connectionStr = "Provider=Microsoft.Jet.OLEDB.4.0;";
            OleDbConnectionStringBuilder accessConStrbuilder = 
                new OleDbConnectionStringBuilder(connectionStr);
            
            accessConStrbuilder.DataSource = parameterDatabaseFileName;
            accessConStrbuilder["Jet OLEDB:Database Password"] = csAccessPassword;

            string localConnectionStr = accessConStrbuilder.ConnectionString;

            if (!ConnectToXcalLocalDatabase(ref con, localConnectionStr))
            {
                statusStr = "Failed to connect to Daltelix database";
            }

            return statusStr;
        }

        /// <summary>
        /// PUBLIC METHOD FindOrCreateXcaliburWorkbookDB
        /// Server method - Makes sure database is present before actually writing to it.
        /// </summary>
        /// <param name="parameterDatabaseSource">Xcalibur.mdb workbook path and file name.</param>
        /// <param name="dwClientProcessId">Recorded processId to impersonate whilst file-finding algorithm completes.</param>
        /// <returns>KEY: 0-Found, 1-Not found but file was created from a template, 2-neither too unfortunately.</returns>
        public int FindOrCreateXcaliburWorkbookDB(ref string parameterDatabaseSource, long dwClientProcessId)
        {
            // copy client process id to protected member variable of this class
            ProcessID = Convert.ToInt32(dwClientProcessId);
            
            // create an impersonation object
            ImpersonateObject impersonate = new ImpersonateObject();

            // assume not impersonatd yet
            bool bImpersonated = false;
            try
            {
                if (dwClientProcessId > 0)
                {
                    bImpersonated = impersonate.StartImpersonate(Convert.ToInt32(dwClientProcessId));
                }

                // check for the target file
                if (File.Exists(parameterDatabaseSource))
                {
                    // is a local database
                    if (IsXcalLocalDatabase(ref parameterDatabaseSource))
                    {
                        // exists so return immediately
                        return 0;
                    }
                }
                else
                {
                    return CreateWorkBook(parameterDatabaseSource);
                }
            }
            catch (Exception ex)
            {
                // log to file - log unusual/exceptional condition
                WriteToFile(ex.StackTrace, this);
            }
            finally
            {
                if (bImpersonated)
                {
                    impersonate.RevertToSelf();
                }
            }
            
            // got through to end we didn't find or make it
            return 2;
        }

        /// <summary>
        /// PRIVATE METHOD CreateWorkBook
        /// Makes workbook using Platform path to find the template, used in the file 
        /// system.
        /// </summary>
        /// <param name="parameterDatabaseSource">Xcalibur.mdb path, full name, for creating a workbook.</param>
        /// <returns>Returns 1 if workbook can be created, 2 otherwise.</returns>
        private int CreateWorkBook(string parameterDatabaseSource)
        {
            // got through to end we didn't find or make it
            int nStatusFlagCreate = 2;

            // this is our path to the template:
            string connectionStr = m_PlatformPath + "\\Xcalibur Database Template.mdb";

            // Check if template exists
            if (File.Exists(connectionStr))
            {
                // use file system to make workbook copy - pretty simple.
                File.Copy(connectionStr, parameterDatabaseSource, true);

                // tell the object that we found it or created it
                nStatusFlagCreate = 1;
            }

            return nStatusFlagCreate;
        }

        /// <summary>
        /// PUBLIC METHOD IsXcalLocalDatabase
        /// This method is used to check all workbooks to determine whether they are 
        /// the kind that can be mounted as local databases before the MMF interface 
        /// cycle's through all the workbooks to start its binary reading......
        /// </summary>
        /// <param name="parameterDatabaseSource">*.mdb file != IXDX.MDB so we can 
        /// check to see if the XCAL_DB_VERSION table is in this file database.</param>
        /// <returns>true if the database has xcal_db_version in it.</returns>
        public bool IsXcalLocalDatabase(ref string parameterDatabaseSource)
        {
            OleDbConnection conLocal = null;
            string errorMsg = string.Empty;

            // create connection string
            string connectionStr = "Provider=Microsoft.Jet.OLEDB.4.0;";
            OleDbConnectionStringBuilder accessConStrbuilder = 
                new OleDbConnectionStringBuilder(connectionStr);
            accessConStrbuilder.DataSource = parameterDatabaseSource;
            accessConStrbuilder["Jet OLEDB:Database Password"] = csAccessPassword;

            // now update the connection string with other attributes
            // set the reason string to the ADO contructed database connection string
            errorMsg = accessConStrbuilder.ConnectionString;

            // PRIMARY RETURN VALUE
            bool bRet = false;

            // Open up Local MDB without mounting it.
            try
            {
                if (ConnectToXcalLocalDatabase(ref conLocal, errorMsg))
                {
                    // create an actual data set
                    DataSet dataSet = null;
                    CommonClass.CreateRecordSet(ref dataSet, 0);

                    // now query workbook to see if the tables are in 
                    DataTable tables = null;
                    tables = conLocal.GetSchema("Tables");
                    if (tables != null)
                    {
                        foreach (DataRow row in tables.Rows)
                        {
                            // see if this is it:
                            if (string.Compare(row["TABLE_NAME"].ToString(), "Xcalibur_DB_Version", 
                                true, CultureInfo.CurrentCulture) == 0)
                            {
                                // got the target, break and set falg accordingly
                                bRet = true;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteToFile("CServiceManager.IsXcalLocalDatabase() :: " + ex.Message, this);
                bRet = false;
                throw;
            }
            finally
            {
                // release open connection
                if ((conLocal != null) && (conLocal.State == ConnectionState.Open))
                {
                    conLocal.Close();
                    conLocal.Dispose();
                }
            }

            // return our result
            return bRet;
        }

        /// <summary>
        /// PUBLIC METHOD:
        /// This method can be used to test a database connection by returning 
        /// a string noting an error making the connection.
        /// Constructs database string, tries connection then closes upon successful connection.
        /// Note:  Service provider NEEDS a separate copy of this method 
        /// because the application CAN change the database configuration 
        /// on the fly while the Web-service is running.  This function depends 
        /// upon the latest configured user database source setting...
        /// </summary>
        /// <param name="databaseSource">Double pointer to 9 element 
        /// string: if this struct is valid all the members contain 
        /// data for a database source to connect to.</param>
        /// <returns>VB status string, string.Empty if OK.</returns>
        public string VerifyDatabaseIsValid(ref CFRDBSource databaseSource)
        {
            string outStr = string.Empty;

            if (databaseSource != null)
            {
                // configure connection string
                CFRDBSource csds = new CFRDBSource(); // Add ref for string obj.

                // need to figure out what DB config is being used at the moment
                if (!string.IsNullOrEmpty(databaseSource.DataSource))
                {
                    csds = databaseSource;
                }
                else
                {
                    csds = m_DBSource;
                }

                // initialize a working connection string to blank
                string connectionString = string.Empty;

                switch (csds.Provider)
                {
                    //---------=========== NO CONFIGURATION ===========---------
                    case DBProvider.eProviderNoConfigSet:
                        {
                            outStr = Properties.Resources.ErrmsgVerifyDbConfig;
                        }
                        break;

                    //---------=========== MICROSOFT ACCESS DATABASE CONFIGURATION ===========---------
                    case DBProvider.eProviderMicrosoftAccess:
                        {
                            OleDbConnectionStringBuilder accessConStrbuilder = 
                                new OleDbConnectionStringBuilder();
                            accessConStrbuilder.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;";
                            accessConStrbuilder.DataSource = csds.DataSource;
                            accessConStrbuilder["Jet OLEDB:Database Password"] = csds.Password;

                            connectionString = accessConStrbuilder.ConnectionString;
                        }
                        break;

                    //---------=========== ORACLE DATABASE CONFIGURATION ===========---------
                    // eProviderMicrosoftSqlServer
                    case DBProvider.eProviderOracleServer:
                    case DBProvider.eProviderMicrosoftSqlServer:
                        {
                            OleDbConnectionStringBuilder oracleConStrBuilder = 
                                new OleDbConnectionStringBuilder();
                            oracleConStrBuilder.ConnectionString = "Provider=" + OracleProvider;
                            oracleConStrBuilder.DataSource = csds.DataSource;
                            oracleConStrBuilder["UserName"] = csds.UserName;
                            oracleConStrBuilder["Password"] = csds.Password;
                            connectionString = oracleConStrBuilder.ConnectionString;
                        }
                        break;

                    //---------=========== UNKNOWN PROVIDER ===========---------
                    default:
                        {
                            outStr = Properties.Resources.ErrmsgVerifyDbProvider;
                        }
                        break;
                }

                // make sure the switch statement did not barf out
                if (string.IsNullOrEmpty(outStr))
                {
                    try
                    {
                        // enable to show-up connection in the service log window on the service start.
                        WriteToFile(csds.DataSource, null);

                        // now test to see if a database table exists if we can query the db and find a result
                        DataSet recordset = null;
                        CommonClass.CreateRecordSet(ref recordset, 0);
                        string testStr = "SELECT * FROM Xcalibur_DB_Version";
                        outStr = ExecuteQuerySQL(ref testStr, ref recordset, DatabaseType.eXcaliburHistoryDB, ref csds);

                        // this is the magic event that occurs when we fail to find the file audited table,
                        // which is the only way to know whether the database accessed is truly an 
                        // Xcalibur database.
                        if (string.Equals(outStr, "cannot find the input table") && 
                            string.Equals(outStr, "Xcalibur_DB_Version"))
                        {
                            outStr = csds.DataSource;
                            outStr += Properties.Resources.ErrMsgInvalidXcalDb;
                        }
                    }
                    catch (COMException comex)
                    {
                        // oracle provider not installed?
                        WriteToFile(comex.Message, this);
                        outStr = csds.DataSource;
                        outStr += Properties.Resources.ErrMsgInvalidXcalDb;
                        outStr += comex.Message;
                        throw;
                    }
                    catch (Exception ex)
                    {
                        // something unusual occured
                        WriteToFile(ex.StackTrace, this);
                        outStr = Properties.Resources.ErrmsgUnknown + csds.DataSource + 
                            Properties.Resources.ErrMsgInvalidXcalDb;
                        throw;
                    }
                }
            }

            return outStr;
        }

        /// <summary>
        /// METHOD DepRec - DEPRECATED :
        /// Remove ChgJournal reference from Service Manager's Array List.
        /// Insert shared access of CFRService_StopJournaling(char drive) instead..
        /// </summary>
        /// <param name="parameterChangeJournal">Change journal object.</param>
        public void RemoveChgJournalFromList(ChgJournal parameterChangeJournal)
        {
            if (parameterChangeJournal != null)
            {
                char logicalDrive = parameterChangeJournal.GetVolume;
                int index = m_cstrJournaledDriveLetters.IndexOf(logicalDrive);

                if (index >= 0)
                {
                    m_cstrJournaledDriveLetters = m_cstrJournaledDriveLetters.Substring(0, index) + 
                        m_cstrJournaledDriveLetters.Substring(index + 1);
                    index = 0;

                    for (; (index < m_ChgJournals.Count) && (m_ChgJournals[index].ToString() != 
                        parameterChangeJournal.ToString()); index++)
                    {
                    }

                    if (index < m_ChgJournals.Count)
                    {
                        m_ChgJournals.RemoveAt(index);
                    }
                }
            }
        }

        /// <summary>
        /// METHOD DepRec - DEPRECATED :
        /// This function is responsible for starting a file system monitor process to 
        /// be run on the server for the purpose of all file system related operations 
        /// other than those of the Daltelix Instrument Control Platform which will be 
        /// automatically intercepted anyways.  This function is not really used yet.
        /// </summary>
        /// <param name="chDrive">Holds the logical drive we are checking.</param>
        public void CheckIfNewJournalNeeded(char chDrive)
        {
            if (IsConfigured())
            {
                if (!(m_cstrJournaledDriveLetters.Contains(Convert.ToString(chDrive, 
                    Thread.CurrentThread.CurrentCulture))))
                {
                    // CFR Journal - create new instance
                    ChgJournal pChgJournal = new ChgJournal(chDrive);
                    if (pChgJournal != null)
                    {
                        // start journal and record result
                        bool bSuccessful = pChgJournal.Start();
                        if (bSuccessful)
                        {
                            m_ChgJournals.Add(pChgJournal);
                            m_cstrJournaledDriveLetters = m_cstrJournaledDriveLetters + chDrive;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// METHOD DepRec - DEPRECATED :
        /// Stop target process handling the change journal on the service.
        /// </summary>
        public void StopAllChangeJournalActivities()
        {
            for (int i = m_ChgJournals.Count, j = 0; j < i; j++)
            {
                ((ChgJournal)m_ChgJournals[j]).Stop();
            }
        }

        /// <summary>
        /// PUBLIC METHOD GetPathList
        /// This method selects distinct paths of interest to a client to 
        /// return into the uniquePathList variable passed in by reference.
        /// </summary>
        /// <param name="computerName">Holds System.Environment.MachineName 
        /// as obtained by the client requesting the opertion.</param>
        /// <param name="uniquePathList">Reference to a List object holding all the path 
        /// to be used to populate a control window.</param>
        /// <returns>Returns system count or negative -1 for error.</returns>
        public long GetPathList(string computerName, ref  List<string> uniquePathList)
        {
            try
            {
                // operation status string
                string statusStr = string.Empty;
                string queryStr = string.Empty;

                if (!ConnectionOk() || string.IsNullOrEmpty(computerName))
                {
                    return -1;
                }

                queryStr = "SELECT DISTINCT Path FROM Xcalibur_files INNER JOIN Computer_info ON " +
                    "Computer_info.computer_info_id = Xcalibur_files.computer_info_id WHERE " +
                    "Computer_info.computer_name = '" + CommonClass.GetLegalSqlString(computerName) + "'";

                DataSet recordset = new DataSet();
                statusStr = OpenDatabase(ref queryStr, ref recordset, ref m_pConnection, false);

                if (string.IsNullOrEmpty(statusStr))
                {
                    long theCount = recordset.Tables[0].Rows.Count;
                    for (int i = 0; i < theCount; i++)
                    {
                        uniquePathList.Add(recordset.Tables[0].Rows[i]["Path"].ToString());
                    }

                    return theCount;
                }
            }
            catch (Exception ex)
            {
                WriteToFile(ex.StackTrace, this);
            }

            return -1;
        }

        /// <summary>
        /// METHOD DepRec - DEPRECATED :
        /// This function is responsible for starting a file system monitor process to 
        /// be run on the server for the purpose of all file system related operations 
        /// other than those of the Daltelix Instrument Control Platform which will be 
        /// automatically intercepted anyways.  This function is not really used yet.
        /// </summary>
        public void StartChangeJournal()
        {
            // windows environment call
            string localMachineName = Environment.MachineName;

            List<string> savedPaths = new List<string>();

            // GET UNIQUE PATHS      
            long lResult = GetPathList(localMachineName, ref savedPaths);

            // Add platform location to target directory test list
            savedPaths.Add(CommonUtils.GetPlatformPath);

            // if no known paths do not gain paths
            if (lResult >= 0)
            {
                // Test the set of letters off all unique paths, startJournal if appropriate
                foreach (string path in savedPaths)
                {
                    if (!string.IsNullOrEmpty(path) && System.IO.Path.IsPathRooted(path))
                    {
                        // get path root
                        string thisPathRoot = System.IO.Path.GetPathRoot(path);

                        // grab the drive only
                        if (thisPathRoot.Split(':')[0].Length == 1)
                        {
                            char volume = Convert.ToChar(thisPathRoot.Split(':')[0]);
                            CheckIfNewJournalNeeded(volume);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// METHOD AddJournalFileTrackingRecord
        /// This function enqueues the pending file tracking records generated by the bad inst
        /// mode (running in file check and sync algo) operation mode.
        /// </summary>
        /// <param name="parameterFileTracking">Contains all necessary changes to a file in file tracking call.</param>
        /// <param name="parameterJournalServiceName">Journaling service name.</param>
        public void AddJournalFileTrackingRecord(DBFileTrackingRecord parameterFileTracking, 
            string parameterJournalServiceName)
        {
            string strSql = string.Empty;

            // Create a task container to gather the file tracking records
            CFRRecordTask task = new CFRRecordTask(DBServiceTableType.eFT, 
                1, ref parameterJournalServiceName, strSql);

            // Create an empty file tracking collection object inside the task container object
            DBFileTrackingCollection ftCollection = task.GetFileTrackingCollection;

            // Add the file tracker record into the FT container
            ftCollection.Add(parameterFileTracking);

            // Load the file tracking recordset into the task itself.
            task.FileTrackingCollection = ftCollection;
            task.TimestampTask();

            // Add the task to the queue
            AddToTaskQueue(task);

            // Commit Task
            CommitChange commitTask = new CommitChange(true, DBServiceTableType.eFT, 
                ref parameterJournalServiceName, "", "", "");
            commitTask.TimestampCommitChange();

            // Add the change to the queue
            AddToCommitChangeQueue(commitTask);

            // Flag the service manager to run the WORK event.
            SetServiceWorkEvent(WorkEvent.eServiceWorkEvent);
        }
    }
}
