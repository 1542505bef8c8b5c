/*
 * Resolves names from audit records into database ids, fills pending history and event rows with
 * them, and writes comma-separated service log lines. The application, file and dataset lookups
 * work the same way: select the row by name, return its id if found, otherwise add a row, take its
 * key from GetOraclePrimaryKey on an Oracle global database, save it, then call themselves again
 * to read the new id back, with -1 meaning failure. m_bGlobalDB picks the global or the local
 * database for every query. AddHistoryRecord and AddEventRecord fill the last row already in the
 * caller's table 0, while BackupHistoryRecord adds its own rows and stores names rather than ids.
 */
using System;
using System.Collections;
using System.Data;
using OleDbStandIn;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting.Lifetime;
using System.Security.Principal;
using System.Threading;
using BrimerelFisher.Foundation.Auditing.CFRDBResources;
using BrimerelFisher.Foundation.Auditing.IPCRemotableObjects;
using BrimerelFisher.Foundation.Auditing.RemoteObjectLayer.Properties;
using BrimerelFisher.Foundation.Auditing.IPCRemotableObjects.Enums;
using BrimerelFisher.Foundation.Auditing.ThreadMessageLoop;

namespace BrimerelFisher.Foundation.Auditing.RemoteObjectLayer
{
    public partial class ServiceManagerClass : MarshalByRefObject, IMessageLoop, IDisposable, IServiceManager
    {
        #region Public Methods

        /// <summary>
        /// This method gets an application ID corresponding to application name and class.
        /// </summary>
        /// <param name="parameterAppName">Name of the application. </param>
        /// <param name="parameterCon">Instanced OleDb connection</param>
        /// <param name="parameterApplicationLabel">Contains the user results ex. Xcalibur versions</param>
        /// <returns>If sucessful, returns application id, -1 otherwise</returns>
        public long GetApplicationId(ref string parameterAppName, ref OleDbConnection parameterCon, ref ArrayList parameterApplicationLabel)
        {
            // Serializes the whole lookup-or-insert with the other methods here that take lockObj.
            // The recursive read-back below re-enters this lock on the same thread, which Monitor
            // allows, and each Enter is matched by the Exit in finally.
            Monitor.Enter(this.lockObj);
            try
            {
                DataSet rpRS = null;
                // The name goes through CommonClass.GetLegalSqlString before being placed in the
                // quoted literal. The user label columns are selected too, so the same DataSet can
                // carry them when a new row is written back.
                string rpSQL = "SELECT application_type_id, application_name, user_label_1, user_label_2, user_label_3, user_label_4, user_label_5 FROM Application_type WHERE application_name = '" + CommonClass.GetLegalSqlString(parameterAppName) + "'";

                string returnedErrorMsg;
                // m_bGlobalDB chooses the global or the local database. Either call fills rpRS and
                // returns an error text, where empty means success.
                if (m_bGlobalDB)
                {
                    returnedErrorMsg = this.OpenDatabase(ref rpSQL, ref rpRS, ref parameterCon, false);
                }
                else
                {
                    returnedErrorMsg = this.OpenXcalLocalDatabase(ref rpSQL, ref rpRS, ref parameterCon);
                }

                // if no error is returned then it returns a dataset successfully.
                if (!string.IsNullOrEmpty(returnedErrorMsg))
                {
                    return -1;
                }

                // A match returns the first row's id. Convert.ToInt32 parses its text with the
                // current culture, so the id must fit in an int even though the method returns
                // long.
                if (rpRS.Tables[0].Rows.Count > 0)
                {
                    var id = Convert.ToInt32(rpRS.Tables[0].Rows[0]["application_type_id"].ToString(), Thread.CurrentThread.CurrentCulture);
                    return id;
                }

                string rsName = "Application_type";

                // No row matched, so the row AddNewRecord adds is expected at index 0, which every
                // assignment below writes to.
                AddNewRecord(ref rpRS, rsName);

                // The key is set here only for an Oracle global database; otherwise no id is
                // assigned in this method. A key failure returns -1 before anything is saved.
                if (m_bGlobalDB && IsOracleDB())
                {
                    long oPrimaryKey = 0;
                    returnedErrorMsg = this.GetOraclePrimaryKey(sAppID_Oracle, ref oPrimaryKey);
                    if (string.IsNullOrEmpty(returnedErrorMsg))
                    {
                        rpRS.Tables[0].Rows[0]["application_type_id"] = oPrimaryKey;
                    }
                    else
                    {
                        return -1;
                    }
                }

                // The value is stored as given, which is the value the escaped WHERE literal
                // compares against. If the stored and queried forms
                // ever differed, the lookup would miss and a new row would be inserted on every
                // call.
                rpRS.Tables[0].Rows[0]["application_name"] = parameterAppName;

                // Pads the caller's list, which is changed in place, to five entries. With two
                // labels, indices 2 to 4 get empty strings; with none, all five are empty, as when
                // AddHistoryRecord and AddEventRecord pass a new list. Afterwards the count is at
                // least five, so indices 0 to 4 below are in range, and entries past the fifth are
                // not stored.
                for (int index = parameterApplicationLabel.Count; index < 5; index++)
                {
                    parameterApplicationLabel.Add(string.Empty);
                }

                if (parameterApplicationLabel.Count > 0)
                {
                    rpRS.Tables[0].Rows[0]["user_label_1"] = parameterApplicationLabel[0];
                    rpRS.Tables[0].Rows[0]["user_label_2"] = parameterApplicationLabel[1];
                    rpRS.Tables[0].Rows[0]["user_label_3"] = parameterApplicationLabel[2];
                    rpRS.Tables[0].Rows[0]["user_label_4"] = parameterApplicationLabel[3];
                    rpRS.Tables[0].Rows[0]["user_label_5"] = parameterApplicationLabel[4];
                }

                // Saves the new row using the same SELECT text that filled rpRS. An error message
                // returns -1 and skips the read-back call.
                returnedErrorMsg = this.UpdateDatabase(ref rpRS, rpSQL, parameterCon);
                if (!string.IsNullOrEmpty(returnedErrorMsg))
                {
                    return -1;
                }

                //If all goes well you will get the id
                return this.GetApplicationId(ref parameterAppName, ref parameterCon, ref parameterApplicationLabel);
            }
            catch (Exception exception)
            {
                // Any exception is logged by stack trace and rethrown unchanged, so callers see
                // the exception rather than -1. The lock is still released in finally.
                WriteToFile(exception.StackTrace, this);
                throw;
            }
            finally
            {
                Monitor.Exit(this.lockObj);
            }
        }

