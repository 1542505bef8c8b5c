using System;

namespace BrimerelFisher.Foundation.Auditing.IPCRemotableObjects
{
    /// <summary>
    /// This class when serialized to XML allows us to identify caches token crates and to
    /// identify transactions that should to be committed or discarded when the server stops.
    /// </summary>
    [Serializable]
    public class CommitChange
    {
        private string m_sInstanceName;
        private Enums.DBServiceTableType m_eRecordType;
        private bool m_bCommited;
        private string m_sFileName;
        private string m_sFilePath;
        private Int64 m_timeStamp;
        private string m_sDBSource;
        private bool m_bExecuteHasCommitedOnly;
        private bool m_bExecuteRemoveTokenOnly;

        private CommitChange objCommitChange;

        /// <summary>
        /// Gets or sets the string Instance name.
        /// </summary>
        public string InstanceName
        {
            get
            {
                return m_sInstanceName;
            }
            set
            {
                m_sInstanceName = value;
            }
        }

        /// <summary>
        /// This value determines the datasource assigned to commit change.
        /// </summary>
        public Enums.DBServiceTableType RecordType
        {
            get
            {
                return m_eRecordType;
            }
            set
            {
                m_eRecordType = value;
            }
        }

        /// <summary>
        /// Gets or sets the bool commited value.
        /// </summary>
        public bool Committed
        {
            get
            {
                return m_bCommited;
            }
            set
            {
                m_bCommited = value;
            }
        }

        /// <summary>
        /// Gets or sets the file name that is associated with this transaction.
        /// </summary>
        public string FileName
        {
            get
            {
                return m_sFileName;
            }
            set
            {
                m_sFileName = value;
            }
        }

        /// <summary>
        /// Gets or sets the path to the file to be committed or discarded.
        /// </summary>
        public string FilePath
        {
            get
            {
                return m_sFilePath;
            }
            set
            {
                m_sFilePath = value;
            }
        }

        /// <summary>
        /// Gets or sets the time stamp.
        /// </summary>
        public Int64 Timestamp
        {
            get
            {
                return m_timeStamp;
            }
            set
            {
                m_timeStamp = value;
            }
        }

        public string DBSource
        {
            get
            {
                return m_sDBSource;
            }
            set
            {
                m_sDBSource = value;
            }
        }

        /// <summary>
        /// This flag is set through ExecuteCommittedNow, and no shown code ever clears it back to
        /// false.
        /// </summary>
        public bool ExecuteHasCommittedOnly
        {
            get
            {
                return m_bExecuteHasCommitedOnly;
            }
            set
            {
                m_bExecuteHasCommitedOnly = value;
            }
        }

        /// <summary>
        /// This flag is set through ExecuteRemoveTokenNow, and no shown code ever clears it back to
        /// false.
        /// </summary>
        public bool ExecuteRemoveTokenOnly
        {
            get
            {
                return m_bExecuteRemoveTokenOnly;
            }
            set
            {
                m_bExecuteRemoveTokenOnly = value;
            }
        }

        /// <summary>
        /// This method returns the timestamp value of the tramsaction.
        /// </summary>
        /// <returns>System.DateTime</returns>
        public DateTime GetTimestampValue
        {
            get
            {
                // The stored number is read as yyyyMMddHHmm digits, and a value that does not
                // hold a valid date throws ArgumentOutOfRangeException.
                // Zero gives DateTime.MinValue.
                if (m_timeStamp == 0)
                    return DateTime.MinValue;
                DateTime dtdate = new DateTime((int)(m_timeStamp / 100000000), (int)(m_timeStamp / 1000000 % 100),
                                               (int)(m_timeStamp / 10000 % 100))
                                  .AddHours(m_timeStamp / 100 % 100)
                                  .AddMinutes(m_timeStamp % 100);
                return dtdate;
            }
        }

        /// <summary>
        /// This method gives calling methods the DB source value.
        /// </summary>
        /// <returns>String</returns>
        public string GetDBSourceValue
        {
            get
            {
                return m_sDBSource;
            }
        }

        /// <summary>
        /// This method allows the caller to set the Database source for this Commit Change instance.
        /// </summary>
        /// <param name="source">string</param>
        public void SetDBSource(ref string source)
        {
            // The ref parameter is only read here and never reassigned.
            m_sDBSource = source;
        }

