using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BrimerelFisher.Foundation.Data.CommonDataExchange
{
    /// <summary>
    /// An instrument error to be written to the audit database's Inst_error_log.
    /// </summary>
    [DataContract]
    public class CFRInstErrorRecord
    {
        [DataMember] public string DataSetName { get; set; }
        [DataMember] public string Comments { get; set; }
        [DataMember] public long AcquireMode { get; set; }
        [DataMember] public string ApplicationName { get; set; }
        [DataMember] public long ErrorCode { get; set; }
        [DataMember] public long ErrorSeverity { get; set; }
        [DataMember] public string ErrorString { get; set; }
        [DataMember] public string FileName { get; set; }
        [DataMember] public string FilePath { get; set; }
        [DataMember] public string InstName { get; set; }
        [DataMember] public double TimeOffset { get; set; }
        [DataMember] public string ComputerName { get; set; }
        [DataMember] public string UserFullName { get; set; }
        [DataMember] public string UserName { get; set; }
        [DataMember] public DateTime DateTime { get; set; }
    }

    /// <summary>
    /// A session's instrument errors, for the global audit database or, when LocalDBName names
    /// one, a local (workbook) database.
    /// </summary>
    [DataContract]
    public class CFRInstErrorRecords : CFRClassId
    {
        public const string Identifier = "CFRInstErrorRecords";

        public CFRInstErrorRecords(string sessionId, List<CFRInstErrorRecord> instErrorRecords, string localDBName)
        {
            ClassId = Identifier;
            SessionId = sessionId;
            InstErrorRecords = instErrorRecords;
            LocalDBName = localDBName;
        }

        [DataMember] public string SessionId { get; set; }
        [DataMember] public List<CFRInstErrorRecord> InstErrorRecords { get; set; }
        [DataMember] public string LocalDBName { get; set; }
    }

    /// <summary>
    /// A file's status, as the audit database's file_status flags count it.
    /// </summary>
    public enum CFRFileStatus
    {
        None = 0,
        Modified = 16,
        Saved = 1024,
    }

    /// <summary>
    /// Who changed a file, where and why.
    /// </summary>
    [DataContract]
    public class CFRSequenceAuditData
    {
        public CFRSequenceAuditData(string logOnName, string fullName, string workstationName, string clientApplicationName, string dataSetName, string comment)
        {
            LogOnName = logOnName;
            FullName = fullName;
            WorkstationName = workstationName;
            ClientApplicationName = clientApplicationName;
            DataSetName = dataSetName;
            Comment = comment;
        }

        [DataMember] public string LogOnName { get; set; }
        [DataMember] public string FullName { get; set; }
        [DataMember] public string WorkstationName { get; set; }
        [DataMember] public string ClientApplicationName { get; set; }
        [DataMember] public string DataSetName { get; set; }
        [DataMember] public string Comment { get; set; }
    }

    /// <summary>
    /// A change of a file, to be written to the audit database's File_tracking_log.
    /// </summary>
    [DataContract]
    public class CFRFileChangesRecord : CFRClassId
    {
        public const string Identifier = "CFRFileChangesRecord";

        public CFRFileChangesRecord(string sessionId, string fullFileName, CFRSequenceAuditData auditData, CFRFileStatus fileStatus)
        {
            ClassId = Identifier;
            SessionId = sessionId;
            FullFileName = fullFileName;
            AuditData = auditData;
            FileStatus = fileStatus;
        }

        [DataMember] public string SessionId { get; set; }
        [DataMember] public string FullFileName { get; set; }
        [DataMember] public CFRSequenceAuditData AuditData { get; set; }
        [DataMember] public CFRFileStatus FileStatus { get; set; }
    }
}