        /// <summary>
        /// This method gets an fileId stored in the dataset from a Service connection object.
        /// </summary>
        /// <param name="parameterCon">This is an instance of an active database connection</param>
        /// <param name="parameterFileName">The name of an Xcalibur file</param>
        /// <param name="parameterPath">The path to an Xcalibur file being logged</param>
        /// <param name="parameterDateTime">The timestamp at which the history record was created </param>
        /// <param name="parameterComputerId">The id of the computer that is logging the history</param>
        /// <param name="parameterUserId">The id of the user that is logging the history</param>
        /// <param name="parameterApplicationId">The application id that is logging the history</param>
        /// <param name="parameterDataSetId">The dataset id of the data</param>
        /// <param name="parameterFileReferenceNumber">The file reference number</param>
        /// <param name="parameterIsNewFile">True if this is a new xcalibur file</param>
        /// <returns>If sucessful, returns FileId otherwise -1</returns>
        public long GetFileId(ref OleDbConnection parameterCon, string parameterFileName, string parameterPath, ref DateTime parameterDateTime, ref long parameterComputerId, ref long parameterUserId, ref long parameterApplicationId, ref long parameterDataSetId, string parameterFileReferenceNumber, bool parameterIsNewFile)
        {
            // Same lock as the other lookups; the read-back call at the end re-enters it on the
            // same thread.
            Monitor.Enter(this.lockObj);
            try
            {
                string rpSQL;
                DataSet rpRS = null;

                // A blank name or path becomes a single space, both in the query and in the stored
                // row, so a later call with the same blank values finds this row. A space also
                // trims to nothing, so the reference-number step below skips File.Exists for it.
                if (string.IsNullOrEmpty(parameterFileName))
                {
                    parameterFileName = " ";
                }

                if (string.IsNullOrEmpty(parameterPath))
                {
                    parameterPath = " ";
                }

                // A file is identified by name, path and computer id together. The same name and
                // path on two computers give two rows.
                rpSQL = @"SELECT file_id, file_date_time, file_name, path, computer_info_id, user_info_id, application_type_id, dataset_identifier_id, file_ref_number FROM Xcalibur_files WHERE file_name = '" +
                    CommonClass.GetLegalSqlString(parameterFileName) + "' AND path = '" +
                    CommonClass.GetLegalSqlString(parameterPath) + "' AND computer_info_id = " + parameterComputerId;

                CommonClass.CreateRecordSet(ref rpRS, 0);

                string returnedErrorMsg;
                if (m_bGlobalDB)
                {
                    returnedErrorMsg = this.OpenDatabase(ref rpSQL, ref rpRS, ref parameterCon, false);
                }
                else
                {
                    returnedErrorMsg = this.OpenXcalLocalDatabase(ref rpSQL, ref rpRS, ref parameterCon);
                }

                // if no error is returned then it returns a dataset successfully.
                if (!string.IsNullOrEmpty(returnedErrorMsg))
                {
                    return -1;
                }

                // if there is a record then it returns the id
                if (rpRS.Tables[0].Rows.Count > 0)
                {
                    // As in the other lookups, the id text is parsed as an int with the current
                    // culture.
                    var id = Convert.ToInt32(rpRS.Tables[0].Rows[0]["file_id"].ToString(), Thread.CurrentThread.CurrentCulture);

                    // A database NULL comes back as DBNull, whose ToString is empty, so it
                    // compares equal to an empty given number. The given number must not be null,
                    // because ToLower is called on it below.
                    var value = rpRS.Tables[0].Rows[0]["file_ref_number"];
                    var refernceNumber = value == null ? string.Empty : value.ToString();

                    // isSame is 1 when the stored and given reference numbers are equal ignoring
                    // case, and 0 otherwise. Because of the test below, only a non-empty number
                    // that differs from the stored one is written. The
                    // result of that update is not checked.
                    var isSame = string.Compare(refernceNumber.ToLower(CultureInfo.CurrentCulture), parameterFileReferenceNumber.ToLower(CultureInfo.CurrentCulture)) != 0 ? 0 : 1;

                    // Example: stored "A12" and given "a12" give isSame 1, so nothing is written.
                    // Given "B7", the row is updated to "B7". Given "", nothing is written.
                    if (parameterFileReferenceNumber.Length != 0 && isSame == 0)
                    {
                        rpRS.Tables[0].Rows[0]["file_ref_number"] = parameterFileReferenceNumber;
                        this.UpdateDatabase(ref rpRS, rpSQL, parameterCon);
                    }

                    parameterIsNewFile = false;
                    return id;
                }

                long oPrimaryKey = 0;

                // if not, write a new record
                AddNewRecord(ref rpRS, "Xcalibur_files");

                // On an Oracle global database the new row's file_id comes from
                // GetOraclePrimaryKey. If that fails, -1 is returned and no row is saved.
                if (m_bGlobalDB && IsOracleDB())
                {
                    returnedErrorMsg = this.GetOraclePrimaryKey(sXcaliburFilesID_Oracle, ref oPrimaryKey);
                    if (string.IsNullOrEmpty(returnedErrorMsg))
                    {
                        rpRS.Tables[0].Rows[0]["file_id"] = oPrimaryKey;
                    }
                    else
                    {
                        return -1;
                    }
                }

                string Ref = string.Empty;

                // Add the file ref number to the xcalibur files table
                if (string.IsNullOrEmpty(parameterFileReferenceNumber))
                {
                    // A reference number is read from the file only when none was given. Path and
                    // name are joined with no separator, so the path must end with one: "C:\Data\"
                    // and "run1.raw" give "C:\Data\run1.raw". If the file is missing or both parts
                    // are blank, Ref stays empty and an empty number is stored.
                    var fullFileName = parameterPath.Trim() + parameterFileName.Trim();
                    if (fullFileName.Length > 0 && File.Exists(fullFileName))
                    {
                        CommonClass.GetFileReferenceNumber(fullFileName, ref Ref, false);
                    }

                    parameterFileReferenceNumber = Ref;
                }

                // These values match the WHERE literals of the select, so the read-back below
                // finds this row.
                rpRS.Tables[0].Rows[0]["file_name"] = parameterFileName;
                rpRS.Tables[0].Rows[0]["path"] = parameterPath;
                rpRS.Tables[0].Rows[0]["file_date_time"] = parameterDateTime;
                rpRS.Tables[0].Rows[0]["computer_info_id"] = parameterComputerId;
                rpRS.Tables[0].Rows[0]["user_info_id"] = parameterUserId;
                rpRS.Tables[0].Rows[0]["application_type_id"] = parameterApplicationId;
                rpRS.Tables[0].Rows[0]["dataset_identifier_id"] = parameterDataSetId;
                rpRS.Tables[0].Rows[0]["file_ref_number"] = parameterFileReferenceNumber;

                // A failed save returns -1 without the read-back.
                returnedErrorMsg = this.UpdateDatabase(ref rpRS, rpSQL, parameterCon);
                if (!string.IsNullOrEmpty(returnedErrorMsg))
                {
                    return -1;
                }

                // The read-back passes the reference number chosen above. The second call
                // therefore finds the row, sees an equal number, writes nothing, and returns the
                // new file_id.
                bool bNewFile = true;
                return this.GetFileId(ref parameterCon, parameterFileName, parameterPath, ref parameterDateTime, ref parameterComputerId, ref parameterUserId, ref parameterApplicationId, ref parameterDataSetId, parameterFileReferenceNumber, bNewFile);
            }
            catch (OleDbException exception)
            {
                // Only OleDbException is caught: it is logged and the method falls through to
                // return -1. Other exceptions propagate, with the lock released by finally.
                WriteToFile(exception.StackTrace, this);
            }
            finally
            {
                Monitor.Exit(this.lockObj);
            }

            return -1;
        }

