/*
 * Holds static path and SQL helpers, public self-test methods that call private members with fixed
 * inputs, and three queries over uncommitted audit records. Each query clears the last error, has
 * the service manager from GetServiceManager fill a DataSet with uncommitted rows of one table
 * type, and builds where, date-time and sort fragments from the caller's filter collections. The
 * history and event queries filter and sort those rows in memory and return one DataTable whose
 * rows are tagged with a Type letter. The combined query tags history, event and file-tracking
 * rows with per-type RecID numbers and hands them to the common-item, filter and conversion steps
 * to fill a DataSet. Every query returns 0 on success or an error code, and error text is recorded
 * through LastError.
 */
using System;
using System.Collections;
using System.IO;
using System.Data;
using OleDbStandIn;
using System.Threading;
using System.Diagnostics;
using System.Runtime.Remoting.Messaging;

using BrimerelFisher.Foundation.Auditing.ValidDataLayer;

using BrimerelFisher.Foundation.Auditing.CFRDBResources; //Constants
using BrimerelFisher.Foundation.Auditing.SimpleRemoteDataObjects;
using BrimerelFisher.Foundation.Auditing.CommonUtil;
using BrimerelFisher.Foundation.Configuration;
using BrimerelFisher.Foundation.Auditing.MultiThreading;
using BrimerelFisher.Foundation.Auditing.IPCRemotableObjects;
using BrimerelFisher.Foundation.Auditing.IPCRemotableObjects.Enums;
using System.Transactions;

namespace BrimerelFisher.Foundation.Auditing.RemoteObjectLayer
{
	/// <summary>
	/// Summary description for CCFRRecords.
	/// </summary>
	public partial class CCFRRecords
	{
        /// <summary>
        /// Static, so one service-manager reference is shared by every instance of the class; it
        /// starts as null.
        /// </summary>
        private static IServiceManager manager = null;
        private static object lockObj = new Object();

		#region helper methods

        /// <summary>
        /// Splits a full path into drive letter, directory, base name and extension using
        /// System.IO.Path. Example: "C:\data\run1.raw" gives drive "C" (the root "C:\" cut at the
        /// colon), dir "C:\data", name "run1" and ext "raw". The extension is written only when
        /// there is one, so for "C:\data\run1" ext keeps the caller's value. A relative path gives
        /// an empty drive, and a null path throws when its Length is read.
        /// </summary>
        private static void SplitPath(string path, ref String drive, ref String dir, ref String name, ref String ext)
        {
            string fileWithExt;
            int i = path.Length;
            char ch;
            // Backward scan: i ends one past the last '\', '/' or ':' in the path, or at 0 when
            // there is none.
            for (; i > 0; i--)
            {
                ch = path[i - 1];
                if (ch == '\\' || ch == '/' || ch == ':')
                {
                    break;
                }
            }
            fileWithExt = path.Substring(0, i);
            drive = Path.GetPathRoot(path);
            drive = drive.Split(':')[0];
            dir = Path.GetDirectoryName(path);
            name = Path.GetFileNameWithoutExtension(path);

            // Path.GetExtension keeps the dot, so Substring(1) drops it: ".raw" becomes "raw".
            if (System.IO.Path.GetExtension(path) != string.Empty)
                ext = Path.GetExtension(path).Substring(1);
        }

		/// <summary>
		/// Counts rows by reading the reader through to its end, so the reader is spent afterwards
		/// and cannot be read again by the caller; an empty reader gives 0.
		/// </summary>
		private static int GetRecordCount(DataTableReader dr)
		{
			int recordCount = 0;
			while (dr.Read())
				recordCount++;
			
			return recordCount;
		}

		/// <summary>
		/// Returns the row count of the only table, and 0 when the DataSet holds no tables or more
		/// than one, so a three-table set counts as 0.
		/// </summary>
		private static int GetRecordCount(DataSet ds)
		{
			int recordCount = 0;
			if(ds.Tables.Count == 1)
			{
				recordCount = ds.Tables[0].Rows.Count;
			}
			return recordCount;
		}
        
		//translate findings
		private static bool ConvertRecordsetToAll(DataSet pRst, ref object[] pvResults)
		{
			CFRDBServiceResources resource = new CFRDBServiceResources();//The Constants

            ArrayList arrList = new ArrayList();

			bool returnValue;
			// Tables[0] is read before the try, so a DataSet with no tables throws here. When the
			// first table has rows, the resource helper copies the DataSet into the list; when it
			// has none, pvResults becomes an empty array. The catch rethrows, so the method
			// returns true on every normal exit and reports failure only by an exception.
			int rdrRows = pRst.Tables[0].Rows.Count;

			try
			{
                if (rdrRows > 0)
                {
                    CFRDBServiceResources.CopyCommonItemsResultsToSafeArray(pRst, ref arrList);
                }

				returnValue = true;
			}
			catch
			{
				throw;
			}
            pvResults = arrList.ToArray();
            arrList.Clear();
			return returnValue;
		}
		
