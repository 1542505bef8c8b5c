// File:CCFRRecords.cs
// Version: $Revision:  $

using System;
using System.Security.Principal;
using System.Globalization;
using System.IO;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.InteropServices;

using OleDbStandIn;

using BrimerelFisher.Foundation.Auditing.IPCRemotableObjects;
using BrimerelFisher.Foundation.Auditing.IPCRemotableObjects.Enums;
using BrimerelFisher.Foundation.Auditing.ThreadMessageLoop;
using BrimerelFisher.Foundation.Configuration;
using BrimerelFisher.Foundation.Auditing.CommonUtil;
using BrimerelFisher.Foundation.Auditing.CFRDBResources;


namespace BrimerelFisher.Foundation.Auditing.RemoteObjectLayer
{
    [Serializable]
    public partial class CCFRRecords
    {
        #region Declarations

        /// <summary>
        /// The unchecked cast lets the 0x80004005 bit pattern, which is above int.MaxValue, be
        /// stored as a negative int; that value is then widened to long without changing sign.
        /// </summary>
        private const long E_FAIL = unchecked((int)0x80004005);
        private const int S_OK = 0;
        private const int S_FALSE = 1;

        private const int MAX_NAME_LEN = 128; // Contains the max length of a comput and username
        // added in V2.0.3.X

        private string m_sComputerName = string.Empty;
        /// <summary>
        /// Holds the session user name. Every record task copies it through CDBCommonItems, and
        /// AddFileTrackingRecord also writes it onto each file tracking record, replacing any user
        /// name parsed from the input.
        /// </summary>
        private string m_sUserName = string.Empty;
        /// <summary>
        /// Unlike the other name fields, the constructor leaves this as an empty string rather than
        /// null. It goes into CDBCommonItems and is written onto every file tracking record.
        /// </summary>
        private string m_sUserFullName = string.Empty;
        private string m_sApplicationName = string.Empty;
        /// <summary>
        /// Gates every Add* method. AddHistoryRecords and AddInstErrorRecords return 1 only when it
        /// is null, while AddEventRecords and AddFileTrackingRecord return 1 when it is null or
        /// empty. It is also passed by ref into each CFRRecordTask and CommitChange.
        /// </summary>
        private string m_sInstanceName = string.Empty;
        /// <summary>
        /// Read through LatestError. Each RegisterAppSession and Add* call resets it to null at the
        /// start, so it only ever describes the most recent call.
        /// </summary>
        private string m_sLatestError = string.Empty;
        /// <summary>
        /// Used as the Access source in AddInstErrorRecords when _localDataSource is empty. The
        /// constructor marks its provider invalid until a caller assigns AlternateDBSource.
        /// </summary>
        private CFRDBSource _alternateDbSource = new CFRDBSource();
        /// <summary>
        /// Passed as the data source of the history, event and file tracking tasks. When it is
        /// non-empty, AddInstErrorRecords builds an Access source from it and hands it to the SQL
        /// commit change.
        /// </summary>
        private string _localDataSource = string.Empty;
        /// <summary>
        /// Set once in the constructor from the service manager. Both RegisterAppSession overloads
        /// refuse to register while it is false; the DatabaseConfigured setter can override it.
        /// </summary>
        private bool m_bDatabaseConfigured;
        /// <summary>
        /// Passed to CommonClass.CalculateCrcForFile when a file tracking record arrives without a
        /// CRC. GetClientProcessId narrows it to int.
        /// </summary>
        private Int64 m_dwClientProcessID;

        // Running under Instance or Global Method?
        private bool instanceMethod = true;
        /// <summary>
        /// Holds TaskId objects added through AddToTaskIdArray. FindTaskId and GetTaskIdFromArray
        /// cast every element to TaskId, so any other type stored here through the TaskIdArray
        /// getter makes those casts throw.
        /// </summary>
        private ArrayList m_sTaskIdArray = new ArrayList();  //object[size]

        #endregion

        #region Construction

        /// <summary>
        /// Names start as null rather than empty, so the Add* methods return 1 until
        /// InstanceNameValue is set. The configuration query at the end goes through
        /// GetServiceManager, so constructing an instance sets up the IPC client channel if it is
        /// not set up yet and makes the first remote call.
        /// </summary>
        public CCFRRecords()
        {
            // Null matters here. The null-only checks in AddHistoryRecords and AddInstErrorRecords
            // treat an empty instance name as set, but treat this initial null as unset.
            m_sComputerName = null;
            m_sUserName = null;
            m_sApplicationName = null;
            m_sInstanceName = null;
            m_sLatestError = null;
            // Leaves the alternate source unusable until a caller supplies one through
            // AlternateDBSource.
            _alternateDbSource.Provider = DBProvider.invalid;
            // now find out if this instance has a database configuration set up
            m_bDatabaseConfigured = GetServiceManager().IsConfigured();
        }

        #endregion

        #region Client Implementation

