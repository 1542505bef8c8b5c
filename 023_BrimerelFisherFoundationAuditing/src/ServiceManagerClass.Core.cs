using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using Microsoft.Win32;
using OleDbStandIn;
using BrimerelFisher.Foundation.Auditing.CFRDBResources;
using BrimerelFisher.Foundation.Auditing.IPCRemotableObjects;
using BrimerelFisher.Foundation.Auditing.IPCRemotableObjects.Enums;
using BrimerelFisher.Foundation.Auditing.ThreadMessageLoop;

namespace BrimerelFisher.Foundation.Auditing.RemoteObjectLayer
{
    /// <summary>
    /// The service object: the one instance that the service serves at
    /// ipc://ServiceManager/Instance.rem. It holds the sessions' queued record tasks until they are
    /// committed (written to the configured database, or to the backup database while that is
    /// out of reach) or discarded, and answers the sessions' queries.
    /// </summary>
    public partial class ServiceManagerClass
    {
        private const string csAccessPassword = "";
        private const string sNextVal = "NEXTVAL";
        private const string sHistoryID_Oracle = "history_log_seq.NEXTVAL";
        private const string sEventID_Oracle = "event_log_seq.NEXTVAL";
        private const string sFileTrackingID_Oracle = "file_tracking_log_seq.NEXTVAL";
        private const string sComputerID_Oracle = "computer_info_seq.NEXTVAL";
        private const string sUserID_Oracle = "user_info_seq.NEXTVAL";
        private const string sAppID_Oracle = "application_type_seq.NEXTVAL";
        private const string sDatasetID_Oracle = "dataset_identifier_seq.NEXTVAL";
        private const string sXcaliburFilesID_Oracle = "xcalibur_files_seq.NEXTVAL";
        private const string sInstInfoID_Oracle = "inst_info_seq.NEXTVAL";
        private const string sServiceAssumedConnection = "Database service connected to the database";
        private const string m_cstrIsXcaliburFileQuery = "SELECT file_id FROM Xcalibur_files WHERE {0} = '{1}' AND {2} = '{3}' AND computer_info_id = {4}";
        private const string JetProvider = "Provider=Microsoft.Jet.OLEDB.4.0;";
        private const string SettingsFile = "CFR_Database.settings";

        private static ServiceManagerClass instance;

        private readonly object lockObj = new object();
        private readonly object m_InterfaceObjCritSection = new object();
        private readonly object m_ProcessTokenCritSection = new object();
        private ArrayList m_TaskQueue = new ArrayList();
        private ArrayList m_arrInterfaces = new ArrayList();
        private ArrayList m_ProcessTokenQueue = new ArrayList();
        private readonly ArrayList m_ChgJournals = new ArrayList();
        private Queue m_CommitChangeQueue = new Queue();
        private readonly Dictionary<CommitChange, List<CFRRecordTask>> m_ChangeTasks = new Dictionary<CommitChange, List<CFRRecordTask>>();
        private readonly List<string> lstMsg = new List<string>();
        private readonly AutoResetEvent m_WorkEvent = new AutoResetEvent(false);
        private string m_cstrJournaledDriveLetters = string.Empty;
        private OleDbConnection m_pConnection;
        private OleDbConnection m_pBackupConnection;
        private DataSet m_pRecordSet1;
        private string m_sConnectionStr = string.Empty;
        private string m_sBackupConnectionStr = string.Empty;
        private string m_sMessage = string.Empty;
        private string m_sLatestError = string.Empty;
        private bool m_bGlobalDB = true;
        private bool m_bRegInfoOk;
        private bool m_bBackupItems;
        private bool m_bConnectionOk;
        private bool m_bBackupConnectionOk;
        private volatile bool m_bStopped;
        private CFRDBSource m_DBSource = new CFRDBSource();
        private readonly string m_PlatformPath = CommonUtils.GetPlatformPath.TrimEnd('/', '\\');
        private Thread m_DatabaseThread;

        public ServiceManagerClass()
        {
            instance = instance ?? this;
            OracleProvider = string.Empty;
            ReadConfiguration();
        }

        /// <summary>
        /// The served instance.
        /// </summary>
        public static ServiceManagerClass GetInstance
        {
            get { return instance ?? new ServiceManagerClass(); }
        }