		/// <summary>
		/// Rebuilds a path from its parts, the reverse of SplitPath. Example: drive "C", dir
		/// "C:\data", fname "run1" and ext "raw" give "C:" + "\data" + "\run1" + ".raw" =
		/// "C:\data\run1.raw". A dir that contains a colon anywhere loses its first two characters,
		/// on the assumption that they are the drive prefix already written. ext is added only when
		/// fname is set. With a null drive the path starts as null, and concatenating null with dir
		/// yields just dir.
		/// </summary>
		private static void Makepath(ref String path, String drive, String dir, String fname, String ext)
		{
			if(drive != null)
			{
				path = drive + ":";
			}
			else
				path = null;

			if(dir != null)
			{
				if(dir.Contains(@":"))
				{
					string Remaining = dir.Substring(2);
					path = path + Remaining;
				}
				else
				{
					path = path + dir;
				}
			}

			if(fname != null)
			{
				path = path + @"\" + fname;

				if(ext != null)
				{
					path = path + @".";
					path = path + ext;
				}
			}
		}

		/// <summary>
		/// Builds a SELECT of file-tracking log rows for files recorded in the files table; neither
		/// ref argument is changed. Both values pass through CommonClass.GetLegalSqlString before
		/// they are put in quotes, and the finished statement is also written to the trace output.
		/// </summary>
		private static string CreateDeleteFTRecordSQL(ref string sFileName, ref string sFilePath)
		{
			string strSqlSearch = "SELECT * FROM ";
			string searchSQLStmt = strSqlSearch + "File_tracking_log";

			//did we get called with a filename
			if(!string.IsNullOrEmpty(sFileName))
			{
				//add the primary key filed name to the Select statement
				string primaryKey = "file_id";
				// With a file name, log rows are matched by '=' against a subquery on path and
				// file name, so that subquery must return at most one file_id or the database
				// rejects the statement.
				string subQuerySQLStmt = "SELECT " + primaryKey + 
										" FROM Xcalibur_files WHERE path = '" + CommonClass.GetLegalSqlString(sFilePath) +
										"' AND file_name = '" + CommonClass.GetLegalSqlString(sFileName) +
										"'";

				searchSQLStmt = searchSQLStmt + " WHERE " + primaryKey + 
								" =  (" + subQuerySQLStmt + ") ";

				Trace.WriteLine(searchSQLStmt);
			}
			else
			{
				// Without a file name, IN matches the log rows of every file whose stored path
				// equals sFilePath exactly. Files in subfolders are not included because the
				// comparison is by equality.
				string subQuerySQLStmt = "file_id IN " +
										 "(SELECT file_id FROM Xcalibur_files WHERE path = '" + CommonClass.GetLegalSqlString(sFilePath) + "') ";
				searchSQLStmt = searchSQLStmt + " WHERE " + subQuerySQLStmt;

				Trace.WriteLine(searchSQLStmt);
			}

			return searchSQLStmt;
		}

        #endregion

        #region testing methods

        /// <summary>
        /// Runs RemoveAMPM on an AM time, a PM time and a time with no suffix. The results are
        /// discarded and nothing is asserted, so only an exception shows a failure.
        /// </summary>
        public void TestPrivateRemoveAMPM()
        {
            bool test = instanceMethod;
            RemoveAMPM("03/03/2007 05:45:20 AM");
            RemoveAMPM("03/03/2007 05:45:20 PM");
            RemoveAMPM("03/03/2007 05:45:20");
        }

        /// <summary>
        /// Each of the four ApplyFilterToDataSets tests puts the same one-column, one-row table
        /// into a different one of the four DataSets and leaves the others empty. The where,
        /// date-time and sort arguments are fixed literal strings. This test fills the first set,
        /// which is the common-items position.
        /// </summary>
        public void TestApplyFilterToDataSets1()
        {
            bool test = instanceMethod;

            DataTable dataTable = new DataTable("Test");
            // The table and set locales follow the current thread culture, as they do in the query
            // methods below.
            dataTable.Locale = Thread.CurrentThread.CurrentCulture;
            dataTable.Columns.Add("Col1");
            dataTable.Rows.Add(1);

            DataSet firstDataSet = new DataSet();
            firstDataSet.Locale = Thread.CurrentThread.CurrentCulture;
            firstDataSet.Tables.Add(dataTable);
            DataSet secondDataSet = new DataSet();
            secondDataSet.Locale = Thread.CurrentThread.CurrentCulture;
            DataSet thirdSet = new DataSet();
            thirdSet.Locale = Thread.CurrentThread.CurrentCulture;
            DataSet fourthDataSet = new DataSet();
            fourthDataSet.Locale = Thread.CurrentThread.CurrentCulture;

            ApplyFilterToDataSets(ref firstDataSet, ref secondDataSet,
                                  ref thirdSet, ref fourthDataSet, "Testing1", "Testing2", "Testing3");
        }

