/*
 * Defines the shared vocabulary for building audit-database SQL as text: display labels, database
 * table and column names, SQL keywords and punctuation padded with spaces, length limits and
 * message texts. Compile-time constants combine these into select lists and join conditions.
 * Static readonly fields use Csv, DBFieldSql and AndDBFieldSql to build FROM lists and WHERE joins
 * over the lookup tables, and they are filled in declaration order when the type initializes. Many
 * fragments begin at the column list, so callers prepend SELECT and append their own conditions.
 * Mutable static properties hold the service HResult codes, and static helpers quote,
 * parenthesize, compare and truncate values.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace BrimerelFisher.Foundation.Auditing.CFRDBResources
{
	/// <summary>
	/// Summary description for CFRDBDeclarations.
	/// </summary>
	[Serializable]
	[ClassInterface(ClassInterfaceType.None)]
	[Guid ("B2D24E05-7FFF-49f2-9650-C946BFA39B03")]
	#pragma warning disable 1591
	public sealed class CFRDBDeclarations
	{
		#region Constant Strings

		public const string INVALID_DATABASE = "Invalid database.";


		/// <summary>
		/// Display labels use mixed case with underscores and are separate from the lower-case
		/// column names further down; for example DateTime is "Date_Time" while DatabaseDateTime is
		/// "date_time".
		/// </summary>
		public const string All = "All";
		public const string Id = "Id";
		/// <summary>
		/// Inside this class the simple name DateTime resolves to this constant, not to the
		/// System.DateTime type, so code added here that needs the type must write System.DateTime.
		/// </summary>
		public const string DateTime = "Date_Time";
		public const string DataSetName = "Dataset_Name";
		public const string ComputerName = "Computer_Name";
		public const string UserName = "User_Name";
		public const string FullName = "Full_Name";
		public const string ApplicationName   = "Application_Name";
		public const string TableName =  "Table_Name";
		public const string Committed =  "Committed";
		public const string Event = "Event";
		public const string Response    = "Response";
		public const string Comment    = "Comments";
		public const string TableType  = "Table_Type" ;
		public const string History =	 "History";
		public const string Path = "Path";
		public const string FileName = "File_Name";
		public const string OldRow = "Old_Row";
		public const string NewRow = "New_Row";
		public const string ChangeType = "Change_Type";
		public const string ItemChanged = "Item_Changed";
		public const string OldValue = "Old_Value";
		public const string NewValue = "New_Value";
		public const string UserData_1  = "User_Data_1";
		public const string UserData_2  = "User_Data_2";
		public const string UserData_3  = "User_Data_3";
		public const string UserData_4  = "User_Data_4";
		public const string UserData_5  = "User_Data_5";
		public const string FileStatus  = "File_Status";
		public const string CRC  = "CRC";
		public const string LogId  = "LogId";
		public const string InstanceName  = "Instance_Name";
		public const string InstName  = "Inst_Name";
		public const string InstError_code  = "Inst_Error_code";
		public const string InstError_Severity  = "Inst_Error_Severity";
		public const string InstError_String  = "Inst_Error_String";
		public const string Acquire_Mode  = "Acquire_Mode";
		public const string Time_Offset  = "Time_Offset";
		public const string DeviceVIState  = "Device_VI_State";
		/// <summary>
		/// Verbatim string, so the backslashes are literal separators of a registry subkey path; no
		/// hive is part of the text.
		/// </summary>
		public const string RegistryKeyPath = @"Software\Daltelix\Xcalibur\CFR_Database";
		/// <summary>
		/// Human-readable file-status and file-operation phrases; they are plain sentences with
		/// spaces, not column names.
		/// </summary>
		public const string CreatedStatus = "File Is Created";
		public const string LockedStatus = "File Is Locked";
		public const string CopiedStatus = "File Was Copied";
		public const string MovedStatus = "File Was Moved";
		public const string DeletedStatus = "File Was Deleted";
		public const string ModifiedStatus = "File Was Modified";
		public const string RenamedStatus = "File Was Renamed";
		public const string FileRenamedName = "Result of Rename";
		public const string OldFolderName = "Old Folder Name";
		public const string NewFolderName = "New Folder Name";
		public const string FileMovedName = "Result of File Move";
		public const string FileSavedStatus = "File Is Saved";
		/// <summary>
		/// Limits are counts of characters. Passed as the maximum to EnforceMaxStringLen, a
		/// 300-character dataset name checked against MaxDataSetName (255) comes back cut to its
		/// first 255 characters, and the method returns 1.
		/// </summary>
		public const int MaxComputerName = 128;
		public const int MaxUserName = 128;
		public const int MaxFullUserName = 128;
		public const int MaxAppName = 128;
		public const int MaxLabel = 255;
		public const int MaxUserResponse = 255;
		public const int MaxDataSetName = 255;
		public const int MaxOldRow = 128;
		public const int MaxNewRow = 128;
		public const int MaxChangeType = 128;
		public const int MaxItemChanged = 255;
		public const int MaxOldValue = 255;
		public const int MaxNewValue = 255;
		public const int MaxDataId = 255;
		public const int MaxMemo = 65535;
		public const int MaxInstanceName = 128;
		public const int MaxFileName = 255;
		public const int MaxPath = 255;
		public const int MaxComment = 512;
		public const int MaxFileRefNumber = 20;
		public const int MaxEvent = 255;
		/// <summary>
		/// Holds the same value as MaxUserResponse, 255.
		/// </summary>
		public const int UserResponse = 255;
		public const int MaxOverflow = 1024;
		public const int MaxInstName = 128;
		public const int MaxInstErrorString = 128;
		/// <summary>
		/// Matches the five user_label_N and five user_data_N column names declared below.
		/// </summary>
		public const int NumberOfUserLabels = 5;
		public const long AllRecordSize = 7;
		/// <summary>
		/// Already wrapped in parentheses, so OperatorIn + ValidFileCodes gives " IN
		/// (0,1,2,16,64,256,512)" with no further punctuation needed.
		/// </summary>
		public const string ValidFileCodes = "(0,1,2,16,64,256,512)";
		/// <summary>
		/// The embedded \n sequences split this message into separate lines when it is displayed.
		/// </summary>
		public const string ConnectionDown = "The application has failed to connect to the compliance database.\n It will continue to run and the audit information will be buffered and then logged into the audit database once the connection has been reestablished.\n If this error come up frequently please contact your system administrator for possible configuration or network errors";

		public const string PageUpSystemCmd = "PageUp";
		public const string PageDownSystemCmd = "PageDown";

		/// <summary>
		/// Each keyword carries a space on both sides so fragments can be joined directly: "a" +
		/// OperatorEqual + "b" gives "a = b", and the doubled spaces that appear when two padded
		/// pieces meet are ignored by SQL.
		/// </summary>
		public const string OperatorAnd = " AND ";
		public const string OperatorOr = " OR ";
		public const string OperatorBetween = " BETWEEN ";
		public const string OperatorSmaller = " < ";
		public const string OperatorSmallerEqual = " <= ";
		public const string OperatorEqual = " = ";
		public const string OperatorIn = " IN ";
		public const string OperatorNotEqual = " <> ";
		public const string OperatorLarger = " > ";
		public const string OperatorLargerEqual = " >= ";
		/// <summary>
		/// Unlike the operators above, these combined forms have no leading space, so the text they
		/// follow must already end in whitespace.
		/// </summary>
		public const string OperatorAndSmaller = "AND < ";
		public const string OperatorAndSmallerEqual = "AND <= ";
		public const string OperatorAndLarger = "AND > ";
		public const string OperatorAndLargerEqual = "AND >= ";
		public const string OperatorOrSmaller = "OR < ";
		public const string OperatorOrSmallerEqual = "OR <= ";
		public const string OperatorOrLarger = "OR > ";
		public const string OperatorOrLargerEqual = "OR >= ";
		public const string OperatorAscend = " ASC ";
		public const string OperatorDescend = " DESC ";
		public const string OperatorLike = " LIKE ";
		public const string OperatorUnion = " UNION ";

		/// <summary>
		/// Brackets and parentheses are padded on their outer side only, giving " [name] " and "
		/// (x) ". Comma, single quote and dot carry no padding, so "table.column" and "'value'"
		/// stay tight.
		/// </summary>
		public const string SymbolSpace = " ";
		public const string SymbolLeftBracket = " [";
		public const string SymbolRightBracket = "] ";
		public const string SymbolLeftParenthesis = " (";
		public const string SymbolRightParenthesis = ") ";
		public const string SymbolComma = ",";
		public const string SymbolSingleQuote = "'";
		public const string SymbolDot = ".";
		public const string SymbolMax = " MAX ";
		public const string SymbolWhere = " WHERE ";
		public const string SymbolFrom = " FROM ";
		public const string SymbolDistinct = " DISTINCT ";
		public const string SymbolSelect  = " SELECT ";
		public const string SymbolUpper  = " UPPER ";
		public const string SymbolOrderBy  = " ORDER BY ";
		public const string SymbolTop  = " TOP ";

		/// <summary>
		/// Table names, key column names and data column names, written exactly as they appear in
		/// SQL text. DatabaseInstInformationTable and DatabaseInstInfoTable differ only in letter
		/// case, and the joins built below use DatabaseInstInfoTable.
		/// </summary>
		public const string DatabaseServiceAppName = "Database service";
		public const string DatabaseAppNameUnknown = "Application Unknown";
		public const string DatabaseXCaliberDBVersion = "Xcalibur_DB_Version";
		public const string DatabaseAllTables = "All_Tables";
		public const string DatabaseHistoryTable = "History_log";
		public const string DatabaseEventTable = "Event_log";
		public const string DatabaseFileTrackingTable = "File_tracking_log";
		public const string DatabaseInstInformationTable = "Inst_info";
		public const string DatabaseInstErrorTable = "Inst_error_log";
		public const string DatabaseComputerInformationTable = "Computer_info";
		public const string DatabaseUserInformationTable = "User_info";
		public const string DatabaseApplicationTypeTable = "Application_type";
		public const string DatabaseDataSetIdentifierTable = "Dataset_identifier";
		public const string DatabaseDaltelixFileTable = "Xcalibur_files";
		public const string DatabaseInstInfoTable = "Inst_Info";
		public const string DatabaseServiceEventTable = "Service_Event";
		public const string DatabaseIndexFileRefNumber = "idx_file_ref_num";
		public const string DatabaseOverflowColName = "over_flow";
		/// <summary>
		/// DatabaseInstInfoId and DatabaseInstId hold the same text. The table-qualified constants
		/// below are built from DatabaseInstId.
		/// </summary>
		public const string DatabaseComputerId = "computer_info_id";
		public const string DatabaseUserId = "user_info_id";
		public const string DatabaseApplicationId = "application_type_id";
		public const string DatabaseInstInfoId = "inst_info_id";
		public const string DatabaseDataSetId = "dataset_identifier_id";
		public const string DatabaseFileId = "file_id";
		public const string DatabaseHistoryId = "history_log_id";
		public const string DatabaseEventId = "event_log_id";
		public const string DatabaseFileTrackingId = "file_tracking_log_id";
		public const string DatabaseDateTime = "date_time";
		public const string DatabaseInstanceName = "instance_name";
		public const string DatabaseComments = "comments";
		public const string DatabaseFileReferenceNumber = "file_ref_number";
		public const string DatabaseSourceField = "db_source";
		public const string DatabaseInstId = "inst_info_id";
		public const string DatabaseInstErrorId = "inst_error_log_id";
		/// <summary>
		/// RecID and Type are the aliases that the select lists below give to each log row's id and
		/// its record-type tag.
		/// </summary>
		public const string DatabaseRecordId = "RecID";
		public const string DatabaseRecordType = "Type";
		/// <summary>
		/// Each string is a complete select item. "'E' AS Type" adds a column Type holding E for
		/// every row of that select, so rows from the event, history, file-tracking and
		/// instrument-error logs can be told apart once their results are combined.
		/// </summary>
		public const string DatabaseEventRecordType = "'E' AS Type";
		public const string DatabaseHistoryRecordType = "'H' AS Type";
		public const string DatabaseFileTrackRecordType = "'F' AS Type";
		public const string DatabaseInstErrorRecordType = "'IE' AS Type";
		public const string DatabaseMajorVersion = "Major_Version";
		public const string DatabaseMinorVersion = "Minor_Version";
		public const string DatabaseOldRow = "old_row";
		public const string DatabaseNewRow = "new_row";
		public const string DatabaseChangeType = "change_type";
		public const string DatabaseItemChanged = "item_changed";
		public const string DatabaseOldValue = "old_value";
		public const string DatabaseNewValue = "new_value";
		public const string DatabaseDataId1 = "user_data_1";
		public const string DatabaseDataId2 = "user_data_2";
		public const string DatabaseDataId3 = "user_data_3";
		public const string DatabaseDataId4 = "user_data_4";
		public const string DatabaseDataId5 = "user_data_5";
		public const string DatabaseResponse = "response";
		public const string DatabaseEvent = "event";
		public const string DatabaseFileDateTime = "file_date_time";
		public const string DatabaseCrc = "crc";
		public const string DatabaseFileStatus = "file_status";
		public const string DatabaseLockedAppId = "locked_by_application_id";
		public const string DatabaseLockedDataSetId = "locked_by_dataset_id";
		public const string DatabaseLockedAppName = "locked_by_application_name";
		public const string DatabaseLockedDataSetName = "locked_by_dataset_name";
		public const string DatabaseInstErrorCode = "inst_error_code";
		public const string DatabaseInstErrorSeverity = "inst_error_severity";
		public const string DatabaseInstErrorString = "inst_error_string";
		public const string DatabaseAcquireMode = "acquire_mode";
		public const string DatabaseTimeOffset = "time_offset";
		public const string DatabaseInstName = "inst_name";
		public const string DatabaseUserName = "user_name";
		public const string DatabaseUserFullName = "full_name";
		public const string DatabaseComputerName = "computer_name";
		public const string DatabaseApplicationName = "application_name";
		public const string DatabaseUserLabel1 = "user_label_1";
		public const string DatabaseUserLabel2 = "user_label_2";
		public const string DatabaseUserLabel3 = "user_label_3";
		public const string DatabaseUserLabel4 = "user_label_4";
		public const string DatabaseUserLabel5 = "user_label_5";
		public const string DatabaseDataSetName = "dataset_name";
		public const string DatabaseFileName = "file_name";
		public const string DatabasePath = "path";
		public const string DatabaseNumberRecordWritten = "num_record_written";
		public const string DatabaseNumberTaskQueued = "num_task_queued";
		public const string GeneralDatabaseRecordType = "record_type";
		public const string DatabaseServiceEvent = "service_event";
		/// <summary>
		/// The leading space is required because the alias is appended straight after a column
		/// name: DatabaseHistoryId + DatabaseAsRecordId gives "history_log_id AS RecID".
		/// </summary>
		public const string DatabaseAsRecordId = " AS RecID";
		/// <summary>
		/// Table-qualified form of file_status, so the column stays unambiguous in a FROM list that
		/// joins several tables.
		/// </summary>
		public const string DatabaseFileTrackingLogFileStatus = "File_tracking_log.file_status";
		/// <summary>
		/// These texts are the table names sent to SQL, so changing their spelling changes which
		/// table a query reads.
		/// </summary>
		public const string ConstUncommittedHistoryTable = "Uncommited_history_log";
		public const string ConstUncommittedEventTable = "Uncommited_event_log";
		public const string ConstUncommittedFileTrackingTable = "Uncommited_file_tracking_log";
		public const string ConstUncommittedInstErrorTable = "Uncommited_inst_error_log";


		/// <summary>
		/// Fixed message texts for registration, connection and unspecified failures.
		/// </summary>
		public const string FailRegister = "Failed to register application with Daltelix database service.";
		public const string FailConnection = "Failed to connect to Daltelix database";
		public const string UnspecifiedErr = "Unspecified Error";

		/// <summary>
		/// Const concatenation is folded at compile time, so declaration order does not matter
		/// here. For example, GeneralHistoryComputerId is "History_log.computer_info_id".
		/// </summary>
		public const string GeneralHistoryComputerId = DatabaseHistoryTable + SymbolDot + DatabaseComputerId;
		public const string GeneralHistoryUserId = DatabaseHistoryTable + SymbolDot + DatabaseUserId;
		public const string GeneralHistoryApplicationId = DatabaseHistoryTable + SymbolDot + DatabaseApplicationId;
		public const string GeneralHistoryDataSetId = DatabaseHistoryTable + SymbolDot + DatabaseDataSetId;
		public const string GeneralHistoryFileId = DatabaseHistoryTable + SymbolDot + DatabaseFileId;
		public const string GeneralEventComputerId = DatabaseEventTable + SymbolDot + DatabaseComputerId;
		public const string GeneralEventUserId = DatabaseEventTable + SymbolDot + DatabaseUserId;
		public const string GeneralEventApplicationId = DatabaseEventTable + SymbolDot + DatabaseApplicationId;
		public const string GeneralEventDataSetId = DatabaseEventTable + SymbolDot + DatabaseDataSetId;
		public const string GeneralEventFileId = DatabaseEventTable + SymbolDot + DatabaseFileId;
		public const string GeneralFileTrackComputerId = DatabaseFileTrackingTable + SymbolDot + DatabaseComputerId;
		public const string GeneralFileTrackUserId = DatabaseFileTrackingTable + SymbolDot + DatabaseUserId;
		public const string GeneralFileTrackApplicationId = DatabaseFileTrackingTable + SymbolDot + DatabaseApplicationId;
		public const string GeneralFileTrackDataSetId = DatabaseFileTrackingTable + SymbolDot + DatabaseDataSetId;
		public const string GeneralFileTrackFileId = DatabaseFileTrackingTable + SymbolDot + DatabaseFileId;
		public const string GeneralInstErrorComputerId = DatabaseInstErrorTable + SymbolDot + DatabaseComputerId;
		public const string GeneralInstErrorUserId = DatabaseInstErrorTable + SymbolDot + DatabaseUserId;
		public const string GeneralInstErrorApplicationId = DatabaseInstErrorTable + SymbolDot + DatabaseApplicationId;
		public const string GeneralInstErrorDataSetId = DatabaseInstErrorTable + SymbolDot + DatabaseDataSetId;
		public const string GeneralInstErrorInfoId = DatabaseInstErrorTable + SymbolDot + DatabaseInstId;
		public const string GeneralInstErrorFileId = DatabaseInstErrorTable + SymbolDot + DatabaseFileId;
		/// <summary>
		/// Lookup-table side of each join. Pairing GeneralHistoryComputerId with GeneralComputerId
		/// produces "History_log.computer_info_id = Computer_info.computer_info_id".
		/// </summary>
		public const string GeneralComputerId = DatabaseComputerInformationTable + SymbolDot + DatabaseComputerId;
		public const string GeneralUserId = DatabaseUserInformationTable + SymbolDot + DatabaseUserId;
		public const string GeneralApplicationId = DatabaseApplicationTypeTable + SymbolDot + DatabaseApplicationId;
		public const string GeneralInstInfoTableId = DatabaseInstInfoTable + SymbolDot + DatabaseInstId;
		public const string GeneralDataSetId = DatabaseDataSetIdentifierTable + SymbolDot + DatabaseDataSetId;
		public const string GeneralFileId = DatabaseDaltelixFileTable + SymbolDot + DatabaseFileId;
		public const string GeneralHistoryId = DatabaseHistoryTable + SymbolDot + DatabaseHistoryId;
		public const string GeneralEventId = DatabaseEventTable + SymbolDot + DatabaseEventId;
		public const string GeneralFileTrackId = DatabaseFileTrackingTable + SymbolDot + DatabaseFileTrackingId;
		public const string GeneralInstErrorId = DatabaseInstErrorTable + SymbolDot + DatabaseInstErrorId;
		/// <summary>
		/// Literal column lists for the lookup and file tables, typed out rather than built from
		/// the name constants. Renaming a column constant does not update these.
		/// </summary>
		public const string GeneralUserInfoTableAllItems = "user_info_id, user_name, full_name";
		public const string GeneralComputerInfoTableAllItems = "computer_info_id, computer_name";
		public const string GeneralAppTypeTableAllItems = "application_type_id, application_name, user_label_1, user_label_2, user_label_3, user_label_4, user_label_5";
		public const string GeneralDataSetTableAllItems = "dataset_identifier_id, dataset_name";
		public const string GeneralDaltelixFileTableAllItems = "file_id, file_date_time, file_name, path, computer_info_id, user_info_id, application_type_id, dataset_identifier_id, file_ref_number";
		/// <summary>
		/// These column names are unqualified, so each one must resolve to exactly one table in the
		/// FROM list a caller joins. date_time comes from the log table, and the other five come
		/// from the four lookup tables.
		/// </summary>
		public const string GeneralCommonItems = "date_time, computer_name, user_name, full_name, application_name, dataset_name";
		/// <summary>
		/// A select list with no FROM clause. It begins "history_log_id AS RecID, 'H' AS Type,
		/// date_time, ..." and continues with the history-specific columns, ending with over_flow.
		/// </summary>
		public const string GeneralHistoryTableAllItemsForApp = DatabaseHistoryId + DatabaseAsRecordId + ", " + DatabaseHistoryRecordType + ", " + GeneralCommonItems + ", file_name, path, instance_name, old_row, new_row, change_type, item_changed, old_value, new_value, user_data_1, user_data_2, user_data_3, user_data_4, user_data_5, over_flow";
		/// <summary>
		/// Same pattern as the history list: the id is aliased as RecID, the literal IE is the
		/// Type, then the common items, then file and instrument-error columns ending with response
		/// and comments.
		/// </summary>
		public const string GeneralInstErrorTableAllItemsForApp = DatabaseInstErrorId + DatabaseAsRecordId + ", " + DatabaseInstErrorRecordType + ", " + GeneralCommonItems + ", file_name, path, instance_name, inst_name, inst_error_code, inst_error_severity, inst_error_string, acquire_mode, time_offset, response, comments";

		/// <summary>
		/// The event list adds only instance_name, event, response and comments after the common
		/// items, so it is shorter than the history list.
		/// </summary>
		public const string GeneralEventTableAllItemsForApp = DatabaseEventId + DatabaseAsRecordId + ", " + DatabaseEventRecordType + ", " + GeneralCommonItems + ", instance_name, event, response, comments";
		/// <summary>
		/// The file-tracking list adds file_name, path, crc, file_status and comments after the
		/// common items.
		/// </summary>
		public const string GeneralFileTrackingTableAllItemsForApp = DatabaseFileTrackingId + DatabaseAsRecordId + ", " + DatabaseFileTrackRecordType + ", " + GeneralCommonItems + ", file_name, path, crc, file_status, comments";
		/// <summary>
		/// Unlike the log lists, this one has no RecID alias and no literal Type column.
		/// </summary>
		public const string GeneralServiceEventTableAllItems = "date_time, service_event, num_task_queued, instance_name, num_record_written, record_type";
		/// <summary>
		/// Expands to " SELECT  *  FROM &lt;version table&gt; ORDER BY Major_Version DESC
		/// ,Minor_Version DESC ". The first row returned is the highest major version, and among
		/// equal majors the highest minor.
		/// </summary>
		public const string GeneralReadDatabaseVersionSql = SymbolSelect + " * " + SymbolFrom + DatabaseXCaliberDBVersion + SymbolOrderBy + DatabaseMajorVersion + OperatorDescend + "," + DatabaseMinorVersion + OperatorDescend;
		/// <summary>
		/// Starts at the qualified id with no SELECT keyword, so a caller must prepend it. The
		/// WHERE joins only the four lookup tables. Unlike GeneralInstErrorWhereConditions below,
		/// it does not join the instrument-info or file tables. Because it is built only from
		/// consts, it can itself be const.
		/// </summary>
		public const string GeneralPartialInstErrorSqlCommon = DatabaseInstErrorTable + SymbolDot + DatabaseInstErrorId + DatabaseAsRecordId + ",'IE' AS Type," + GeneralCommonItems + " FROM  " + DatabaseInstErrorTable + ", " + DatabaseComputerInformationTable + "," + DatabaseUserInformationTable + "," + DatabaseApplicationTypeTable + "," + DatabaseDataSetIdentifierTable + " WHERE  " + GeneralInstErrorComputerId + " = " + GeneralComputerId + " AND " + GeneralInstErrorUserId + " = " + GeneralUserId + " AND " + GeneralInstErrorApplicationId + " = " + GeneralApplicationId + " AND " + GeneralInstErrorDataSetId + " = " + GeneralDataSetId;



        #endregion Constant Strings

		#region Property fileds
		/// <summary>
		/// Each hexadecimal literal is above int.MaxValue, so unchecked reinterprets its bits as a
		/// negative int. Without unchecked, the constant conversion would fail to compile.
		/// </summary>
		private static int m_clDBServiceOverLengthRecord = unchecked((int)0x80002113);
		private static int m_ClDBServiceCreateDatabase = unchecked((int)0x80002112);
		private static int m_clDBServiceInvalidInput = unchecked((int)0x80002111);
		private static int m_clDBServiceNoConfiguration = unchecked((int)0x80002110);
		private static int m_clDBServiceConfigOrConnectionError = unchecked((int)0x80002107);
		private static int m_clDBServiceSqlSyntaxError = unchecked((int)0x80002106);
		private static int m_clDBServiceInvalidRecord = unchecked((int)0x80002105);
		private static int m_clDBServiceGeneralError = unchecked((int)0x80002104);
		private static int m_clDBServiceFailedToOpenSource = unchecked((int)0x80002103);
		private static int m_clDBServiceConnectionFailed = unchecked((int)0x80002102);
		private static int m_clDBServiceNullPointer = unchecked((int)0x80002101);
		#endregion

        #region Test Replay Dependent Declarations

        /// <summary>
        /// Reads one uncommitted table with no joins. "WHERE 1=1" lets callers append " AND ..."
        /// conditions without checking whether one is already present: adding
        /// AndEquals(DatabaseUserName, "abc") yields "... WHERE 1=1 AND user_name ='abc'".
        /// </summary>
        public const string CSPartialHistorySqlUncommitted = DatabaseHistoryId + DatabaseAsRecordId + ", " + DatabaseHistoryRecordType + ", " + GeneralCommonItems + ", file_name, path, instance_name, old_row, new_row, change_type, item_changed, old_value, new_value, user_data_1, user_data_2, user_data_3, user_data_4, user_data_5, over_flow FROM " + ConstUncommittedHistoryTable + SymbolWhere + "1=1";
		public const string CSPartialEventSqlUncommitted = DatabaseEventId + DatabaseAsRecordId + ", " + DatabaseEventRecordType + ", " + GeneralCommonItems + ", " + DatabaseInstanceName + ", " + DatabaseEvent + ", " + DatabaseResponse + ", " + DatabaseComments + SymbolFrom + ConstUncommittedEventTable + SymbolWhere + "1=1";
		public const string CSPartialFileTrackingSqlUncommitted = DatabaseFileTrackingId + DatabaseAsRecordId + ", " + DatabaseFileTrackRecordType + ", " + GeneralCommonItems + ", " + DatabaseFileName + ", " + DatabasePath + ", " + DatabaseCrc + ", " + DatabaseFileStatus + ", " + DatabaseComments + SymbolFrom + ConstUncommittedFileTrackingTable + SymbolWhere + "1=1";
		/// <summary>
		/// Must be static readonly rather than const because it calls Csv. Static readonly fields
		/// initialize in textual order, so fields that read CsvStdTables have to stay below it.
		/// Otherwise they would see null, which Csv appends as nothing. The value is "
		/// Computer_info,User_info,Application_type,Dataset_identifier ".
		/// </summary>
		public static readonly string CsvStdTables =
			Csv(DatabaseComputerInformationTable, DatabaseUserInformationTable, DatabaseApplicationTypeTable, DatabaseDataSetIdentifierTable);
		/// <summary>
		/// Csv treats the nested list as a single value: " Event_log,
		/// Computer_info,User_info,Application_type,Dataset_identifier  ". It counts as two
		/// arguments toward Csv's limit.
		/// </summary>
		public static readonly string GeneralEventQueryFromTables = Csv(DatabaseEventTable, CsvStdTables);
		/// <summary>
		/// DBFieldSql supplies the first equality with no AND, and each AndDBFieldSql adds " AND x
		/// = y". The result is " Event_log.computer_info_id = Computer_info.computer_info_id AND
		/// Event_log.user_info_id = User_info.user_info_id ..." through the dataset id.
		/// </summary>
		public static readonly string GeneralEventWhereConditions =
			DBFieldSql(GeneralEventComputerId, GeneralComputerId) + AndDBFieldSql(GeneralEventUserId, GeneralUserId)
			+ AndDBFieldSql(GeneralEventApplicationId, GeneralApplicationId) + AndDBFieldSql(GeneralEventDataSetId, GeneralDataSetId);
		/// <summary>
		/// FROM list plus join conditions. Further filters are appended with a leading AND, since
		/// the WHERE already holds conditions.
		/// </summary>
		public static readonly string GeneralEventFromWhereClause = SymbolFrom + GeneralEventQueryFromTables + SymbolWhere + GeneralEventWhereConditions;
		/// <summary>
		/// Selects only the qualified event id aliased as RecID, over the same joins, giving the
		/// ids without the row data.
		/// </summary>
		public static readonly string GeneralEventPagingSql = DatabaseEventTable + SymbolDot + DatabaseEventId + DatabaseAsRecordId + SymbolFrom + GeneralEventQueryFromTables
				+ SymbolWhere + GeneralEventWhereConditions;
		/// <summary>
		/// Full event select list over the same joins as the paging query. Event rows are not
		/// joined to the file table.
		/// </summary>
		public static readonly string GeneralPartialEventSql = DatabaseEventId + DatabaseAsRecordId + ", " + DatabaseEventRecordType + ", " + GeneralCommonItems
				+ ", " + DatabaseInstanceName + ", " + DatabaseEvent + ", " + DatabaseResponse + ", " + DatabaseComments + SymbolFrom + GeneralEventQueryFromTables
				+ SymbolWhere + GeneralEventWhereConditions;
		/// <summary>
		/// File-tracking counterpart of the event FROM list and join conditions.
		/// </summary>
		public static readonly string GeneralFileTrackingQueryFromTables = Csv(DatabaseFileTrackingTable, CsvStdTables);
		public static readonly string GeneralFileTrackingWhereConditions =
			DBFieldSql(GeneralFileTrackComputerId, GeneralComputerId) + AndDBFieldSql(GeneralFileTrackUserId, GeneralUserId)
			+ AndDBFieldSql(GeneralFileTrackApplicationId, GeneralApplicationId) + AndDBFieldSql(GeneralFileTrackDataSetId, GeneralDataSetId);
		public static readonly string GeneralFileTrackingFromWhereClause = SymbolFrom + GeneralFileTrackingQueryFromTables + SymbolWhere + GeneralFileTrackingWhereConditions;
		/// <summary>
		/// Adds the file table through a second Csv call and the extra equality on file_id. Because
		/// these are WHERE equalities, a file-tracking row whose file_id matches no file-table row
		/// drops out of the result.
		/// </summary>
		public static readonly string GeneralFileTrackPagingSql = DatabaseFileTrackingTable + SymbolDot + DatabaseFileTrackingId + DatabaseAsRecordId + " FROM " + Csv(GeneralFileTrackingQueryFromTables, DatabaseDaltelixFileTable)
				+ SymbolWhere + GeneralFileTrackingWhereConditions + AndDBFieldSql(GeneralFileTrackFileId, GeneralFileId);
		/// <summary>
		/// Same FROM list and joins as the paging query above, with the full file-tracking column
		/// list instead of ids only.
		/// </summary>
		public static readonly string GeneralPartialFileTrackingSql = DatabaseFileTrackingId + DatabaseAsRecordId + ", " + DatabaseFileTrackRecordType + ", "
				+ GeneralCommonItems + ", " + DatabaseFileName + ", " + DatabasePath + ", " + DatabaseCrc + ", " + DatabaseFileStatus + ", " + DatabaseComments
				+ " FROM " + Csv(GeneralFileTrackingQueryFromTables, DatabaseDaltelixFileTable) + SymbolWhere + GeneralFileTrackingWhereConditions
				+ AndDBFieldSql(GeneralFileTrackFileId, GeneralFileId);
		/// <summary>
		/// History counterpart of the event FROM list and join conditions.
		/// </summary>
		public static readonly string GeneralHistoryQueryFromTables = Csv(DatabaseHistoryTable, CsvStdTables);
		public static readonly string GeneralHistoryWhereConditions =
			DBFieldSql(GeneralHistoryComputerId, GeneralComputerId) + AndDBFieldSql(GeneralHistoryUserId, GeneralUserId)
			+ AndDBFieldSql(GeneralHistoryApplicationId, GeneralApplicationId) + AndDBFieldSql(GeneralHistoryDataSetId, GeneralDataSetId);
		public static readonly string GeneralHistoryFromWhereClause = SymbolFrom + GeneralHistoryQueryFromTables + SymbolWhere + GeneralHistoryWhereConditions;
		/// <summary>
		/// Like the file-tracking paging query, this adds the file table and a file_id equality, so
		/// only history rows with a matching file row are returned.
		/// </summary>
		public static readonly string GeneralHistoryPagingSql = DatabaseHistoryTable + SymbolDot + DatabaseHistoryId + DatabaseAsRecordId + " FROM " + Csv(
				GeneralHistoryQueryFromTables, DatabaseDaltelixFileTable) + SymbolWhere + GeneralHistoryWhereConditions + AndDBFieldSql(GeneralHistoryFileId,
				GeneralFileId);
		/// <summary>
		/// Full history column list over the same joins as GeneralHistoryPagingSql, including the
		/// file-table restriction.
		/// </summary>
		public static readonly string GeneralPartialHistorySql = DatabaseHistoryId + DatabaseAsRecordId + ", "
				+ DatabaseHistoryRecordType + ", " + GeneralCommonItems + ", " + DatabaseFileName + ", " + DatabasePath + ", " + DatabaseInstanceName
				+ ", " + DatabaseOldRow + ", " + DatabaseNewRow + ", " + DatabaseChangeType + ", " + DatabaseItemChanged + ", " + DatabaseOldValue
				+ ", " + DatabaseNewValue + ", " + DatabaseDataId1 + ", " + DatabaseDataId2 + ", " + DatabaseDataId3 + ", " + DatabaseDataId4 + ", "
				+ DatabaseDataId5 + ", " + DatabaseOverflowColName + " FROM " + Csv(GeneralHistoryQueryFromTables, DatabaseDaltelixFileTable)
				+ SymbolWhere + GeneralHistoryWhereConditions + AndDBFieldSql(GeneralHistoryFileId, GeneralFileId);
		/// <summary>
		/// Csv accepts at most five values. Here three are passed, and the later
		/// Csv(GeneralInstErrorQueryFromTables, DatabaseDaltelixFileTable) passes two. Listing
		/// table names separately instead of nesting them could push a call past five, and Csv
		/// would then return an empty string.
		/// </summary>
		public static readonly string GeneralInstErrorQueryFromTables =
			Csv(DatabaseInstErrorTable, CsvStdTables, DatabaseInstInfoTable);
		/// <summary>
		/// Adds a fifth equality to the instrument-info table, so an instrument-error row also
		/// needs a matching instrument-info row to be returned.
		/// </summary>
		public static readonly string GeneralInstErrorWhereConditions =
			DBFieldSql(GeneralInstErrorComputerId, GeneralComputerId) + AndDBFieldSql(GeneralInstErrorUserId, GeneralUserId)
			+ AndDBFieldSql(GeneralInstErrorApplicationId, GeneralApplicationId) + AndDBFieldSql(GeneralInstErrorDataSetId, GeneralDataSetId)
			+ AndDBFieldSql(GeneralInstErrorInfoId, GeneralInstInfoTableId);
		/// <summary>
		/// FROM list of five tables with the five join equalities.
		/// </summary>
		public static readonly string GeneralInstErrorFromWhereClause = SymbolFrom + GeneralInstErrorQueryFromTables + SymbolWhere + GeneralInstErrorWhereConditions;
		/// <summary>
		/// Nests the five-table list inside a second Csv call with the file table, keeping that
		/// call at two values, and adds the file_id equality.
		/// </summary>
		public static readonly string GeneralInstErrorPagingSql = DatabaseInstErrorTable + SymbolDot + DatabaseInstErrorId + DatabaseAsRecordId + " FROM " + Csv(
				GeneralInstErrorQueryFromTables, DatabaseDaltelixFileTable) + SymbolWhere + GeneralInstErrorWhereConditions + AndDBFieldSql(GeneralInstErrorFileId,
				GeneralFileId);
		/// <summary>
		/// Full instrument-error column list over the five lookup joins plus the file table.
		/// </summary>
		public static readonly string GeneralPartialInstErrorSql = DatabaseInstErrorId + DatabaseAsRecordId + ", " + DatabaseInstErrorRecordType
				+ ", " + GeneralCommonItems + ", " + DatabaseFileName + ", " + DatabasePath + ", " + DatabaseInstanceName + ", " + DatabaseInstName + ", "
				+ DatabaseInstErrorCode + ", " + DatabaseInstErrorSeverity + ", " + DatabaseInstErrorString + ", " + DatabaseAcquireMode + ", "
				+ DatabaseTimeOffset + ", " + DatabaseResponse + ", " + DatabaseComments + " FROM " + Csv(GeneralInstErrorQueryFromTables,
				DatabaseDaltelixFileTable) + SymbolWhere + GeneralInstErrorWhereConditions + AndDBFieldSql(GeneralInstErrorFileId,
				GeneralFileId);
		/// <summary>
		/// "Common" variants select only RecID, Type and the common items over the lookup joins.
		/// They do not join the file table, so log rows are not filtered by file_id here, unlike
		/// the Partial queries above.
		/// </summary>
		public static readonly string GeneralPartialEventSqlCommon = DatabaseEventTable + SymbolDot + DatabaseEventId + DatabaseAsRecordId
				+ ",'E' AS Type," + GeneralCommonItems + GeneralEventFromWhereClause;
		public static readonly string GeneralPartialHistorySqlCommon = DatabaseHistoryTable + SymbolDot + DatabaseHistoryId + DatabaseAsRecordId
				+ ",'H' AS Type," + GeneralCommonItems + GeneralHistoryFromWhereClause;
		public static readonly string GeneralPartialFileTrackingSqlCommon = DatabaseFileTrackingTable + SymbolDot + DatabaseFileTrackingId
				+ DatabaseAsRecordId + ",'F' AS Type," + GeneralCommonItems + GeneralFileTrackingFromWhereClause;
		/// <summary>
		/// Holds a literal %s marker between the RecID alias and the Type column. string.Format
		/// does not treat %s as a placeholder, so whatever fills it must replace that text itself
		/// before the SQL is used.
		/// </summary>
		public static readonly string CSEventPagingIDsAll = DatabaseEventTable + SymbolDot + DatabaseEventId + DatabaseAsRecordId + "%s"
				+ ",'E' AS Type" + GeneralEventFromWhereClause;
		public static readonly string CSHistoryPagingIDsAll = DatabaseHistoryTable + SymbolDot + DatabaseHistoryId + DatabaseAsRecordId
				+ "%s" + ",'H' AS Type" + GeneralHistoryFromWhereClause;
		public static readonly string CSFileTrackingPagingIDsAll = DatabaseFileTrackingTable + SymbolDot + DatabaseFileTrackingId + DatabaseAsRecordId
				+ "%s" + ",'F' AS Type" + GeneralFileTrackingFromWhereClause;
		public static readonly string CSInstErrorPagingIDsAll = DatabaseInstErrorTable + SymbolDot + DatabaseInstErrorId + DatabaseAsRecordId
				+ "%s" + ",'IE' AS Type" + GeneralInstErrorFromWhereClause;
		#endregion Test Replay Dependent Declarations

        #region Constructor

		/// <summary>
		/// Private constructor plus sealed: the class holds only static members and cannot be
		/// instantiated or derived from.
		/// </summary>
		private CFRDBDeclarations() { }
		#endregion Constructor

		#region Properties

		/// <summary>
		/// Returns an HResult value of 80002113
		/// </summary>
		public static int DatabaseServiceOverLengthRecord
		{
			// Reads the static field, so every caller in the application domain sees the same
			// value.
			get
			{
				return m_clDBServiceOverLengthRecord;
			}
			// Assigning replaces the code for every later reader in the application domain. The
			// starting value comes from the field initializer.
			set
			{
				m_clDBServiceOverLengthRecord = value;
			}
		}

		/// <summary>
		/// Returns an HResult value request to create database that have basic information
		/// </summary>
		public static int DatabaseServiceCreateDatabase
		{
			get
			{
				return m_ClDBServiceCreateDatabase;
			}
			// Like the other setters, this overwrites shared static state rather than a
			// per-instance copy.
			set
			{
				m_ClDBServiceCreateDatabase = value;
			}
		}

		/// <summary>
		/// Returns an HResult value of 80002111
		/// </summary>
		public static int DatabaseServiceInvalidInput
		{
			get
			{
				return m_clDBServiceInvalidInput;
			}
			set
			{
				m_clDBServiceInvalidInput = value;
			}
		}

		/// <summary>
		/// Returns an HResult value of 80002110
		/// </summary>
		public static int DatabaseServiceNoConfiguration
		{
			get
			{
				return m_clDBServiceNoConfiguration;
			}
			set
			{
				m_clDBServiceNoConfiguration = value;
			}
		}

		/// <summary>
		/// Returns an HResult value of 80002107
		/// </summary>
		public static int DatabaseServiceConfigOrConnectionError
		{
			get
			{
				return m_clDBServiceConfigOrConnectionError;
			}
			set
			{
				m_clDBServiceConfigOrConnectionError = value;
			}
		}

		/// <summary>
		/// Returns an HResult value of 80002106
		/// </summary>
		public static int DatabaseServiceSqlSyntaxError
		{
			get
			{
				return m_clDBServiceSqlSyntaxError;
			}
			set
			{
				m_clDBServiceSqlSyntaxError = value;
			}
		}

		/// <summary>
		/// Returns an HResult value of 80002105
		/// </summary>
		public static int DatabaseServiceInvalidRecord
		{
			get
			{
				return m_clDBServiceInvalidRecord;
			}
			set
			{
				m_clDBServiceInvalidRecord = value;
			}
		}

		/// <summary>
		/// Returns an HResult value of 80002104
		/// </summary>
		public static int DatabaseServiceGeneralError
		{
			get
			{
				return m_clDBServiceGeneralError;
			}
			set
			{
				m_clDBServiceGeneralError = value;
			}
		}

		/// <summary>
		/// Returns an HResult value of 80002103
		/// </summary>
		public static int DatabaseServiceFailedToOpenSource
		{
			get
			{
				return m_clDBServiceFailedToOpenSource;
			}
			set
			{
				m_clDBServiceFailedToOpenSource = value;
			}
		}

		/// <summary>
		/// Returns an HResult of 80002102
		/// </summary>
		public static int DatabaseServiceConnectionFailed
		{
			get
			{
				return m_clDBServiceConnectionFailed;
			}
			set
			{
				m_clDBServiceConnectionFailed = value;
			}
		}

		/// <summary>
		/// Returns an HResult value of 80002101
		/// </summary>
		public static int DatabaseServiceNullPointer
		{
			get
			{
				return m_clDBServiceNullPointer;
			}
			set
			{
				m_clDBServiceNullPointer = value;
			}
		}

		#endregion Properties

		#region static methods
		/// <summary>
		/// Enforces the maximum length for a given string parameter.  It takes as
		/// arguments the parameter whose maximum length has to be enforced and
		/// the maximum allowed length.
		/// </summary>
		/// <param name="parameterActualLength"> long on input, (changeable) parameter i.e. string
		/// to which stringLength is applied along with an modification of parameter
		/// if needed.</param>
		/// <param name="parameterMaxLength">maximum allowable length for this parameter</param>
		/// <returns>outMaxLength - 0 no truncating was needed
		/// <para>1 extra characters chopped off from parameter</para></returns>
		public static int EnforceMaxStringLen(ref string parameterActualLength, int parameterMaxLength)
		{
			// Defaults to 0, meaning no truncation; only the branch that cuts the string sets it
			// to 1.
			int outMaxLength = 0;

			// The object cast makes this a plain reference comparison. A null argument is left
			// untouched and the method returns 0.
			if ((object)parameterActualLength != null)
			{
				int parameterStringLength = parameterActualLength.Length;
				// Strict comparison: a 255-character string against a maximum of 255 is kept whole
				// and returns 0, while a 256-character one is cut.
				if (parameterStringLength > parameterMaxLength)
				{
					outMaxLength = 1;
					// Keeps the first parameterMaxLength UTF-16 code units, so a cut can fall
					// between the halves of a surrogate pair. Because the parameter is ref, the
					// caller's variable now refers to the shorter string. A negative maximum makes
					// Substring throw ArgumentOutOfRangeException.
					parameterActualLength = parameterActualLength.Substring(0, parameterMaxLength);
				}
			}
			return outMaxLength;
		}

		/// <summary>
		/// joins up to five strings with "," delimeter to " a1,a2,a3,....,an "
		/// </summary>
		/// <param name="stringValues">String</param>
		/// <returns>" a1,a2,a3,....,an ", or an empty string for more than five values</returns>
		public static string Csv(params string[] stringValues)
		{
			// The builder stays empty when the input is rejected, so the method returns an empty
			// string in that case.
			StringBuilder strBuilder = new StringBuilder();

			// A null array or six or more values yields "". Zero values still pass this check and
			// produce two spaces, "  ".
			if ((stringValues != null) && (stringValues.Length < 6))
			{
				// The opening space lets the result sit directly after keywords such as FROM
				// without extra padding.
				strBuilder.Append(" ");

				foreach (string tempStr in stringValues)
				{
					// The comma decision looks at the builder's length, not the loop position. A
					// null or empty first value leaves the length at 1, so Csv("", "a") gives " a
					// " with no comma. A null later value still gets its comma: Csv("a", null,
					// "b") gives " a,,b ".
					if (strBuilder.ToString().Length > 1)
					{
						strBuilder.Append(",");
					}

					// StringBuilder.Append with a null string appends nothing, so null values
					// leave no text.
					strBuilder.Append(tempStr);
				}

				// Trailing space. Csv("x", "y") returns " x,y ", and nesting a Csv result adds
				// another space inside, which SQL ignores.
				strBuilder.Append(" ");
			}

			return strBuilder.ToString();
		}

        /// <summary>
        /// converts string to "Max(" string ")"
        /// </summary>
        /// <param name="parameterColumnName">string</param>
        /// <returns>"Max(" + string + ")"</returns>
        static public string SqlMax(string parameterColumnName)
		{
			// Parenthesis supplies " (" and ") ", so SqlMax("id") returns " MAX (id) ".
			return " MAX" + Parenthesis(parameterColumnName);
		}

        /// <summary>
        /// converts string to "'" + string + "'"
        /// </summary>
        /// <param name="parameterColumnName">string</param>
        /// <returns>"'" + string + "'"</returns>
        static public string Quote(string parameterColumnName)
		{
			// Doubles embedded single quotes so the value stays one SQL string literal: "it's"
			// becomes "'it''s'". A null value concatenates as nothing, giving "''".
			return SymbolSingleQuote + (parameterColumnName == null ? null : parameterColumnName.Replace("'", "''")) + SymbolSingleQuote;
		}

        /// <summary>
        /// converts string to "(" + string + ")"
        /// </summary>
        /// <param name="parameterColumnName">stirng</param>
        /// <returns>"(" + string + ")"</returns>
        static public string Parenthesis(string parameterColumnName)
		{
			// Only pads and wraps the text. A null argument gives " () ".
			return SymbolLeftParenthesis + parameterColumnName + SymbolRightParenthesis;
		}

        /// <summary>
        /// converts 2 strings to "string + 'string'"
        /// </summary>
        /// <param name="parameterFieldName">string</param>
        /// <param name="parameterFieldValue">string</param>
        /// <returns>"string + 'string'"</returns>
        static public string Equals(string parameterFieldName, string parameterFieldValue)
		{
			// The field name is inserted as given and only the value is quoted:
			// Equals("user_name", "abc") returns " user_name ='abc'". A call with two string
			// arguments binds to this overload rather than to object.Equals(object, object).
			return SymbolSpace + parameterFieldName + " =" + Quote(parameterFieldValue);
		}

        /// <summary>
        /// converts 2 strings to " AND string + 'string'"
        /// </summary>
        /// <param name="parameterFieldName">string</param>
        /// <param name="parameterFieldValue">string</param>
        /// <returns>"AND string + 'string'"</returns>
        static public string AndEquals(string parameterFieldName, string parameterFieldValue)
		{
			// Same form as Equals with a leading " AND ", giving " AND user_name ='abc'", for
			// appending to a WHERE that already has a condition.
			return OperatorAnd + parameterFieldName + " =" + Quote(parameterFieldValue);
		}

        /// <summary>
        /// converts string to "Is Null(string)"
        /// </summary>
        /// <param name="parameterFieldName">string</param>
        /// <returns>"Is Null(string)"</returns>
        static public string SqlNull(string parameterFieldName)
		{
			// Builds a call to a one-argument IsNull function rather than an "IS NULL" test:
			// SqlNull("path") returns " IsNull(path) ".
			return SymbolSpace + "IsNull(" + parameterFieldName + SymbolRightParenthesis;
		}

        /// <summary>
        /// converts string to "Or Null(string)"
        /// </summary>
        /// <param name="parameterFieldName">string</param>
        /// <returns>"Or Null(string)"</returns>
        static public string OrNull(string parameterFieldName)
		{
			// The result is " OR  IsNull(path) "; the doubled space comes from both padded pieces
			// and is harmless in SQL.
			return OperatorOr + SqlNull(parameterFieldName);
		}

        /// <summary>
        /// converts string to "AND Null(string)"
        /// </summary>
        /// <param name="parameterFieldName">string</param>
        /// <returns>"AND Null(string)"</returns>
        static public string AndNull(string parameterFieldName)
		{
			// Same as OrNull but joined with AND.
			return OperatorAnd + SqlNull(parameterFieldName);
		}

        /// <summary>
        /// converts string and long to "string = long"
        /// </summary>
        /// <param name="parameterFieldName">string</param>
        /// <param name="parameterFieldValue">long</param>
        /// <returns>"string = long"</returns>
        static public string Equals(string parameterFieldName, long parameterFieldValue)
		{
			// The number is not quoted: Equals("file_id", 42) gives " file_id= 42". The text uses
			// the current thread's culture, so that culture's negative-sign symbol is used for
			// negative values.
			return SymbolSpace + parameterFieldName + "= " + parameterFieldValue.ToString(Thread.CurrentThread.CurrentCulture);
		}

        /// <summary>
        /// converts string and string to " AND parameterFieldName = parameterFieldValue"
        /// </summary>
        /// <param name="parameterFieldName">string</param>
        /// <param name="parameterFieldValue">string</param>
        /// <returns>" AND string = string"</returns>
        static public string AndDBFieldSql(string parameterFieldName, string parameterFieldValue)
		{
			// The right side is inserted unquoted, which suits comparing two columns as in the
			// join conditions above: " AND History_log.user_info_id = User_info.user_info_id".
			return OperatorAnd + parameterFieldName + OperatorEqual + parameterFieldValue;
		}

        /// <summary>
        /// converts string and string to " parameterFieldName = parameterFieldValue"
        /// </summary>
        /// <param name="parameterFieldName">string</param>
        /// <param name="parameterFieldValue">string</param>
        /// <returns>" string = string"</returns>
        static public string DBFieldSql(string parameterFieldName, string parameterFieldValue)
		{
			// The leading-space, no-AND form used as the first term of a condition list, with
			// AndDBFieldSql supplying each later term.
			return SymbolSpace + parameterFieldName + OperatorEqual + parameterFieldValue;
		}


		#endregion
	}
}