        /// <summary>
        /// The served object lives as long as the service.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        #region Configuration

        /// <summary>
        /// Reads the database configuration from HKLM\Software\Daltelix\Xcalibur\CFR_Database,
        /// seeding the key from CFR_Database.settings (Name=Value lines beside the programs)
        /// when it is absent. A relative file name is taken from the programs' folder.
        /// </summary>
        private void ReadConfiguration()
        {
            RegistryKey key = Registry.LocalMachine.OpenSubKey(CFRDBDeclarations.RegistryKeyPath);
            string settings = Path.Combine(m_PlatformPath, SettingsFile);
            if (key == null && File.Exists(settings))
            {
                using (RegistryKey seeded = Registry.LocalMachine.CreateSubKey(CFRDBDeclarations.RegistryKeyPath))
                {
                    foreach (string line in File.ReadAllLines(settings))
                    {
                        int equals = line.IndexOf('=');
                        if (equals > 0 && !line.TrimStart().StartsWith(";", StringComparison.Ordinal))
                        {
                            seeded.SetValue(line.Substring(0, equals).Trim(), line.Substring(equals + 1).Trim());
                        }
                    }
                }
                key = Registry.LocalMachine.OpenSubKey(CFRDBDeclarations.RegistryKeyPath);
            }
            if (key == null)
            {
                return;
            }
            using (key)
            {
                DBProvider provider;
                m_DBSource.Provider = Enum.TryParse(Convert.ToString(key.GetValue("Provider")), true, out provider) ? provider : DBProvider.DatabaseNone;
                m_DBSource.DataSource = LocalFile(Convert.ToString(key.GetValue("DataSource")), m_DBSource.Provider);
                m_DBSource.UserName = Convert.ToString(key.GetValue("UserName"));
                m_DBSource.Password = Convert.ToString(key.GetValue("Password"));
                OracleProvider = Convert.ToString(key.GetValue("OracleProvider"));
                string backup = LocalFile(Convert.ToString(key.GetValue("BackupDataSource")), DBProvider.MicrosoftJetOleDbProvider);
                m_sBackupConnectionStr = AccessConnectionString(backup, csAccessPassword);
            }
            if (IsAccessDB())
            {
                m_sConnectionStr = AccessConnectionString(m_DBSource.DataSource, m_DBSource.Password);
            }
            else if (IsConfigured())
            {
                var builder = new OleDbConnectionStringBuilder("Provider=" + OracleProvider) { DataSource = m_DBSource.DataSource };
                builder["User Id"] = m_DBSource.UserName;
                builder["Password"] = m_DBSource.Password;
                m_sConnectionStr = builder.ConnectionString;
            }
        }

        private string LocalFile(string name, DBProvider provider)
        {
            return string.IsNullOrEmpty(name) || provider != DBProvider.MicrosoftJetOleDbProvider || Path.IsPathRooted(name) ? name : Path.Combine(m_PlatformPath, name);
        }

        private static string AccessConnectionString(string file, string password)
        {
            var builder = new OleDbConnectionStringBuilder(JetProvider) { DataSource = file };
            builder["Jet OLEDB:Database Password"] = password;
            return builder.ConnectionString;
        }

        public bool IsConfigured()
        {
            return m_DBSource.Provider != DBProvider.DatabaseNone && !m_DBSource.IsEmptySource();
        }

        public bool IsAccessDB()
        {
            return m_DBSource.Provider == DBProvider.MicrosoftJetOleDbProvider;
        }

        public bool IsOracleDB()
        {
            return m_DBSource.Provider == DBProvider.OracleOleDbProvider || m_DBSource.Provider == DBProvider.MicrosoftOracleOleDbProvider;
        }

        public CFRDBSource DatabaseSource
        {
            get { return m_DBSource; }
            set { m_DBSource = value; }
        }

        public CFRDBSource GetDBSource { get { return m_DBSource; } }
        public DBProvider GetDBProvider { get { return m_DBSource.Provider; } }
        public OleDbConnection GetGlobalDBConnection { get { return m_pConnection; } }
        public OleDbConnection BackupConnection { get { return m_pBackupConnection; } }
        public string OracleProvider { get; set; }
        public string Owner { get; set; }
        public int ProcessID { get; set; }
        public MessageLoop MsgLoop { get; set; }
        private string UserName { get; set; }
        private bool DBConnected { get; set; }

