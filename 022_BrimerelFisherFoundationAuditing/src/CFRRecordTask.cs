using System;
using System.IO;
using BrimerelFisher.Foundation.Auditing.CFRDBResources;

namespace BrimerelFisher.Foundation.Auditing.IPCRemotableObjects
{
    /// <summary>
    /// A batch of audit records of one table that a client session hands to the service. The
    /// service holds it in its task queue until the session commits (writes it) or discards it.
    /// </summary>
    [Serializable]
    public class CFRRecordTask
    {
        private DBHistoryCollection m_History = new DBHistoryCollection();
        private DBEventCollection m_Events = new DBEventCollection();
        private DBFileTrackingCollection m_FileTracking = new DBFileTrackingCollection();
        private DBInstErrorCollection m_InstErrors = new DBInstErrorCollection();
        private CFRRecordTask m_Lcquan, m_Method, m_StartupMethod, m_ShutdownMethod;

        public CFRRecordTask(Enums.DBServiceTableType recordType, int numberOfRecords, ref string instanceName, string dbSource)
        {
            RecordType = recordType;
            InstanceName = instanceName;
            DBSource = dbSource ?? string.Empty;
            Sql = string.Empty;
            TaskId = string.Empty;
            TimestampTask();
        }

        public Enums.DBServiceTableType RecordType { get; set; }
        public string InstanceName { get; set; }
        public string DBSource { get; set; }
        public Enums.DatabaseOperation DBOperation { get; set; }
        public string Sql { get; set; }
        public string TaskId { get; set; }
        public Enums.TaskStatus TaskIdStatus { get; set; }
        public bool HasCommitted { get; set; }
        public DateTime Timestamp { get; private set; }

        /// <summary>
        /// The file the records belong to, set when the session commits them.
        /// </summary>
        public string FileName { get; set; }
        public string FilePath { get; set; }

        public void TimestampTask()
        {
            Timestamp = DateTime.Now;
        }

        /// <summary>
        /// A new task with this one's settings, sharing its record collections.
        /// </summary>
        public CFRRecordTask Copy()
        {
            return (CFRRecordTask)MemberwiseClone();
        }

        public DBHistoryCollection HistoryCollection { get { return m_History; } set { m_History = value; } }
        public DBHistoryCollection GetHistoryRecords { get { return m_History; } }
        public DBHistoryCollection GetHistoryCollection { get { return m_History; } }
        public long GetHistoryRecordsSize { get { return m_History.Count; } }

        public DBEventCollection EventCollection { get { return m_Events; } set { m_Events = value; } }
        public DBEventCollection GetEventRecords { get { return m_Events; } }
        public DBEventCollection GetEventCollection { get { return m_Events; } }
        public long GetNumberOfEventRecords { get { return m_Events.Count; } }

        public DBFileTrackingCollection FileTrackingCollection { get { return m_FileTracking; } set { m_FileTracking = value; } }
        public DBFileTrackingCollection GetFileTrackingRecords { get { return m_FileTracking; } }
        public DBFileTrackingCollection GetFileTrackingCollection { get { return m_FileTracking; } }
        public long GetFileTrackingRecordsSize { get { return m_FileTracking.Count; } }

        public DBInstErrorCollection InstErrorCollection { get { return m_InstErrors; } set { m_InstErrors = value; } }
        public DBInstErrorCollection GetInstErrors { get { return m_InstErrors; } }
        public long GetNumberOfInstErrorRecords { get { return m_InstErrors.Count; } }

        /// <summary>
        /// The file name and folder of the first history record.
        /// </summary>
        public string GetHistoryRecordFileName { get { return m_History.Count > 0 ? m_History[0].FileName : string.Empty; } }
        public string GetHistoryRecordFilePathName { get { return m_History.Count > 0 ? m_History[0].FilePath : string.Empty; } }

        /// <summary>
        /// Splits the history records into one task per converted file type (by the file name's
        /// ending: .lqn, _Startup.meth, _Shutdown.meth, .meth).
        /// </summary>
        public void SortHistoryRecordsByFileType(int lcquanCount, int methodCount, int startupCount, int shutdownCount, ref string instanceName, ref string dbSource)
        {
            foreach (DBHistoryRecord record in m_History)
            {
                string name = record.FileName ?? string.Empty;
                if (name.EndsWith(".lqn", StringComparison.OrdinalIgnoreCase))
                {
                    Add(ref m_Lcquan, record, ref instanceName, ref dbSource);
                }
                else if (name.EndsWith("_Startup.meth", StringComparison.OrdinalIgnoreCase))
                {
                    Add(ref m_StartupMethod, record, ref instanceName, ref dbSource);
                }
                else if (name.EndsWith("_Shutdown.meth", StringComparison.OrdinalIgnoreCase))
                {
                    Add(ref m_ShutdownMethod, record, ref instanceName, ref dbSource);
                }
                else if (name.EndsWith(".meth", StringComparison.OrdinalIgnoreCase))
                {
                    Add(ref m_Method, record, ref instanceName, ref dbSource);
                }
            }
        }

        private static void Add(ref CFRRecordTask task, DBHistoryRecord record, ref string instanceName, ref string dbSource)
        {
            if (task == null)
            {
                task = new CFRRecordTask(Enums.DBServiceTableType.HistoryTable, 0, ref instanceName, dbSource);
            }
            task.m_History.Add(record);
        }

        public bool HasLcquanFileTask() { return m_Lcquan != null; }
        public bool HasMethodFileTask() { return m_Method != null; }
        public bool HasStartupMethodFileTask() { return m_StartupMethod != null; }
        public bool HasShutdownMethodFileTask() { return m_ShutdownMethod != null; }
        public CFRRecordTask GetLcquanFileTask { get { return m_Lcquan; } }
        public CFRRecordTask GetMethodFileTask { get { return m_Method; } }
        public CFRRecordTask GetStartupMethodFileTask { get { return m_StartupMethod; } }
        public CFRRecordTask GetShutdownMethodFileTask { get { return m_ShutdownMethod; } }

        /// <summary>
        /// Drops the file tracking records of the converted LCquan's original Access database
        /// (an .mdb file).
        /// </summary>
        public void RemoveLcquanOriginalAccessDatabaseFileRecords()
        {
            for (int i = m_FileTracking.Count - 1; i >= 0; i--)
            {
                if (string.Equals(Path.GetExtension(m_FileTracking[i].FileName), ".mdb", StringComparison.OrdinalIgnoreCase))
                {
                    m_FileTracking.RemoveAt(i);
                }
            }
        }
    }

    /// <summary>
    /// A task id that a session hands out, and the state of that task.
    /// </summary>
    [Serializable]
    public class TaskId
    {
        public string TaskIdValue { get; set; }
        public Enums.TaskStatus Status { get; set; }
    }
}