        /// <summary>
        /// Same as the first test, but the table sits in the second position, the history set.
        /// </summary>
        public void TestApplyFilterToDataSets2()
        {
            bool test = instanceMethod;

            DataTable dataTable = new DataTable("Test");
            dataTable.Locale = Thread.CurrentThread.CurrentCulture;
            dataTable.Columns.Add("Col1");
            dataTable.Rows.Add(1);

            DataSet firstDataSet = new DataSet();
            firstDataSet.Locale = Thread.CurrentThread.CurrentCulture;
            DataSet secondDataSet = new DataSet();
            secondDataSet.Locale = Thread.CurrentThread.CurrentCulture;
            secondDataSet.Tables.Add(dataTable);
            DataSet thirdSet = new DataSet();
            thirdSet.Locale = Thread.CurrentThread.CurrentCulture;
            DataSet fourthDataSet = new DataSet();
            fourthDataSet.Locale = Thread.CurrentThread.CurrentCulture;

            ApplyFilterToDataSets(ref firstDataSet, ref secondDataSet,
                                  ref thirdSet, ref fourthDataSet, "Testing1", "Testing2", "Testing3");
        }

        /// <summary>
        /// Same as the first test, but the table sits in the third position, the event set.
        /// </summary>
        public void TestApplyFilterToDataSets3()
        {
            bool test = instanceMethod;

            DataTable dataTable = new DataTable("Test");
            dataTable.Locale = Thread.CurrentThread.CurrentCulture;
            dataTable.Columns.Add("Col1");
            dataTable.Rows.Add(1);

            DataSet firstDataSet = new DataSet();
            firstDataSet.Locale = Thread.CurrentThread.CurrentCulture;
            DataSet secondDataSet = new DataSet();
            secondDataSet.Locale = Thread.CurrentThread.CurrentCulture;
            DataSet thirdDataSet = new DataSet();
            thirdDataSet.Locale = Thread.CurrentThread.CurrentCulture;
            thirdDataSet.Tables.Add(dataTable);
            DataSet fourthDataSet = new DataSet();
            fourthDataSet.Locale = Thread.CurrentThread.CurrentCulture;

            ApplyFilterToDataSets(ref firstDataSet, ref secondDataSet,
                                  ref thirdDataSet, ref fourthDataSet, "Testing1", "Testing2", "Testing3");
        }

        /// <summary>
        /// Same as the first test, but the table sits in the fourth position, the file-tracking
        /// set.
        /// </summary>
        public void TestApplyFilterToDataSets4()
        {
            bool test = instanceMethod;

            DataTable dataTable = new DataTable("Test");
            dataTable.Locale = Thread.CurrentThread.CurrentCulture;
            dataTable.Columns.Add("Col1");
            dataTable.Rows.Add(1);

            DataSet firstDataSet = new DataSet();
            firstDataSet.Locale = Thread.CurrentThread.CurrentCulture;
            DataSet secondDataSet = new DataSet();
            secondDataSet.Locale = Thread.CurrentThread.CurrentCulture;
            DataSet thirdDataSet = new DataSet();
            thirdDataSet.Locale = Thread.CurrentThread.CurrentCulture;
            DataSet fourthDataSet = new DataSet();
            fourthDataSet.Locale = Thread.CurrentThread.CurrentCulture;
            fourthDataSet.Tables.Add(dataTable);

            ApplyFilterToDataSets(ref firstDataSet, ref secondDataSet,
                                  ref thirdDataSet, ref fourthDataSet, "Testing1", "Testing2", "Testing3");
        }

        /// <summary>
        /// Wraps a twelve-item string array as the only element of an object array and passes that
        /// same array to all four cast helpers; the results are discarded.
        /// </summary>
        public void TestCastArrayToStringStream1()
        {
            var dui = instanceMethod;
            String[] securityEvents =
            {
                "Application Start",
                "Application Start",
                "Application End",
                "Application Start",
                "Application End",
                "Application Start",
                "Application End",
                "Application Start",
                "Application End",
                "Application Start",
                "Application End",
                "Application Start"
            };

            var array = new object[] { securityEvents };

            CastEventArrayToStringStream(array);
            CastFileTrackingArrayToStringStreams(array);
            CastInstErrorArrayToStringStream(array);
            CastUncommittedRecordsToStringStream(array);
        }

        /// <summary>
        /// Runs only CastInstErrorArrayToStringStream, on a three-item array of the same shape.
        /// </summary>
        public void TestCastArrayToStringStream2()
        {
            bool test = instanceMethod;
            String[] securityEvents =
            {
                "Application Start",
                "Application Start",
                "Application End",
            };

            var array = new object[] { securityEvents };

            CastInstErrorArrayToStringStream(array);
        }

        #endregion

        #region methods

