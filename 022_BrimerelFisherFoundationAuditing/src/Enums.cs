namespace BrimerelFisher.Foundation.Auditing.IPCRemotableObjects.Enums
{
    /// <summary>
    /// The audit tables that a record, task, query or commit refers to. The files name each table
    /// under several aliases; the aliases of one table share its value.
    /// </summary>
    public enum DBServiceTableType
    {
        /// <summary>No table.</summary>
        NoType = 0,
        CFRGlobalTableNone = NoType,
        eUnknownForMerge = NoType,

        /// <summary>History_log.</summary>
        HistoryTable = 1,
        HistoryTableType = HistoryTable,
        eHistoryTable = HistoryTable,
        eHistoryLog = HistoryTable,
        CFRGlobalTableHistory = HistoryTable,
        DB_HISTORY_SERVICE = HistoryTable,
        DBHistoryTable = HistoryTable,

        /// <summary>Event_log.</summary>
        EventTable = 2,
        EventTableType = EventTable,
        eEventTable = EventTable,
        eEventLog = EventTable,
        CFREventTable = EventTable,
        DB_CFR_SERVICE = EventTable,
        EVENT_LOG = EventTable,
        CENTRAL_DATABASE = EventTable,
        DBEventTable = EventTable,

        /// <summary>File_tracking_log.</summary>
        FileTable = 3,
        FileTrackingTable = FileTable,
        FileTrackingTableType = FileTable,
        eFT = FileTable,
        eFileTrackingLog = FileTable,
        CFRFileTrackingTable = FileTable,
        DB_RAW_FILE_TRACKING_SERVICE = FileTable,
        FILE_TRACK = FileTable,
        fileTracking = FileTable,
        DBFileTrackingTable = FileTable,

        /// <summary>Inst_error_log.</summary>
        AuditErrorTable = 4,
        InstrumentErrorTableType = AuditErrorTable,
        eInstErrorLevels = AuditErrorTable,
        CFRInstrumentErrorTable = AuditErrorTable,
        DB_INST_ERROR_SERVICE = AuditErrorTable,
        CENTRAL_DATABASE_INST_ERROR_LOG_TABLE = AuditErrorTable,
        DBInstErrorTable = AuditErrorTable,

        /// <summary>Uncommited_history_log.</summary>
        UncommittedHistoryLogTable = 5,
        BackUpHistoryTable = UncommittedHistoryLogTable,
        eBackupHistoryTable = UncommittedHistoryLogTable,
        ETUncommittedHistoryTable = UncommittedHistoryLogTable,
        eCommittedHistoryLog = UncommittedHistoryLogTable,
        HISTORY_TABLE = UncommittedHistoryLogTable,

        /// <summary>Uncommited_event_log.</summary>
        UncommittedEventLogTable = 6,
        CENTRAL_DATABASE_CACHE = UncommittedEventLogTable,
        eBackupEventTable = UncommittedEventLogTable,
        ETUncommittedEventTable = UncommittedEventLogTable,
        eCommittedEventLog = UncommittedEventLogTable,
        EVENT_TABLE = UncommittedEventLogTable,

        /// <summary>Uncommited_file_tracking_log.</summary>
        UncommittedFileTrackingLogTable = 7,
        uncommitedFileTracking = UncommittedFileTrackingLogTable,
        eBackupFileTrackingTable = UncommittedFileTrackingLogTable,
        ETUncommittedFileTrackingTable = UncommittedFileTrackingLogTable,
        eCommittedFileTrackingLog = UncommittedFileTrackingLogTable,
        FILE_TRACKING_TABLE = UncommittedFileTrackingLogTable,
    }

    /// <summary>
    /// The database a query runs against: the configured (central) one or the local backup.
    /// </summary>
    public enum DatabaseType
    {
        main = 0,
        HeadOffice = main,
        Committed = main,
        XCALIBUR_DB = main,
        eXcaliburHistoryDB = main,
        AccessDB = main,

        backup = 1,
        Backup = backup,
    }

    /// <summary>
    /// The service's work event: signalled when work is queued, reset when it is taken.
    /// </summary>
    public enum WorkEvent
    {
        signalled = 0,
        WE_DATA_AVAILABLE = signalled,
        eQueueHasItems = signalled,
        eServiceWorkEvent = signalled,
        CommitWork = signalled,

        reset = 1,
    }

    /// <summary>
    /// The events that the service writes to its service log.
    /// </summary>
    public enum ServiceEvent
    {
        ServiceStart,
        ServiceStop,
        ServiceLostConnection,
        DatabaseOpenFail,
        UpdateSuccess,
        UpdateFail,
        RecordsAbort,
        AppConnected,
        AppDisconnected,
    }

    /// <summary>
    /// The state of a queued record task.
    /// </summary>
    public enum TaskStatus
    {
        Complete = 1,
        ERROR_TASK = 2,
    }

    /// <summary>
    /// What a record task does to the database.
    /// </summary>
    public enum DatabaseOperation
    {
        UpdateOrAdd = 0,
        DeleteRecords = 1,
        REMOVE = DeleteRecords,
        FileArchive = 2,
        MigrateRecordsForLcqAccess = 3,
    }
}