        public string LatestError
        {
            get { return m_sLatestError; }
            set { m_sLatestError = value; }
        }

        public void SetUserName(string parameterUserName)
        {
            UserName = parameterUserName;
        }

        public void ConnectionOk(bool ok)
        {
            m_bConnectionOk = ok;
            DBConnected = ok;
        }

        public bool ConnectionOk()
        {
            return m_bConnectionOk;
        }

        private void BackupConnectionOK(bool ok)
        {
            m_bBackupConnectionOk = ok;
        }

        public bool BackupConnectionOk()
        {
            return m_bBackupConnectionOk;
        }

        #endregion

        #region Service thread

        public void ExecuteMessageLoop()
        {
            MsgLoop = new MessageLoop(this);
            MsgLoop.Start();
        }

        public void ThreadStartedProc(object sender, MessagePacket msg)
        {
            WriteToFile("Message loop started", this);
        }

        public void ThreadMessageProc(object sender, MessagePacket msg)
        {
            HandleReceivedMessages(msg);
        }

        public void ThreadClosingProc(object sender, MessagePacket msg)
        {
            WriteToFile("Message loop closed", this);
        }

        /// <summary>
        /// Starts the database thread.
        /// </summary>
        public void StartRun()
        {
            m_bStopped = false;
            m_DatabaseThread = new Thread(DatabaseThreadProc) { IsBackground = true, Name = "DatabaseThread" };
            m_DatabaseThread.Start();
        }

        /// <summary>
        /// Connects the configured and the backup databases (the configured Access file made from
        /// the template when absent), replays what was backed up while the database was out of
        /// reach, then carries out the queued commit and discard requests until the service stops.
        /// </summary>
        public void DatabaseThreadProc()
        {
            string owner = Owner ?? string.Empty;
            WriteServiceLog(ServiceEvent.ServiceStart, ref owner, DBServiceTableType.NoType, 0);
            CreateRecordSet();
            ConnectToBackupDatabase();
            // Opening the template makes the stand-in build it from its script: databases and
            // workbooks are copies of it.
            string template = m_PlatformPath + "\\Xcalibur Database Template.mdb";
            IsXcalLocalDatabase(ref template);
            while (!m_bStopped)
            {
                if (!ConnectionOk() && IsConfigured())
                {
                    if (IsAccessDB() && !File.Exists(m_DBSource.DataSource))
                    {
                        try
                        {
                            CreateWorkBook(m_DBSource.DataSource);
                        }
                        catch (IOException e)
                        {
                            // The database's folder is out of reach: records go to the backup until it is back.
                            WriteToFile(e.Message, this);
                        }
                    }
                    if (ConnectToDatabase() && BackupConnectionOk())
                    {
                        RecallBackupTask();
                    }
                    if (ConnectionOk() && MsgLoop != null)
                    {
                        // Journal the drives of the tracked files.
                        MsgLoop.PostMessage(new MessagePacket(16896u.ToString(CultureInfo.CurrentCulture), 0, 0));
                    }
                    else if (!ConnectionOk())
                    {
                        WriteServiceLog(ServiceEvent.DatabaseOpenFail, ref owner, DBServiceTableType.NoType, 0);
                    }
                }
                CommitChange change = null;
                while (!m_bStopped && CommitChangeQueuePopFront(ref change))
                {
                    if (!change.IsCommitted())
                    {
                        AbortUncommittedTask(ref change);
                    }
                    else if (change.IsExecuteRemoveTokenOnly())
                    {
                        RemoveClientToken();
                    }
                    else
                    {
                        ProcessCommitTask(ref change);
                    }
                }
                m_WorkEvent.WaitOne(ConnectionOk() ? 1000 : 5000);
            }
        }