        /// <summary>
        /// Reads uncommitted history rows through the service manager, tags them, filters them in
        /// memory with the where and date-time fragments, and returns them in historyTable with the
        /// sort set on its default view. parameterSqlString receives the field list from
        /// ConstructFilterSQL.
        /// </summary>
        public int QueryUncommittedHistoryTable(long maximumNumberOfRecords, DBFilterCollection stringCondition, SortCriteriaCollection sortCondition,
            DBFilterCollection dateTimeCondition, ref object objResults, ref long parameterNumberOfRecord, ref string parameterSqlString, ref DataTable historyTable)
        {
            // Starts as E_FAIL, so a path that never assigns retVal, such as a failed
            // QueryConditions.IsOk check, returns E_FAIL.
            int retVal = Convert.ToInt32(E_FAIL);
            
            ClearLastError();

            // Nothing is ever added to this list, so objResults always comes back as an empty
            // array; matching rows are returned only through historyTable.
            ArrayList uncommittedHistoryTableArr = new ArrayList();
            object[] uncommittedHistoryTableObjs = (object[])objResults;

            // Work is done only when an alternate source is set or the caller passes -1 as the
            // record count. Otherwise the method returns 0 and produces no table.
            if (_alternateDbSource != null || parameterNumberOfRecord == -1)
            {
                QueryConditions dbFilterSpec = new QueryConditions(_alternateDbSource.GetDBProvider, true, maximumNumberOfRecords,
                    (object[])stringCondition.ToArray(),
                    (object[])sortCondition.ToArray(),
                    (object[])dateTimeCondition.ToArray(), uncommittedHistoryTableObjs);

                if (dbFilterSpec.IsOk())
                {
                    DataSet objHistoryTableRecords = null;
                    // The shared helper creates the DataSet with the row limit, and the service
                    // manager fills it with uncommitted history rows. A non-empty returned string
                    // is treated as a general error.
                    CommonClass.CreateRecordSet(ref objHistoryTableRecords, maximumNumberOfRecords);

                    string sqlCmdErrorText = GetServiceManager().WriteUncommittedRecords(ref objHistoryTableRecords, DBServiceTableType.HISTORY_TABLE);

                    if (sqlCmdErrorText.Length != 0)
                    {
                        retVal = CFRDBDeclarations.DatabaseServiceGeneralError;
                    }
                    else
                    {
                        string strFieldNames = string.Empty;
                        DBProvider thisDBProvider = default(DBProvider);
                        // ConstructFilterSQL supplies only the field list that goes back in
                        // parameterSqlString. The row filtering below uses the separate where and
                        // date-time fragments.
                        ConstructFilterSQL(dbFilterSpec, DBServiceTableType.HISTORY_TABLE, ref strFieldNames);

                        parameterSqlString = strFieldNames;

                        string whereCmdFields = string.Empty;
                        // System command filters are removed before the where fragment is built,
                        // so they never reach the in-memory filter.
                        QueryConditions.RemoveSystemCmdFilters(ref stringCondition);
                        ConstructStringFilterSQL(ref whereCmdFields, stringCondition, thisDBProvider);

                        //build sql to sort query
                        string sortFields = string.Empty;
                        string afterCmdFields = string.Empty;
                        // The sort text may contain ORDER BY, which is stripped further down
                        // before it is used as a view sort.
                        ConstructSortSQL(ref sortFields, sortCondition);

                        // Add Date time range filters
                        afterCmdFields = ConstructDateTimeSql(dateTimeCondition);

                        if (sqlCmdErrorText.Length == 0)
                        {
                            // This is the row count before filtering, so it can be larger than the
                            // number of rows left in historyTable.
                            parameterNumberOfRecord = objHistoryTableRecords.Tables[0].Rows.Count;
                            if (parameterNumberOfRecord > 0)
                            {
                                // The RecID and Type columns added here are the same two columns
                                // that the combined query adds to each of its tables.
                                DataColumn query = new DataColumn("RecID", System.Type.GetType("System.Int32"));
                                DataColumn query2 = new DataColumn("Type");
                                objHistoryTableRecords.Tables[0].Columns.Add(query);
                                objHistoryTableRecords.Tables[0].Columns.Add(query2);
                                // Every row gets RecID 0 and Type "H".
                                foreach (DataRow row in objHistoryTableRecords.Tables[0].Rows)
                                {
                                    row["RecID"] = 0;
                                    row["Type"] = "H";
                                }

                                // Strips a leading or trailing "AND" from the SQL where fragment
                                // so DataTable.Select can parse it. Inner " AND " joins are
                                // protected by the "$$" placeholder while a bare leading or
                                // trailing "AND" is removed.
                                string whereClause = System.Text.RegularExpressions.Regex.Replace(whereCmdFields.Trim().Replace(" AND ", " $$ "), @"^AND\b|\bAND$", "").Replace(" $$ ", " AND ");
                                // The date-time fragment is merged only when it begins with the
                                // letters AND and has no leading space. TrimStart takes a set of
                                // characters, so every leading 'A', 'N' and 'D' is removed, then
                                // spaces. The rest is put in front of the where clause, joined
                                // with AND. Example: where clause "Col1 = 'x'" and fragment "AND
                                // Col2 > 5" give "Col2 > 5 AND Col1 = 'x'".
                                if (!string.IsNullOrEmpty(afterCmdFields) && afterCmdFields.StartsWith(" AND ".Trim()))
                                {
                                    afterCmdFields = afterCmdFields.Trim(' ');
                                    afterCmdFields = afterCmdFields.TrimStart(" AND ".Trim().ToCharArray()).TrimStart(' ');

                                    if (!string.IsNullOrEmpty(whereClause))
                                        whereClause = afterCmdFields + " AND " + whereClause;
                                    else
                                        whereClause = afterCmdFields;
                                }

                                // historyTable is assigned only here, so when no rows were read
                                // the caller's DataTable is left as it was passed in.
                                if (objHistoryTableRecords.Tables.Count > 0 &&
                                    objHistoryTableRecords.Tables[0].Columns.Count > 0 &&
                                    objHistoryTableRecords.Tables[0].Rows.Count > 0)
                                {
                                    historyTable = objHistoryTableRecords.Tables[0];
                                    // The filter returns a new table, so the sort is set on that
                                    // table's DefaultView. Its Rows collection stays in filter
                                    // order, and only readers of the view see the sort.
                                    historyTable = DoDataTableFilter(historyTable, whereClause);
                                    
                                    if (!string.IsNullOrEmpty(sortFields))
                                        historyTable.DefaultView.Sort = sortFields.Replace("ORDER BY", "");
                                }
                            }
                            retVal = 0;
                        }
                        else
                        {
                            LastError(ref sqlCmdErrorText);
                            retVal = CFRDBDeclarations.DatabaseServiceSqlSyntaxError;
                        }
                    }
                }
            }
            else
            {
                retVal = 0;
            }

            uncommittedHistoryTableObjs = uncommittedHistoryTableArr.ToArray();
            objResults = uncommittedHistoryTableObjs;
            uncommittedHistoryTableArr.Clear();
            return retVal;
        }