        /// <summary>
        /// This method tellls the calling method that the OM Commit interface has been called.
        /// </summary>
        /// <returns>Boolean</returns>
        public bool IsCommitted()
        {
            return m_bCommited;
        }

        /// <summary>
        /// This method tellls the calling method that the OM Discard interface has been called.
        /// </summary>
        public bool IsDiscardUncommitted()
        {
            // There is no separate discard flag; discard is always the inverse of the committed
            // flag.
            return !m_bCommited;
        }

        #region Execute Commit Only To Uncommited Directories (RootTransactionDir) Methods
        
        /// <summary>
        /// This method informs the caller if the CommitChange Instance was called to execute commit to the 'RootTransactionDir'.
        /// </summary>
        public bool IsExecuteHasCommittedOnly()
        { return m_bExecuteHasCommitedOnly; }

        /// <summary>
        /// This method sets the request to ONLY execute the commit to the 'RootTransactionDir' which by default
        /// will occur only if the application has stopped otherwise saving data to the backup directory will occur.
        /// </summary>
        public void ExecuteCommittedNow()
        { m_bExecuteHasCommitedOnly = true; }

        /// <summary>
        /// This method checks to see if the call to this instance was to REMOVE the token reserves atributed to this user.
        /// </summary>
        public bool IsExecuteRemoveTokenOnly()
        { return m_bExecuteRemoveTokenOnly; }

        /// <summary>
        /// This method simply sends a request to execute the token removal from a session..
        /// </summary>
        public void ExecuteRemoveTokenNow()
        { m_bExecuteRemoveTokenOnly = true; }

        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        public CommitChange()
        {
            Init();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public CommitChange(bool committed, Enums.DBServiceTableType recordType, ref string instanceName, 
                                string fileName, string filePath, string dbSource)
        {
            // Init must run before the assignments because it overwrites the record type, the
            // committed flag and the DB source.
            Init();

            m_bCommited = committed;
            m_eRecordType = recordType;
            m_sInstanceName = instanceName;
            m_sFileName = fileName;
            m_sFilePath = filePath;
            m_sDBSource = dbSource;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public CommitChange(CommitChange changes)
        {
            // A null argument skips Init, so Committed stays false and RecordType keeps the enum's
            // default, unlike the other constructors.
            if (changes != null)
            {
                // The source instance stays referenced in this field and is serialized with this
                // object.
                objCommitChange = changes;

                // Only these six values are copied; the timestamp and both Execute flags keep
                // their defaults.
                m_bCommited = objCommitChange.Committed;
                m_eRecordType = objCommitChange.RecordType;
                m_sInstanceName = objCommitChange.InstanceName;
                m_sFileName = objCommitChange.FileName;
                m_sFilePath = objCommitChange.FilePath;
                m_sDBSource = objCommitChange.DBSource;
            }
        }

        /// <summary>
        /// This method sets the RecordType to NoType, marks the change as committed and clears the timestamp and DB source.
        /// </summary>
        public void Init()
        {
            m_eRecordType = Enums.DBServiceTableType.NoType;
            // Every change defaults to committed, so IsDiscardUncommitted returns false until
            // Committed is set to false.
            m_bCommited = true;
            m_timeStamp = 0;
            m_sDBSource = null;
        }

        /// <summary>
        /// This methos timestamps the commit.
        /// </summary>
        public void TimestampCommitChange()
        {
            DateTime dtDateVersion = DateTime.Now;
            double year = (dtDateVersion.Year) * 100000000d;
            double month = (dtDateVersion.Month) * 1000000;
            double day = (dtDateVersion.Day) * 10000;
            double hours = (dtDateVersion.Hour) * 100;
            double minutes = (dtDateVersion.Minute) * 1;
            double seconds = (dtDateVersion.Second) * .01;
            double milliseconds = (dtDateVersion.Millisecond) * .00001;

            // Year, month, day, hour and minute land in separate digit pairs, giving a
            // twelve-digit yyyyMMddHHmm number. For example, month 3, day 7, hour 14 and minute 5
            // add 3000000 + 70000 + 1400 + 5. Seconds and milliseconds only add a fraction below
            // 0.6, which Convert.ToInt64 rounds to the nearest whole number, so they never show in
            // the stored value.
            m_timeStamp = Convert.ToInt64(year + month + day + hours + minutes + seconds + milliseconds);

            // Every call blocks the calling thread for 20 ms after the stamp is stored.
            System.Threading.Thread.Sleep(20);
        }
    }
}