        public void StopServiceThread()
        {
            m_bStopped = true;
            m_WorkEvent.Set();
            if (m_DatabaseThread != null && m_DatabaseThread != Thread.CurrentThread)
            {
                m_DatabaseThread.Join(30000);
            }
            if (MsgLoop != null)
            {
                MsgLoop.Close();
            }
            StopAllChangeJournalActivities();
            string owner = Owner ?? string.Empty;
            WriteServiceLog(ServiceEvent.ServiceStop, ref owner, DBServiceTableType.NoType, 0);
            Dispose();
        }

        public bool ServiceStopped()
        {
            return m_bStopped;
        }

        public void Dispose()
        {
            foreach (OleDbConnection connection in new[] { m_pConnection, m_pBackupConnection })
            {
                if (connection != null)
                {
                    connection.Dispose();
                }
            }
            m_pConnection = null;
            m_pBackupConnection = null;
            ConnectionOk(false);
            BackupConnectionOK(false);
        }

        #endregion

        #region Queues

        public ArrayList AuditTaskQueue { get { return m_TaskQueue; } }
        public ArrayList ArrayInterfaces { get { return m_arrInterfaces; } }
        public ArrayList ProcessTokenQueue { get { return m_ProcessTokenQueue; } }

        public Queue CommitChangeQueue
        {
            get { return m_CommitChangeQueue; }
            set { m_CommitChangeQueue = value; }
        }

        private int GetNumberOfTaskQueued
        {
            get { lock (lockObj) { return m_TaskQueue.Count; } }
        }

        public void AddValueToArrayInterfaces(object obj)
        {
            lock (m_InterfaceObjCritSection)
            {
                m_arrInterfaces.Add(obj);
            }
        }

        public void AddValueToProcessTokenQueue(object obj)
        {
            lock (m_ProcessTokenCritSection)
            {
                m_ProcessTokenQueue.Add(obj);
            }
        }

        public void SetArrayInterfaces(ArrayList item)
        {
            lock (m_InterfaceObjCritSection)
            {
                m_arrInterfaces = item;
            }
        }

        public void SetProcessTokenQueue(ArrayList item)
        {
            lock (m_ProcessTokenCritSection)
            {
                m_ProcessTokenQueue = item;
            }
        }

        /// <summary>
        /// Queues a commit or discard request and wakes the database thread. The request covers
        /// the tasks queued before it: they leave the task queue now, so records that the session
        /// adds while the request waits are left for its next commit or discard.
        /// </summary>
        public void AddToCommitChangeQueue(CommitChange changes)
        {
            List<CFRRecordTask> tasks = changes.IsExecuteRemoveTokenOnly() ? new List<CFRRecordTask>() : TakeTasks(changes);
            lock (m_CommitChangeQueue.SyncRoot)
            {
                m_ChangeTasks[changes] = tasks;
                m_CommitChangeQueue.Enqueue(changes);
            }
            m_WorkEvent.Set();
        }

        private List<CFRRecordTask> TasksOf(CommitChange change)
        {
            lock (m_CommitChangeQueue.SyncRoot)
            {
                List<CFRRecordTask> tasks;
                if (m_ChangeTasks.TryGetValue(change, out tasks) && m_ChangeTasks.Remove(change))
                {
                    return tasks;
                }
            }
            return TakeTasks(change);
        }

        public bool CommitChangeQueuePopFront(ref CommitChange commitChange)
        {
            lock (m_CommitChangeQueue.SyncRoot)
            {
                if (m_CommitChangeQueue.Count == 0)
                {
                    return false;
                }
                commitChange = (CommitChange)m_CommitChangeQueue.Dequeue();
                return true;
            }
        }

        /// <summary>
        /// Takes out of the task queue the tasks that a commit or discard request names: those of
        /// its session and table (any table for eUnknownForMerge), and only the ones already
        /// marked committed when the request says so or names no table.
        /// </summary>
        private List<CFRRecordTask> TakeTasks(CommitChange change)
        {
            var tasks = new List<CFRRecordTask>();
            bool committedOnly = change.IsExecuteHasCommittedOnly() || change.RecordType == DBServiceTableType.eUnknownForMerge;
            lock (lockObj)
            {
                for (int i = 0; i < m_TaskQueue.Count; i++)
                {
                    var task = (CFRRecordTask)m_TaskQueue[i];
                    if (task != null && task.InstanceName == change.InstanceName
                        && (change.RecordType == DBServiceTableType.eUnknownForMerge || task.RecordType == change.RecordType)
                        && (!committedOnly || task.HasCommitted))
                    {
                        tasks.Add(task);
                        m_TaskQueue.RemoveAt(i--);
                    }
                }
            }
            return tasks;
        }