        /// <summary>
        /// Copies the schema with Clone, selects the rows that match the filter expression and
        /// imports them in the reverse of the order Select returned them. Example: matches A, B, C
        /// come back as C, B, A. An empty filter selects every row, the source table is not
        /// changed, and an expression that DataTable.Select cannot parse throws.
        /// </summary>
        private DataTable DoDataTableFilter(DataTable dt, string filter)
        {
            DataTable newTable = dt.Clone();
            int index = 0;
            DataRow[] rows = dt.Select(filter);
            for (index = rows.Length - 1; index >= 0; index--)
            {
                newTable.ImportRow(rows[index]);
            }
            return newTable;
        }

        /// <summary>
        /// Follows the history query's flow for uncommitted event rows but has two ways to return
        /// them. When the service manager fills three tables, the event rows in Tables[1] are
        /// tagged with Type "E", filtered and sorted into eventTable, and objResults comes back
        /// empty. Otherwise the resource helper copies the filled DataSet into the result list,
        /// which is returned through objResults; the where and date-time fragments are not passed
        /// to it, and eventTable is left untouched.
        /// </summary>
        public int QueryUncommittedEventTable(long maximumNumberOfRecords, DBFilterCollection stringCondition, SortCriteriaCollection sortCondition,
            DBFilterCollection dateTimeCondition, ref object objResults, ref long parameterNumberOfRecord, ref string parameterSqlString, ref DataTable eventTable)
        {
            int retVal = Convert.ToInt32(E_FAIL);
            bool isBothTableQuery = false;
            
            ClearLastError();

            ArrayList uncommittedEventTableArr = new ArrayList();
            object[] uncommittedEventTableObjs = (object[])objResults;

            if (_alternateDbSource != null || parameterNumberOfRecord == -1)
            {
                QueryConditions dbFilterSpec = new QueryConditions(_alternateDbSource.GetDBProvider, true, maximumNumberOfRecords,
                    (object[])stringCondition.ToArray(),
                    (object[])sortCondition.ToArray(),
                    (object[])dateTimeCondition.ToArray(), uncommittedEventTableObjs);

                if (dbFilterSpec.IsOk())
                {
                    DataSet objEventTableRecords = null;
                    CommonClass.CreateRecordSet(ref objEventTableRecords, maximumNumberOfRecords);

                    string sqlCmdErrorText = GetServiceManager().WriteUncommittedRecords(ref objEventTableRecords, DBServiceTableType.EVENT_TABLE);

                    if (sqlCmdErrorText.Length != 0)
                    {
                        retVal = CFRDBDeclarations.DatabaseServiceGeneralError;
                    }
                    else
                    {
                        string strFieldNames = string.Empty;
                        DBProvider thisDBProvider = default(DBProvider);
                        ConstructFilterSQL(dbFilterSpec, DBServiceTableType.EVENT_TABLE, ref strFieldNames);

                        parameterSqlString = strFieldNames;

                        string whereFilterFields = string.Empty;
                        QueryConditions.RemoveSystemCmdFilters(ref stringCondition);
                        ConstructStringFilterSQL(ref whereFilterFields, stringCondition, thisDBProvider);

                        //build sql to sort query
                        string sortFields = string.Empty;
                        string afterFilterFields = string.Empty;
                        ConstructSortSQL(ref sortFields, sortCondition);

                        // Add Date time range filters
                        afterFilterFields = ConstructDateTimeSql(dateTimeCondition);

                        if (sqlCmdErrorText.Length == 0)
                        {
                            // A three-table DataSet holds the event rows at index 1; any other
                            // count uses the first table and the list path.
                            if (objEventTableRecords.Tables.Count == 3)
                            {
                                if (objEventTableRecords.Tables[1] != null)
                                {
                                    parameterNumberOfRecord = objEventTableRecords.Tables[1].Rows.Count;
                                    isBothTableQuery = true;
                                }
                            }
                            else
                                parameterNumberOfRecord = objEventTableRecords.Tables[0].Rows.Count;

                            // A count of 0 still returns 0, with an empty result array and no
                            // eventTable.
                            if (parameterNumberOfRecord > 0)
                            {
                                if (isBothTableQuery)
                                {
                                    DataSet newDataSet = new DataSet();
                                    newDataSet.Locale = Thread.CurrentThread.CurrentCulture;
                                    newDataSet.Merge(objEventTableRecords.Tables[1]);
                                    DataColumn query = new DataColumn("RecID", System.Type.GetType("System.Int32"));
                                    DataColumn query2 = new DataColumn("Type");
                                    newDataSet.Tables[0].Columns.Add(query);
                                    newDataSet.Tables[0].Columns.Add(query2);
                                    foreach (DataRow row in newDataSet.Tables[0].Rows)
                                    {
                                        row["RecID"] = 0;
                                        row["Type"] = "E";
                                    }

                                    // Same AND cleanup and date-time merge as in the history
                                    // query.
                                    string whereClause = System.Text.RegularExpressions.Regex.Replace(whereFilterFields.Trim().Replace(" AND ", " $$ "), @"^AND\b|\bAND$", "").Replace(" $$ ", " AND ");
                                    if (!string.IsNullOrEmpty(afterFilterFields) && afterFilterFields.StartsWith(" AND ".Trim()))
                                    {
                                        afterFilterFields = afterFilterFields.Trim(' ');
                                        afterFilterFields = afterFilterFields.TrimStart(" AND ".Trim().ToCharArray()).TrimStart(' ');

                                        if (!string.IsNullOrEmpty(whereClause))
                                            whereClause = afterFilterFields + " AND " + whereClause;
                                        else
                                            whereClause = afterFilterFields;
                                    }

                                    if (newDataSet.Tables.Count > 0 &&
                                        newDataSet.Tables[0].Columns.Count > 0 &&
                                        newDataSet.Tables[0].Rows.Count > 0)
                                    {
                                        eventTable = newDataSet.Tables[0];
                                        eventTable = DoDataTableFilter(eventTable, whereClause);
                                        
                                        if (!string.IsNullOrEmpty(sortFields))
                                            eventTable.DefaultView.Sort = sortFields.Replace("ORDER BY", "");
                                    }

                                    isBothTableQuery = false;
                                }
                                else
                                {
                                    // In the list path the rows go back through objResults, not
                                    // through eventTable.
                                    CFRDBServiceResources.CopyEventQueryResultsToSafeArray(objEventTableRecords,
                                                                                            ref uncommittedEventTableArr);
                                }
                            }
                            retVal = 0;
                        }
                        else
                        {
                            LastError(ref sqlCmdErrorText);
                            retVal = CFRDBDeclarations.DatabaseServiceSqlSyntaxError;
                        }
                    }
                }
            }
            else
            {
                retVal = 0;
            }

            uncommittedEventTableObjs = uncommittedEventTableArr.ToArray();
            objResults = uncommittedEventTableObjs;
            uncommittedEventTableArr.Clear();
            return retVal;
        }

