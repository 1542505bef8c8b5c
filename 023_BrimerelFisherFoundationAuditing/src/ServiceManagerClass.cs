/*
 * Writes batches of audit records (history, event, file tracking and instrument error) from a
 * CFRRecordTask into OLE DB tables, and parks them in a backup database and recalls them from it.
 * WritingTask is the entry point for a normal write. It may impersonate, sets the shared flag
 * m_bGlobalDB and then hands the task to one Commit method. Each Commit method opens an empty or
 * full dataset, adds rows and pushes them with one batch update. The rows go through either the
 * instance's shared m_pConnection or a local connection built from the task's DBSource, which is
 * closed afterwards. BackupTask writes every non-empty collection to m_pBackupConnection.
 * RecallBackupTask reads each backup table into a collection, deletes the read rows from the
 * backup and then writes the collection on.
 */
using System;

using System.Data;

using OleDbStandIn;

using System.Diagnostics;
using System.Collections;

using System.Runtime.CompilerServices;

using BrimerelFisher.Foundation.Auditing.CFRDBResources;
using BrimerelFisher.Foundation.Auditing.IPCRemotableObjects;
using BrimerelFisher.Foundation.Auditing.IPCRemotableObjects.Enums;
using BrimerelFisher.Foundation.Auditing.ThreadMessageLoop;

using BrimerelFisher.Win32;