        /// <summary>
        /// Writes the session's tasks that the request commits: to the configured database while
        /// it is connected, else to the backup database to be replayed later. A write that fails
        /// because the connected database went out of reach (its life check fails too) takes the
        /// connection down and goes to the backup.
        /// </summary>
        public void ProcessCommitTask(ref CommitChange parameterCommitChange)
        {
            string instanceName = parameterCommitChange.InstanceName;
            string lifeTest = "SELECT DISTINCT 1 FROM Application_type";
            DataSet lifeTestRecords = null;
            foreach (CFRRecordTask task in TasksOf(parameterCommitChange))
            {
                CFRRecordTask current = task;
                if (!string.IsNullOrEmpty(parameterCommitChange.FileName))
                {
                    current.FileName = parameterCommitChange.FileName;
                    current.FilePath = parameterCommitChange.FilePath;
                }
                string message = ConnectionOk() || current.DBSource.Length > 0 ? WritingTask(ref current) : BackupTask(ref current);
                if (!string.IsNullOrEmpty(message) && ConnectionOk() && current.DBSource.Length == 0 && !string.IsNullOrEmpty(OpenDatabaseForBatchUpdate(ref lifeTest, ref lifeTestRecords, ref m_pConnection)))
                {
                    ConnectionOk(false);
                    message = BackupTask(ref current);
                }
                long count = current.GetHistoryRecordsSize + current.GetNumberOfEventRecords + current.GetFileTrackingRecordsSize + current.GetNumberOfInstErrorRecords;
                WriteServiceLog(string.IsNullOrEmpty(message) ? ServiceEvent.UpdateSuccess : ServiceEvent.UpdateFail, ref instanceName, current.RecordType, count);
            }
        }

        /// <summary>
        /// Drops the session's uncommitted tasks of the request's table.
        /// </summary>
        public void AbortUncommittedTask(ref CommitChange parameterCommitChange)
        {
            string instanceName = parameterCommitChange.InstanceName;
            foreach (CFRRecordTask task in TasksOf(parameterCommitChange))
            {
                WriteServiceLog(ServiceEvent.RecordsAbort, ref instanceName, task.RecordType,
                    task.GetHistoryRecordsSize + task.GetNumberOfEventRecords + task.GetFileTrackingRecordsSize + task.GetNumberOfInstErrorRecords);
            }
        }

        #endregion

        #region Writing

        /// <summary>
        /// Writes a task's history records to History_log, each tagged with the file the session
        /// committed them for.
        /// </summary>
        private string CommitHistoryRecords(CFRRecordTask parameterRecordTask, string dbsource)
        {
            string sSQL = "SELECT * FROM History_log WHERE 1 = 0";
            string sMessage;
            OleDbConnection pConnection = null;
            DataSet pRecordSet = new DataSet();
            try
            {
                if (string.IsNullOrEmpty(parameterRecordTask.DBSource))
                {
                    sMessage = OpenDatabaseForBatchUpdate(ref sSQL, ref pRecordSet, ref m_pConnection);
                }
                else
                {
                    sMessage = CreateXcalLocalDBConnection(ref pConnection, ref dbsource);
                    if (string.IsNullOrEmpty(sMessage))
                    {
                        sMessage = OpenDatabaseForBatchUpdate(ref sSQL, ref pRecordSet, ref pConnection);
                    }
                }
                if (string.IsNullOrEmpty(sMessage))
                {
                    foreach (DBHistoryRecord record in parameterRecordTask.GetHistoryRecords)
                    {
                        if (!string.IsNullOrEmpty(parameterRecordTask.FileName))
                        {
                            record.FileName = parameterRecordTask.FileName;
                            record.FilePath = parameterRecordTask.FilePath;
                        }
                        AddNewRecord(ref pRecordSet, "History_log");
                        sMessage = m_bGlobalDB ? AddHistoryRecord(ref pRecordSet, record, ref m_pConnection) : AddHistoryRecord(ref pRecordSet, record, ref pConnection);
                    }
                    if (string.IsNullOrEmpty(sMessage))
                    {
                        sMessage = UpdateDatabaseBatch(ref pRecordSet, sSQL, pConnection ?? m_pConnection);
                    }
                    WriteToFile(string.IsNullOrEmpty(sMessage) ? "Updating HistoryCollection success" : "Updating HistoryCollection failed", null);
                }
            }
            finally
            {
                if (pConnection != null)
                {
                    pConnection.Dispose();
                }
            }
            return sMessage;
        }