        /// <summary>
        /// Reads uncommitted history, event and file-tracking rows in turn and returns them
        /// combined through allDS. Each WriteUncommittedRecords call fills its own DataSet, and the
        /// rows are read from Tables[0], Tables[1] and Tables[2] of those sets. objResults must be
        /// a non-empty object[] but is never written. Success requires CreateCommonItemsDataSet,
        /// ApplyFilterToDataSets and ConvertRecordSetToIndividual to all return true.
        /// </summary>
        public int QueryUncommittedAllTable(long maximumNumberOfRecords,
            DBFilterCollection objAllConditions,
            DBFilterCollection objDateTime,
            SortCriteriaCollection sortCondition,
            ref Object objResults, ref long parameterNumberOfRecord, ref DataSet allDS)
        {
            // Stays E_FAIL when either the common-items step or the filter step returns false,
            // because that if has no else.
            int retVal = Convert.ToInt32(E_FAIL);

            ClearLastError();

            String strErrors = string.Empty;

            // The cast throws for any type other than object[], and a null objResults throws when
            // its Length is read below.
            object[] resultObject = (object[])objResults;

            //if we are querying the backup or a recordcount > -1
            if (_alternateDbSource != null || parameterNumberOfRecord == -1)
            {
                // The checks run in order. No service manager gives E_FAIL, an empty result array
                // gives DatabaseServiceNullPointer, and a false BackupConnectionOk records an
                // error text and returns DatabaseServiceConnectionFailed.
                if (GetServiceManager() == null)
                {
                    retVal = Convert.ToInt32(E_FAIL);
                }
                else if (resultObject.Length == 0)
                {
                    retVal = CFRDBDeclarations.DatabaseServiceNullPointer;
                }
                else if (!GetServiceManager().BackupConnectionOk())
                {
                    // No connection to database could be established
                    string sDBConnectedError = "Failed to connect to Daltelix database";
                    LastError(ref sDBConnectedError);
                    retVal = CFRDBDeclarations.DatabaseServiceConnectionFailed;
                }
                else
                {
                    DBProvider thisDBProvider = default(DBProvider);
                    string whereCmdFields = string.Empty;
                    // The where, sort and date-time fragments are built once here, before any rows
                    // are read, and are applied later by ApplyFilterToDataSets.
                    QueryConditions.RemoveSystemCmdFilters(ref objAllConditions);
                    ConstructStringFilterSQL(ref whereCmdFields, objAllConditions, thisDBProvider);

                    //build sql to sort query
                    string sortFields = string.Empty;
                    string afterCmdFields = string.Empty;
                    ConstructSortSQL(ref sortFields, sortCondition);

                    // Add Date time range filters
                    afterCmdFields = ConstructDateTimeSql(objDateTime);

				    GetSQLStmtPrologueBasedOnDBType(maximumNumberOfRecords, thisDBProvider);

                    DataSet objHistoryTableRecords = null;
                    CommonClass.CreateRecordSet(ref objHistoryTableRecords, maximumNumberOfRecords);
                    if (objHistoryTableRecords != null)
                        objHistoryTableRecords.Locale = Thread.CurrentThread.CurrentCulture;

                    // Each of the three reads runs only after the previous one returned no error
                    // text, so a failed history read skips the event and file-tracking reads and
                    // returns DatabaseServiceGeneralError.
                    string sqlCmdErrorText = GetServiceManager().WriteUncommittedRecords(ref objHistoryTableRecords, DBServiceTableType.HISTORY_TABLE);

                    if (sqlCmdErrorText.Length == 0)
                    {
                        if (sqlCmdErrorText.Length == 0)
                        {
                            DataSet objEventTableRecords = null;
                            CommonClass.CreateRecordSet(ref objEventTableRecords, maximumNumberOfRecords);
                            if (objEventTableRecords != null)
                                objEventTableRecords.Locale = Thread.CurrentThread.CurrentCulture;

                            sqlCmdErrorText = GetServiceManager().WriteUncommittedRecords(ref objEventTableRecords, DBServiceTableType.EVENT_TABLE);

                            if (sqlCmdErrorText.Length == 0)
                            {
                                if (sqlCmdErrorText.Length == 0)
                                {
                                    DataSet objFileTrackingRecords = null;
                                    CommonClass.CreateRecordSet(ref objFileTrackingRecords, maximumNumberOfRecords);
                                    if (objFileTrackingRecords != null)
                                        objFileTrackingRecords.Locale = Thread.CurrentThread.CurrentCulture;

                                    sqlCmdErrorText = GetServiceManager().WriteUncommittedRecords(ref objFileTrackingRecords, DBServiceTableType.FILE_TRACKING_TABLE);

                                    if (sqlCmdErrorText.Length == 0)
                                    {
                                        if (sqlCmdErrorText.Length == 0)
                                        {
                                            DataSet historyDataSet = new DataSet();
                                            historyDataSet.Locale = Thread.CurrentThread.CurrentCulture;
                                            // Merge with MissingSchemaAction.Add creates the
                                            // table's schema in the new DataSet from the source
                                            // table before the two tag columns are added.
                                            historyDataSet.Merge(objHistoryTableRecords.Tables[0], true, MissingSchemaAction.Add);
                                            DataColumn query = new DataColumn("RecID", System.Type.GetType("System.Int32"));
                                            DataColumn query2 = new DataColumn("Type", System.Type.GetType("System.String"));
                                            historyDataSet.Tables[0].Columns.Add(query);
                                            historyDataSet.Tables[0].Columns.Add(query2);
                                            // RecID numbers restart at 1 for each record type, so
                                            // a RecID is unique only together with its Type.
                                            // Example: two history rows and three event rows give
                                            // H1, H2, E1, E2 and E3.
                                            int recIdCounter = 1;
                                            foreach (DataRow tableRow in historyDataSet.Tables[0].Rows)
                                            {
                                                tableRow["RecID"] = recIdCounter++;
                                                tableRow["Type"] = "H";
                                            }
                                            DataSet eventDataSet = new DataSet();
                                            eventDataSet.Locale = Thread.CurrentThread.CurrentCulture;
                                            eventDataSet.Merge(objEventTableRecords.Tables[1], true, MissingSchemaAction.Add);
                                            DataColumn query3 = new DataColumn("RecID", System.Type.GetType("System.Int32"));
                                            DataColumn query4 = new DataColumn("Type", System.Type.GetType("System.String"));
                                            eventDataSet.Tables[0].Columns.Add(query3);
                                            eventDataSet.Tables[0].Columns.Add(query4);
                                            recIdCounter = 1;
                                            foreach (DataRow tableRow in eventDataSet.Tables[0].Rows)
                                            {
                                                tableRow["RecID"] = recIdCounter++;
                                                tableRow["Type"] = "E";
                                            }
                                            DataSet fileTrackingDataSet = new DataSet();
                                            fileTrackingDataSet.Locale = Thread.CurrentThread.CurrentCulture;
                                            // File-tracking rows are taken from index 2 of their
                                            // own DataSet.
                                            fileTrackingDataSet.Merge(objFileTrackingRecords.Tables[2], true, MissingSchemaAction.Add);
                                            DataColumn query5 = new DataColumn("RecID", System.Type.GetType("System.Int32"));
                                            DataColumn query6 = new DataColumn("Type", System.Type.GetType("System.String"));
                                            fileTrackingDataSet.Tables[0].Columns.Add(query5);
                                            fileTrackingDataSet.Tables[0].Columns.Add(query6);
                                            recIdCounter = 1;
                                            foreach (DataRow tableRow in fileTrackingDataSet.Tables[0].Rows)
                                            {
                                                tableRow["RecID"] = recIdCounter++;
                                                tableRow["Type"] = "F";
                                            }
                                            var ordinalCommonDataSet = new DataSet();
                                            ordinalCommonDataSet.Locale = Thread.CurrentThread.CurrentCulture;
                                            // The && stops at the first false, so the filter is
                                            // applied only when the common-items set was built.
                                            // All four sets are passed by ref, so either call may
                                            // replace them before the conversion reads them.
                                            if (CreateCommonItemsDataSet(ref historyDataSet, ref eventDataSet,
                                                                        ref fileTrackingDataSet,
                                                                        ref ordinalCommonDataSet) &&
                                                    ApplyFilterToDataSets(ref ordinalCommonDataSet,
                                                                        ref historyDataSet, ref eventDataSet,
                                                                        ref fileTrackingDataSet, whereCmdFields,
                                                                        afterCmdFields, sortFields))
                                            {
                                                // The conversion of the four sets into allDS decides
                                                // between success and a general error.
                                                if (ConvertRecordSetToIndividual(historyDataSet, eventDataSet,
                                                                                fileTrackingDataSet,
                                                                                ordinalCommonDataSet, ref allDS))
                                                    retVal = 0;
                                                else
                                                    retVal = CFRDBDeclarations.DatabaseServiceGeneralError;
                                            }
                                        }
                                        else
                                        {
                                            sqlCmdErrorText = CommonClass.BuildErrorString(ref strErrors,
                                                                                        sqlCmdErrorText);
                                            LastError(ref sqlCmdErrorText);
                                            retVal = CFRDBDeclarations.DatabaseServiceSqlSyntaxError;
                                        }
                                    }
                                    else
                                    {
                                        retVal = CFRDBDeclarations.DatabaseServiceGeneralError;
                                    }
                                }
                                else
                                {
                                    sqlCmdErrorText = CommonClass.BuildErrorString(ref strErrors,
                                                                               sqlCmdErrorText);
                                    LastError(ref sqlCmdErrorText);
                                    retVal = CFRDBDeclarations.DatabaseServiceSqlSyntaxError;
                                }
                            }
                            else
                            {
                                retVal = CFRDBDeclarations.DatabaseServiceGeneralError;
                            }
                        }
                        else
                        {
                            sqlCmdErrorText = CommonClass.BuildErrorString(ref strErrors, sqlCmdErrorText);
                            LastError(ref sqlCmdErrorText);
                            retVal = CFRDBDeclarations.DatabaseServiceSqlSyntaxError;
                        }
                    }
                    else
                    {
                        retVal = CFRDBDeclarations.DatabaseServiceGeneralError;
                    }
                }
            }
            else
            {
                //must be zero records
                retVal = 0;
                // Only the local copy is cleared; the caller's objResults keeps its value.
                resultObject = null;
            }

            return retVal;
        }

	    #endregion
	}
}
