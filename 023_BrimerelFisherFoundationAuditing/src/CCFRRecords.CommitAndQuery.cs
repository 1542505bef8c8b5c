/*
 * Commits audit records and queries four audit tables (history, event, file tracking, instrument
 * error), moving data between object arrays and a packed string form. In that form a record ends
 * with "~|~", its fields are joined by "!!", and each field is a key and a value joined by "||".
 * The string query overloads parse packed filter, sort and date strings, build a QueryConditions
 * with the provider from _alternateDbSource, call Query with a table type and pack the rows back
 * into a string. The name lookups go through the service manager, use _localDataSource when it is
 * set, and report failure through LastError.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.Threading;
using System.IO;

using System.Data.Common;
using BrimerelFisher.Foundation.Auditing.CFRDBResources;
using BrimerelFisher.Foundation.Auditing.IPCRemotableObjects.Classes;
using BrimerelFisher.Foundation.Auditing.IPCRemotableObjects.Enums;
using BrimerelFisher.Foundation.Configuration;

namespace BrimerelFisher.Foundation.Auditing.RemoteObjectLayer
{
    /// <summary>
    /// Class to CCFRRecords
    /// </summary>
    public partial class CCFRRecords
    {
        /// <summary>
        /// CastToInstErrorArray is a helper function that converts a packaged 
        /// instrument error string into instrument error records
        /// </summary>
        public static object[] CastToInstErrorArray(string instErrorArray)
        {
            try
            {
                // A null argument throws at the Contains check below, because the string is
                // dereferenced there. A string without the "~|~" marker gives no records even if
                // it holds "||" fields, so a single record must still end with its terminator.
                DBInstErrorCollection instErrors = new DBInstErrorCollection();
                // If no records, still just want to return an
                // empty array.
                if (instErrorArray.Contains("~|~"))
                {
                    // Splits on the record terminator, and each piece becomes one
                    // DBInstErrorRecord; any field a piece does not name keeps the record's
                    // default value.
                    object[] instErrorRecords = ParseTokens(instErrorArray, "~|~");
                    for (int i = 0; i < instErrorRecords.Length; i++)
                    {
                        DBInstErrorRecord record = new DBInstErrorRecord();
                        // Each record splits on "!!" into fields; for example
                        // "ErrorCode||12!!InstName||Inst A" gives two fields.
                        foreach (object token in ParseTokens(instErrorRecords[i].ToString(), "!!"))
                        {
                            // Each field splits on "||", and the loop below reads the parts as
                            // alternating key and value, so each field is expected to split into
                            // an even number of parts or pairs[y + 1] indexes past the end.
                            object[] pairs = ParseTokens(token.ToString(), "||");
                            for (int y = 0; y < pairs.Length; y += 2)
                            {
                                // Keys are upper-cased with the current culture before matching,
                                // so "ErrorCode" and "errorcode" both reach the ERRORCODE case.
                                switch (pairs[y].ToString().ToUpper(CultureInfo.CurrentCulture))
                                {
                                    case "ERRORCODE":
                                        // Numeric fields convert with the current thread culture,
                                        // so the sender's number format must match it; a value
                                        // that cannot convert throws and ends the whole parse.
                                        record.ErrorCode = Convert.ToInt64(pairs[y + 1], Thread.CurrentThread.CurrentCulture);
                                        break;
                                    case "ERRORSEVERITY":
                                        record.ErrorSeverity = Convert.ToInt64(pairs[y + 1], Thread.CurrentThread.CurrentCulture);
                                        break;
                                    case "ACQUIREMODE":
                                        record.AcquireMode = Convert.ToInt64(pairs[y + 1], Thread.CurrentThread.CurrentCulture);
                                        break;
                                    case "TIMEOFFSET":
                                        // TIMEOFFSET is parsed as a double with the same culture,
                                        // so the decimal separator must be that culture's; "1.5"
                                        // reads as 1.5 under a culture that uses a point.
                                        record.TimeOffset = Convert.ToDouble(pairs[y + 1], Thread.CurrentThread.CurrentCulture);
                                        break;
                                    case "FILENAME":
                                        record.FileName = pairs[y + 1].ToString();
                                        break;
                                    case "FILEPATH":
                                        record.FilePath = pairs[y + 1].ToString();
                                        break;
                                    case "INSTNAME":
                                        record.InstName = pairs[y + 1].ToString();
                                        break;
                                    case "ERRORSTRING":
                                        record.ErrorString = pairs[y + 1].ToString();
                                        break;
                                    case "USERRESPONSE":
                                        record.UserResponse = pairs[y + 1].ToString();
                                        break;
                                    case "COMMENTS":
                                        record.Comments = pairs[y + 1].ToString();
                                        break;
                                    case "COMPUTERNAME":
                                        record.ComputerName = pairs[y + 1].ToString();
                                        break;
                                    case "USERNAME":
                                        record.UserName = pairs[y + 1].ToString();
                                        break;
                                    case "APPLICATIONNAME":
                                        record.ApplicationName = pairs[y + 1].ToString();
                                        break;
                                    case "DATASETNAME":
                                        record.DataSetName = pairs[y + 1].ToString();
                                        break;
                                    case "USERFULLNAME":
                                        record.UserFullName = pairs[y + 1].ToString();
                                        break;
                                    // Keys not listed above are skipped, so extra fields such as
                                    // RecID do not fail the parse.
                                    default:
                                        break;
                                }
                            }
                        }
                        // The record is added only after all its fields are read, which keeps the
                        // records in the order they appear in the string.
                        instErrors.Add(record);
                    }
                }
                return instErrors.ToArray();
            }
            catch
            {
                // The bare throw rethrows the same exception with its original stack trace, so
                // callers see parse errors exactly as they were raised.
                throw;
            }
        }
        /// <summary>
        /// Method to commit history records into database
        /// </summary>
        /// <returns>integer</returns>
        public int CommitHistory(string fileName, string filePath)
        {
            // The return value is fixed at 0 and carries no status from CommitHistoryRecords; a
            // failure reaches the caller only as an exception from that call.
            CommitHistoryRecords(true, fileName, filePath);
            return 0;
        }

        /// <summary>
        /// Method to commit event records into database
        /// </summary>
        public int CommitEvent()
        {
            // Same pattern as CommitHistory: passes true to the commit routine and returns 0 once
            // it returns.
            CommitEventRecords(true);
            return 0;
        }

        /// <summary>
        /// Method to commit file tracking records into database
        /// </summary>
        public int CommitFileTracking()
        {
            // Same pattern for file tracking records; the 0 carries no status from the commit.
            CommitFileTrackingRecords(true);
            return 0;
        }

        /// <summary>
        /// Commits history, then event, then file tracking records, in that order. If one commit
        /// throws, the later ones do not run, and this method does not undo the commits that
        /// already ran.
        /// </summary>
        public int CommitAll(string fileName, string filePath)
        {
            CommitHistoryRecords(true, fileName, filePath);
            CommitEventRecords(true);
            CommitFileTrackingRecords(true);
            return 0;
        }

        /// <summary>
        /// Get a list of computer names.
        /// </summary>
        public int GetDBComputerNames(ref object databaseComputerNames, ref long parameterNumberOfNames)
        {
            // Clears the last error before the guard, so even a call the guard rejects leaves no
            // earlier message behind.
            ClearLastError();
            //If pointer to computername array not null or number of computers is zero, return null pointer error
            if (databaseComputerNames != null || parameterNumberOfNames == 0)
            {
                // The guard requires a null output reference and a non-zero count. The incoming
                // count is checked only and never used as a limit, because a successful call
                // overwrites it with the real count.
                return CFRDBDeclarations.DatabaseServiceNullPointer;
            }
            long nameCount = 0;
            string[] names = null;
            long[] nameId = null;
            string errorMsg = string.Empty;
            // With no local data source the service manager gets a local errorMsg that is then
            // discarded. Otherwise _localDataSource itself goes in that slot by reference, so
            // anything the service writes to that parameter replaces the field's value for later
            // calls.
            string result = string.IsNullOrEmpty(_localDataSource)
                ? GetServiceManager().GetDBComputerNames(ref names, ref nameId, ref nameCount, ref errorMsg)
                : GetServiceManager().GetDBComputerNames(ref names, ref nameId, ref nameCount, ref _localDataSource);
            // The service reports failure as a non-empty returned string. That string is stored as
            // the last error and mapped to DatabaseServiceGeneralError, and an empty string means
            // success.
            if (result.Length != 0)
            {
                LastError(ref result);
                return CFRDBDeclarations.DatabaseServiceGeneralError;
            }
            // Only the names array is handed back and the ids fetched with it are dropped; the
            // caller receives a string[] typed as object and must cast it back.
            databaseComputerNames = names;
            parameterNumberOfNames = nameCount;
            return 0;
        }

        /// <summary>
        /// Get a list of user names.
        /// </summary>
        public int GetDBUserNames(ref object objDBUserNames, ref long parameterNumberOfNames)
        {
            // Same flow as GetDBComputerNames: clear the error, check for a null output and a
            // non-zero count, query the service, then copy the results out.
            ClearLastError();
            //If pointer to username array not null or number of users is zero, return null pointer error
            if (objDBUserNames != null || parameterNumberOfNames == 0)
            {
                return CFRDBDeclarations.DatabaseServiceNullPointer;
            }
            long nameCount = 0;
            string[] names = null;
            string[] userNames = null;
            long[] nameId = null;
            string errorMsg = string.Empty;
            string result;
            if (string.IsNullOrEmpty(_localDataSource))
            {
                result = GetServiceManager().GetDBUserNames(ref names, ref userNames, ref nameId, ref nameCount, ref errorMsg);
            }
            else
            {
                // As with computer names, _localDataSource is passed by reference here, so the
                // service can replace its value.
                result = GetServiceManager().GetDBUserNames(ref names, ref userNames, ref nameId, ref nameCount, ref _localDataSource);
            }

            if (result.Length != 0)
            {
                LastError(ref result);
                return CFRDBDeclarations.DatabaseServiceGeneralError;
            }
            // Only names is returned; userNames and nameId, which also go to the service, are not
            // handed to the caller.
            objDBUserNames = names;
            parameterNumberOfNames = nameCount;
            return 0;
        }

        /// <summary>
        /// Get a list of applications.
        /// </summary>
        public int GetDBApplicationNames(ref object objDBApplicationNames, ref long numberOfNames)
        {
            // Follows the same clear, guard, query and copy-out sequence as the other name
            // lookups, here for application names.
            ClearLastError();
            //If pointer to application array not null or number of applications is zero, return null pointer error
            if (objDBApplicationNames != null || numberOfNames == 0)
            {
                return CFRDBDeclarations.DatabaseServiceNullPointer;
            }
            long nameCount = 0;
            string[] names = null; long[] nameId = null;
            string errorMsg = string.Empty;
            string result;
            if (string.IsNullOrEmpty(_localDataSource))
            {
                result = GetServiceManager().GetDBApplicationNames(ref names, ref nameId, ref nameCount, ref errorMsg);
            }
            else
            {
                // ToString on the returned string gives that same string, so both branches feed
                // the same length check below.
                result = GetServiceManager().GetDBApplicationNames(ref names, ref nameId, ref nameCount, ref _localDataSource).ToString();
            }
            if (result.Length != 0)
            {
                LastError(ref result);
                return CFRDBDeclarations.DatabaseServiceGeneralError;
            }
            objDBApplicationNames = names;
            numberOfNames = nameCount;
            return 0;
        }

        /// <summary>
        /// Get the instance name.
        /// </summary>
        public int GetInstanceName(ref object objInstanceName)
        {
            // The caller must pass an object[] with at least one slot: any other type throws
            // InvalidCastException here, and an empty array throws IndexOutOfRangeException when
            // slot 0 is written.
            object[] localStringArray = (object[])objInstanceName;
            if (localStringArray == null)
            {
                // A null array is reported as DatabaseServiceNoConfiguration, not as a
                // null-pointer code.
                return CFRDBDeclarations.DatabaseServiceNoConfiguration;
            }
            string tmpString = m_sInstanceName;
            // Slot 0 of the caller's own array receives m_sInstanceName, and the other slots are
            // left as they were.
            localStringArray[0] = tmpString;
            objInstanceName = localStringArray;
            return 0;
        }

        /// <summary>
        /// QueryHistoryTable
        /// </summary>
        public int QueryHistoryTable(long maximumNumberOfRecords,
                                            ref object stringCondition,
                                            ref object objSortCondition,
                                            ref object dateTimeCondition,
                                            ref object objResults,
                                            ref long parameterNumberOfRecord,
                                            ref string parameterSqlString)
        {
            int retErrorCode;

            // Each ref object is cast to object[]; null stays null, while any other type throws
            // InvalidCastException before the query runs.
            object[] objFilterCondition = (object[])stringCondition;
            object[] sortCondition = (object[])objSortCondition;
            object[] dateTimeConditions = (object[])dateTimeCondition;
            object[] tempResults = (object[])objResults;
            // The provider comes from _alternateDbSource, which must be set before any query
            // method runs or this dereference throws; the result buffer travels inside the
            // conditions along with the filters, sort and date arrays.
            QueryConditions tmpConditions = new QueryConditions(_alternateDbSource.GetDBProvider, false, maximumNumberOfRecords, objFilterCondition, sortCondition, dateTimeConditions, tempResults);

            // Query receives the history table type and returns the error code. The result array,
            // record count and SQL string all pass by reference, so Query may update each of them.
            retErrorCode = Query(tmpConditions, DBServiceTableType.DB_HISTORY_SERVICE, ref tempResults, ref parameterNumberOfRecord,  ref parameterSqlString);

            // Copies the array back, because Query received tempResults by reference and may have
            // swapped in a new one.
            objResults = tempResults;

            return retErrorCode;
        }

        /// <summary>
        /// DataSet variant of the history query: the conditions are cast the same way, but rows
        /// come back in historyDS for the startIndex to endIndex range and the record count is not
        /// passed to Query.
        /// </summary>
        public int QueryHistoryTable(long maximumNumberOfRecords,
                                            ref object stringCondition,
                                            ref object objSortCondition,
                                            ref object dateTimeCondition,
                                            ref object objResults,
                                            ref long parameterNumberOfRecord,
                                            ref string parameterSqlString, 
                                            ref DataSet historyDS, 
                                            int startIndex, 
                                            int endIndex)
        {
            int retErrorCode;

            object[] objFilterCondition = (object[])stringCondition;
            object[] sortCondition = (object[])objSortCondition;
            object[] dateTimeConditions = (object[])dateTimeCondition;
            object[] tempResults = (object[])objResults;
            QueryConditions tmpConditions = new QueryConditions(_alternateDbSource.GetDBProvider, false, maximumNumberOfRecords, objFilterCondition, sortCondition, dateTimeConditions, tempResults);

            // This Query overload receives neither tempResults nor the record count, so objResults
            // ends up holding the same array the caller passed in.
            retErrorCode = Query(tmpConditions, DBServiceTableType.DB_HISTORY_SERVICE,  ref parameterSqlString, ref historyDS, startIndex, endIndex);

            objResults = tempResults;

            return retErrorCode;
        }
        /// <summary>
        /// QueryHistoryTable
        /// </summary>
        public int QueryHistoryTable(long maximumNumberOfRecords,
                                            string condition,
                                            string objSortCondition,
                                            string dateTimeCondition,
                                            ref object objResults,
                                            ref long parameterNumberOfRecord,
                                            ref string parameterSqlString)
        {
            int retErrorCode;
            // The conditions arrive as packed strings and are parsed here. A null condition throws
            // because CastDBFilterToObjectArray calls Contains on it, while null sort and date
            // strings give null and an empty array respectively.
            object[] objArrayCondition = CastDBFilterToObjectArray(condition);
            object[] sortCondition = CastCSortArrayToObjectArray(objSortCondition);
            object[] dateTimeConditions = CastDateTimeConditionToObjectArray(dateTimeCondition);
            // The incoming parameterNumberOfRecord sizes the result buffer, so a caller passing
            // 100 gets a 100-slot array for Query to fill or replace; a negative value makes the
            // allocation throw OverflowException.
            object[] tempResults = new Object[parameterNumberOfRecord];
            QueryConditions tmpConditions = new QueryConditions(_alternateDbSource.GetDBProvider, false, maximumNumberOfRecords, objArrayCondition, sortCondition, dateTimeConditions, tempResults);
          
            retErrorCode = Query(tmpConditions, DBServiceTableType.DB_HISTORY_SERVICE, ref tempResults, ref parameterNumberOfRecord, ref parameterSqlString);

            // The rows are packed into one string, so in this overload objResults holds a string
            // rather than an object[].
            objResults = CastHistoryArrayToStringStream(tempResults);

            return retErrorCode;
        }

        /// <summary>
        /// CastHistoryArrayToStringStream is a helper function that converts a packaged 
        /// array of history objects into a standard string to be shipped across the .NET 
        /// remoting boundaries.  
        /// </summary>
        public static string CastHistoryArrayToStringStream(object[] objHistoryArray)
        {
            // Writes the framing the parsers in this class read back: each row becomes
            // "key||value" fields joined by "!!" and ends with "~|~".
            StringBuilder sbRetString = new StringBuilder();
            if (objHistoryArray != null)
            {
                // The foreach casts each element to object[], so an element that is not an array
                // throws InvalidCastException; a null input array gives an empty string.
                foreach (object[] objArray in objHistoryArray)
                {
                    StringBuilder builder = new StringBuilder();
                    object[] history = objArray;
                    // A null row skips the fields but still gets the "~|~" terminator below, so
                    // the number of records matches the number of rows.
                    if (history != null)
                    {
                        // Each row must hold at least 21 values, indices 0 to 20, in this fixed
                        // column order, and null values concatenate as empty text; a row starting
                        // {5, ...} begins "RecID||5!!date_time||".
                        builder.Append("RecID||" + history[0] + "!!");
                        builder.Append("date_time||" + history[1] + "!!");
                        builder.Append("Type||" + history[2] + "!!");
                        builder.Append("computer_name||" + history[3] + "!!");
                        builder.Append("user_name||" + history[4] + "!!");
                        builder.Append("full_name||" + history[5] + "!!");
                        builder.Append("application_name||" + history[6] + "!!");
                        builder.Append("dataset_name||" + history[7] + "!!");
                        builder.Append("file_name||" + history[8] + "!!");
                        builder.Append("path||" + history[9] + "!!");
                        builder.Append("old_row||" + history[10] + "!!");
                        builder.Append("new_row||" + history[11] + "!!");
                        builder.Append("change_type||" + history[12] + "!!");
                        builder.Append("item_changed||" + history[13] + "!!");
                        builder.Append("old_value||" + history[14] + "!!");
                        builder.Append("new_value||" + history[15] + "!!");
                        builder.Append("user_data_1||" + history[16] + "!!");
                        builder.Append("user_data_2||" + history[17] + "!!");
                        builder.Append("user_data_3||" + history[18] + "!!");
                        builder.Append("user_data_4||" + history[19] + "!!");
                        // The last field has no trailing "!!", so a record ends
                        // "...user_data_5||x~|~".
                        builder.Append("user_data_5||" + history[20]);
                    }
                    // Appending the builder copies the row text, with its "~|~", into the result,
                    // so a two-row input yields two terminated records.
                    sbRetString.Append((builder.Append("~|~")));
                }
            }
            return sbRetString.ToString();
        }

        /// <summary>
        /// QueryEventTable
        /// </summary>
        public int QueryEventTable(long maximumNumberOfRecords,
                                            ref Object condition,
                                            ref Object sortCondition,
                                            ref Object dateTimeCondition,
                                            ref object objResults,
                                            ref long parameterNumberOfRecord,
                                            ref string parameterSqlString)
        {
            int retErrorCode;
            object[] objArrayCondition = (object[])condition;
            object[] objSortCondition = (object[])sortCondition;
            object[] dateTimeConditions = (object[])dateTimeCondition;
            object[] tempResults = (object[])objResults;
            QueryConditions tmpConditions = new QueryConditions(_alternateDbSource.GetDBProvider, false, maximumNumberOfRecords, objArrayCondition, objSortCondition, dateTimeConditions, tempResults);
            // Event queries use the DB_CFR_SERVICE table type; otherwise the flow matches the
            // object-array history query.
            retErrorCode = Query(tmpConditions, DBServiceTableType.DB_CFR_SERVICE, ref tempResults, ref parameterNumberOfRecord, ref parameterSqlString);
            objResults = tempResults;

            return retErrorCode;
        }

        /// <summary>
        /// DataSet variant of the event query: rows arrive in eventDS for the index range, and
        /// objResults keeps the array the caller passed.
        /// </summary>
        public int QueryEventTable(long maximumNumberOfRecords,
                                            ref Object condition,
                                            ref Object sortCondition,
                                            ref Object dateTimeCondition,
                                            ref object objResults,
                                            ref long parameterNumberOfRecord,
                                            ref string parameterSqlString,
                                            ref DataSet eventDS,
                                            int startIndex,
                                            int endIndex)
        {
            int retErrorCode;
            object[] objArrayCondition = (object[])condition;
            object[] objSortCondition = (object[])sortCondition;
            object[] dateTimeConditions = (object[])dateTimeCondition;
            object[] tempResults = (object[])objResults;
            QueryConditions tmpConditions = new QueryConditions(_alternateDbSource.GetDBProvider, false, maximumNumberOfRecords, objArrayCondition, objSortCondition, dateTimeConditions, tempResults);
            retErrorCode = Query(tmpConditions, DBServiceTableType.DB_CFR_SERVICE, ref parameterSqlString, ref eventDS, startIndex, endIndex);
            objResults = tempResults;

            return retErrorCode;
        }
        /// <summary>
        /// QueryEventTable
        /// </summary>
        public int QueryEventTable(long parameterMaximumNumberOfRecords,
                                           string parameterCondition,
                                           string sortCondition,
                                           string dateTimeCondition,
                                           ref Object objResults,
                                           ref long parameterNumberOfRecord,
                                           ref string parameterSqlString)
        {
            int retErrorCode;
            object[] objArrayCondition = CastDBFilterToObjectArray(parameterCondition);
            object[] objSortCondition = CastCSortArrayToObjectArray(sortCondition);
            object[] dateTimeConditions = CastDateTimeConditionToObjectArray(dateTimeCondition);
            // As in the string history query, the incoming record count sizes the buffer, and a
            // null parameterCondition throws during filter parsing.
            object[] tempResults = new Object[parameterNumberOfRecord];
            QueryConditions tmpConditions = new QueryConditions(_alternateDbSource.GetDBProvider, false, parameterMaximumNumberOfRecords, objArrayCondition, objSortCondition, dateTimeConditions, tempResults);
            retErrorCode = Query(tmpConditions, DBServiceTableType.DB_CFR_SERVICE, ref tempResults, ref parameterNumberOfRecord, ref parameterSqlString);
            // Event rows are packed with CastEventArrayToStringStream, which writes 11 fields per
            // row.
            objResults = CastEventArrayToStringStream(tempResults);

            return retErrorCode;
        }

        /// <summary>
        /// Packs file name, path and crc from the first table of ds as one record per distinct
        /// file_name. ds must have at least one table with file_name, path and crc columns, or the
        /// lookups throw.
        /// </summary>
        public static string CastValidateDataToStringStream(DataSet ds)
        {
            StringBuilder sbRetString = new StringBuilder();
            List<string> filenamelist = new List<string>();
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                StringBuilder builder = new StringBuilder();
                string Filename = ds.Tables[0].Rows[i]["file_name"].ToString();
                // Only the first row for each file_name is written: rows a.raw, b.raw, a.raw give
                // two records, and a.raw carries the first row's path and crc. The list lookup is
                // linear, so the cost grows with the square of the row count.
                if (!filenamelist.Contains(Filename))
                {
                    filenamelist.Add(Filename);
                    // Unlike the other packers, these keys are upper-case NAME, PATH and CRC, and
                    // the last field keeps its "!!" before "~|~".
                    builder.Append("NAME||" + ds.Tables[0].Rows[i]["file_name"].ToString() + "!!");
                    builder.Append("PATH||" + ds.Tables[0].Rows[i]["path"].ToString() + "!!");
                    builder.Append("CRC||" + ds.Tables[0].Rows[i]["crc"] + "!!");
                    // A crc value that Convert.ToInt64 cannot convert, such as DBNull, throws and
                    // aborts the packing of the whole table.
                    long CheckSum = Convert.ToInt64(ds.Tables[0].Rows[i]["crc"]);
                    sbRetString.Append((builder.Append("~|~")));
                }
            }
            return sbRetString.ToString();
        }

        /// <summary>
        /// CastEventArrayToStringStream
        /// </summary>
        public static string CastEventArrayToStringStream(object[] objEventArray)
        {
            StringBuilder sbRetString = new StringBuilder();
            if (objEventArray != null)
            {
                // Same framing as the history packer: a null array gives an empty string, and a
                // null row gives a bare "~|~".
                foreach (object[] objArray in objEventArray)
                {
                    StringBuilder builder = new StringBuilder();
                    object[] eventValues = objArray;
                    if (eventValues != null)
                    {
                        // Rows must hold at least 11 values, indices 0 to 10, with event, response
                        // and comments in the last three.
                        builder.Append("RecID||" + eventValues[0] + "!!");
                        builder.Append("date_time||" + eventValues[1] + "!!");
                        builder.Append("Type||" + eventValues[2] + "!!");
                        builder.Append("computer_name||" + eventValues[3] + "!!");
                        builder.Append("user_name||" + eventValues[4] + "!!");
                        builder.Append("full_name||" + eventValues[5] + "!!");
                        builder.Append("application_name||" + eventValues[6] + "!!");
                        builder.Append("dataset_name||" + eventValues[7] + "!!");
                        builder.Append("event||" + eventValues[8] + "!!");
                        builder.Append("response||" + eventValues[9] + "!!");
                        builder.Append("comments||" + eventValues[10]);
                    }
                    sbRetString.Append((builder.Append("~|~")));
                }
            }
            return sbRetString.ToString();
        }

        /// <summary>
        /// QueryFileTrackingTable
        /// </summary>
        public int QueryFileTrackingTable(long maximumNumberOfRecords,
                                                  ref object stringCondition,
                                                  ref object sortCondition,
                                                  ref object dateTimeCondition,
                                                  ref object objResults,
                                                  ref long parameterNumberOfRecord,
                                                  ref string parameterSqlString)
        {
            int retErrorCode;
            object[] objFilterCondition = (object[])stringCondition;
            object[] objSortCondition = (object[])sortCondition;
            object[] dateTimeConditions = (object[])dateTimeCondition;
            object[] tempResults = (object[])objResults;
            QueryConditions tmpConditions = new QueryConditions(_alternateDbSource.GetDBProvider, false, maximumNumberOfRecords, objFilterCondition, objSortCondition, dateTimeConditions, tempResults);
            // File tracking queries use DB_RAW_FILE_TRACKING_SERVICE and return rows through
            // tempResults, like the other object overloads.
            retErrorCode = Query(tmpConditions, DBServiceTableType.DB_RAW_FILE_TRACKING_SERVICE, ref tempResults,  ref parameterNumberOfRecord, ref parameterSqlString);

            objResults = tempResults;
            

            return retErrorCode;
        }

        /// <summary>
        /// DataSet variant of the file tracking query: rows arrive in fileTrackDS for startIndex to
        /// endIndex, and objResults keeps the caller's array.
        /// </summary>
        public int QueryFileTrackingTable(long maximumNumberOfRecords,
                                                 ref object stringCondition,
                                                 ref object sortCondition,
                                                 ref object dateTimeCondition,
                                                 ref object objResults,
                                                 ref long parameterNumberOfRecord,
                                                 ref string parameterSqlString, 
                                                 ref DataSet fileTrackDS, 
                                                 int startIndex, 
                                                 int endIndex)
        {
            int retErrorCode;
            object[] objFilterCondition = (object[])stringCondition;
            object[] objSortCondition = (object[])sortCondition;
            object[] dateTimeConditions = (object[])dateTimeCondition;
            object[] tempResults = (object[])objResults;
            QueryConditions tmpConditions = new QueryConditions(_alternateDbSource.GetDBProvider, false, maximumNumberOfRecords, objFilterCondition, objSortCondition, dateTimeConditions, tempResults);
            retErrorCode = Query(tmpConditions, DBServiceTableType.DB_RAW_FILE_TRACKING_SERVICE,  ref parameterSqlString, ref fileTrackDS, startIndex, endIndex);

            objResults = tempResults;


            return retErrorCode;
        }


        /// <summary>
        /// Query File Tracking Table
        /// </summary>
        public int QueryFileTrackingTable(long maximumNumberOfRecords,
                                                 string parameterCondition,
                                                 string sortCondition,
                                                 string dateTimeCondition,
                                                 ref object parameterResults,
                                                 ref long parameterNumberOfRecord,
                                                 ref string parameterSqlString)
        {
            int retErrorCode;
            object[] objArrayCondition = CastDBFilterToObjectArray(parameterCondition);
            object[] objSortCondition = CastCSortArrayToObjectArray(sortCondition);
            object[] dateTimeConditions = CastDateTimeConditionToObjectArray(dateTimeCondition);
            // The incoming record count sizes the buffer, as in the other string overloads.
            object[] tempResults = new Object[parameterNumberOfRecord];
            QueryConditions tmpConditions = new QueryConditions(_alternateDbSource.GetDBProvider, false, maximumNumberOfRecords, objArrayCondition, objSortCondition, dateTimeConditions, tempResults);
            retErrorCode = Query(tmpConditions, DBServiceTableType.DB_RAW_FILE_TRACKING_SERVICE, ref tempResults, ref parameterNumberOfRecord, ref parameterSqlString);
            // The rows are packed with the private file tracking packer, whose column order
            // differs from the history and event packers.
            parameterResults = CastFileTrackingArrayToStringStreams(tempResults);

            return retErrorCode;
        }

        /// <summary>
        /// CastFileTrackingArrayToStringStreams
        /// </summary>
        private static string CastFileTrackingArrayToStringStreams(object[] objRecords)
        {
            StringBuilder sbRetString = new StringBuilder();
            if (objRecords != null)
            {
                foreach (object[] objArray in objRecords)
                {
                    StringBuilder builder = new StringBuilder();
                    object[] fileTracking = objArray;
                    if (fileTracking != null)
                    {
                        // Rows need at least 12 values, and here index 1 is Type and index 2 is
                        // date_time, the reverse of the history, event and instrument error
                        // layouts.
                        builder.Append("RecID||" + fileTracking[0] + "!!");
                        builder.Append("Type||" + fileTracking[1] + "!!");
                        builder.Append("date_time||" + fileTracking[2] + "!!");
                        builder.Append("computer_name||" + fileTracking[3] + "!!");
                        builder.Append("user_name||" + fileTracking[4] + "!!");
                        builder.Append("application_name||" + fileTracking[5] + "!!");
                        builder.Append("dataset_name||" + fileTracking[6] + "!!");
                        builder.Append("file_name||" + fileTracking[7] + "!!");
                        builder.Append("path||" + fileTracking[8] + "!!");
                        builder.Append("crc||" + fileTracking[9] + "!!");
                        builder.Append("file_status||" + fileTracking[10] + "!!");
                        // The crc and file_status fields come before comments, which closes the
                        // record without a trailing "!!".
                        builder.Append("comments||" + fileTracking[11]);
                    }
                    sbRetString.Append((builder.Append("~|~")));
                }
            }
            return sbRetString.ToString();
        }

        /// <summary>
        /// Helper function to access instrument error data
        /// </summary>
        public int QueryInstErrorTable(long maximumNumberOfRecords,
                                                 ref object stringCondition,
                                                 ref object sortCondition,
                                                 ref object dateTimeCondition,
                                                 ref object objResults,
                                                 ref long parameterNumberOfRecord,
                                                 ref string parameterSqlString)
        {
            try
            {
                int retErrorCode;
                object[] objFilterCondition = (object[])stringCondition;
                object[] objSortCondition = (object[])sortCondition;
                object[] dateTimeConditions = (object[])dateTimeCondition;
                object[] tempResults = (object[])objResults;
                QueryConditions tmpConditions = new QueryConditions(_alternateDbSource.GetDBProvider, false, maximumNumberOfRecords, objFilterCondition, objSortCondition, dateTimeConditions, tempResults);
                // Instrument error queries use DB_INST_ERROR_SERVICE, and the surrounding catch
                // only rethrows, so exceptions reach the caller unchanged.
                retErrorCode = Query(tmpConditions, DBServiceTableType.DB_INST_ERROR_SERVICE, ref tempResults, ref parameterNumberOfRecord, ref parameterSqlString);

                objResults = tempResults;

                return retErrorCode;
            }
            catch
            {
                throw;
            }

        }

        /// <summary>
        /// DataSet variant of the instrument error query: it has no try block, so exceptions
        /// propagate directly, and rows arrive in instDS for the index range.
        /// </summary>
        public int QueryInstErrorTable(long maximumNumberOfRecords,
                                                 ref object stringCondition,
                                                 ref object sortCondition,
                                                 ref object dateTimeCondition,
                                                 ref object objResults,
                                                 ref long parameterNumberOfRecord,
                                                 ref string parameterSqlString, 
                                                 ref DataSet instDS, 
                                                 int startIndex, 
                                                 int endIndex)
        {
            int retErrorCode;
            object[] objFilterCondition = (object[])stringCondition;
            object[] objSortCondition = (object[])sortCondition;
            object[] dateTimeConditions = (object[])dateTimeCondition;
            object[] tempResults = (object[])objResults;
            QueryConditions tmpConditions = new QueryConditions(_alternateDbSource.GetDBProvider, false, maximumNumberOfRecords, objFilterCondition, objSortCondition, dateTimeConditions, tempResults);
            retErrorCode = Query(tmpConditions, DBServiceTableType.DB_INST_ERROR_SERVICE, ref parameterSqlString, ref instDS, startIndex, endIndex);

            objResults = tempResults;

            return retErrorCode;
        }



        /// <summary>
        /// Helper function to instrument error data
        /// </summary>
        public int QueryInstErrorTable(long maximumNumberOfRecords,
                                                 string condition,
                                                 string sortCondition,
                                                 string dateTimeCondition,
                                                 ref object objResults,
                                                 ref long parameterNumberOfRecord,
                                                 ref string parameterSqlString)
        {
            try
            {
                int retErrorCode;
                object[] objArrayCondition = CastDBFilterToObjectArray(condition);
                object[] objSortCondition = CastCSortArrayToObjectArray(sortCondition);
                object[] dateTimeConditions = CastDateTimeConditionToObjectArray(dateTimeCondition);
                // The buffer is sized from the incoming record count, and a null condition throws
                // during filter parsing and reaches the caller through the rethrowing catch.
                object[] tempResults = new Object[parameterNumberOfRecord];
                QueryConditions tmpConditions = new QueryConditions(_alternateDbSource.GetDBProvider, false, maximumNumberOfRecords, objArrayCondition, objSortCondition, dateTimeConditions, tempResults);
                retErrorCode = Query(tmpConditions, DBServiceTableType.DB_INST_ERROR_SERVICE, ref tempResults, ref parameterNumberOfRecord, ref parameterSqlString);
                // Packed with CastInstErrorArrayToStringStream, whose keys RecID, date_time,
                // inst_error_string and the rest are written in lower or mixed case.
                objResults = CastInstErrorArrayToStringStream(tempResults);

                return retErrorCode;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Helper function to cast instrument error array to a string stream
        /// </summary>
        public static string CastInstErrorArrayToStringStream(object[] objInstErrorArray)
        {
            StringBuilder sbRetString = new StringBuilder();
            try
            {
                if (objInstErrorArray != null)
                {
                    foreach (object[] objArray in objInstErrorArray)
                    {
                        StringBuilder builder = new StringBuilder();
                        object[] instError = objArray;
                        if (instError != null)
                        {
                            // Rows need at least 11 values, and index 8 holds the instrument error
                            // text written under inst_error_string.
                            builder.Append("RecID||" + instError[0] + "!!");
                            builder.Append("date_time||" + instError[1] + "!!");
                            builder.Append("Type||" + instError[2] + "!!");
                            builder.Append("computer_name||" + instError[3] + "!!");
                            builder.Append("user_name||" + instError[4] + "!!");
                            builder.Append("full_name||" + instError[5] + "!!");
                            builder.Append("application_name||" + instError[6] + "!!");
                            builder.Append("dataset_name||" + instError[7] + "!!");
                            builder.Append("inst_error_string||" + instError[8] + "!!");
                            builder.Append("response||" + instError[9] + "!!");
                            builder.Append("comments||" + instError[10]);
                        }
                        // A null row contributes only "~|~", which keeps one record per row.
                        sbRetString.Append((builder.Append("~|~")));
                    }
                }
            }
            catch
            {
                throw;
            }
            return sbRetString.ToString();
        }

        /// <summary>
        /// CastDBFilterToObjectArray is a helper function that converts a packaged 
        /// database filter into a Database Filter object
        /// </summary>
        public object[] CastDBFilterToObjectArray(string condition)
        {
            // The raw condition string goes to the service manager's WriteToFile before parsing,
            // so it is passed on even when it later fails to parse.
            GetServiceManager().WriteToFile(condition, this);

            DBFilterCollection tmpFilterCollection = new DBFilterCollection();

            // A null condition throws NullReferenceException here, and a string without "~|~"
            // returns an empty filter array.
            if (condition.Contains("~|~"))
            {
                object[] filterRecords = ParseTokens(condition, "~|~");

                for (int i = 0; i < filterRecords.Length; i++)
                {
                    // Records that convert to null or an empty string are skipped, so an empty
                    // piece returned by ParseTokens adds no filter.
                    string str = Convert.ToString(filterRecords[i], Thread.CurrentThread.CurrentCulture);

                    if (!string.IsNullOrEmpty(str))
                    {
                        // Each non-empty record becomes its own DatabaseFilter, so the filters are
                        // independent objects kept in record order.
                        DatabaseFilter record = new DatabaseFilter();

                        foreach (object token in ParseTokens(filterRecords[i].ToString(), "!!"))
                        {
                            object[] pairs = ParseTokens(token.ToString(), "||");

                            for (int y = 0; y < pairs.Length; y += 2)
                            {
                                switch (pairs[y].ToString().ToUpper(CultureInfo.CurrentCulture))
                                {
                                    case "DBCOLUMN":
                                        record.DBColumn = pairs[y + 1].ToString();
                                        break;
                                    case "FILTERVALUE":
                                        record.FilterValue = pairs[y + 1].ToString();
                                        break;
                                    case "LOGICALOPERATOR":
                                        record.LogicalOperator = pairs[y + 1].ToString();
                                        break;
                                    // The sender must use the key spelled COMPARISIONOPERATOR; any
                                    // other spelling falls to the default case and leaves
                                    // ComparisonOperator at its default.
                                    case "COMPARISIONOPERATOR":
                                        record.ComparisonOperator = pairs[y + 1].ToString();
                                        break;
                                    case "SYSTEMCMD":
                                        record.SystemCmd = pairs[y + 1].ToString();
                                        break;
                                    // Dates parse with the current thread culture, so the order of
                                    // day and month follows that culture, and an unparseable date
                                    // throws FormatException and aborts the whole conversion.
                                    case "FROMDATE":
                                        record.FromDateTime = Convert.ToDateTime(pairs[y + 1].ToString(), Thread.CurrentThread.CurrentCulture);
                                        break;
                                    case "TODATE":
                                        record.ToDateTime = Convert.ToDateTime(pairs[y + 1].ToString(), Thread.CurrentThread.CurrentCulture);
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                        tmpFilterCollection.Add(record);
                    }
                }
            }
            // Returns the filters as an object[] in the order their records appear.
            return tmpFilterCollection.ToArray();
        }

       

        /// <summary>
        /// CastCSortArrayToObjectArray
        /// </summary>
        public static object[] CastCSortArrayToObjectArray(string sortCondition)
        {
            // Unlike the filter parsers, a null sort string returns null rather than an empty
            // array; a non-null string without "~|~" returns an empty array.
            SortCriteriaCollection tmpSortCriteriaCollection = new SortCriteriaCollection();

            if (sortCondition != null)
            {
                if (sortCondition.Contains("~|~"))
                {
                    object[] sortCriteriaRecords = ParseTokens(sortCondition, "~|~");
                    // One SortCriteria collects the keys from every record, so the result holds at
                    // most one criterion and a later value for a key replaces an earlier one;
                    // "SORTFIELD||a!!SORTDIRECTION||A~|~SORTFIELD||b~|~" yields field b with
                    // direction 'A'.
                    SortCriteria tmpSortCriteria = new SortCriteria();

                    for (int i = 0; i < sortCriteriaRecords.Length; i++)
                    {
                        foreach (object subToken in ParseTokens(sortCriteriaRecords[i].ToString(), "!!"))
                        {
                            object[] pairs = ParseTokens(subToken.ToString(), "||");
                            for (int y = 0; y < pairs.Length; y += 2)
                            {
                                if (String.Compare(pairs[y].ToString(), "SORTDIRECTION", true, Thread.CurrentThread.CurrentCulture) == 0)
                                {
                                    // Keys match case-insensitively, but the direction value must
                                    // be exactly "A" for ascending; "a", "Asc" or any other value
                                    // gives 'D'.
                                    tmpSortCriteria.SortDirection = (pairs[y + 1].ToString() == "A" ? 'A' : 'D');
                                }
                                else if (String.Compare(pairs[y].ToString(), "SORTFIELD", true, Thread.CurrentThread.CurrentCulture) == 0)
                                {
                                    tmpSortCriteria.SortField = pairs[y + 1].ToString();
                                }
                                else if (String.Compare(pairs[y].ToString(), "LEGALDBSORTFIELD", true, Thread.CurrentThread.CurrentCulture) == 0)
                                {
                                    tmpSortCriteria.LegalDBSortField = pairs[y + 1].ToString();
                                }
                            }
                        }
                    }

                    // Added once, after all records are read, even when no key matched, in which
                    // case the criterion keeps its default values.
                    tmpSortCriteriaCollection.Add(tmpSortCriteria);
                }

                return tmpSortCriteriaCollection.ToArray();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// CastDateTimeConditionToObjectArray
        /// </summary>
        public static object[] CastDateTimeConditionToObjectArray(string dateTimeCondition)
        {
            // A null date string, or one without "~|~", returns an empty array, unlike the sort
            // parser, which returns null for a null string.
            DBFilterCollection tmpFilterCollection = new DBFilterCollection();

            if (dateTimeCondition != null)
            {
                if (dateTimeCondition.Contains("~|~"))
                {
                    object[] filterRecords = ParseTokens(dateTimeCondition, "~|~");

                    for (int i = 0; i < filterRecords.Length; i++)
                    {
                        DatabaseFilter record = new DatabaseFilter();

                        foreach (object token in ParseTokens(filterRecords[i].ToString(), "!!"))
                        {
                            object[] pairs = ParseTokens(token.ToString(), "||");
                            for (int y = 0; y < pairs.Length; y += 2)
                            {
                                // The key is upper-cased and then also compared
                                // case-insensitively, so FROMDATE and TODATE match in any letter
                                // case, and all other keys are ignored.
                                string test = pairs[y].ToString().ToUpper(CultureInfo.CurrentCulture);
                                if (String.Compare(test, "FROMDATE", true, Thread.CurrentThread.CurrentCulture) == 0)
                                {
                                    // Dates parse with the current thread culture, and a value
                                    // that does not parse throws FormatException and aborts the
                                    // whole conversion.
                                    record.FromDateTime = Convert.ToDateTime(pairs[y + 1].ToString(), Thread.CurrentThread.CurrentCulture);
                                }
                                else if (String.Compare(test, "TODATE", true, Thread.CurrentThread.CurrentCulture) == 0)
                                {
                                    record.ToDateTime = Convert.ToDateTime(pairs[y + 1].ToString(), Thread.CurrentThread.CurrentCulture);
                                }
                                tmpFilterCollection.Add(record);
                            }
                        }
                    }
                }
            }

            return tmpFilterCollection.ToArray();
        }

    }
}