        #endregion

        #region File records

        /// <summary>
        /// The latest tracking records of a file, newest first.
        /// </summary>
        public string GetDBLatestFileRecord(ref string parameterFilePath, ref string parameterFileName, ref DBFileTrackingCollection fileTrackRecordArray, long parameterNumberOfRecordsRequested)
        {
            string sql = "SELECT TOP " + Math.Max(1, parameterNumberOfRecordsRequested) + " date_time, computer_name, user_name, full_name, application_name, dataset_name, "
                + "file_name, path, crc, file_status, File_tracking_log.comments, instance_name, file_ref_number FROM "
                + "File_tracking_log, Xcalibur_files, Computer_info, User_info, Application_type, Dataset_identifier WHERE "
                + "File_tracking_log.file_id = Xcalibur_files.file_id AND File_tracking_log.computer_info_id = Computer_info.computer_info_id "
                + "AND File_tracking_log.user_info_id = User_info.user_info_id AND File_tracking_log.application_type_id = Application_type.application_type_id "
                + "AND File_tracking_log.dataset_identifier_id = Dataset_identifier.dataset_identifier_id AND file_name = ? AND path = ? "
                + "ORDER BY File_tracking_log.file_tracking_log_id DESC";
            DataTable table;
            string error = Select(sql, out table, parameterFileName, parameterFilePath);
            foreach (DataRow row in table.Rows)
            {
                var record = new DBFileTrackingRecord
                {
                    DateTime = Convert.ToDateTime(row["date_time"], CultureInfo.CurrentCulture),
                    ComputerName = CommonClass.GetStringFromVariant(row["computer_name"]),
                    UserName = CommonClass.GetStringFromVariant(row["user_name"]),
                    UserFullName = CommonClass.GetStringFromVariant(row["full_name"]),
                    ApplicationName = CommonClass.GetStringFromVariant(row["application_name"]),
                    DataSetName = CommonClass.GetStringFromVariant(row["dataset_name"]),
                    FileName = CommonClass.GetStringFromVariant(row["file_name"]),
                    FilePath = CommonClass.GetStringFromVariant(row["path"]),
                    CRC = Convert.ToInt64(row["crc"], CultureInfo.CurrentCulture),
                    FileStatusLong = Convert.ToInt64(row["file_status"], CultureInfo.CurrentCulture),
                    Comments = CommonClass.GetStringFromVariant(row["comments"]),
                    InstanceName = CommonClass.GetStringFromVariant(row["instance_name"]),
                    FileRefNumber = CommonClass.GetStringFromVariant(row["file_ref_number"]),
                };
                record.FileStatus = DBFileTrackingRecord.LookupFileStatusAction(record.FileStatusLong);
                fileTrackRecordArray.Add(record);
            }
            return error;
        }

        /// <summary>
        /// Looks a file up by its reference number on a computer, giving back its name, folder
        /// and id.
        /// </summary>
        public string IsXcaliburFile(ref long fileReferenceNumber, long computerId, ref string fileName, ref string filePath, ref long fileId)
        {
            DataTable table;
            string error = Select("SELECT file_id, file_name, path FROM Xcalibur_files WHERE file_ref_number = ? AND computer_info_id = ?", out table,
                fileReferenceNumber.ToString(CultureInfo.InvariantCulture), computerId);
            if (table.Rows.Count > 0)
            {
                fileId = Convert.ToInt64(table.Rows[0]["file_id"], CultureInfo.CurrentCulture);
                fileName = CommonClass.GetStringFromVariant(table.Rows[0]["file_name"]);
                filePath = CommonClass.GetStringFromVariant(table.Rows[0]["path"]);
            }
            return error;
        }