        /// <summary>
        /// This method gets an DARecordSetId corresponding to record set name and class.
        /// </summary>
        /// <param name="dataSetName"> Name of the record set </param>
        /// <param name="rpCon"> Instanced OleDb connection </param>
        /// <returns> If Successful, return dataset id, -1 otherwise </returns>
        public long GetDataSetId(ref string dataSetName, ref OleDbConnection rpCon)
        {
            Monitor.Enter(this.lockObj);
            try
            {
                string returnedErrorMsg;
                DataSet rpRS = null;
                string rpSql;

                // A blank name is stored and queried as a single space, as in GetFileId.
                if (string.IsNullOrEmpty(dataSetName))
                {
                    dataSetName = " ";
                }

                // There is one row per distinct dataset name. A match returns its id; otherwise a
                // row is inserted and then read back.
                rpSql = "SELECT dataset_identifier_id, dataset_name FROM Dataset_identifier WHERE dataset_name = '" + CommonClass.GetLegalSqlString(dataSetName) + "'";

                CommonClass.CreateRecordSet(ref rpRS, 0);

                if (m_bGlobalDB)
                {
                    returnedErrorMsg = this.OpenDatabase(ref rpSql, ref rpRS, ref rpCon, false);
                }
                else
                {
                    returnedErrorMsg = this.OpenXcalLocalDatabase(ref rpSql, ref rpRS, ref rpCon);
                }

                if (!string.IsNullOrEmpty(returnedErrorMsg))
                {
                    return -1;
                }

                if (rpRS.Tables[0].Rows.Count > 0)
                {
                    // Parsed as an int with the current culture, like the other id lookups.
                    var id = Convert.ToInt32(rpRS.Tables[0].Rows[0]["dataset_identifier_id"].ToString(), Thread.CurrentThread.CurrentCulture);
                    return id;
                }

                string tableName = "Dataset_identifier";

                // Expected at index 0, since the query returned no rows.
                AddNewRecord(ref rpRS, tableName);

                // Oracle key as in the other lookups. A failure returns -1 before the save.
                if (m_bGlobalDB && IsOracleDB())
                {
                    long oPrimaryKey = 0;
                    returnedErrorMsg = this.GetOraclePrimaryKey(sDatasetID_Oracle, ref oPrimaryKey);
                    if (string.IsNullOrEmpty(returnedErrorMsg))
                    {
                        rpRS.Tables[0].Rows[0]["dataset_identifier_id"] = oPrimaryKey;
                    }
                    else
                    {
                        return -1;
                    }
                }

                rpRS.Tables[0].Rows[0]["dataset_name"] = dataSetName;

                // A failed save returns -1. On success the method calls itself, re-entering the
                // lock, to read the new id.
                returnedErrorMsg = this.UpdateDatabase(ref rpRS, rpSql, rpCon);

                if (!string.IsNullOrEmpty(returnedErrorMsg))
                {
                    return -1;
                }

                //If all goes well you will get the id
                return this.GetDataSetId(ref dataSetName, ref rpCon);
            }
            catch (OleDbException exception)
            {
                // OleDbException is logged and the method returns -1 below; other exceptions
                // propagate after finally releases the lock.
                WriteToFile(exception.StackTrace, this);
            }
            finally
            {
                Monitor.Exit(this.lockObj);
            } 

            //If it ever gets down to this line, there was an unexpected problem.
            return -1;
        }