namespace BrimerelFisher.Foundation.Auditing.RemoteObjectLayer
{
	public partial class ServiceManagerClass : MarshalByRefObject, IMessageLoop, IDisposable, IServiceManager
	{
		/// <summary>
		/// Returns an empty string on success, otherwise the first error message; exceptions never
		/// leave this method. An empty task DBSource means the shared m_pConnection is used, and
		/// any other value means a connection built from dbsource is used.
		/// </summary>
		private string CommitEventRecords(CFRRecordTask parameterRecordTask, string dbsource)
		{
			// "WHERE 1 = 0" matches no rows, so the dataset gets the Event_log schema without
			// loading existing data; only the rows added below are batched.
			string sSQL = "SELECT * FROM Event_log WHERE 1 = 0";

			string sMessage = System.String.Empty;
			OleDbConnection pConnection = null;
			DataSet pRecordSet=new DataSet();
			try
			{

				if (System.String.IsNullOrEmpty(parameterRecordTask.DBSource))
				{
					// The shared connection belongs to the instance and is left open for later
					// tasks; only the local connection is closed in finally.
					sMessage = OpenDatabaseForBatchUpdate(ref sSQL, ref pRecordSet, ref this.m_pConnection);
				}
				else
				{
					// A non-empty message from the connection step skips opening the dataset and,
					// through the check below, all record work.
					sMessage = CreateXcalLocalDBConnection(ref pConnection, ref dbsource);
					if (System.String.IsNullOrEmpty(sMessage))
					{
						sMessage = OpenDatabaseForBatchUpdate(ref sSQL, ref pRecordSet, ref pConnection);
					}
				}
				if (System.String.IsNullOrEmpty(sMessage))
				{
					DBEventCollection pEventRecords = parameterRecordTask.GetEventRecords;
					for (int i = 0; i < parameterRecordTask.GetNumberOfEventRecords; i++)
					{
						// Each pass adds a fresh Event_log row to the dataset before the record is
						// handed to AddEventRecord, so the dataset gains one row per record.
						this.AddNewRecord(ref pRecordSet, "Event_log");
						DBEventRecord pRecord = pEventRecords[i];
						// WritingTask sets m_bGlobalDB to false whenever a DBSource is given or
						// the service is not configured, so that branch passes the local
						// connection.
						if (this.m_bGlobalDB)
						{
							sMessage = this.AddEventRecord(ref pRecordSet, pRecord, ref this.m_pConnection);
						}
						else
						{
							sMessage = this.AddEventRecord(ref pRecordSet, pRecord, ref pConnection);
						}
						// The loop stops at the first failure, and since the batch update below
						// needs an empty message, none of the rows added so far reach the
						// database.
						if (!System.String.IsNullOrEmpty(sMessage))
						{
							break;
						}
					}
					if (System.String.IsNullOrEmpty(sMessage))
					{
						// The local connection wins when both exist; if both are null no update
						// runs, yet the success line is still logged.
						if (pConnection != null)
						{
							this.UpdateDatabaseBatch(ref pRecordSet, sSQL, pConnection);

						}
						else if (this.m_pConnection != null)
						{
							this.UpdateDatabaseBatch(ref pRecordSet, sSQL, this.m_pConnection);
						}
						WriteToFile("Updating EventCollection success", null);
					}

					else
					{
						WriteToFile("Updating EventCollection failed", null);
					}
				}
			}
			catch (System.Exception ex)
			{
				// The exception becomes the returned message and only its stack trace is logged,
				// so callers must check the string.
				sMessage = "Updating EventCollection failed: " + ex.Message;
				WriteToFile(ex.StackTrace, this);
			}
			finally
			{
				// Only a local connection that is still open is closed and disposed here.
				if (pConnection != null && (pConnection.State == ConnectionState.Open))
				{
					pConnection.Close();
					pConnection.Dispose();
					WriteToFile("Connection Closed&disposed After Updating Event Records success", this);
				}
			}
			return sMessage;
		}
		/// <summary>
		/// Follows the same pattern as CommitEventRecords, with one difference. When DBSource is
		/// set, it loads the whole table and upserts through AddOrUpdateFileTrackingRecord instead
		/// of appending fresh rows.
		/// </summary>
		private string CommitFileTrackingRecords(CFRRecordTask parameterRecordTask, string dbsource)
		{
			string sSQL = "SELECT * FROM File_tracking_log";
			string sMessage = System.String.Empty;
			// Example: an empty DBSource gives "SELECT * FROM File_tracking_log WHERE 1 = 0", an
			// empty schema-only set. A set DBSource keeps the full SELECT, so existing rows are
			// present for matching.
			if (System.String.IsNullOrEmpty(parameterRecordTask.DBSource))
			{
				sSQL += " WHERE 1 = 0";
			}
			OleDbConnection pConnection = null;
			DataSet pRecordSet = new DataSet();
			try
			{

				if (System.String.IsNullOrEmpty(parameterRecordTask.DBSource))
				{
					sMessage = OpenDatabaseForBatchUpdate(ref sSQL, ref pRecordSet, ref this.m_pConnection);
				}
				else
				{
					sMessage = CreateXcalLocalDBConnection(ref pConnection, ref dbsource);
					if (System.String.IsNullOrEmpty(sMessage))
					{

						sMessage = OpenDatabaseForBatchUpdate(ref sSQL, ref pRecordSet, ref pConnection);
					}

				}
				if (System.String.IsNullOrEmpty(sMessage))
				{
					DBFileTrackingCollection pFileTrackingRecords = parameterRecordTask.GetFileTrackingRecords;
					if (System.String.IsNullOrEmpty(parameterRecordTask.DBSource))
					{
						for (int i = 0; i < parameterRecordTask.GetFileTrackingRecordsSize; i++)
						{
							this.AddNewRecord(ref pRecordSet, "File_tracking_log");
							DBFileTrackingRecord pRecord = pFileTrackingRecords[i];
							if (this.m_bGlobalDB)
							{
								sMessage = this.AddFileTrackingRecord(ref pRecordSet, pRecord, ref this.m_pConnection);
							}
							else
							{
								sMessage = this.AddFileTrackingRecord(ref pRecordSet, pRecord, ref pConnection);
							}
							if (!System.String.IsNullOrEmpty(sMessage))
							{
								break;
							}
						}
					}
					else if (!System.String.IsNullOrEmpty(parameterRecordTask.DBSource) && parameterRecordTask.DBOperation == DatabaseOperation.UpdateOrAdd)
					{
						for (int i = 0; i < parameterRecordTask.GetFileTrackingRecordsSize; i++)
						{
							DBFileTrackingRecord pRecord = pFileTrackingRecords[i];
							// This path always uses the local connection and ignores m_bGlobalDB,
							// and it does not call AddNewRecord first.
							sMessage = AddOrUpdateFileTrackingRecord(ref pRecordSet, pRecord, ref pConnection);
							if (!System.String.IsNullOrEmpty(sMessage))
							{
								break;
							}
						}
					}
					if (System.String.IsNullOrEmpty(sMessage))
					{
						if (pConnection != null)
						{
							this.UpdateDatabaseBatch(ref pRecordSet, sSQL, pConnection);

						}
						else if (this.m_pConnection != null)
						{
							this.UpdateDatabaseBatch(ref pRecordSet, sSQL, this.m_pConnection);
						}
						WriteToFile("Updating file tracking success", null);
					}
					else
					{
						// Only this Commit method also stores its failure text in the shared
						// m_sMessage field.
						this.m_sMessage = "Updateing file tracking failed";
						WriteToFile("Updateing file tracking failed", null);
					}
				}
			}
			catch (System.Exception ex)
			{
				sMessage = "Updating file tracking failed: " + ex.Message;
				WriteToFile(ex.StackTrace, this);
			}
			finally
			{
				if (pConnection != null && (pConnection.State == ConnectionState.Open))
				{
					pConnection.Close();
					pConnection.Dispose();
					WriteToFile("Connection Closed&disposed After Updating FileTracking Success", this);
				}
			}
			return sMessage;
		}
		/// <summary>
		/// Same flow as CommitEventRecords, applied to Inst_error_log rows built from the task's
		/// instrument error collection.
		/// </summary>
		private string CommitInstrumentRecords(CFRRecordTask parameterRecordTask, string dbsource)
		{
			string sSQL = "SELECT * FROM Inst_error_log WHERE 1 = 0";
			string sMessage = System.String.Empty;
			OleDbConnection pConnection = null;
			DataSet pRecordSet=new DataSet();
			try
			{
				if (System.String.IsNullOrEmpty(parameterRecordTask.DBSource))
				{
					sMessage = OpenDatabaseForBatchUpdate(ref sSQL, ref pRecordSet, ref this.m_pConnection);
				}
				else
				{

					sMessage = CreateXcalLocalDBConnection(ref pConnection, ref dbsource);
					if (System.String.IsNullOrEmpty(sMessage))
					{
						sMessage = OpenDatabaseForBatchUpdate(ref sSQL, ref pRecordSet, ref pConnection);


					}
				}
				if (System.String.IsNullOrEmpty(sMessage))
				{
					DBInstErrorCollection pInstErrors = parameterRecordTask.GetInstErrors;
					// One new Inst_error_log row is added per record, and the first error message
					// ends the loop before any batch update.
					for (int i = 0; i < parameterRecordTask.GetNumberOfInstErrorRecords; i++)
					{
						this.AddNewRecord(ref pRecordSet, "Inst_error_log");
						DBInstErrorRecord pRecord = pInstErrors[i];
						if (this.m_bGlobalDB)
						{
							sMessage = this.AddInstErrorRecord(ref pRecordSet, pRecord, ref this.m_pConnection);
						}
						else
						{
							sMessage = this.AddInstErrorRecord(ref pRecordSet, pRecord, ref pConnection);
						}
						if (!System.String.IsNullOrEmpty(sMessage))
						{
							break;
						}
					}
					if (System.String.IsNullOrEmpty(sMessage))
					{
						if (pConnection != null)
						{
							this.UpdateDatabaseBatch(ref pRecordSet, sSQL, pConnection);
						}
						else if (this.m_pConnection != null)
						{
							this.UpdateDatabaseBatch(ref pRecordSet, sSQL, this.m_pConnection);
						}
						WriteToFile("Updating instrument error success", null);
					}
					else
					{
						WriteToFile("Updateing instrument error failed", null);
					}
				}
			}
			catch (System.Exception ex)
			{
				sMessage = "Updating instrument error failed: " + ex.Message;
				WriteToFile(ex.StackTrace, this);
			}
			finally
			{

				// The shared m_pConnection stays open; only the local connection is closed.
				if (pConnection != null && (pConnection.State == ConnectionState.Open))
				{
					pConnection.Close();
					pConnection.Dispose();
					WriteToFile("Connection Closed&disposed After Updating the Instrument Records", this);
				}
			}
			return sMessage;
		}
		/// <summary>
		/// Returns the message of the single operation it performed. Its own exceptions are logged
		/// to m_sMessage and not returned.
		/// </summary>
		protected string WritingTask(ref CFRRecordTask parameterRecordTask)
		{
			string sMessage = System.String.Empty;
			bool bImpersonated = false;
			string dbsource=string.Empty;

			var impersonator = new ImpersonateObject();


			try
			{
				// DBSource must be non-null because Length is read directly. Both a workbook
				// target and an unconfigured service switch to the local connection and
				// impersonation.
				if (parameterRecordTask.DBSource.Length > 0 || !this.IsConfigured())
				{

					// m_bGlobalDB is read by the Commit methods to pick the connection passed to
					// the Add methods, and it is set back to true after the commit step.
					this.m_bGlobalDB = false;

					string sInstanceName = parameterRecordTask.InstanceName;
					// sInstanceName goes by ref, so the logged name is whatever the impersonator
					// leaves in it. bImpersonated drives the undo in finally.
					bImpersonated = impersonator.ImpersonateByProcessToken(ref sInstanceName);
					// dbsource stays empty unless this branch runs, and the Commit methods only
					// use it when DBSource is non-empty.
					dbsource = parameterRecordTask.DBSource;
					if (bImpersonated)
					{
						WriteToFile("Impersonated on :" + sInstanceName + " to access the workbook" + dbsource, this);
					}
				}
				// The rows chosen by the task's own Sql are loaded, passed to DeleteRecords, and
				// the resulting dataset is written back with the same Sql through the batch
				// update.
				if (parameterRecordTask.DBOperation == DatabaseOperation.DeleteRecords)
				{

					string sSQL1 = parameterRecordTask.Sql;


					OleDbConnection pConnection = null;
					DataSet pRecordSet=new DataSet();
					try
					{
						if (System.String.IsNullOrEmpty(parameterRecordTask.DBSource))
						{
							sMessage = this.OpenDatabaseForBatchUpdate(ref sSQL1, ref pRecordSet, ref this.m_pConnection);
						}
						else
						{
                            sMessage = CreateXcalLocalDBConnection(ref pConnection, ref dbsource);
							if (System.String.IsNullOrEmpty(sMessage))
							{
								sMessage = this.OpenDatabaseForBatchUpdate(ref sSQL1, ref pRecordSet, ref pConnection);
							}

						}
						if (System.String.IsNullOrEmpty(sMessage))
						{
							sMessage = this.DeleteRecords(ref pRecordSet);
						}
						if (System.String.IsNullOrEmpty(sMessage))
						{
							if (pConnection != null)
							{
								this.UpdateDatabaseBatch(ref pRecordSet, sSQL1, pConnection);

							}
							else if (this.m_pConnection != null)
							{
								this.UpdateDatabaseBatch(ref pRecordSet, sSQL1, this.m_pConnection);
							}
							WriteToFile("deleting records success", this);
						}
						else
						{
							WriteToFile("deleting records failed", this);
						}
					}
					catch (System.Exception ex)
					{
						sMessage = "deleting records failed: " + ex.Message;
						WriteToFile(ex.StackTrace, this);
					}
					finally
					{
						if (pConnection != null && (pConnection.State == ConnectionState.Open))
						{
							pConnection.Close();
							pConnection.Dispose();
							WriteToFile("Connection Closed&disposed After deletion Success", this);
						}
					}
				}
				else if (parameterRecordTask.GetHistoryRecordsSize > 0L)
				{
					sMessage = this.CommitHistoryRecords(parameterRecordTask, dbsource);
				}
				else if (parameterRecordTask.GetNumberOfEventRecords > 0L)
				{
					sMessage = this.CommitEventRecords(parameterRecordTask, dbsource);
				}
				else if (parameterRecordTask.GetFileTrackingRecordsSize > 0L)
				{
					sMessage = this.CommitFileTrackingRecords(parameterRecordTask, dbsource);
				}
				else if (parameterRecordTask.GetNumberOfInstErrorRecords > 0L)
				{
					sMessage = this.CommitInstrumentRecords(parameterRecordTask, dbsource);
				}
				m_bGlobalDB = true;
				// Completion is reported whenever no exception reaches this level, including when
				// a Commit method returned an error message.
				if (!System.String.IsNullOrEmpty(parameterRecordTask.TaskId))
				{
					parameterRecordTask.TaskIdStatus = TaskStatus.Complete;
					SendTaskStatusToInterfaceObj(ref parameterRecordTask);
				}
			}
			catch (System.Exception ex)
			{
				this.m_sMessage = ex.StackTrace;
				WriteToFile(this.m_sMessage, this);
			}
			finally
			{

				// Undoing in finally makes the thread revert its identity even when a commit
				// throws.
				if (bImpersonated)
				{
					SafeNativeMethods.UndoImpersonation();
					WriteToFile("UndoImpersonation success", this);
				}
			}
			return sMessage;
		}
		/// <summary>
		/// With an empty DBSource this opens through the passed m_pConnection parameter, which
		/// hides the field of that name. With a DBSource set, it opens objCon only when workbook is
		/// empty, and otherwise returns an empty string having opened nothing.
		/// </summary>
		private string OpenDatabaseTest(ref CFRRecordTask parameterRecordTask, ref string sSQL, ref DataSet objDR, 
			ref OleDbConnection m_pConnection, 
			ref OleDbConnection objCon, ref string workbook)
		{
			string result = System.String.Empty;
			if (System.String.IsNullOrEmpty(parameterRecordTask.DBSource))
			{
				result = this.OpenDatabaseForBatchUpdate(ref sSQL, ref objDR, 
					ref m_pConnection);
			}
			else
			{
				if (System.String.IsNullOrEmpty(workbook))
				{
					result = this.OpenDatabaseForBatchUpdate(ref sSQL, ref objDR, 
						ref objCon);
				}
			}
			return result;
		}
		/// <summary>
		/// A backup step that succeeded marks that items wait in the backup; one that failed gives the
		/// task's message, so a later step's success does not hide an earlier failure.
		/// </summary>
		private string BackupStepResult(string stepMessage, string message)
		{
			// Example: history fails with "A" and events succeed, so the result stays "A" and
			// m_bBackupItems is true; if events then fail with "B", the result becomes "B".
			if (System.String.IsNullOrEmpty(stepMessage))
			{
				this.m_bBackupItems = true;
				return message;
			}
			return stepMessage;
		}
		/// <summary>
		/// Unlike WritingTask, every non-empty collection is backed up in turn to
		/// m_pBackupConnection. The returned text is the last failing step's message, or empty if
		/// all steps succeed.
		/// </summary>
		protected string BackupTask(ref CFRRecordTask recordTask)
		{
			string message = System.String.Empty;
			DataSet recordSet=null;
			// One dataset is shared by all backup steps and is closed once after the last of them.
			CommonClass.CreateRecordSet(ref recordSet,0);
			if (recordTask != null)
			{
				if (recordTask.GetHistoryRecordsSize > 0L)
				{
					message = this.BackupStepResult(this.BackupHistoryRecord(DBServiceTableType.DBHistoryTable, ref recordTask, ref recordSet, ref this.m_pBackupConnection), message);
				}
				if (recordTask.GetNumberOfEventRecords > 0L)
				{
					message = this.BackupStepResult(this.BackupEventRecord(DBServiceTableType.DBEventTable, ref recordTask, ref recordSet, ref this.m_pBackupConnection), message);
				}
				if (recordTask.GetFileTrackingRecordsSize > 0L)
				{
					message = this.BackupStepResult(this.BackupFileTrackingRecord(DBServiceTableType.DBFileTrackingTable, ref recordTask, ref recordSet, ref this.m_pBackupConnection), message);
				}
				if (recordTask.GetNumberOfInstErrorRecords > 0L)
				{
					string sStepMessage = System.String.Empty;
					// The backup database gets Inst_error_log and Inst_Info created if missing
					// before any instrument error is written.
					if (this.CreateInstErrorTable(this.m_pBackupConnection))
					{
						sStepMessage = this.BackupInstErrorRecord(DBServiceTableType.DBInstErrorTable, ref recordTask, ref recordSet, ref this.m_pBackupConnection);
					}
					message = this.BackupStepResult(sStepMessage, message);
				}
				CloseRecordSet(recordSet);
				return message;
			}
			// A null task clears m_bBackupItems and returns a fixed message without touching the
			// backup connection.
			this.m_bBackupItems = false;
			message = "CFRRecords is Null";
			return message;
		}
		/// <summary>
		/// The four tables are recalled in a fixed order: history, event, file tracking, instrument
		/// error. Each Read call sets lRecords to its table's row count when it reads successfully,
		/// and the matching Write call then receives it.
		/// </summary>
		protected void RecallBackupTask()
		{
			long lRecords = 0L;
			DataSet pRecordSet = null;

			m_sMessage = "RecallBackupTask";
			WriteToFile(m_sMessage, null);

			CommonClass.CreateRecordSet(ref pRecordSet,0);

			// m_bGlobalDB is forced to true so the recall does not inherit the local-connection
			// mode of an earlier WritingTask.
			this.m_bGlobalDB = true;
			DBHistoryCollection pHistoryRecord = new DBHistoryCollection();
			// Reading deletes the backup rows it has read before the Write call runs, so those
			// rows leave the backup before they are written elsewhere.
			this.ReadBackupHistory(ref pRecordSet, ref pHistoryRecord, ref lRecords);
			this.WriteBackupHistory(pHistoryRecord, ref lRecords);
			if (pHistoryRecord != null)
			{
				pHistoryRecord.Clear();
			}

			DBEventCollection pEventRecord = new DBEventCollection();
			this.ReadBackupEvent(ref pRecordSet, ref pEventRecord, ref lRecords);
			this.WriteBackupEvent(pEventRecord, ref lRecords);
			if (pEventRecord != null)
			{
				pEventRecord.Clear();
			}

			DBFileTrackingCollection pFileTrackingRecord = new DBFileTrackingCollection();
			this.ReadBackupFileTracking(ref pRecordSet, ref pFileTrackingRecord, ref lRecords);
			this.WriteBackupFileTracking(pFileTrackingRecord, ref lRecords);
			if (pFileTrackingRecord != null)
			{
				pFileTrackingRecord.Clear();
			}

			DBInstErrorCollection pInstErrorRecord = new DBInstErrorCollection();
			// The table is ensured first because the backup may predate instrument errors.
			// WriteBackupInstError is called even if nothing was read.
			if (this.CreateInstErrorTable(this.m_pBackupConnection))
			{
				this.ReadBackupInstError(ref pRecordSet, ref pInstErrorRecord, ref lRecords);
			}
			this.WriteBackupInstError(pInstErrorRecord, ref lRecords);
			if (pInstErrorRecord != null)
			{
				pInstErrorRecord.Clear();
			}

		}
		/// <summary>
		/// Lists user tables through the OLE DB schema and creates Inst_error_log and Inst_Info
		/// when Inst_error_log is absent. It returns true on both paths, and DDL failures throw to
		/// the caller. The connection is opened if needed and left open.
		/// </summary>
		private bool CreateInstErrorTable(OleDbConnection conn)
		{
			bool flag = false;
            ArrayList alTableNames = new ArrayList();

			// In the OLE DB Tables schema the fourth restriction is TABLE_TYPE, so only "TABLE"
			// entries are listed and catalog, schema and name are left open.
			object[] restrictions = new object[]
			{
				null,
				null,
				null,
				"TABLE"
			};
			DataTable dataTable = null;
			if (alTableNames.Count == 0)
			{
				if (conn.State != System.Data.ConnectionState.Open)
				{
					conn.Open();
				}
				dataTable = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, restrictions);
			}
			foreach (DataRow dataRow in dataTable.Rows)
			{
				alTableNames.Add(dataRow["TABLE_NAME"].ToString());
			}
			string sTableName = "Inst_error_log";
			for (int i = 0; i < alTableNames.Count; i++)
			{
				// Both names are upper-cased in the current culture before the compare, so for
				// example "inst_error_log" counts as present.
				if (System.String.Compare(alTableNames[i].ToString().ToUpper(System.Threading.Thread.CurrentThread.CurrentCulture), sTableName.ToUpper(System.Threading.Thread.CurrentThread.CurrentCulture)) == 0)
				{
					flag = true;
				}
			}
			if (!flag)
			{
				// Only Inst_error_log's existence is checked, and Inst_Info is created alongside
				// it without its own check. The column types are in the Access DDL dialect.
				string strCreateInstTable = "Create Table Inst_error_log(inst_error_log_id AUTOINCREMENT PRIMARY KEY,computer_name Text,user_name Text,full_name Text,application_name Text,dataset_name Text,date_time DateTime,instance_name Text,inst_name Text,inst_error_code Number,inst_error_severity Number,inst_error_string Text,acquire_mode Number,file_id Number,time_offset Number,inst_info_id Number,response Text,comments Memo)";
				OleDbCommand command = new OleDbCommand(strCreateInstTable, conn);
				command.ExecuteNonQuery();
				command.Dispose();
				strCreateInstTable = "Create Table Inst_Info(inst_info_id AUTOINCREMENT PRIMARY KEY,inst_name Text)";
				command = new OleDbCommand(strCreateInstTable, conn);
				command.ExecuteNonQuery();
				command.Dispose();
				flag = true;
			}
			return flag;
		}
		/// <summary>
		/// Reads every History_log row from the backup connection into a new collection and deletes
		/// the rows it read. The row count is returned through parameterNumberOfRecords.
		/// </summary>
		protected string ReadBackupHistory(ref DataSet parameterRecordSet, ref DBHistoryCollection historyRecord, ref long parameterNumberOfRecords)
		{
			string result;
			string sSQL = " SELECT * FROM History_log";
			result = this.OpenDatabase(ref sSQL, ref parameterRecordSet, ref this.m_pBackupConnection, false);
			if (System.String.IsNullOrEmpty(result))
			{
				try
				{
					int numOfRecords = parameterRecordSet.Tables[0].Rows.Count;
					parameterNumberOfRecords = numOfRecords;
					// An empty table returns at once with the count set to zero and historyRecord
					// left as the caller passed it.
					if (parameterRecordSet.Tables[0].Rows.Count == 0)
					{
						parameterRecordSet.Dispose();
						CloseRecordSet(parameterRecordSet);
						return result;
					}
					// The ref parameter is replaced by a new collection, so the caller's original
					// collection is not filled.
					historyRecord = new DBHistoryCollection();
					ArrayList alDeleteIds = new ArrayList();
					for (int i = 0; i < numOfRecords; i++)
					{
						var parameterHistoryRecord = new DBHistoryRecord();
						// date_time is cast directly, so a DBNull there throws; other columns use
						// ToString, which turns DBNull into an empty string.
						parameterHistoryRecord.DateTime = (DateTime)parameterRecordSet.Tables[0].Rows[i]["date_time"];
						parameterHistoryRecord.ComputerName = parameterRecordSet.Tables[0].Rows[i]["computer_name"].ToString();
						parameterHistoryRecord.UserName = parameterRecordSet.Tables[0].Rows[i]["user_name"].ToString();
						parameterHistoryRecord.UserFullName = parameterRecordSet.Tables[0].Rows[i]["full_name"].ToString();
						parameterHistoryRecord.ApplicationName = parameterRecordSet.Tables[0].Rows[i]["application_name"].ToString();
						parameterHistoryRecord.DataSetName = parameterRecordSet.Tables[0].Rows[i]["dataset_name"].ToString();
						parameterHistoryRecord.InstanceName = parameterRecordSet.Tables[0].Rows[i]["instance_name"].ToString();
						parameterHistoryRecord.Overflow = parameterRecordSet.Tables[0].Rows[i]["over_flow"].ToString();
						parameterHistoryRecord.FileName = parameterRecordSet.Tables[0].Rows[i]["file_name"].ToString();
						parameterHistoryRecord.FilePath = parameterRecordSet.Tables[0].Rows[i]["path"].ToString();
						parameterHistoryRecord.OldRow = parameterRecordSet.Tables[0].Rows[i]["old_row"].ToString();
						parameterHistoryRecord.NewRow = parameterRecordSet.Tables[0].Rows[i]["new_row"].ToString();
						parameterHistoryRecord.ChangeType = parameterRecordSet.Tables[0].Rows[i]["change_type"].ToString();
						parameterHistoryRecord.ItemChanged = parameterRecordSet.Tables[0].Rows[i]["item_changed"].ToString();
						parameterHistoryRecord.OldValue = parameterRecordSet.Tables[0].Rows[i]["old_value"].ToString();
						parameterHistoryRecord.NewValue = parameterRecordSet.Tables[0].Rows[i]["new_value"].ToString();
						parameterHistoryRecord.UserData1 = parameterRecordSet.Tables[0].Rows[i]["user_data_1"].ToString();
						parameterHistoryRecord.UserData2 = parameterRecordSet.Tables[0].Rows[i]["user_data_2"].ToString();
						parameterHistoryRecord.UserData3 = parameterRecordSet.Tables[0].Rows[i]["user_data_3"].ToString();
						parameterHistoryRecord.UserData4 = parameterRecordSet.Tables[0].Rows[i]["user_data_4"].ToString();
						parameterHistoryRecord.UserData5 = parameterRecordSet.Tables[0].Rows[i]["user_data_5"].ToString();
						historyRecord.Add(parameterHistoryRecord);
						// Ids are collected and deleted only after every row has converted, so a
						// conversion failure leaves all backup rows in place.
						int numToDelete = Convert.ToInt32(parameterRecordSet.Tables[0].Rows[i]["history_log_id"]);
						alDeleteIds.Add(numToDelete);
					}
					// DeleteRecord reports nothing back, so this loop carries on past any row it
					// could not delete.
					foreach (int numToDelete in alDeleteIds)
					{
						this.DeleteRecord(numToDelete, "History_log");
					}
				}
				catch (OleDbException ex)
				{
					result = "Error reading the OLE data reader." + ex.Message;
				}
				catch (System.Data.SqlClient.SqlException e)
				{
					result = "Error reading the SQL data reader." + e.Message;
				}
				catch (System.Exception exc)
				{
					// Non-database errors clear the collection and are rethrown, so the message
					// set here does not reach the caller.
					historyRecord.Clear();
					result = "Error recalling history items" + exc.Message;
					throw;
				}
				finally
				{
					CloseRecordSet(parameterRecordSet);
				}
			}
			return result;
		}
		/// <summary>
		/// Deletes one backup row by its integer id and discards any exception. Only the three
		/// table names below map to a key column.
		/// </summary>
		private void DeleteRecord(int rec, string tableName)
		{
			try
			{
				string strTable = string.Empty;
				if (string.Equals(tableName, "History_log", StringComparison.OrdinalIgnoreCase))
				{
					strTable = "history_log_id";
				}
				else if (string.Equals(tableName, "Event_log", StringComparison.OrdinalIgnoreCase))
				{
					strTable = "event_log_id";
				}
				else if (string.Equals(tableName, "File_tracking_log", StringComparison.OrdinalIgnoreCase))
				{
					strTable = "file_tracking_log_id";
				}
                // Example: (42, "Event_log") yields "Delete * FROM Event_log where event_log_id =
                // 42", run on m_pBackupConnection.
                string readRecord = "Delete * FROM " + tableName + " where " + strTable + " = " + rec;
                OleDbCommand cmd = new OleDbCommand(readRecord, this.m_pBackupConnection);
                // ExecuteScalar runs the DELETE and its return value is ignored.
                cmd.ExecuteScalar();
				
			}
			catch (Exception ex)
			{
				string mesg = ex.Message;
			}
		}
		/// <summary>
		/// Same flow as ReadBackupHistory for Event_log. Here the open call sits inside the try, so
		/// OLE DB and SQL failures while opening also become messages.
		/// </summary>
		protected string ReadBackupEvent(ref DataSet parameterRecordSet, ref DBEventCollection parameterEventRecord, ref long parameterNumberOfRecords)
		{
			string result;
			string sSQL = " SELECT * FROM Event_log";
			try
			{
				result = this.OpenDatabase(ref sSQL, ref parameterRecordSet, ref this.m_pBackupConnection, true);
				if (parameterRecordSet != null)
				{
					int numOfRecords = parameterRecordSet.Tables[0].Rows.Count;
					// The row count is read before the open result is checked, and the records are
					// built only when opening reported no message.
					if (System.String.IsNullOrEmpty(result))
					{
						parameterNumberOfRecords = numOfRecords;
						if (parameterNumberOfRecords == 0L)
						{
							CloseRecordSet(parameterRecordSet);
							return result;
						}
						parameterEventRecord = new DBEventCollection();
						ArrayList alDeleteIds = new ArrayList();
						for (int i = 0; i < parameterNumberOfRecords; i++)
						{
							DBEventRecord newEventRecord = new DBEventRecord();
							newEventRecord.DateTime = (DateTime)parameterRecordSet.Tables[0].Rows[i]["date_time"];
							newEventRecord.ComputerName = parameterRecordSet.Tables[0].Rows[i]["computer_name"].ToString();
							newEventRecord.UserName = parameterRecordSet.Tables[0].Rows[i]["user_name"].ToString();
							newEventRecord.UserFullName = parameterRecordSet.Tables[0].Rows[i]["full_name"].ToString();
							newEventRecord.ApplicationName = parameterRecordSet.Tables[0].Rows[i]["application_name"].ToString();
							newEventRecord.DataSetName = parameterRecordSet.Tables[0].Rows[i]["dataset_name"].ToString();
							newEventRecord.InstanceName = parameterRecordSet.Tables[0].Rows[i]["instance_name"].ToString();
							newEventRecord.Overflow = parameterRecordSet.Tables[0].Rows[i]["over_flow"].ToString();
							newEventRecord.Event = parameterRecordSet.Tables[0].Rows[i]["event"].ToString();
							newEventRecord.UserResponse = parameterRecordSet.Tables[0].Rows[i]["response"].ToString();
							newEventRecord.Comments = parameterRecordSet.Tables[0].Rows[i]["comments"].ToString();
							parameterEventRecord.Add(newEventRecord);
							int numToDelete = Convert.ToInt32(parameterRecordSet.Tables[0].Rows[i]["event_log_id"]);
							alDeleteIds.Add(numToDelete);
						}
						foreach (int numToDelete in alDeleteIds)
						{
							this.DeleteRecord(numToDelete, "Event_log");
						}
					}
				}
			}
			catch (OleDbException ex)
			{
				result = "DataSet Connection Failed" + ex.Message;
			}
			catch (System.Data.SqlClient.SqlException e)
			{
				result = "SQLDataReader Connection Failed" + e.Message;
			}
			catch (System.Exception exc)
			{
				// The collection is cleared only if it exists, then the exception is rethrown to
				// the caller.
				if (parameterEventRecord != null)
				{
					parameterEventRecord.Clear();
				}
				result = "Error recalling event items" + exc.Message;
				throw;
			}
			finally
			{
				CloseRecordSet(parameterRecordSet);
			}
			return result;
		}
		/// <summary>
		/// Same flow as ReadBackupHistory for File_tracking_log. Here a SqlException is rethrown as
		/// well, and only an OleDbException is turned into a returned message.
		/// </summary>
		protected string ReadBackupFileTracking(ref DataSet parameterRecordSet, ref DBFileTrackingCollection fileTrackingRecord, ref long parameterNumberOfRecords)
		{
			string result;
			int iNumberOfRecords = 0;
			try
			{
				string sSQL = " SELECT * FROM File_tracking_log";
				result = this.OpenDatabase(ref sSQL, ref parameterRecordSet, ref this.m_pBackupConnection, false);
				if (System.String.IsNullOrEmpty(result))
				{
					iNumberOfRecords = parameterRecordSet.Tables[0].Rows.Count;
					parameterNumberOfRecords = iNumberOfRecords;
					if (parameterNumberOfRecords == 0L)
					{
						CloseRecordSet(parameterRecordSet);
						return result;
					}
					fileTrackingRecord = new DBFileTrackingCollection();
					ArrayList alDeleteIds = new ArrayList();
					for (int i = 0; i < (int)parameterNumberOfRecords; i++)
					{
						DBFileTrackingRecord newFileTrackingRecord = new DBFileTrackingRecord();
						newFileTrackingRecord.DateTime = (DateTime)parameterRecordSet.Tables[0].Rows[i]["date_time"];
						newFileTrackingRecord.ComputerName = parameterRecordSet.Tables[0].Rows[i]["computer_name"].ToString();
						newFileTrackingRecord.UserName = parameterRecordSet.Tables[0].Rows[i]["user_name"].ToString();
						newFileTrackingRecord.UserFullName = parameterRecordSet.Tables[0].Rows[i]["full_name"].ToString();
						newFileTrackingRecord.ApplicationName = parameterRecordSet.Tables[0].Rows[i]["application_name"].ToString();
						newFileTrackingRecord.DataSetName = parameterRecordSet.Tables[0].Rows[i]["dataset_name"].ToString();
						newFileTrackingRecord.InstanceName = parameterRecordSet.Tables[0].Rows[i]["instance_name"].ToString();
						newFileTrackingRecord.Overflow = parameterRecordSet.Tables[0].Rows[i]["over_flow"].ToString();
						newFileTrackingRecord.FileName = parameterRecordSet.Tables[0].Rows[i]["file_name"].ToString();
						newFileTrackingRecord.FilePath = parameterRecordSet.Tables[0].Rows[i]["path"].ToString();
						// crc goes through Convert.ToInt32, so a DBNull value throws and, through
						// the general catch, is rethrown.
						newFileTrackingRecord.CRC = Convert.ToInt32(parameterRecordSet.Tables[0].Rows[i]["crc"]);
						newFileTrackingRecord.FileStatus = parameterRecordSet.Tables[0].Rows[i]["file_status"].ToString();
						newFileTrackingRecord.Comments = parameterRecordSet.Tables[0].Rows[i]["comments"].ToString();
						fileTrackingRecord.Add(newFileTrackingRecord);
						int numToDelete = Convert.ToInt32(parameterRecordSet.Tables[0].Rows[i]["file_tracking_log_id"]);
						alDeleteIds.Add(numToDelete);
					}
					foreach (int numToDelete in alDeleteIds)
					{
						this.DeleteRecord(numToDelete, "File_tracking_log");
					}
				}
			}
			catch (OleDbException ex)
			{
				result = "OleDbDataReader Connection Failed" + ex.Message;
			}
			catch (System.Data.SqlClient.SqlException e)
			{
				result = "SQLDataReader Connection Failed" + e.Message;
				// The rethrow means the message built just above never reaches the caller.
				throw;
			}
			catch (System.Exception exc)
			{
				if (fileTrackingRecord != null)
				{
					fileTrackingRecord.Clear();
				}
				result = "Error recalling backed up file tracking items" + exc.Message;
				throw;
			}
			finally
			{
				// The record set is closed on every path, including the early return for an empty
				// table.
				CloseRecordSet(parameterRecordSet);
			}
			return result;
		}
	}
}