        /// <summary>
        /// A folder was renamed, moved or deleted: the files known below it get the new folder
        /// (unless deleted), and a tracking record for each is returned.
        /// </summary>
        public string UpdateDirectoryChanges(bool deleted, ref string oldFolderParent, ref string oldFolderName, ref string newFolderParent, ref string newFolderName, ref DBFileTrackingCollection fileTrackRecordArray)
        {
            string oldFolder = CFRDBServiceResources.InsureBackslash(CFRDBServiceResources.InsureBackslash(oldFolderParent) + oldFolderName);
            string newFolder = CFRDBServiceResources.InsureBackslash(CFRDBServiceResources.InsureBackslash(newFolderParent) + newFolderName);
            DataTable table;
            string error = Select("SELECT file_id, file_name, path FROM Xcalibur_files WHERE path LIKE ?", out table, oldFolder + "%");
            foreach (DataRow row in table.Rows)
            {
                string path = CommonClass.GetStringFromVariant(row["path"]);
                string movedTo = deleted ? path : newFolder + path.Substring(oldFolder.Length);
                if (!deleted)
                {
                    error += Execute("UPDATE Xcalibur_files SET path = ? WHERE file_id = ?", movedTo, row["file_id"]);
                }
                fileTrackRecordArray.Add(new DBFileTrackingRecord
                {
                    FileName = CommonClass.GetStringFromVariant(row["file_name"]),
                    FilePath = movedTo,
                    DateTime = DateTime.Now,
                    FileStatusLong = (long)(deleted ? XcaliburFileStatus.FlagFileDeleted : XcaliburFileStatus.FlagDirRenamed),
                });
            }
            return error;
        }

        /// <summary>
        /// A tracked file was moved: its Xcalibur_files row gets the destination folder.
        /// </summary>
        public void UpdateFileStatusforFileTrackingTable(string SourceFilePath, string SourceFileName, string DestinationFullPath)
        {
            WriteToFile(Execute("UPDATE Xcalibur_files SET path = ? WHERE path = ? AND file_name = ?",
                CFRDBServiceResources.InsureBackslash(Path.GetDirectoryName(DestinationFullPath)), CFRDBServiceResources.InsureBackslash(SourceFilePath), SourceFileName), this);
        }

        private string Select(string sql, out DataTable table, params object[] values)
        {
            table = new DataTable { Locale = Thread.CurrentThread.CurrentCulture };
            lock (lockObj)
            {
                try
                {
                    using (var adapter = new OleDbDataAdapter(sql, m_pConnection))
                    {
                        foreach (object value in values)
                        {
                            adapter.SelectCommand.Parameters.AddWithValue("?", value);
                        }
                        adapter.Fill(table);
                    }
                    return string.Empty;
                }
                catch (OleDbException e)
                {
                    WriteToFile(e.Message, this);
                    return e.Message;
                }
            }
        }

        private string Execute(string sql, params object[] values)
        {
            lock (lockObj)
            {
                try
                {
                    using (var command = new OleDbCommand(sql, m_pConnection))
                    {
                        foreach (object value in values)
                        {
                            command.Parameters.AddWithValue("?", value);
                        }
                        command.ExecuteNonQuery();
                    }
                    return string.Empty;
                }
                catch (OleDbException e)
                {
                    return e.Message;
                }
            }
        }

        #endregion

        #region Log

        public void WriteToFile(string parameterMessage, object underscoreThis)
        {
            CommonUtils.WriteToLogFile(underscoreThis == null ? "ServiceManager" : underscoreThis.GetType().Name, parameterMessage);
        }

        private void WriteToFile(string parameterMessage)
        {
            WriteToFile(parameterMessage, null);
        }

        public void LogMessage(string msg, object underscoreThis)
        {
            WriteToFile(msg, underscoreThis);
        }

        /// <summary>
        /// Calls the named protected methods with the given arguments (a test hook).
        /// </summary>
        public void TestProtectedMethods(Hashtable ht)
        {
            foreach (DictionaryEntry entry in ht)
            {
                GetType().GetMethod((string)entry.Key, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, (object[])entry.Value);
            }
        }

        #endregion
    }
}