        /// <summary>
        ///  Write service log to file.
        /// </summary>
        /// <param name="events">Type of the event.</param>
        /// <param name="parameterInstanceName">Xcalibur instance ID.</param>
        /// <param name="enumeratorServiceTableType">Table type.</param>
        /// <param name="parameterNumberOfRecords">The number of records needed to be logged.</param>
        /// <returns>Return true if successful. Otherwise returns false.</returns>
        public bool WriteServiceLog(ServiceEvent events, ref string parameterInstanceName, DBServiceTableType enumeratorServiceTableType, long parameterNumberOfRecords)
        {
            // Builds one comma-separated line: date and time, event text, table name, instance
            // name, record count and queued task count, each followed by a comma. A start event
            // for the history table of "Inst1" with 25 records and 3 queued tasks gives the date,
            // then "Service start,History_log,Inst1,25,3,". Unlike the other public methods here,
            // it takes no lock.
            var serviceLogString = string.Empty;
            try
            {
                // Write date and time to log file
                var sDateTime = Convert.ToString(DateTime.Now, Thread.CurrentThread.CurrentCulture);

                serviceLogString += sDateTime;
                serviceLogString += ",";

                // Write events to log file
                switch (events)
                {
                    case ServiceEvent.ServiceStart:
                        serviceLogString += "Service start,";
                        break;
                    case ServiceEvent.ServiceStop:
                        serviceLogString += "Service shut down,";
                        break;
                    case ServiceEvent.ServiceLostConnection:
                        serviceLogString += "Service lost connection,";
                        break;
                    case ServiceEvent.DatabaseOpenFail:
                        serviceLogString += "Service failed to open database,";
                        break;
                    case ServiceEvent.UpdateSuccess:
                        serviceLogString += "Update success,";
                        break;
                    case ServiceEvent.UpdateFail:
                        serviceLogString += "Update failed,";
                        break;
                    case ServiceEvent.RecordsAbort:
                        serviceLogString += "Abort records,";
                        break;
                    case ServiceEvent.AppConnected:
                        serviceLogString += "An application connected to service,";
                        break;
                    case ServiceEvent.AppDisconnected:
                        serviceLogString += "An application disconnected to service,";
                        break;
                    // An unlisted event still adds a comma, which keeps the later fields in the
                    // same positions.
                    default:
                        serviceLogString += ",";
                        break;
                }

                // Write table name and instance name to log file
                switch (enumeratorServiceTableType)
                {
                    case DBServiceTableType.HistoryTable:
                        serviceLogString += "History_log,";
                        break;
                    case DBServiceTableType.EventTable:
                        serviceLogString += "Event_log,";
                        break;
                    case DBServiceTableType.FileTable:
                        serviceLogString += "File_tracking_log,";
                        break;
                    case DBServiceTableType.AuditErrorTable:
                        serviceLogString += "Inst_error_log,";
                        break;
                    // An unlisted table type, such as BackUpHistoryTable, writes an empty field.
                    default:
                        serviceLogString += ",";
                        break;
                }

                serviceLogString += parameterInstanceName + ",";

                var numberOfRecords = parameterNumberOfRecords.ToString(Thread.CurrentThread.CurrentCulture);

                serviceLogString += numberOfRecords + ",";

                // Write number of tasks that are queued.
                numberOfRecords = this.GetNumberOfTaskQueued.ToString(Thread.CurrentThread.CurrentCulture);

                serviceLogString += numberOfRecords + ",";

                WriteToFile(serviceLogString, this);
            }
            catch (Exception exception)
            {
                // Exceptions are logged and rethrown, so whenever the method returns, it returns
                // true.
                WriteToFile(exception.StackTrace, this);
                throw;
            }

            return true;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Insert one record for the history log table and get back the table with record.
        /// </summary>
        /// <param name="parameterRecordSet">Record Set for History Table.</param>
        /// <param name="parameterHistoryRecord">Individual History Record.</param>
        /// <param name="parameterCon">Instanced OleDb connection.</param>
        /// <returns>If successful, returns null string. Otherwise returns error message.</returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "There's no way to reduce the complexity without reducing functionality. We're simply passing in a number of elements.")]
        protected string AddHistoryRecord(ref DataSet parameterRecordSet, DBHistoryRecord parameterHistoryRecord, ref OleDbConnection parameterCon)
        {
            long oPrimaryKey = 0;
            string returnedMsg = string.Empty;
            bool bNewFile = false;
            // An empty list, which GetApplicationId pads to five empty strings, so a newly
            // inserted application gets empty labels.
            var applicationLabelList = new ArrayList();

            // The id lookups below take this lock again on the same thread. Monitor counts the
            // nested entries, so the lock is freed only by the Exit in finally.
            Monitor.Enter(this.lockObj);
            try
            {
                // The record goes into the last row of table 0, which the caller must already have
                // added. With an empty table the index is -1 and the row access throws.
                int rowCount = parameterRecordSet.Tables[0].Rows.Count - 1;

                // On an Oracle global database, history_log_id is set from GetOraclePrimaryKey
                // before any other field. A failure returns a fixed message and leaves the other
                // fields unset.
                if (m_bGlobalDB && IsOracleDB())
                {
                    returnedMsg = GetOraclePrimaryKey(sHistoryID_Oracle, ref oPrimaryKey);

                    if (string.IsNullOrEmpty(returnedMsg))
                    {
                        parameterRecordSet.Tables[0].Rows[rowCount]["history_log_id"] = oPrimaryKey;
                    }
                    else
                    {
                        returnedMsg = "Fail to get Oracle primary key";
                        return returnedMsg;
                    }
                }

                if (parameterHistoryRecord != null)
                {
                    string computerName = parameterHistoryRecord.ComputerName;
                    string userName = parameterHistoryRecord.UserName;
                    string userFullName = parameterHistoryRecord.UserFullName;
                    string appName = parameterHistoryRecord.ApplicationName;
                    string dataSetName = parameterHistoryRecord.DataSetName;
                    DateTime dateTime = parameterHistoryRecord.DateTime;
                    // The ids are resolved in this order because GetFileId needs the computer,
                    // user, application and dataset ids to find or create the file row. The
                    // application, dataset and file lookups insert a row for any name not yet
                    // stored.
                    long lComputerId = GetComputerId(ref computerName, ref parameterCon);
                    long lUserId = GetUserId(ref userName, ref userFullName, ref parameterCon);
                    long lApplicationId = GetApplicationId(ref appName, ref parameterCon, ref applicationLabelList);
                    long lDataSetId = GetDataSetId(ref dataSetName, ref parameterCon);
                    // The reference number "0" is non-empty, so a new file row stores "0" without
                    // reading the file, and an existing row with another number is updated to "0".
                    long lFileId = GetFileId(ref parameterCon, parameterHistoryRecord.FileName, parameterHistoryRecord.FilePath, ref dateTime, ref lComputerId, ref lUserId, ref lApplicationId, ref lDataSetId, "0",  bNewFile);

                    if (parameterRecordSet.Tables[0] != null)
                    {
                        parameterRecordSet.Tables[0].Rows[rowCount]["computer_info_id"] = lComputerId;
                        parameterRecordSet.Tables[0].Rows[rowCount]["user_info_id"] = lUserId;
                        parameterRecordSet.Tables[0].Rows[rowCount]["application_type_id"] = lApplicationId;
                        parameterRecordSet.Tables[0].Rows[rowCount]["dataset_identifier_id"] = lDataSetId;
                        parameterRecordSet.Tables[0].Rows[rowCount]["file_id"] = lFileId;
                        // The row stores ids for the names and copies the remaining fields from
                        // the record as they are.
                        parameterRecordSet.Tables[0].Rows[rowCount]["date_time"] = parameterHistoryRecord.DateTime;
                        parameterRecordSet.Tables[0].Rows[rowCount]["old_row"] = parameterHistoryRecord.OldRow;
                        parameterRecordSet.Tables[0].Rows[rowCount]["new_row"] = parameterHistoryRecord.NewRow;
                        parameterRecordSet.Tables[0].Rows[rowCount]["instance_name"] = parameterHistoryRecord.InstanceName;
                        parameterRecordSet.Tables[0].Rows[rowCount]["change_type"] = parameterHistoryRecord.ChangeType;
                        parameterRecordSet.Tables[0].Rows[rowCount]["item_changed"] = parameterHistoryRecord.ItemChanged;
                        parameterRecordSet.Tables[0].Rows[rowCount]["old_value"] = parameterHistoryRecord.OldValue;
                        parameterRecordSet.Tables[0].Rows[rowCount]["new_value"] = parameterHistoryRecord.NewValue;
                        parameterRecordSet.Tables[0].Rows[rowCount]["user_data_1"] = parameterHistoryRecord.UserData1;
                        parameterRecordSet.Tables[0].Rows[rowCount]["user_data_2"] = parameterHistoryRecord.UserData2;
                        parameterRecordSet.Tables[0].Rows[rowCount]["user_data_3"] = parameterHistoryRecord.UserData3;
                        parameterRecordSet.Tables[0].Rows[rowCount]["user_data_4"] = parameterHistoryRecord.UserData4;
                        parameterRecordSet.Tables[0].Rows[rowCount]["user_data_5"] = parameterHistoryRecord.UserData5;
                        parameterRecordSet.Tables[0].Rows[rowCount]["over_flow"] = parameterHistoryRecord.Overflow;
                    }

                    else
                    {
                        returnedMsg = Resources.ErrmsgDatasetIsNull;
                        return returnedMsg;
                    }
                }

                else
                {
                    // A null record is reported as a message rather than an exception. The row
                    // stays as the caller added it, apart from any Oracle key set above.
                    returnedMsg = "No History Records";
                    return returnedMsg;
                }
            }
            catch (OleDbException exception)
            {
                // Both catch blocks log the stack trace and rethrow, so the caller gets the
                // exception, not a message.
                returnedMsg = exception.StackTrace;
                WriteToFile(returnedMsg, this);
                throw;
            }
            catch (Exception exception)
            {
                returnedMsg = exception.StackTrace;
                WriteToFile(returnedMsg, this);
                throw;
            }
            finally
            {
                Monitor.Exit(this.lockObj);
            }

            // Empty on success; the error paths above return their message early.
            return returnedMsg;
        }

        /// <summary>
        /// Insert history log in batch mode into database.
        /// </summary>
        /// <param name="enumeratorServiceTableType">Table Type.</param>
        /// <param name="parameterHistory">Record packet of History log.</param>
        /// <param name="parameterRecordSet">Record Set for History Table.</param>
        /// <param name="parameterCon">Instanced OleDb connection.</param>
        /// <returns>If successful, returns null string. Otherwise returns error message.</returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "There's no way to reduce the complexity without reducing functionality. We're simply passing in a number of elements.")]
        protected string BackupHistoryRecord(DBServiceTableType enumeratorServiceTableType, ref CFRRecordTask parameterHistory, ref DataSet parameterRecordSet, ref OleDbConnection parameterCon)
        {
            // Copies every history record of a packet into a record set as text fields, unlike
            // AddHistoryRecord, which resolves names into ids. No lock is taken here.
            string tableName = string.Empty;
            string returnedMsg = string.Empty;
            bool bLoggingTableName = false;
            string sSql;

            try
            {
                this.m_sMessage = "BackupHistoryRecord";
                WriteToFile(this.m_sMessage, null);

                // History_log is loaded into the caller's set and saved at the end.
                // Uncommited_history_log is loaded into a separate set and merged into the
                // caller's table 0, and nothing is saved to the database here.
                switch (enumeratorServiceTableType)
                {
                    case DBServiceTableType.HistoryTable:
                        tableName = "History_log";
                        bLoggingTableName = true;
                        break;
                    case DBServiceTableType.BackUpHistoryTable:
                        tableName = "Uncommited_history_log";
                        bLoggingTableName = false;
                        break;
                }

                // The rows below are written by column name, so the table loaded by this select
                // must carry every column they name.
                sSql = " SELECT  *  FROM  " + tableName;

                int iTableIndex = 0;
                if (!bLoggingTableName)
                {
                    // Its locale follows the current thread culture.
                    var tempRecordSet = new DataSet { Locale = Thread.CurrentThread.CurrentCulture };

                    // create temporary record
                    returnedMsg = this.OpenDatabaseForBatchUpdate(ref sSql, ref tempRecordSet, ref parameterCon);

                    iTableIndex = 0;
                    if (parameterRecordSet != null)
                    {
                        // Merge adds the loaded rows to the caller's table 0. With a null record
                        // set, this step is skipped.
                        parameterRecordSet.Tables[iTableIndex].Merge(tempRecordSet.Tables[0]);
                    }
                }
                else
                {
                    returnedMsg = this.OpenDatabaseForBatchUpdate(ref sSql, ref parameterRecordSet, ref parameterCon);
                }

                // Rows are added only when the table opened without error. Otherwise the error
                // text reaches the failure log below and is returned.
                if (string.IsNullOrEmpty(returnedMsg))
                {
                    DBHistoryCollection theHistoryRecords = parameterHistory.GetHistoryRecords;

                    // The loop runs to GetHistoryRecordsSize, so that count must not exceed the
                    // collection's length.
                    for (int recordIndex = 0; recordIndex < parameterHistory.GetHistoryRecordsSize; recordIndex++)
                    {
                        DBHistoryRecord tempRecord = theHistoryRecords[recordIndex];
                        // Each record takes the packet's file name and path, which changes the
                        // record objects in the collection itself.
                        tempRecord.FileName = parameterHistory.FileName;
                        tempRecord.FilePath = parameterHistory.FilePath;
                        this.AddNewRecord(ref parameterRecordSet, iTableIndex);
                        // The new row is the last one: with 3 rows before AddNewRecord, the count
                        // is 4 and the index 3. The zero check keeps the index at 0 if the table
                        // is still empty.
                        int iRowIndex = parameterRecordSet.Tables[iTableIndex].Rows.Count;
                        iRowIndex = iRowIndex == 0 ? iRowIndex : iRowIndex - 1;

                        parameterRecordSet.Tables[iTableIndex].Rows[iRowIndex]["date_time"] = tempRecord.DateTime;
                        parameterRecordSet.Tables[iTableIndex].Rows[iRowIndex]["computer_name"] = tempRecord.ComputerName;
                        parameterRecordSet.Tables[iTableIndex].Rows[iRowIndex]["user_name"] = tempRecord.UserName;
                        parameterRecordSet.Tables[iTableIndex].Rows[iRowIndex]["full_name"] = tempRecord.UserFullName;
                        parameterRecordSet.Tables[iTableIndex].Rows[iRowIndex]["application_name"] = tempRecord.ApplicationName;
                        parameterRecordSet.Tables[iTableIndex].Rows[iRowIndex]["dataset_name"] = tempRecord.DataSetName;
                        parameterRecordSet.Tables[iTableIndex].Rows[iRowIndex]["instance_name"] = tempRecord.InstanceName;
                        parameterRecordSet.Tables[iTableIndex].Rows[iRowIndex]["over_flow"] = tempRecord.Overflow;
                        parameterRecordSet.Tables[iTableIndex].Rows[iRowIndex]["file_name"] = tempRecord.FileName;
                        parameterRecordSet.Tables[iTableIndex].Rows[iRowIndex]["path"] = tempRecord.FilePath;
                        parameterRecordSet.Tables[iTableIndex].Rows[iRowIndex]["old_row"] = tempRecord.OldRow;
                        parameterRecordSet.Tables[iTableIndex].Rows[iRowIndex]["new_row"] = tempRecord.NewRow;
                        parameterRecordSet.Tables[iTableIndex].Rows[iRowIndex]["change_type"] = tempRecord.ChangeType;
                        parameterRecordSet.Tables[iTableIndex].Rows[iRowIndex]["item_changed"] = tempRecord.ItemChanged;
                        parameterRecordSet.Tables[iTableIndex].Rows[iRowIndex]["old_value"] = tempRecord.OldValue;
                        parameterRecordSet.Tables[iTableIndex].Rows[iRowIndex]["new_value"] = tempRecord.NewValue;
                        parameterRecordSet.Tables[iTableIndex].Rows[iRowIndex]["user_data_1"] = tempRecord.UserData1;
                        parameterRecordSet.Tables[iTableIndex].Rows[iRowIndex]["user_data_2"] = tempRecord.UserData2;
                        parameterRecordSet.Tables[iTableIndex].Rows[iRowIndex]["user_data_3"] = tempRecord.UserData3;
                        parameterRecordSet.Tables[iTableIndex].Rows[iRowIndex]["user_data_4"] = tempRecord.UserData4;
                        parameterRecordSet.Tables[iTableIndex].Rows[iRowIndex]["user_data_5"] = tempRecord.UserData5;
                    }
                }

                // Only History_log is written back, as a batch. For the backup table, returnedMsg
                // still holds the open result, so "successful" there means the rows were loaded
                // and added in memory.
                if (bLoggingTableName)
                {
                    returnedMsg = this.UpdateDatabaseBatch(ref parameterRecordSet, sSql, parameterCon);
                }

                // The outcome is only logged here; the message itself is returned to the caller.
                if (string.IsNullOrEmpty(returnedMsg))
                {
                    this.m_sMessage = "Update of BackupHistoryRecord sucessful";
                    WriteToFile(this.m_sMessage, null);
                }
                else
                {
                    this.m_sMessage = "Update of BackupHistoryRecord  failed";
                    WriteToFile(this.m_sMessage, null);
                }
            }
            catch (OleDbException exception)
            {
                // Both exception kinds are logged by stack trace and rethrown.
                WriteToFile(exception.StackTrace, this);
                throw;
            }
            catch (Exception exception)
            {
                WriteToFile(exception.StackTrace, this);
                throw;
            }

            return returnedMsg;
        }

        /// <summary>
        /// Insert one record for the event log table and get back table with record.
        /// </summary>
        /// <param name="parameterRecordSet">Record Set for Event Table.</param>
        /// <param name="parameterEventRecord">Individual Event Record</param>
        /// <param name="parameterConnection">Instanced OleDB connection.</param>
        /// <returns>If successful, returns null string. Otherwise returns error message.</returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "There's no way to reduce the complexity without reducing functionality. We're simply passing in a number of elements.")]
        protected string AddEventRecord(ref DataSet parameterRecordSet, DBEventRecord parameterEventRecord, ref OleDbConnection parameterConnection)
        {
            long oPrimaryKey = 0;
            string returnedMsg = string.Empty;

            // Held while the nested id lookups re-enter it, and released in finally.
            Monitor.Enter(this.lockObj);

            try
            {
                // As in AddHistoryRecord, the caller's last row in table 0 is the one filled.
                int rowCount = parameterRecordSet.Tables[0].Rows.Count - 1;

                if (m_bGlobalDB && IsOracleDB())
                {
                    // Success is judged by the key value: only a key above 0 is stored, and
                    // anything else returns the failure message.
                    GetOraclePrimaryKey(sEventID_Oracle, ref oPrimaryKey);
                    if (oPrimaryKey > 0)
                    {
                        if (parameterRecordSet.Tables[0] != null)
                        {
                            parameterRecordSet.Tables[0].Rows[rowCount]["event_log_id"] = oPrimaryKey;
                        }
                    }
                    else
                    {
                        returnedMsg = "Fail to get Oracle primary key";
                        return returnedMsg;
                    }
                }

                // A null record sets no fields and still returns an empty message, the same as
                // success.
                if (parameterEventRecord != null)
                {
                    string userName = parameterEventRecord.UserName;
                    string userFullName = parameterEventRecord.UserFullName;
                    // The computer id comes from the machine running this code, not from the
                    // record. No file id is resolved for events.
                    string machineName = Environment.MachineName;
                    string appName = parameterEventRecord.ApplicationName;
                    string dataSetName = parameterEventRecord.DataSetName;
                    long lUserId = GetUserId(ref userName, ref userFullName, ref parameterConnection);
                    long lComputerId = GetComputerId(ref machineName, ref parameterConnection);
                    // A new list, so a newly inserted application gets five empty labels.
                    var applicationLabelList = new ArrayList();
                    long lApplicationId = GetApplicationId(ref appName, ref parameterConnection, ref applicationLabelList);
                    long lDataSetId = GetDataSetId(ref dataSetName, ref parameterConnection);

                    if (parameterRecordSet.Tables[0] != null)
                    {
                        parameterRecordSet.Tables[0].Rows[rowCount]["computer_info_id"] = lComputerId;
                        parameterRecordSet.Tables[0].Rows[rowCount]["user_info_id"] = lUserId;
                        parameterRecordSet.Tables[0].Rows[rowCount]["application_type_id"] = lApplicationId;
                        parameterRecordSet.Tables[0].Rows[rowCount]["dataset_identifier_id"] = lDataSetId;
                        parameterRecordSet.Tables[0].Rows[rowCount]["date_time"] = parameterEventRecord.DateTime;
                        parameterRecordSet.Tables[0].Rows[rowCount]["instance_name"] = parameterEventRecord.InstanceName;
                        parameterRecordSet.Tables[0].Rows[rowCount]["event"] = parameterEventRecord.Event;
                        parameterRecordSet.Tables[0].Rows[rowCount]["response"] = parameterEventRecord.UserResponse;
                        parameterRecordSet.Tables[0].Rows[rowCount]["comments"] = parameterEventRecord.Comments;
                        parameterRecordSet.Tables[0].Rows[rowCount]["over_flow"] = parameterEventRecord.Overflow;
                    }
                    else
                    {
                        returnedMsg = "Dataset is Null";
                        WriteToFile(this.m_sMessage, null);
                    }
                }
            }
            catch (OleDbException exception)
            {
                // OleDbException logs its message and other exceptions log their stack trace; both
                // are rethrown after the lock is released.
                returnedMsg = "OleDbException Raised :" + exception.Message;
                WriteToFile(returnedMsg, null);
                throw;
            }
            catch (Exception exception)
            {
                returnedMsg = "Exception trapped in AddEventRecord() " + exception.StackTrace;
                WriteToFile(returnedMsg, null);
                throw;
            }
            finally
            {
                Monitor.Exit(this.lockObj);
            }

            // Empty unless the null-table branch set a message.
            return returnedMsg;
        }

        #endregion
    }
}
