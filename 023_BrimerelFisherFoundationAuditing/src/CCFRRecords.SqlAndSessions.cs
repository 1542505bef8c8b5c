/*
 * Builds the SQL text used to query the audit tables (history, event, file tracking, instrument
 * error levels and their uncommitted copies), and converts query results into the shapes handed
 * back to clients. ConstructFilterSQL picks a table fragment and then appends the filter,
 * date-range and sort clauses. It wraps everything in a row-limited outer query: TOP for SQL
 * Server, ROWNUM with to_timestamp dates for the other provider. A second group of methods
 * registers a client session, storing computer, user, full name and application name and deriving
 * m_sInstanceName. The commit methods then stamp that instance name onto CommitChange items queued
 * with the service manager. RegisterSession must therefore run before any commit, which
 * ConsistencyCheck tests by looking for a null instance name.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Text;
using System.Threading;
using BrimerelFisher.Foundation.Auditing.CFRDBResources;
using BrimerelFisher.Foundation.Auditing.IPCRemotableObjects.Enums;
using BrimerelFisher.Foundation.NativeMethods.Win32;
using BrimerelFisher.Foundation.Auditing.IPCRemotableObjects;

namespace BrimerelFisher.Foundation.Auditing.RemoteObjectLayer
{
    public partial class CCFRRecords
    {
        /// <summary>
        /// Replaces each non-null DataSet's first table with a materialised copy of its
        /// DefaultView, counts rows, and copies the rows into ArrayLists through
        /// CFRDBServiceResources helpers. Only the combined list reaches the caller. It returns
        /// true unless an exception propagates.
        /// </summary>
        public static bool ConvertRecordSetToIndividual(DataSet recordSetHistory, DataSet recordSetEvent, DataSet recordSetFileTracking, DataSet recordSetAll, ref object[] parameterResults)
        {
            var bResult = false;
            var historyResults = new ArrayList();
            var eventResults = new ArrayList();
            var fileTrackingResults = new ArrayList();
            var allResults = new ArrayList();

            try
            {
                int nEventRec = 0, nHistoryRec = 0, nFileRec = 0;
                if (recordSetHistory != null && recordSetHistory.Tables.Count > 0)
                {
                    // DefaultView.ToTable applies the view's current RowFilter and Sort into a new
                    // table. Clearing and re-adding changes the caller's DataSet in place, so any
                    // tables after the first are dropped.
                    DataTable dt = recordSetHistory.Tables[0].DefaultView.ToTable();
                    recordSetHistory.Tables.Clear();
                    recordSetHistory.Tables.Add(dt);
                    nHistoryRec = recordSetHistory.Tables[0].Rows.Count;
                }
                if (recordSetFileTracking != null && recordSetFileTracking.Tables.Count > 0)
                {
                    DataTable dt = recordSetFileTracking.Tables[0].DefaultView.ToTable();
                    recordSetFileTracking.Tables.Clear();
                    recordSetFileTracking.Tables.Add(dt);
                    nFileRec = recordSetFileTracking.Tables[0].Rows.Count;
                }
                if (recordSetEvent != null && recordSetEvent.Tables.Count > 0)
                {
                    DataTable dt = recordSetEvent.Tables[0].DefaultView.ToTable();
                    recordSetEvent.Tables.Clear();
                    recordSetEvent.Tables.Add(dt);
                    nEventRec = recordSetEvent.Tables[0].Rows.Count;
                }
                if (recordSetAll != null && recordSetAll.Tables.Count > 0)
                {
                    DataTable dt = recordSetAll.Tables[0].DefaultView.ToTable();
                    recordSetAll.Tables.Clear();
                    recordSetAll.Tables.Add(dt);
                }


                // An instance is needed because CopyFileTrackingQueryResultsToSafeArray is called
                // as an instance method, while the other copy helpers are static.
                var cdbRes = new CFRDBServiceResources();

                if (nEventRec != 0)
                {
                    CFRDBServiceResources.CopyEventQueryResultsToSafeArray(recordSetEvent, ref eventResults);
                }

                if (nHistoryRec != 0)
                {
                    CFRDBServiceResources.CopyHistoryQueryResultsToSafeArray(recordSetHistory, ref historyResults);
                }

                if (nFileRec != 0)
                {
                    cdbRes.CopyFileTrackingQueryResultsToSafeArray(recordSetFileTracking, ref fileTrackingResults);
                }

                // The combined set is copied only when at least one of the three typed sets had
                // rows; recordSetAll's own row count is not checked here.
                if (nHistoryRec != 0 || nEventRec != 0 || nFileRec != 0)
                {
                    CFRDBServiceResources.CopyCommonItemsResultsToSafeArray(recordSetAll, ref allResults);
                }

                bResult = true;
            }
            catch
            {
                throw;
            }

            // When nothing was collected, parameterResults keeps whatever value the caller passed
            // in.
            if (allResults.Count > 0)
                parameterResults = allResults.ToArray();


            historyResults.Clear();
            eventResults.Clear();
            fileTrackingResults.Clear();
            allResults.Clear();
            return bResult;
        }
        /// <summary>
        /// DataSet-returning variant. It normalises recordSetAll the same way and assigns it to
        /// allDS, leaving allDS unchanged when recordSetAll is null or has no tables.
        /// </summary>
        public static bool ConvertRecordSetToIndividual(DataSet recordSetHistory, DataSet recordSetEvent, DataSet recordSetFileTracking, DataSet recordSetAll, ref DataSet allDS)
        {
            var bResult = false;

            try
            {
                if (recordSetAll != null && recordSetAll.Tables.Count > 0)
                {
                    DataTable dt = recordSetAll.Tables[0].DefaultView.ToTable();
                    recordSetAll.Tables.Clear();
                    recordSetAll.Tables.Add(dt);
                    allDS = recordSetAll;
                }


                bResult = true;
            }
            catch
            {
                throw;
            }


            return bResult;
        }        


        /// <summary>
        /// Returns " SELECT  TOP n" only for SQL Server with a nonzero limit. For example, 500
        /// gives " SELECT  TOP 500"; any other provider, or a limit of 0, gives a plain " SELECT ".
        /// </summary>
        private static string GetSQLStmtPrologueBasedOnDBType(long lMaxNumRecords, DBProvider eProvider)
        {
            string rString;
            if (eProvider == DBProvider.SqlServer && lMaxNumRecords != 0)
            {
                rString = " SELECT  TOP " + lMaxNumRecords;
            }
            else
            {
                rString = " SELECT ";
            }
            return rString;
        }


        /// <summary>
        /// Assembles the full query into rsRtnSQL. The inner query is built as SELECT, then the
        /// table fragment, string filters, system-command filters and date filters. The sort is
        /// kept apart so it can be placed in the outer wrapper, which also applies the row limit.
        /// It always returns 0, and an unmatched table type leaves the fragment empty.
        /// </summary>
        private int ConstructFilterSQL(QueryConditions QC, DBServiceTableType eTable, ref string rsRtnSQL)
        {
            var eProvider = GetDBProvider();
            var ssTable = string.Empty;



            switch (eTable)
            {
                case DBServiceTableType.eHistoryLog:
                    ssTable = CFRDBDeclarations.GeneralPartialHistorySql;
                    break;
                case DBServiceTableType.eEventLog:
                    ssTable = CFRDBDeclarations.GeneralPartialEventSql;
                    break;
                case DBServiceTableType.eFileTrackingLog:
                    ssTable = CFRDBDeclarations.GeneralPartialFileTrackingSql;
                    break;
                case DBServiceTableType.eInstErrorLevels:
                    ssTable = CFRDBDeclarations.GeneralPartialInstErrorSql;
                    break;
                case DBServiceTableType.eCommittedHistoryLog:
                    // The committed cases read the Uncommited_* tables and end with WHERE 1=1, so
                    // every later clause can start with AND.
                    ssTable = "history_log_id AS RecID, 'H' AS Type, date_time, computer_name, user_name, full_name, application_name, dataset_name, file_name, path, instance_name, old_row, new_row, change_type, item_changed, old_value, new_value, user_data_1, user_data_2, user_data_3, user_data_4, user_data_5, over_flow FROM Uncommited_history_log WHERE 1=1";
                    // Forcing SQL Server here switches the date clauses to #...# literals and the
                    // wrapper to TOP, whatever GetDBProvider returned.
                    eProvider = DBProvider.SqlServer;
                    break;
                case DBServiceTableType.eCommittedEventLog:
                    ssTable = "event_log_id AS RecID, 'E' AS Type, date_time, computer_name, user_name, full_name, application_name, dataset_name, instance_name, event, response, comments FROM Uncommited_event_log WHERE 1=1";
                    eProvider = DBProvider.SqlServer;
                    break;
                case DBServiceTableType.eCommittedFileTrackingLog:
                    ssTable =
                            "file_tracking_log_id AS RecID, 'F' AS Type, date_time, computer_name, user_name, full_name, application_name, dataset_name, file_name, path, crc, file_status, comments FROM Uncommited_file_tracking_log WHERE 1=1";
                    eProvider = DBProvider.SqlServer;
                    break;
                default:
                    break;
            }



            var sSql = string.Empty;
            sSql = sSql + " SELECT " + ssTable;


            // All three appends extend the inner WHERE clause, so their order only affects the
            // text, not which rows match.
            ConstructStringFilterSQL(ref sSql, QC.Filters, eProvider);
            ConstructStringFilterSQL(ref sSql, QC.SystemCmd(), eProvider);
            ConstructDateTimeSQL(eProvider, ref sSql, QC.DateTime());




            var sSort = string.Empty;
            ConstructSortSQL(ref sSort, QC.Sort());






            // A MaxRecords of 0 means no limit was given and becomes 10000; for example, 250 stays
            // 250.
            var lngMaxRecords = QC.MaxRecords() != 0 ? QC.MaxRecords() : 10000;
            string ssPrefixOuterSql;
            string ssPostfix;

            if (eProvider == DBProvider.SqlServer)
            {
                {
                    // Produces "SELECT TOP n * FROM ( inner ) sort", so the ORDER BY applies to
                    // the outer select alongside TOP.
                    ssPrefixOuterSql = "SELECT TOP " + lngMaxRecords + " * FROM ( ";
                    ssPostfix = ") " + sSort;
                }
            }
            else
            {
                // The sort goes inside the middle subquery and ROWNUM is tested outside it, so the
                // limit is taken after ordering. The result is "SELECT * FROM (SELECT * FROM (
                // inner ) sort )WHERE ROWNUM<=n".
                ssPrefixOuterSql = "SELECT * FROM (SELECT * FROM ( ";
                ssPostfix = ")" + sSort + ")WHERE ROWNUM<=" + lngMaxRecords + "";
            }
            rsRtnSQL = ssPrefixOuterSql + sSql + ssPostfix;

            return 0;
        }



        /// <summary>
        /// Builds one ValidateData array with file name, path and CRC for each row of the first
        /// table, and adds that array to SA as a single element. Errors are written to the service
        /// trace file and then rethrown.
        /// </summary>
        private bool ConvertFileTrackRecord(DataSet ds, ref ArrayList SA)
        {
            var dr = ds.CreateDataReader();
            try
            {

                var nCount = ds.Tables[0].Rows.Count;
                var arrayOfStruct = new ValidateData[nCount];

                for (var i = 0; i < nCount; i++)
                {
                    {
                        arrayOfStruct[i].Name = ds.Tables[0].Rows[i]["file_name"].ToString();
                        arrayOfStruct[i].Path = ds.Tables[0].Rows[i]["path"].ToString();

                        // A DBNull crc leaves CRC at its default value; otherwise it is parsed
                        // with the current thread culture.
                        if (ds.Tables[0].Rows[i]["crc"] != DBNull.Value)
                            arrayOfStruct[i].CRC = Convert.ToInt64(ds.Tables[0].Rows[i]["crc"], Thread.CurrentThread.CurrentCulture);
                    }
                }
                SA.Add(arrayOfStruct);

            }
            catch (Exception e)
            {
                GetServiceManager().WriteToFile(e.Message, this);
                throw;
            }


            return true;
        }



        /// <summary>
        /// Builds a date-range clause with #-delimited literals. The first filter opens with "AND
        /// (", later ones with "OR (". A BETWEEN filter becomes an inclusive &gt;= / &lt;= pair,
        /// while a one-sided filter uses the operator text after any leading OR or AND.
        /// </summary>
        private string ConstructDateTimeSql(DBFilterCollection filterList)
        {
            //Construct sql statement

            var sb = new StringBuilder();

            for (var i = 0; i < filterList.Count; i++)
            {
                if (i == 0)
                {
                    // " AND ".Trim() is "AND", so this method's prefix has no leading space,
                    // unlike the " AND  (" used in ConstructDateTimeSQL.
                    sb.Append(" AND ".Trim() + " (");
                }
                else
                {
                    sb.Append(" OR ".Trim() + " (");
                }
                // In a .NET custom format the "/" and ":" characters are replaced by the culture's
                // separators, so with the current culture the output follows the thread's locale.
                var FORMAT_DATEONLY = "MM/dd/yyyy HH:mm:ss";
                var dbFilter = (DatabaseFilter)filterList[i];


                var fromDateTime =
                    Convert.ToDateTime(dbFilter.FromDateTime, Thread.CurrentThread.CurrentCulture).ToString(
                    FORMAT_DATEONLY, Thread.CurrentThread.CurrentCulture).ToString();
                var toDateTime =
                    Convert.ToDateTime(dbFilter.ToDateTime, Thread.CurrentThread.CurrentCulture).ToString(
                        FORMAT_DATEONLY, Thread.CurrentThread.CurrentCulture).ToString();

                // The comparison trims only the filter's operator, because " BETWEEN ".Trim() is
                // already "BETWEEN"; the match is case-sensitive.
                if (string.Compare(dbFilter.LogicalOperator.Trim(), " BETWEEN ".Trim()) == 0)
                {
                    sb.Append(dbFilter.DBColumn + " >= # " + fromDateTime + "# AND " + dbFilter.DBColumn + " <= #" + toDateTime + "# ");

                    if (sb.Length != 0)
                    {
                        sb.Append(") ");
                    }
                }
                else
                {
                    if (i == 0)
                    {
                        sb.Append(" (" + dbFilter.DBColumn + " " + dbFilter.LogicalOperator + " " + fromDateTime);
                    }
                    else
                    {
                        if (i == 1)
                        {
                            if (dbFilter.LogicalOperator.Contains("OR"))
                            {
                                // The arithmetic reduces to Substring(IndexOf("OR") + 2), which
                                // keeps everything after "OR". For example, "OR >=" gives IndexOf
                                // 0, length 5, subtery_two 3 and len_two 2, so the result is "
                                // >=".
                                var subtring_one = dbFilter.LogicalOperator.IndexOf("OR");
                                var len_one = dbFilter.LogicalOperator.Length;
                                var subtery_two = dbFilter.LogicalOperator.Length - subtring_one - 2;
                                var len_two = len_one - subtery_two;
                                var logicalOperator = dbFilter.LogicalOperator.Substring(len_two);
                                sb.Append(" OR " + dbFilter.DBColumn + " " + logicalOperator + " " + fromDateTime);
                            }
                            else if (dbFilter.LogicalOperator.Contains("AND"))
                            {
                                // Same reduction with a three-letter keyword: "AND <" gives
                                // IndexOf 0, length 5, subtery_two 2 and len_two 3, so the result
                                // is " <".
                                var subtring_one = dbFilter.LogicalOperator.IndexOf("AND");
                                var len_one = dbFilter.LogicalOperator.Length;
                                var subtery_two = dbFilter.LogicalOperator.Length - subtring_one - 3;
                                var len_two = len_one - subtery_two;
                                var logicalOperator = dbFilter.LogicalOperator.Substring(len_two);
                                sb.Append(" AND " + dbFilter.DBColumn + " " + logicalOperator + " " + fromDateTime);
                            }
                        }
                    }
                }
            }

            // With several filters, one extra "(" goes after "AND " and one ")" goes before the
            // trailing space. This groups all the OR-joined alternatives so the leading AND
            // applies to the whole set.
            if (filterList.Count > 1)
            {
                sb.Insert(4, "(");
                sb.Insert(sb.Length - 1, ")");
            }
            return sb.ToString();
        }                


        /// <summary>
        /// Appends the date-range clause for ConstructFilterSQL. SQL Server gets #MM/dd/yyyy
        /// HH:mm:ss# literals in invariant format. Any other provider gets to_timestamp calls with
        /// a matching mask and a BETWEEN taken from the filter's own operator. Nothing is appended
        /// when the list is empty.
        /// </summary>
        private static void ConstructDateTimeSQL(DBProvider eProvide, ref string sSQL, DBFilterCollection FilterList)
        {

            var nFilters = FilterList.Count;
            if (nFilters > 0)
            {
                CommonClass.GetLocaleTimeFormatString();

                var sb = new StringBuilder();

                for (var i = 0; i < nFilters; i++)
                {
                    // A later range opens an OR group here; a later one-sided filter opens its own
                    // group below, joined by its AND or OR.
                    if (i == 0)
                        sb.Append(" AND  (");
                    else if (string.Compare(((DatabaseFilter)FilterList[i]).LogicalOperator.Trim(), " BETWEEN ".Trim()) == 0)
                        sb.Append(" OR  (");
                    // The first filter opens " AND  (", and a later BETWEEN opens " OR  (". A
                    // later one-sided filter writes its own " OR (" or " AND (" further down, so
                    // every entry closes exactly the parentheses it opened.
                    var dbFilter = (DatabaseFilter)FilterList[i];

                    string fromDateTime, toDateTime, syn;

                    // fDt.ToString() uses the current culture's default format, which may include
                    // AM/PM. toDateTime starts as the same text and is overwritten only for
                    // BETWEEN.
                    var fDt = dbFilter.FromDateTime;
                    fromDateTime = fDt.ToString();
                    toDateTime = fromDateTime;



                    // The to_timestamp mask matches FORMAT_DATEONLY field for field: MM month, dd
                    // day, yyyy year, hh24 24-hour hour, mi minutes and ss seconds.
                    var timeIn = "MM/dd/yyyy hh24:mi:ss";

                    // Converted to 24-hour text up front, because the non-SQL-Server paths parse
                    // fromDT rather than fromDateTime.
                    var fromDT = RemoveAMPM(fromDateTime);
                    var datetimecolumn = string.Empty;
                    const string FORMAT_DATEONLY = "MM/dd/yyyy HH:mm:ss";

                    if (string.Compare(dbFilter.LogicalOperator.Trim(), " BETWEEN ".Trim()) == 0)
                    {
                        if (eProvide == DBProvider.SqlServer)
                        {
                            var tDt = dbFilter.ToDateTime;
                            toDateTime = tDt.ToString();

                            // Convert.ToDateTime without a culture parses with the current
                            // culture, matching how ToString produced the text. Re-formatting with
                            // InvariantCulture then fixes the separators as "/" and ":".
                            var convertedDt = Convert.ToDateTime(toDateTime);
                            toDateTime = convertedDt.ToString(FORMAT_DATEONLY, CultureInfo.InvariantCulture);


                            var convertedDtfDt = Convert.ToDateTime(fromDateTime);
                            fromDateTime = convertedDtfDt.ToString(FORMAT_DATEONLY, CultureInfo.InvariantCulture);

                            // Gives "col >= # from# AND col <= #to# ", an inclusive range on both
                            // ends.
                            sb.Append(dbFilter.DBColumn + " >= # " + fromDateTime + "# AND " + dbFilter.DBColumn + " <= #" + toDateTime + "# ");
                        }


                        else
                        {
                            var tDt = dbFilter.ToDateTime;
                            toDateTime = tDt.ToString();
                            // The end value also has AM/PM removed before parsing, so both bounds
                            // pass through the same 24-hour conversion.
                            var tempToStr = RemoveAMPM(toDateTime);


                            var convertedTempDt = Convert.ToDateTime(tempToStr);
                            tempToStr = convertedTempDt.ToString(FORMAT_DATEONLY, CultureInfo.InvariantCulture);


                            var convertedfromDt = Convert.ToDateTime(fromDT);
                            fromDT = convertedfromDt.ToString(FORMAT_DATEONLY, CultureInfo.InvariantCulture);

                            datetimecolumn = "to_timestamp('" + fromDT + "', '" + timeIn + "')";
                            toDateTime = "to_timestamp('" + tempToStr + "', '" + timeIn + "')";
                            // The filter's operator is inserted as given, producing "col BETWEEN
                            // to_timestamp('from', mask) AND to_timestamp('to', mask)".
                            sb.Append(dbFilter.DBColumn + " " + dbFilter.LogicalOperator + " " + datetimecolumn + " AND " + toDateTime);
                        }
                        if (sb.Length != 0)
                        {
                            sb.Append(") ");
                        }
                    }
                    else
                    {
                        // For one-sided filters only the From value is used; SQL Server receives
                        // the culture-default fDt.ToString() text instead of a formatted literal.
                        if (eProvide != DBProvider.SqlServer)
                            datetimecolumn = "to_timestamp('" + Convert.ToDateTime(fromDT).ToString(FORMAT_DATEONLY, CultureInfo.InvariantCulture) + "', '" + timeIn + "')";
                        if (i == 0)
                        {
                            if (eProvide == DBProvider.SqlServer)
                                sb.Append(" (" + dbFilter.DBColumn + " " + dbFilter.LogicalOperator + " " + fromDateTime);
                            else
                                sb.Append(" (" + dbFilter.DBColumn + " " + dbFilter.LogicalOperator + " " + datetimecolumn);
                        }
                        else
                        {
                            if (i >= 1)
                            {
                                if (dbFilter.LogicalOperator.Contains("OR"))
                                {
                                    // As in ConstructDateTimeSql, the operator becomes the text
                                    // after "OR"; for example, "OR <=" yields " <=".
                                    var subtring_one = dbFilter.LogicalOperator.IndexOf("OR");
                                    var len_one = dbFilter.LogicalOperator.Length;
                                    var subtery_two = dbFilter.LogicalOperator.Length - subtring_one - 2;
                                    var len_two = len_one - subtery_two;
                                    syn = dbFilter.LogicalOperator.Substring(len_two);
                                    if (eProvide == DBProvider.SqlServer)
                                        sb.Append(" OR (" + dbFilter.DBColumn + " " + syn + " " + fromDateTime);
                                    else
                                        sb.Append(" OR (" + dbFilter.DBColumn + " " + syn + " " + datetimecolumn);
                                }
                                else if (dbFilter.LogicalOperator.Contains("AND"))
                                {
                                    // Here the text after "AND" is kept; for example, "AND >"
                                    // yields " >".
                                    var subtring_one = dbFilter.LogicalOperator.IndexOf("AND");
                                    var len_one = dbFilter.LogicalOperator.Length;
                                    var subtery_two = dbFilter.LogicalOperator.Length - subtring_one - 3;
                                    var len_two = len_one - subtery_two;
                                    syn = dbFilter.LogicalOperator.Substring(len_two);
                                    if (eProvide == DBProvider.SqlServer)
                                        sb.Append(" AND (" + dbFilter.DBColumn + " " + syn + " " + fromDateTime);
                                    else
                                        sb.Append(" AND (" + dbFilter.DBColumn + " " + syn + " " + datetimecolumn);
                                }
                            }
                        }
                        // The first one-sided filter opened two parentheses (" AND  (" and " ("),
                        // so it closes with "))". Later ones opened one, so they close with ")".
                        sb.Append(i == 0 ? ")) " : ") ");
                    }
                }

                // The same grouping as in ConstructDateTimeSql: insert "(" at index 4 and ")"
                // before the final space, wrapping every alternative after the leading AND.
                if (nFilters > 1)
                {
                    sb.Insert(4, "(");
                    sb.Insert(sb.Length - 1, ")");
                }
                sSQL = sSQL + sb.ToString();
            }


        }
        
        /// <summary>
        /// Turns "date h:mm:ss AM|PM" text into 24-hour "date HH:mm:ss". For example, "d 3:07:09
        /// PM" becomes "d 15:07:09", "d 12:30:00 PM" becomes "d 12:30:00", and "d 12:05:00 AM"
        /// becomes "d 00:05:00". Input without AM or PM is returned unchanged. The input must split
        /// on spaces with the time second and hold three colon-separated parts.
        /// </summary>
        private static string RemoveAMPM(string str)
        {
            var rstring = string.Empty;
            if (str.Contains("AM"))
            {
                rstring = str.Replace("AM", "");
                // TrimEnd with an empty character array trims trailing white space, removing the
                // gap left where "AM" was.
                rstring = rstring.TrimEnd(new char[0]);
                var substring1 = rstring.Split(' ');
                var subzero = substring1[1].Split(':');
                var hour = Convert.ToInt32(subzero[0]);
                if (hour == 12)
                    subzero[0] = "00";
                substring1[1] = subzero[0] + ":" + subzero[1] + ":" + subzero[2];
                rstring = substring1[0] + " " + substring1[1];
                rstring = rstring.TrimEnd(new char[0]);

            }
            if (str.Contains("PM"))
            {
                rstring = str.Replace("PM", "");
                var startAT = rstring.Split(' ');
                var splitStr = startAT[1].Split(':');
                // Adding 12 turns 1-11 PM into 13-23; 12 PM becomes 24, which the next check maps
                // back to noon.
                splitStr[0] = Convert.ToString(Convert.ToInt32(splitStr[0].ToString(), Thread.CurrentThread.CurrentCulture) + 12, Thread.CurrentThread.CurrentCulture);

                if (Convert.ToInt32(splitStr[0]) == 24)
                {
                    splitStr[0] = "12";
                }
                startAT[1] = splitStr[0] + ":" + splitStr[1] + ":" + splitStr[2];
                rstring = startAT[0] + " " + startAT[1];
                rstring = rstring.TrimEnd(new char[0]);
            }
            if (string.IsNullOrEmpty(rstring))
                rstring = str;
            return rstring;
        }
        
        /// <summary>
        /// Appends " ORDER BY " followed by each criterion's sort field and direction, separated by
        /// commas. For example, two criteria give " ORDER BY a ASC ,b DESC ". Nothing is appended
        /// when the collection is empty.
        /// </summary>
        private static void ConstructSortSQL(ref string sSQL, SortCriteriaCollection sortCriteria)
        {

            var nSE = sortCriteria.Count;
            if (nSE > 0)
            {
                var sb = new StringBuilder(" ORDER BY ");

                for (var i = 0; i < nSE; i++)
                {
                    var item = sortCriteria[i];
                    var val = (SortCriteria)item;

                    if (i > 0)
                    {
                        sb.Append(",");
                    }
                    sb.Append(val.GetDBSortField);
                    sb.Append(val.IsAscending() ? " ASC " : " DESC ");
                }
                sSQL = sSQL + sb.ToString();
            }
        }



        /// <summary>
        /// Builds ORDER BY from a flat list in which a column entry may be followed by a modifier
        /// entry. An entry that ColumnType.LookupColumnType classifies as NoneColumnType is
        /// appended straight after the preceding entry, with no comma, and consumed. Null entries
        /// are skipped.
        /// </summary>
        public static void ConstructSortSQL(ref string parameterSql, ref ArrayList sortConditions)
        {
            if (sortConditions != null)
            {
                var nSE = sortConditions.Count;
                if (nSE != 0)
                {
                    var sb = new StringBuilder(" ORDER BY ");
                    var loopCount = 0;
                    for (var i = 0; i < nSE; i++)
                    {
                        if (sortConditions[i] != null)
                        {
                            // loopCount counts entries actually written, so skipped nulls never
                            // leave a leading or doubled comma.
                            if (loopCount > 0)
                            {
                                sb.Append(",");
                            }
                            loopCount++;
                            sb.Append(sortConditions[i]);
                            if (i < nSE - 1 && sortConditions[i + 1] != null && ColumnType.LookupColumnType(sortConditions[i + 1].ToString()) == EnumColumnType.NoneColumnType)
                            {
                                // The pre-increment makes the loop skip the modifier it just
                                // appended, so it is not treated as a column on the next pass.
                                sb.Append(sortConditions[++i]);
                            }
                        }
                    }
                    // When every entry was null, no bare " ORDER BY " is added.
                    if (loopCount != 0)
                    {
                        parameterSql = parameterSql + sb.ToString();
                    }
                }
            }
        }





        /// <summary>
        /// Fills rRec from the reader's current row, so the caller must already have called Read.
        /// It returns false only for a null reader. Strings pass through
        /// CommonClass.GetStringFromVariant, and date_time is converted with the current culture.
        /// </summary>
        private static bool CopyRecordsetToEvent(DataTableReader pFld, DBEventRecord rRec)
        {
            if (pFld == null)
            {
                return false;
            }

            rRec.DateTime = Convert.ToDateTime(pFld["date_time"], Thread.CurrentThread.CurrentCulture);
            rRec.ComputerName = CommonClass.GetStringFromVariant(pFld["computer_name"]);
            rRec.UserName = CommonClass.GetStringFromVariant(pFld["user_name"]);
            rRec.UserFullName = CommonClass.GetStringFromVariant(pFld["full_name"]);
            rRec.ApplicationName = CommonClass.GetStringFromVariant(pFld["application_name"]);
            rRec.DataSetName = CommonClass.GetStringFromVariant(pFld["dataset_name"]);

            rRec.Event = CommonClass.GetStringFromVariant(pFld["event"]);
            rRec.UserResponse = CommonClass.GetStringFromVariant(pFld["response"]);
            rRec.Comments = CommonClass.GetStringFromVariant(pFld["comments"]);

            return true;
        }




        /// <summary>
        /// Reads every row when lNum is positive and collects first-seen files as a flat list. The
        /// list is name0, path0, name1, path1 and so on, so pvResults has two entries per new file.
        /// lNum acts only as a gate, not a limit, and a value of 0 or less yields an empty array.
        /// </summary>
        private static bool GetFileNameFromFileTrackingRecords(
            DataTableReader pRecordset,
            ref XcaliburFileArrayCollection UniqueFileTable,
            long lNum,
            ref object[] pvResults)
        {


            // Names and paths are stored in alternating slots, so a consumer must read the result
            // in pairs.
            var FileInfo = new ArrayList();


            if (lNum > 0)
            {
                while (pRecordset.Read())
                {
                    var sName = CommonClass.GetStringFromVariant(pRecordset["file_name"]);
                    var sPath = CommonClass.GetStringFromVariant(pRecordset["path"]);


                    // Check if this record found the first time
                    if (IsUniqueFile(ref UniqueFileTable, sName, sPath))
                    {
                        FileInfo.Add(sName);
                        FileInfo.Add(sPath);
                    }
                }
            }
            pvResults = FileInfo.ToArray();
            return true;
        }
        /// <summary>
        /// Reports whether the name and path pair is new and records it if so. Matching uses
        /// string.CompareTo, a culture-sensitive comparison, on both fields. The check is a linear
        /// scan, and because the table is passed by reference it remembers files seen across calls.
        /// </summary>
        private static bool IsUniqueFile(
            ref XcaliburFileArrayCollection UniqueFileTable,
            string sName, string sPath)
        {
            // An empty table skips the scan; the result matches the fall-through path at the end.
            if (UniqueFileTable.Count == 0)
            {
                var rIdentifier = new XcaliburFile { FileName = sName, FilePath = sPath };
                UniqueFileTable.Add(rIdentifier);
                return true;
            }

            // Loop through existing list looking for a match
            var lCount = UniqueFileTable.Count;
            for (var i = 0; i < lCount; i++)
            {
                if (UniqueFileTable[i].FileName.CompareTo(sName) == 0 &&
                    UniqueFileTable[i].FilePath.CompareTo(sPath) == 0)
                {
                    return false;
                }
            }

            // Item not found, so add it
            var rIdentifier2 = new XcaliburFile { FileName = sName, FilePath = sPath };
            UniqueFileTable.Add(rIdentifier2);
            return true;
        }








        /// <summary>
        /// Stores the session identity, derives the instance name, writes a trace line and
        /// registers a CFRRecordObj with the service manager. The setters must run first:
        /// CreateInstanceName reads m_sApplicationName, and SetServiceUserFullName compares against
        /// the m_sUserName set just before it.
        /// </summary>
        private void RegisterSession(string bstComputerName, string bstUserName, string bstFullName, string bstAppName, ref object[] pvLabels)
        {
            // Set the Value For Later Reference
            SetServiceComputerName(ref bstComputerName);
            SetServiceUserName(ref bstUserName);
            SetServiceUserFullName(ref bstFullName);
            SetServiceApplicationName(ref bstAppName);

            // Create Instance Registration Identifier
            CreateInstanceName();
            String sText = "is connected to service";
            // The trace text is the instance name followed directly by the fixed message.
            String sRecord = m_sInstanceName + sText;


            
            // Write A line To The Trace File
            GetServiceManager().WriteToFile(sRecord, null);
            CFRRecordObj cfrRecordObj = new CFRRecordObj(this, ref m_sInstanceName);

            // The record object is created from this instance and its finished instance name, so
            // registration must follow CreateInstanceName.
            GetServiceManager().AddCFRRecordInterfaceObject(ref cfrRecordObj);
        }


        /// <summary>
        /// Same steps as the overload above, without the labels parameter.
        /// </summary>
        private void RegisterSession(string bstComputerName, string bstUserName, string bstFullName, string bstAppName)
        {
            // Set the Value For Later Reference
            SetServiceComputerName(ref bstComputerName);
            SetServiceUserName(ref bstUserName);
            SetServiceUserFullName(ref bstFullName);
            SetServiceApplicationName(ref bstAppName);


            // Create Instance Registration Identifier
            CreateInstanceName();
            String sText = "is connected to service";
            String sRecord = m_sInstanceName + sText;

            // Write A line To The Trace File
            GetServiceManager().WriteToFile(sRecord, null);




            var cfrRecordObj = new CFRRecordObj(this, ref m_sInstanceName);
            GetServiceManager().AddCFRRecordInterfaceObject(ref cfrRecordObj);
        }

        /// <summary>
        /// Appends the application name plus a timestamp from CommonClass to m_sInstanceName, then
        /// caps the result at 127 characters. For example, application "App" with stamp "T" gives
        /// "AppT" when the name was empty or null. Because the method uses +=, a repeated call
        /// extends the existing name.
        /// </summary>
        private void CreateInstanceName()
        {


            // Create Instance Registration Identifier
            string sTemp = string.Empty;
            CommonClass.GetInterfaceObjTimestamp(ref sTemp);

            var sProgram = m_sApplicationName + sTemp;
            m_sInstanceName += sProgram;
            SetNameLength(ref m_sInstanceName);

        }

        /// <summary>
        /// Each Commit method follows the same order: build a CommitChange carrying the instance
        /// name, set its data source, timestamp it, enqueue it, then raise eQueueHasItems.
        /// Enqueuing before signalling means the worker finds the item when it wakes. History
        /// commits also carry the file name and path.
        /// </summary>
        private void CommitHistoryRecords(bool bCommited, string bstFileName, string bstFilePath)
        {
            string dbsource = null;

            var cmt =
                new CommitChange(bCommited, DBServiceTableType.eHistoryLog,
                                  ref m_sInstanceName, bstFileName, bstFilePath, dbsource);

            // The constructor received a null source; the session's _localDataSource is applied
            // here instead.
            cmt.SetDBSource(ref _localDataSource);
            cmt.TimestampCommitChange();

            GetServiceManager().AddToCommitChangeQueue(cmt);            
            GetServiceManager().SetServiceWorkEvent(WorkEvent.eQueueHasItems);
        }

        private void CommitEventRecords(bool bCommited)
        {
            var cmt = new CommitChange(bCommited, DBServiceTableType.eEventLog, ref m_sInstanceName, null, null, null);
            cmt.SetDBSource(ref _localDataSource);
            cmt.TimestampCommitChange();

            GetServiceManager().AddToCommitChangeQueue(cmt);
            GetServiceManager().SetServiceWorkEvent(WorkEvent.eQueueHasItems);

        }
        private void CommitFileTrackingRecords(bool bCommited)
        {
            var cmt = new CommitChange(bCommited, DBServiceTableType.eFileTrackingLog, ref m_sInstanceName, null, null, null);
            cmt.SetDBSource(ref _localDataSource);
            cmt.TimestampCommitChange();

            GetServiceManager().AddToCommitChangeQueue(cmt);
            GetServiceManager().SetServiceWorkEvent(WorkEvent.eQueueHasItems);

        }
        private void CommitInstrumentRecords(bool bCommited, string dbsource)
        {
            // Unlike the other commits, the instrument record uses the caller's dbsource rather
            // than _localDataSource.
            var cmt = new CommitChange(bCommited, DBServiceTableType.eInstErrorLevels, ref m_sInstanceName, null, null, dbsource);
            cmt.SetDBSource(ref dbsource);
            cmt.TimestampCommitChange();

            GetServiceManager().AddToCommitChangeQueue(cmt);
            GetServiceManager().SetServiceWorkEvent(WorkEvent.eQueueHasItems);

        }


        /// <summary>
        /// Caps the string at 127 characters; for example, a 140-character name keeps its first
        /// 127, and shorter names are left unchanged.
        /// </summary>
        private static void SetNameLength(ref string str)
        {

            if (str.Length > 127)
            {
                var sTruncate = str.Substring(0, 127);
                str = sTruncate;
            }
        }


        private bool SetServiceComputerName(ref string rComputerName)
        {
            {
                // Set the name
                m_sComputerName = rComputerName;
            }
            return true;
        }



        private bool SetServiceUserName(ref string rName)
        {
            {
                m_sUserName = rName;
            }
            return true;
        }


        /// <summary>
        /// Falls back to Environment.UserName when no user name is stored. It replaces the full
        /// name with the OS account's full name from Secur32 when the given name is empty or equals
        /// the user name ignoring case. Because fullName is a ref parameter, the caller's variable
        /// also receives the substituted name.
        /// </summary>
        private bool SetServiceUserFullName(ref string fullName)
        {
            if (string.IsNullOrEmpty(m_sUserName))
            {
                m_sUserName = Environment.UserName;
            }
            if (string.IsNullOrEmpty(fullName))
            {
                // use user's full name
                fullName = m_sUserFullName = Secur32.GetCurrentUserFullName();
            }
            else if (string.Equals(fullName, m_sUserName, StringComparison.OrdinalIgnoreCase)) // userFullName equals userName
            {
                // use user's full name
                fullName = m_sUserFullName = Secur32.GetCurrentUserFullName();
            }
            else
            {
                m_sUserFullName = fullName;
            }
            return true;
        }


        private bool SetServiceApplicationName(ref string rName)
        {
            // Set the name
            
            m_sApplicationName = rName;
                
            return true;
        }




        /// <summary>
        /// A null instance name means CreateInstanceName never ran, so no session was registered.
        /// The error is recorded through LastError; nothing is thrown and execution continues.
        /// </summary>
        private void ConsistencyCheck()
        {
            // Check if the registration method was called first
            // by verifying that CreateInstanceName has been called
            if (m_sInstanceName == null)
            {
                var InstNameNull = "Database not configured";
                LastError(ref InstNameNull);
            }
        }
    }
}