        /// <summary>
        /// Returns one shared remoting proxy for the whole process, created lazily under a Monitor
        /// lock on lockObj so that concurrent first callers register the channel only once.
        /// Activator.GetObject only builds a transparent proxy and does not contact the server, so
        /// a missing service shows up as an exception on the first method call made through the
        /// proxy, not here.
        /// </summary>
        public static IServiceManager GetServiceManager()
        {
            try
            {
                // Enter sits inside the try, and Exit is in the finally. If channel registration
                // throws, the lock is still released and manager stays null, so the next call
                // tries the whole setup again.
                System.Threading.Monitor.Enter(lockObj);
                if (manager == null)
                {
                    string channelName = "clientChannel";
                    // Cleanup only runs when some channel is already registered in this AppDomain.
                    if (ChannelServices.RegisteredChannels.Length > 0)
                    {
                        // Get rid of all other channels - there should only be one IPC channel.
                        CommonUtils.CleanUpChannels(channelName);
                    }

                    // Set up client IPC Channel
                    IpcClientChannel IPCchannelClient = new IpcClientChannel(
                        channelName, new BinaryClientFormatterSinkProvider());

                    // Registering a second channel with the same name in one AppDomain fails in
                    // .NET Remoting, which is why the existing channels are cleaned up first. The
                    // security flag comes from CommonUtils so that it matches the server side.
                    ChannelServices.RegisterChannel(IPCchannelClient, CommonUtils.IsChannelSecure);

                    // The ipc URL names the server's IPC port (ServiceManager) and the well-known
                    // object URI (Instance.rem). The cast succeeds because the proxy is typed by
                    // the interface passed to GetObject.
                    manager = (IServiceManager)Activator.GetObject(
                        typeof(IServiceManager),
                        "ipc://ServiceManager/Instance.rem");
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(lockObj);
            }
            // The proxy is read after the lock is released. This works because manager is only
            // assigned inside the lock and is never cleared in this code.
            return manager;
        }

        public string ComputerName
        {
            set
            {
                m_sComputerName = value;
            }
            get
            {
                return m_sComputerName;
            }
        }

        public string UserName
        {
            set
            {
                m_sUserName = value;
            }
            get
            {
                return m_sUserName;
            }
        }

        public string ApplicationName
        {
            set
            {
                m_sApplicationName = value;
            }
            get
            {
                return m_sApplicationName;
            }
        }

        /// <summary>
        /// Setting a non-null value here turns the Add* methods on. Until then they return 1
        /// without queuing anything.
        /// </summary>
        public string InstanceNameValue
        {
            set
            {
                m_sInstanceName = value;
            }
            get
            {
                return m_sInstanceName;
            }
        }

        public string LatestError
        {
            set
            {
                m_sLatestError = value;
            }
            get
            {
                return m_sLatestError;
            }
        }

        /// <summary>
        /// Only read by AddInstErrorRecords, which uses it as the Access source when no local data
        /// source path is held.
        /// </summary>
        public CFRDBSource AlternateDBSource
        {
            set
            {
                _alternateDbSource = value;
            }
            get
            {
                return _alternateDbSource;
            }
        }

        /// <summary>
        /// Shares its storage with GetClientProcessId, which returns the same value narrowed to
        /// int.
        /// </summary>
        public Int64 ClientId
        {
            set
            {
                m_dwClientProcessID = value;
            }
            get
            {
                return m_dwClientProcessID;
            }
        }

        /// <summary>
        /// The constructor sets this from the service; the setter lets a caller override it before
        /// calling RegisterAppSession.
        /// </summary>
        public Boolean DatabaseConfigured
        {
            set
            {
                m_bDatabaseConfigured = value;
            }
            get
            {
                return m_bDatabaseConfigured;
            }
        }

        /// <summary>
        /// Returns the live list, not a copy, so callers that add or remove items change what
        /// FindTaskId and GetTaskIdFromArray see.
        /// </summary>
        public ArrayList TaskIdArray
        {
            get
            {
                return m_sTaskIdArray;
            }
        }

        /// <summary>
        /// A linear scan that returns the index of the first element whose TaskIdValue compares
        /// equal to taskId, or -1 when none does. For example, with values "A" and "B" stored,
        /// FindTaskId("B") returns 1 and FindTaskId("C") returns -1.
        /// </summary>
        public int FindTaskId(string taskId)
        {
            for (int i = 0; i < m_sTaskIdArray.Count; i++)
            {
                if ((((TaskId)(m_sTaskIdArray[i])).TaskIdValue).CompareTo(taskId) == 0)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Only stores the text for LatestError. The ref parameter is read but never reassigned.
        /// </summary>
        public void LastError(ref string parameterError)
        {
            m_sLatestError = parameterError;
        }

        public void AddToTaskIdArray(TaskId taskId)
        {
            m_sTaskIdArray.Add(taskId);
        }

        /// <summary>
        /// The index is passed straight to the ArrayList indexer, so -1 from a failed FindTaskId,
        /// or any index at or past Count, throws ArgumentOutOfRangeException.
        /// </summary>
        public TaskId GetTaskIdFromArray(int parameterTaskId)
        {
            return (TaskId)m_sTaskIdArray[parameterTaskId];
        }

        /// <summary>
        /// Sets the error to null, not empty, so callers that test LatestError for null can tell
        /// that the last call stored no message.
        /// </summary>
        public void ClearLastError()
        {
            m_sLatestError = null;
        }

        /// <summary>
        /// Convert.ToInt32 throws OverflowException for a stored id outside the Int32 range instead
        /// of truncating it.
        /// </summary>
        public int GetClientProcessId
        {
            // Interop knows this as a long
            get { return Convert.ToInt32(m_dwClientProcessID); }
        }
        #endregion

        #region Auditing Management Method Implementation

        /// <summary>
        /// The checks run in a fixed order: clear the error, then an empty labels array returns the
        /// null-pointer code, then a missing configuration returns the no-configuration code. Only
        /// after that is the session registered and the connection tested. The cast to Object[]
        /// requires the caller to pass an object array.
        /// </summary>
        [Obsolete("Method is left for backward compatibility with C++ applications.")]
        public int RegisterAppSession(string parameterComputerName, string parameterUserName, string parameterFullName, string parameterAppName, ref Object objLabels)
        {
            Object[] labels = (Object[])objLabels;
            this.ClearLastError();

            if (labels.Length == 0)
            {
                return CFRDBDeclarations.DatabaseServiceNullPointer;
            }

            if (m_bDatabaseConfigured == false)
            {
                return CFRDBDeclarations.DatabaseServiceNoConfiguration;
            }

            // Registration happens before the connection is tested. When ConnectionOk later fails,
            // the session call has already been made, and the labels are already copied back.
            this.RegisterSession(parameterComputerName, parameterUserName, parameterFullName, parameterAppName, ref labels);

            // RegisterSession takes labels by ref, so the array it leaves behind is handed back to
            // the caller through objLabels.
            objLabels = labels;  //array copy

            // The message is stored through LastError, so a caller that gets the connection error
            // code can read the reason from LatestError.
            if (GetServiceManager().ConnectionOk() == false)
            {
                string failedMsg = "Failed to connect to Daltelix database";
                this.LastError(ref failedMsg);
                return CFRDBDeclarations.DatabaseServiceConfigOrConnectionError;
            }

            return 0; //S_OK;
        }

        //maintaining compatibility for Interop
        public int RegisterAppSession(string parameterComputerName, string parameterUserName, string parameterFullName, string parameterAppName)
        {
            // Follows the same order as the labelled overload but has no labels check: clear the
            // error, require configuration, register, then test the connection.
            this.ClearLastError();
            if (m_bDatabaseConfigured == false)
            {
                return CFRDBDeclarations.DatabaseServiceNoConfiguration;
            }

            this.RegisterSession(parameterComputerName, parameterUserName, parameterFullName, parameterAppName);

            if (GetServiceManager().ConnectionOk() == false)
            {
                string failedMsg = "Failed to connect to Daltelix database";
                this.LastError(ref failedMsg);
                return CFRDBDeclarations.DatabaseServiceConfigOrConnectionError;
            }

            return 0; //S_OK;
        }

        #endregion

        #region History Record Management Implementation

        /// <summary>
        /// Parses the delimited string and delegates. arraySize comes from the caller, not from the
        /// parsed count, and the ref overload starts at index arraySize - 1. A size larger than the
        /// number of parsed records therefore throws IndexOutOfRangeException.
        /// </summary>
        public int AddHistoryRecords(string objRecords, Int64 arraySize)
        {
            Object historyArray = CastToHistoryObject(objRecords);

            return AddHistoryRecords(ref historyArray, arraySize);
        }

        /// <summary>
        /// Records are separated by "~|~", fields within a record by "!!", and each field's name
        /// and value by "||". A string without any "~|~" yields an empty array, even if it holds
        /// one well-formed record. For example, "FILENAME||a!!FILEPATH||b~|~" splits into
        /// "FILENAME||a!!FILEPATH||b" and "", so exactly one record is produced.
        /// </summary>
        public static object[] CastToHistoryObject(string convertDatabaseHistoryArray)
        {
            DBHistoryCollection recordCollection = new DBHistoryCollection();

            if (convertDatabaseHistoryArray.Contains("~|~"))
            {
                object[] ncaRecords = ParseTokens(convertDatabaseHistoryArray, "~|~");
                // At this point each record string is:
                // {CHANGETYPE||1}!!{FILENAME||IKALIB}!!{FILEPATH||\C:\Xcalibur}!!{ITEMCHANGED||Normalization}!!{NEWROW||}!!{NEWVALUE||}!!{OLDROW||}!!{OLDVALUE||}!!{DATAID1||}!!{DATAID2||}!!{DATAID3||}!!{DATAID4||}!!{DATAID5||}!!{DATASETNAME||Vail}
                for (int recordIndex = 0; recordIndex < ncaRecords.Length; ++recordIndex)
                {
                    DBHistoryRecord record = new DBHistoryRecord();
                    // Empty segments, such as the one after a trailing "~|~", are skipped, so they
                    // add no blank records.
                    if (string.IsNullOrEmpty(((ncaRecords[recordIndex]).ToString())) == false)
                    {
                        object[] sa2 = ParseTokens((ncaRecords[recordIndex]).ToString(), "!!");
                        // {CHANGETYPE||1}
                        // {FILENAME||IKALIB}
                        // {FILEPATH||\C:\Xcalibur}
                        // {ITEMCHANGED||Normalization}
                        // {NEWROW||}
                        // {NEWVALUE||}
                        // {OLDROW||}
                        // {OLDVALUE||}
                        // {DATAID1|| }
                        // {DATAID2|| }
                        // {DATAID3|| }
                        // {DATAID4|| }
                        // {DATAID5||}
                        // {DATASETNAME||Vail}
                        foreach (object t2 in sa2)
                        {
                            object[] sa3 = ParseTokens((t2).ToString(), "||");
                            // Tokens are read as name/value pairs. A field such as "NEWROW||"
                            // splits into "NEWROW" and "", so an empty value is stored as an empty
                            // string rather than left unset.
                            for (int j = 0; j < sa3.Length; j += 2)
                            {
                                // Names are upper-cased before matching, so the names are
                                // case-insensitive. Unknown names fall through to default and are
                                // ignored. If a name repeats within one record, the later value
                                // overwrites the earlier one.
                                switch (sa3[j].ToString().ToUpper(CultureInfo.CurrentCulture))
                                {
                                    case "CHANGETYPE":
                                        record.ChangeType = sa3[j + 1].ToString();
                                        break;
                                    case "FILENAME":
                                        record.FileName = sa3[j + 1].ToString();
                                        break;
                                    case "FILEPATH":
                                        record.FilePath = sa3[j + 1].ToString();
                                        break;
                                    case "ITEMCHANGED":
                                        record.ItemChanged = sa3[j + 1].ToString();
                                        break;
                                    case "NEWROW":
                                        record.NewRow = sa3[j + 1].ToString();
                                        break;
                                    case "NEWVALUE":
                                        record.NewValue = sa3[j + 1].ToString();
                                        break;
                                    case "OLDROW":
                                        record.OldRow = sa3[j + 1].ToString();
                                        break;
                                    case "OLDVALUE":
                                        record.OldValue = sa3[j + 1].ToString();
                                        break;
                                    case "DATAID1":
                                        record.UserData1 = sa3[j + 1].ToString();
                                        break;
                                    case "DATAID2":
                                        record.UserData2 = sa3[j + 1].ToString();
                                        break;
                                    case "DATAID3":
                                        record.UserData3 = sa3[j + 1].ToString();
                                        break;
                                    case "DATAID4":
                                        record.UserData4 = sa3[j + 1].ToString();
                                        break;
                                    case "DATAID5":
                                        record.UserData5 = sa3[j + 1].ToString();
                                        break;
                                    case "DATASETNAME":
                                        record.DataSetName = sa3[j + 1].ToString();
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                        // A non-empty segment is added even if none of its names matched, leaving
                        // a record with all default field values.
                        recordCollection.Add(record);
                    }
                }
            }

            return recordCollection.ToArray();
        }


        /// <summary>
        /// Takes an object array of DBHistoryRecord and queues it as one history task on the
        /// service. It does not write to the database itself, so a return of 0 means queued.
        /// Records are prepared in reverse order and checking stops at the first record whose text
        /// is too long. Failures are logged through the service manager's WriteToFile, and
        /// exceptions are rethrown to the caller.
        /// </summary>
        public int AddHistoryRecords(ref Object objRecords, Int64 arraySize)
        {
            if (objRecords == null)
            {
                throw new ArgumentNullException("objRecords", "Argument is null");
            }

            object[] dbHistoryArray = (object[])objRecords;
            string failedMsg = " FAILED - adding History Record";
            int dbServiceError = -1;

            this.ClearLastError();

            // Only null is tested here, so an empty instance name passes and gets queued, unlike
            // the event and file tracking paths.
            if (m_sInstanceName == null)
            {
                return 1; //S_FALSE; //No Error - InstanceName is not set
            }

            try
            {
                ConsistencyCheck();

                // Convert.ToInt32 throws OverflowException if arraySize does not fit in an int.
                // The instance name is passed by ref.
                CFRRecordTask dbTaskInfo = new CFRRecordTask(
                    DBServiceTableType.HistoryTableType,
                    Convert.ToInt32(arraySize),
                    ref m_sInstanceName,
                    _localDataSource);

                // Bundles the session's computer, user, full name, application and instance values
                // that each record uses to fill its empty fields.
                CDBCommonItems commonDbOperation = new CDBCommonItems(
                    m_sComputerName,
                    m_sUserName,
                    m_sUserFullName,
                    m_sApplicationName,
                    m_sInstanceName);

                string verifyFieldSizeErrorMsg = string.Empty;
                // The loop walks from the last index down to 0. With arraySize 3 it visits indexes
                // 2, 1 and 0, so HistoryCollection holds the records in reverse input order.
                int arrayMaxPos = (int)arraySize - 1;

                for (int i = arrayMaxPos;
                        (i >= 0) && (string.IsNullOrEmpty(verifyFieldSizeErrorMsg));
                        --i)
                {
                    // checking each item for possible invalid text entries
                    DBHistoryRecord record = (DBHistoryRecord)dbHistoryArray[i];

                    // make sure there are no empty strings when we input to the DB
                    record.SetEmptyStringsToDefaultValues(commonDbOperation);

                    // A non-empty message ends the loop after this record. That record is still
                    // added, but the whole task is then discarded instead of queued.
                    verifyFieldSizeErrorMsg = record.VerifyTextFieldLengthLimits();
                    dbTaskInfo.HistoryCollection.Add(record);
                }

                // The count test also covers arraySize 0. The loop does not run, the collection
                // stays empty, and the else branch returns the over-length code with nothing
                // appended to the message.
                if ((string.IsNullOrEmpty(verifyFieldSizeErrorMsg)) &&
                    (dbTaskInfo.HistoryCollection.Count > 0))
                {
                    GetServiceManager().AddToTaskQueue(dbTaskInfo);
                    dbServiceError = 0;
                }
                else
                {
                    // Appends the length-check text to the base message before it is written to
                    // the service log below.
                    failedMsg += verifyFieldSizeErrorMsg;
                    dbServiceError = CFRDBDeclarations.DatabaseServiceOverLengthRecord;
                }
            }
            catch (System.Exception exceptionInfo)
            {
                // The error code and message are updated, but the throw that follows passes the
                // original exception, with its stack trace, to the caller. The logging and return
                // below are reached only on the non-exception paths.
                dbServiceError = CFRDBDeclarations.DatabaseServiceGeneralError;
                failedMsg += exceptionInfo.Message;

                // if user is logging a history record, we now expect
                // to throw exceptions.
                throw;
            }

            // Writes both the over-length and the empty-collection cases to the service log.
            // Successful queuing is not logged.
            if (dbServiceError != 0)
            {
                GetServiceManager().WriteToFile(failedMsg, null);
            }

            return dbServiceError;
        }

        #endregion

        #region Event Record Management Implementation

        /// <summary>
        /// CastToEventArray returns null for a null string, and the ref overload then throws
        /// ArgumentNullException. As with history records, arraySize must not exceed the number of
        /// parsed records.
        /// </summary>
        public int AddEventRecords(string objRecords, Int64 arraySize)
        {
            Object dbEventArray = CastToEventArray(objRecords);

            return AddEventRecords(ref dbEventArray, arraySize);
        }

        /// <summary>
        /// Uses the same "~|~", "!!" and "||" separators as the history parser, but it does not
        /// skip empty segments and returns null for null input. For example, "EVENT||x~|~" yields
        /// two records: one with Event "x" and one with default fields, built from the empty
        /// segment after the trailing separator.
        /// </summary>
        public static object[] CastToEventArray(string convertDatabaseEventArray)
        {
            DBEventCollection recordCollection = new DBEventCollection();

            if (convertDatabaseEventArray != null)
            {
                if (convertDatabaseEventArray.Contains("~|~"))
                {
                    object[] st = ParseTokens(convertDatabaseEventArray, "~|~");
                    for (int i = 0; i < st.Length; ++i)
                    {
                        DBEventRecord record = new DBEventRecord();
                        object[] sa2 = ParseTokens((st[i]).ToString(), "!!");
                        // {Comments||}
                        // {EVENT||Instrument method set to Command set 721 (default)}
                        // {USERRESPONSE|| }
                        // {DATASETNAME|Vail}
                        foreach (object t2 in sa2)
                        {
                            object[] sa3 = ParseTokens((t2).ToString(), "||");
                            for (int j = 0; j < sa3.Length; j += 2)
                            {
                                // Matching is case-insensitive, and names that match none of the
                                // four branches are ignored. A segment with no "||" therefore
                                // never reaches the value index.
                                string changedValue = sa3[j].ToString().ToUpper(CultureInfo.CurrentCulture);
                                if (string.Compare(changedValue, "COMMENTS", true,
                                    System.Threading.Thread.CurrentThread.CurrentCulture) == 0)
                                {
                                    record.Comments = sa3[j + 1].ToString();
                                }
                                else if (string.Compare(changedValue, "EVENT", true,
                                    System.Threading.Thread.CurrentThread.CurrentCulture) == 0)
                                {
                                    record.Event = sa3[j + 1].ToString();
                                }
                                else if (string.Compare(changedValue, "USERRESPONSE", true,
                                    System.Threading.Thread.CurrentThread.CurrentCulture) == 0)
                                {
                                    record.UserResponse = sa3[j + 1].ToString();
                                }
                                else if (string.Compare(changedValue, "DATASETNAME", true,
                                    System.Threading.Thread.CurrentThread.CurrentCulture) == 0)
                                {
                                    record.DataSetName = sa3[j + 1].ToString();
                                }
                            }
                        }
                        recordCollection.Add(record);
                    }
                }
                return recordCollection.ToArray();
            }
            return null;
        }

        /// <summary>
        /// Follows the same pattern as AddHistoryRecords, with three differences: records are
        /// visited in input order, an empty instance name also returns 1, and the task is tagged
        /// with the event table type. The first record that fails the length check stops the loop
        /// and prevents queuing.
        /// </summary>
        public int AddEventRecords(ref Object objRecords, Int64 arraySize)
        {
            if (objRecords == null)
            {
                throw new ArgumentNullException("objRecords", "Argument is null");
            }

            object[] dbEventArray = (object[])objRecords;
            string failedMsg = "CCFRRecords: FAILED - adding EventCollection Record";
            int dbServiceError = -1;

            this.ClearLastError();

            if (string.IsNullOrEmpty(m_sInstanceName))
            {
                return 1; //S_FALSE; //No Error - InstanceName is not set
            }

            try
            {
                ConsistencyCheck();

                CFRRecordTask dbTaskInfo = new CFRRecordTask(
                    DBServiceTableType.EventTableType,
                    Convert.ToInt32(arraySize),
                    ref m_sInstanceName,
                    _localDataSource);

                CDBCommonItems commonDbOperation = new CDBCommonItems(
                    m_sComputerName,
                    m_sUserName,
                    m_sUserFullName,
                    m_sApplicationName,
                    m_sInstanceName);

                string verifyFieldSizeErrorMsg = string.Empty;

                // The loop bound compares the int index with the long arraySize directly. An index
                // past the array's actual length throws IndexOutOfRangeException.
                for (int i = 0; (i < arraySize) && (string.IsNullOrEmpty(verifyFieldSizeErrorMsg)); ++i)
                {
                    // checking each item for possible invalid text entries
                    DBEventRecord record = (DBEventRecord)dbEventArray[i];

                    // make sure there are no empty strings when we input to the DB
                    record.SetEmptyStringsToDefaultValues(commonDbOperation);

                    verifyFieldSizeErrorMsg = record.VerifyTextFieldLengthLimits();
                    dbTaskInfo.EventCollection.Add(record);
                }
                // An empty collection, for example from arraySize 0, returns the over-length code
                // instead of queuing an empty task.
                if ((string.IsNullOrEmpty(verifyFieldSizeErrorMsg)) &&
                    (dbTaskInfo.EventCollection.Count > 0))
                {
                    GetServiceManager().AddToTaskQueue(dbTaskInfo);
                    dbServiceError = 0;
                }
                else
                {
                    failedMsg += verifyFieldSizeErrorMsg;
                    dbServiceError = CFRDBDeclarations.DatabaseServiceOverLengthRecord;
                }
            }
            catch (System.Exception exceptionInfo)
            {
                dbServiceError = CFRDBDeclarations.DatabaseServiceGeneralError;
                failedMsg += exceptionInfo.Message;

                // if user is logging a history record, we now expect
                // to throw exceptions.
                throw;
            }

            if (dbServiceError != 0)
            {
                GetServiceManager().WriteToFile(failedMsg, null);
            }

            return dbServiceError;
        }

        #endregion

        #region File Tracking Record Management Implementation

        /// <summary>
        /// Copies the reference into a local before passing it by ref, so the caller's variable is
        /// not what the inner overload receives. The false flag marks the records as a file archive
        /// rather than a workbook file track.
        /// </summary>
        public int AddFileTrackingRecord(ref Object objRecords)
        {
            Object objFileRecords;

            objFileRecords = objRecords;
            return AddFileTrackingRecord(ref objFileRecords, false);
        }

        /// <summary>
        /// Parses the delimited string with CastStringToDBFileTrackingArray and queues the result
        /// as a file archive. A string without any "~|~" produces an empty array.
        /// </summary>
        public int AddFileTrackingRecord(string objRecords)
        {
            object[] convertRecord = CastStringToDBFileTrackingArray(objRecords);

            Object objFileRecords = convertRecord;
            return AddFileTrackingRecord(ref objFileRecords, false);
        }

        #endregion

        #region convenience methods

        /// <summary>
        /// Splits on the whole separator string, not on its individual characters. The result
        /// always has at least one element, and a trailing separator adds a final empty element.
        /// For example, ParseTokens("a||b||", "||") returns "a", "b", "", and ParseTokens("", "!!")
        /// returns a single "".
        /// </summary>
        private static object[] ParseTokens(string szString, string szTokens)
        {
            int nCount = 0;
            int nPos;
            ArrayList sList = new ArrayList();

            while ((nPos = szString.IndexOf(szTokens)) != -1)
            {
                nCount++;
                sList.Add(szString.Substring(0, nPos));
                // Drops everything up to and including the separator and keeps the rest for the
                // next search.
                szString = szString.Substring(nPos + szTokens.Length,
                    szString.Length - nPos - szTokens.Length);
            }

            // Both branches add the remainder. An empty remainder is added as "" so that callers
            // still see the position after a trailing separator.
            if (szString.Length > 0)
            {
                nCount++;
                sList.Add(szString);
            }
            else
            {
                nCount++;
                sList.Add("");
            }

            return sList.ToArray();
        }

        /// <summary>
        /// Uses the same three separators as the history and event parsers, but converts the id,
        /// CRC and status fields to Int64 with the current culture. A value that is not a valid
        /// integer makes Convert.ToInt64 throw FormatException, and that exception ends the whole
        /// parse.
        /// </summary>
        static public object[] CastStringToDBFileTrackingArray(string convertDatabaseFileTrackingArray)
        {
            DBFileTrackingCollection recordCollection = new DBFileTrackingCollection();

            if (convertDatabaseFileTrackingArray.Contains("~|~"))
            {
                object[] osa = ParseTokens(convertDatabaseFileTrackingArray, "~|~");

                for (int k = 0; k < osa.Length; ++k)
                {
                    DBFileTrackingRecord record = null;
                    // Empty segments leave record null and are skipped by the null test below, so
                    // a trailing "~|~" adds no record.
                    if (string.IsNullOrEmpty((string)osa[k]) == false)
                    {
                        record = new DBFileTrackingRecord();

                        object[] sa = ParseTokens(osa[k].ToString(), "!!");
                        // {COMPUTERID||1}
                        // {USERID||1}
                        // {APPLICATIONID||1}
                        // {DATASETID||0}
                        // {FILEID||0}
                        // {COMMENTS||}
                        // {CRC||0}
                        // {FILENAME||IAControl.DLL}
                        // {FILEPATH||\C:\Xcalibur\system\program}
                        // {FILEREFNUMBER||0}
                        // {FILESTATUS||3A000001}
                        // {COMPUTERNAME||}
                        // {USERNAME||SYSTEM}
                        // {APPLICATIONNAME||CEI}
                        // {DATASETNAME||}
                        // {USERFULLNAME||}
                        foreach (object t in sa)
                        {
                            object[] sa2 = ParseTokens(t.ToString(), "||");
                            for (int j = 0; j < sa2.Length; j += 2)
                            {
                                // The upper-cased first token of each field picks the member to
                                // set. Unknown names are ignored.
                                switch (sa2[0].ToString().ToUpper(CultureInfo.CurrentCulture))
                                {
                                    case "COMPUTERID":
                                        record.ComputerId = Convert.ToInt64(sa2[j + 1],
                                            System.Threading.Thread.CurrentThread.CurrentCulture);
                                        break;
                                    case "USERID":
                                        record.UserId = Convert.ToInt64(sa2[j + 1],
                                            System.Threading.Thread.CurrentThread.CurrentCulture);
                                        break;
                                    case "APPLICATIONID":
                                        record.ApplicationId = Convert.ToInt64(sa2[j + 1],
                                            System.Threading.Thread.CurrentThread.CurrentCulture);
                                        break;
                                    case "DATASETID":
                                        record.DataSetId = Convert.ToInt64(sa2[j + 1],
                                            System.Threading.Thread.CurrentThread.CurrentCulture);
                                        break;
                                    case "FILEID":
                                        record.FileId = Convert.ToInt64(sa2[j + 1],
                                            System.Threading.Thread.CurrentThread.CurrentCulture);
                                        break;
                                    case "COMMENTS":
                                        record.Comments = sa2[j + 1].ToString();
                                        break;
                                    case "CRC":
                                        record.CRC = Convert.ToInt64(sa2[j + 1],
                                            System.Threading.Thread.CurrentThread.CurrentCulture);
                                        break;
                                    case "FILENAME":
                                        record.FileName = sa2[j + 1].ToString();
                                        break;
                                    case "FILEPATH":
                                        record.FilePath = sa2[j + 1].ToString();
                                        break;
                                    case "FILEREFNUMBER":
                                        record.FileRefNumber = sa2[j + 1].ToString();
                                        break;
                                    case "FILESTATUS":
                                        record.FileStatusLong = Convert.ToInt64((sa2[j + 1].ToString()),
                                            System.Threading.Thread.CurrentThread.CurrentCulture);
                                        break;
                                    case "COMPUTERNAME":
                                        record.ComputerName = sa2[j + 1].ToString();
                                        break;
                                    case "USERNAME":
                                        record.UserName = sa2[j + 1].ToString();
                                        break;
                                    case "APPLICATIONNAME":
                                        record.ApplicationName = sa2[j + 1].ToString();
                                        break;
                                    case "DATASETNAME":
                                        record.DataSetName = sa2[j + 1].ToString();
                                        break;
                                    case "USERFULLNAME":
                                        record.UserFullName = sa2[j + 1].ToString();
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                    }

                    // record is null only for empty segments; every non-empty segment is added,
                    // whether or not any of its names matched.
                    if (record != null)
                    {
                        recordCollection.Add(record);
                    }
                }
            }

            return recordCollection.ToArray();

        }

        /// <summary>
        /// Takes an object array of DBFileTrackingRecord. Each record gets its status resolved and
        /// the session's names stamped on, is checked for a file name and path, gets a CRC or
        /// reference-number step, and passes a length check. The records are then queued as one
        /// file tracking task. Exceptions are rethrown so that the caller learns the archive record
        /// was not logged.
        /// </summary>
        public int AddFileTrackingRecord(
            ref Object objRecords, bool isWorkbook)
        {
            if (objRecords == null)
            {
                throw new ArgumentNullException("objRecords", "Argument is null");
            }

            // The error code starts at the general error. An empty array skips the try body
            // entirely and is logged and returned with that code.
            object[] dbFileTrackingArray = (object[])objRecords;
            string failedMsg = "CCFRRecords: FAILED - adding File Tracking Record";
          // this variable is assigned by all code paths
          int dbServiceError = CFRDBDeclarations.DatabaseServiceGeneralError;

            this.ClearLastError();

            if (string.IsNullOrEmpty(m_sInstanceName))
            {
                return 1; //S_FALSE; //No Error - InstanceName is not set
            }

            try
            {
                if ((dbFileTrackingArray != null) && (dbFileTrackingArray.Length > 0))
                {
                    int arraySize = dbFileTrackingArray.Length;

                    ConsistencyCheck();

                    CFRRecordTask dbTaskInfo = new CFRRecordTask(
                        DBServiceTableType.FileTrackingTableType,
                        Convert.ToInt32(arraySize),
                        ref m_sInstanceName,
                        _localDataSource);

                    // isWorkbook false selects the FileArchive operation. A workbook call keeps
                    // whatever operation the CFRRecordTask constructor set.
                    if (isWorkbook == false)
                    {
                        dbTaskInfo.DBOperation = DatabaseOperation.FileArchive;
                    }

                    CDBCommonItems commonDbOperation = new CDBCommonItems(
                        m_sComputerName,
                        m_sUserName,
                        m_sUserFullName,
                        m_sApplicationName,
                        m_sInstanceName);

                    string verifyFieldSizeErrorMsg = string.Empty;

                    for (int i = 0; (i < arraySize) && (string.IsNullOrEmpty(verifyFieldSizeErrorMsg)); ++i)
                    {
                        // checking each item for possible invalid text entries
                        DBFileTrackingRecord record = (DBFileTrackingRecord)dbFileTrackingArray[i];

                        // make sure there are no empty strings when we input to the DB
                        record.SetEmptyStringsToDefaultValues(commonDbOperation);

                        // Resolves the status action from the numeric FileStatusLong that the
                        // parser read from FILESTATUS.
                        record.FileStatus = DBFileTrackingRecord.LookupFileStatusAction(
                                                record.FileStatusLong);
                        // Overwrites any user, full name or computer values parsed from the input
                        // with the session's own values.
                        record.UserName = m_sUserName;
                        record.UserFullName = m_sUserFullName;
                        record.ComputerName = m_sComputerName;

                        // If this a file track from the workbook, the 
                        // file referecnce number will be NULL. This will be ugly
                        // in the SQl database
                        if (isWorkbook == true)
                        {
                            record.FileRefNumber = string.Empty;
                        }

                        // if the user didn't fill out the file name or path, we throw an error and go
                        // immediately into error processing. the file archive process is a legitimate
                        // case of leaving it blank or empty, though. Always use the file name as the
                        // key to this.
                        if (string.IsNullOrEmpty(record.FileName))
                        {
                            // A record without a file name or path is left out of the task. Its
                            // message is stored through LastError and the loop continues with the
                            // next record.
                            string nullDataMsg = "the File Name was missing";
                            failedMsg += nullDataMsg;
                            LastError(ref failedMsg);
                            dbServiceError = CFRDBDeclarations.DatabaseServiceInvalidInput;
                        }
                        else if (string.IsNullOrEmpty(record.FilePath))
                        {
                            string nullDataMsg = "the File Path was missing";
                            failedMsg += nullDataMsg;
                            LastError(ref failedMsg);
                            dbServiceError = CFRDBDeclarations.DatabaseServiceInvalidInput;
                        }
                        else
                        {
                            // When the file name equals the name of the Removed enum member, no
                            // CRC or reference-number work is done, and the record goes straight
                            // to the length check.
                            if (record.FileName !=
                                XcaliburFileStatus.Removed.ToString())
                            {
                                // Joins the path and file name through
                                // CFRDBServiceResources.InsureBackslash. The result is used both
                                // for the CRC calculation and for the File.Exists test.
                                string fileCrcAndReferenceNumber =
                                    CFRDBServiceResources.InsureBackslash(record.FilePath) +
                                    record.FileName;
                                // A CRC of 0 is treated as not yet computed, so it is calculated
                                // from the file on disk using the client process id. fileRef is a
                                // local string, so any reference number returned through it stays
                                // in that local and is not written back to the record.
                                if (record.CRC == 0L)
                                {
                                    string fileRef = record.FileRefNumber;
                                    record.CRC = CommonClass.CalculateCrcForFile(
                                        fileCrcAndReferenceNumber,
                                        ref fileRef, m_dwClientProcessID);
                                }
                                else if ((record.CRC != 0L) && (isWorkbook == false)
                                    && (File.Exists(fileCrcAndReferenceNumber)))
                                {
                                    // In the case of an
                                    // existing file which has been archived, there is no
                                    // reason to update the reference number. In fact, this
                                    // unnecessary call causes the reference number algorithm
                                    // to create a copy of the file in the local temp
                                    // directory.
                                    string fileRef = record.FileRefNumber;
                                    // The reference number is requested with the true flag, and
                                    // the result stays in the local fileRef.
                                    CommonClass.GetFileReferenceNumber(fileCrcAndReferenceNumber,
                                        ref fileRef, true);
                                }
                            }

                            // The length check runs after the CRC and reference steps, so every
                            // field it checks has already been filled in.
                            verifyFieldSizeErrorMsg = record.VerifyTextFieldLengthLimits();
                            dbTaskInfo.FileTrackingCollection.Add(record);
                        }
                    }

                    // The task is queued unless a record failed the length check. Records skipped
                    // for a missing name or path do not stop the queuing.
                    if (string.IsNullOrEmpty(verifyFieldSizeErrorMsg))
                    {
                        GetServiceManager().AddToTaskQueue(dbTaskInfo);
                        dbServiceError = 0;
                    }
                    else
                    {
                        failedMsg += verifyFieldSizeErrorMsg;
                        dbServiceError = CFRDBDeclarations.DatabaseServiceOverLengthRecord;
                    }
                }

            }
            catch (Exception exceptionInfo)
            {
                // As in the other Add* methods, the code and message are set, but the rethrow
                // hands the original exception to the caller before any logging happens.
                dbServiceError = CFRDBDeclarations.DatabaseServiceGeneralError;
                failedMsg += exceptionInfo.Message;

                // if user is logging an archive record, we now expect
                // to see exceptions, or else we don't know when to retract
                // a file archive.
                throw;
            }

            if (dbServiceError != 0)
            {
                GetServiceManager().WriteToFile(failedMsg, null);
            }

            return dbServiceError;
        }

        #endregion

        #region InstrumentError Record Management Implementation
        /// <summary>
        /// Uses the held local data source path as the database file name, then delegates to the
        /// three-argument overload. Exceptions reach the caller unchanged.
        /// </summary>
        public int AddInstErrorRecords(string objRecords, Int64 arraySize)
        {
            try
            {
                object dbInstErrorArray = CastToInstErrorArray(objRecords);
                return AddInstErrorRecords ( ref dbInstErrorArray, arraySize, _localDataSource );
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Queues instrument error records and then commits them. For an Access (mdb) provider, the
        /// error table is created if it is missing and the records are committed directly. For any
        /// other provider, a commit change is queued and the service's commit work is signalled. An
        /// empty array returns the general error code without clearing LatestError and without
        /// logging.
        /// </summary>
        public int AddInstErrorRecords(ref Object objRecords, Int64 arraySize,
            string localDatabaseFileName)
        {
            if (objRecords == null)
            {
                throw new ArgumentNullException("objRecords", "Argument is null");
            }

            string failedMsg = " FAILED - Adding InstrumentError Record";
            Int32 dbServiceError = CFRDBDeclarations.DatabaseServiceGeneralError;

            try
            {
                object[] dbInstErrorArray = (object[])objRecords;
                if ((dbInstErrorArray != null) && (dbInstErrorArray.Length > 0))
                {
                    // The error is cleared only once the array is known to be non-empty, so an
                    // empty call leaves the previous LatestError in place.
                    this.ClearLastError();

                    if (m_sInstanceName == null)
                    {
                        return 1; //S_FALSE;  No Error - InstanceName was not initialized
                    }


                    ConsistencyCheck();
                    // The provider read here decides which commit path runs after the records are
                    // queued.
                    DBProvider provider = GetDBProvider();

                    CFRRecordTask dbTaskInfo = new CFRRecordTask(
                        DBServiceTableType.InstrumentErrorTableType,
                        Convert.ToInt32(arraySize),
                        ref m_sInstanceName,
                        localDatabaseFileName);

                    CDBCommonItems commonDbOperation = new CDBCommonItems(
                        m_sComputerName,
                        m_sUserName,
                        m_sUserFullName,
                        m_sApplicationName,
                        m_sInstanceName);

                    string verifyFieldSizeErrorMsg = string.Empty;

                    // dbServiceError is rewritten for each record: 0 while records pass, and the
                    // over-length code for the first one that fails, which also ends the loop.
                    // With three records where the second is too long, the code goes 0, then
                    // over-length, and the third record is never visited.
                    for (int i = 0; (i < arraySize) && (string.IsNullOrEmpty(verifyFieldSizeErrorMsg)); ++i)
                    {
                        // checking each item for possible invalid text entries
                        DBInstErrorRecord record = (DBInstErrorRecord)dbInstErrorArray[i];

                        // make sure there are no empty strings when we input to the DB
                        record.SetEmptyStringsToDefaultValues(commonDbOperation);

                        verifyFieldSizeErrorMsg = record.VerifyTextFieldLengthLimits();
                        dbTaskInfo.InstErrorCollection.Add(record);

                        if (string.IsNullOrEmpty(verifyFieldSizeErrorMsg))
                        {
                            dbServiceError = 0;
                        }
                        else
                        {
                            failedMsg += verifyFieldSizeErrorMsg;
                            dbServiceError = CFRDBDeclarations.DatabaseServiceOverLengthRecord;
                        }
                    }

                    // Only a fully valid batch is queued. A batch with an over-length record is
                    // dropped and logged below.
                    if (dbServiceError == 0)
                    {
                        GetServiceManager().AddToTaskQueue(dbTaskInfo);
                    }

                    // An empty local path falls back to the caller-supplied alternate source,
                    // whose provider stays invalid unless AlternateDBSource was assigned.
                    // Otherwise an Access source is built from the local path.
                    CFRDBSource accessDBSource;
                    if (string.IsNullOrEmpty(_localDataSource))
                    {
                        accessDBSource = _alternateDbSource;
                    }
                    else
                    {
                        accessDBSource = ServiceManagerClass.CreateAccessDBSource(ref _localDataSource);
                    }
                    // The Access path depends on the table existing. If
                    // CreateInstrumentTableIfNotExists returns false, nothing is committed for
                    // this call.
                    if (provider == DBProvider.mdb)
                    {
                        // for mdb file try to create the instrument table if it is not already there.
                        // It needs to be there to commit data
                        if (CreateInstrumentTableIfNotExists(accessDBSource))
                        {
                            // Commits directly for the given file name rather than through the
                            // service's commit queue.
                            CommitInstrumentRecords(true, localDatabaseFileName);
                        }
                    }
                    else
                    {
                        // for SQL server, we don't need to create instrument error table since
                        // it has to be set up initially for configuration
                        CommitChange commitInstrumentErrorInfo = new CommitChange(true,
                            DBServiceTableType.InstrumentErrorTableType,
                            ref m_sInstanceName,
                            null,
                            null,
                            null);
                        // The change carries the local data source path.
                        commitInstrumentErrorInfo.SetDBSource(ref _localDataSource);
                        // The change is timestamped before it is queued.
                        commitInstrumentErrorInfo.TimestampCommitChange();
                        // The change is enqueued before CommitWork is signalled, so the work that
                        // the signal wakes can already find it in the queue.
                        GetServiceManager().AddToCommitChangeQueue(commitInstrumentErrorInfo);
                        GetServiceManager().SetServiceWorkEvent(WorkEvent.CommitWork);
                    }

                    if (dbServiceError != 0)
                    {
                        GetServiceManager().WriteToFile(failedMsg, null);
                    }
                }
            }
            catch (Exception exceptionInfo)
            {
                dbServiceError = CFRDBDeclarations.DatabaseServiceGeneralError;
                failedMsg += exceptionInfo.Message;
                throw;
            }

            return dbServiceError;
        }

        #endregion

        #region Access Instrument Error Table Creation

        /// <summary>
        /// Returns true when CheckDataBase accepts the source, or after the Inst_error_log and
        /// Inst_Info tables have been created. An empty source uses the service's global
        /// connection. An mdb source gets its own connection string built from its data source path
        /// and password. Errors from opening the connection or running the statements propagate to
        /// the caller, and the finally block closes only a connection that this method opened.
        /// </summary>
        public bool CreateInstrumentTableIfNotExists(CFRDBSource source)
        {
            OleDbConnection conn = null;
            bool connectionWasClosed = false;
            // now create instrument error log table if not exist in the client side accesss database
            bool bSucceeded = CheckDataBase(source);
            try
            {
                if (bSucceeded == false)
                {
                    string connectionString = "";
                    if (source.IsEmptySource())
                    {
                        conn = GetServiceManager().GetGlobalDBConnection;
                    }
                    else if ((source != null) && (source.Provider == DBProvider.mdb))
                    {
                        // security feature - need to stop the error system from accessing this local
                        // database when the user hasn't logged on the DB.

                        // The only access to local Access DB by client side is:
                        //  a) RegisterAppSession
                        //  b) AddInstrumentErrorRecord
                        string strOptionForMDB = @"Provider=Microsoft.Jet.OLEDB.4.0;";
                        // The connection string builder adds the data source and password as
                        // separate keys, so their values are quoted correctly instead of being
                        // joined into the string by hand.
                        OleDbConnectionStringBuilder bldr = new OleDbConnectionStringBuilder ( strOptionForMDB );
                        bldr.DataSource = source.DataSource;
                        bldr ["Jet OLEDB:Database Password"] = source.Password;
                        connectionString = bldr.ConnectionString;
                        conn = new OleDbConnection(connectionString);
                    }
                    // A connection that is already open, such as the shared global one, is used as
                    // is. The flag records that this method opened it, so that only then does it
                    // get closed.
                    if (conn.State != System.Data.ConnectionState.Open)
                    {
                        conn.Open();
                        connectionWasClosed = true;
                    }

                    // CREATE TABLE fails if the table already exists, so this runs only when
                    // CheckDataBase returned false. Comments is a Memo column, so it can hold
                    // longer text than the Text columns.
                    string createSql = @"Create Table Inst_error_log(inst_error_log_id AUTOINCREMENT PRIMARY KEY,computer_info_id Number,user_info_id Number,application_type_id Number,dataset_identifier_id Number,date_time DateTime,instance_name Text,inst_error_code Number,inst_error_severity Number,inst_error_string Text,acquire_mode Number,file_id Number,time_offset Number,inst_info_id Number,response Text,comments Memo)";

                    OleDbCommand cmd = new OleDbCommand(createSql, conn);
                    cmd.ExecuteReader();

                    // create inst_Info table so that inst_error_log table has a reference
                    createSql = @"Create Table Inst_Info(inst_info_id AUTOINCREMENT PRIMARY KEY,inst_name Text)";
                    // Inst_Info is created after Inst_error_log, in the same open connection. If
                    // the first statement throws, the second is never run.
                    cmd = new OleDbCommand(createSql, conn);
                    cmd.ExecuteReader();

                    bSucceeded = true;

                }

            }
            finally
            {
                // Closes the connection only if this method opened it and it is still open. A
                // connection that was open beforehand is left open.
                if (connectionWasClosed && (conn != null) && (conn.State == System.Data.ConnectionState.Open))
                {
                    conn.Close();
                }
            }

            return bSucceeded;
        }

        #endregion
    }
}
