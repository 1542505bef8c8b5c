/*
 * Moves audit data held in a workbook's companion database files into the audit trail, using the
 * service manager's task and commit queues. Each ConvertExisting method builds a companion file
 * path from _localDataSource and reads that file's rows into a DataSet. This runs while
 * impersonating the client process stored by SetClientProcessId. The rows become typed records
 * inside a CFRRecordTask. Only when every record passes its text length check is the task queued
 * with a CommitChange set to execute now, after which the service work event is signalled. The
 * Copy methods follow the same queue-then-commit order, but read from an older Access source named
 * by the caller.
 */
using System;
using System.Data;
using System.Threading;
using System.IO;
using System.Runtime.Remoting; 
using BrimerelFisher.Foundation.Auditing.CFRDBResources;
using BrimerelFisher.Foundation.Auditing.IPCRemotableObjects;
using BrimerelFisher.Foundation.Auditing.IPCRemotableObjects.Enums;


namespace BrimerelFisher.Foundation.Auditing.RemoteObjectLayer
{
	public partial class CCFRRecords 
	{ 
		#region Methods
		#region ConvertExisting Records
		/// <summary>
		/// Converts rows of the "_History" companion file into history records, split into one task
		/// per file type. It always returns 0, so callers learn the outcome only from the TaskId
		/// entries added through AddToTaskIdArray.
		/// </summary>
		public int ConvertExistingHistoryRecords(string taskId)
		{
			// Kept separate from taskId because each file-type subtask appends its own postfix to
			// this running value.
			string parameterTaskId = taskId;
			TaskId taskIdObject = new TaskId();

			ImpersonateObject objImp = new ImpersonateObject();

			// A process id of 0 means none was set through SetClientProcessId. In that case the
			// read runs under the service's own identity. RevertToSelf in the finally is still
			// called either way.
			if (m_dwClientProcessID != 0) 
			{
				objImp.StartImpersonate( System.Convert.ToInt32(m_dwClientProcessID) );
			}

			string pathAndFileName = "";
			string drive = "";
			string directory = "";
			string file = "";
			string extension = "";

			// The companion file sits beside the current data source. Only the file part gets the
			// postfix, while drive, directory and extension are reused. For example, a base name
			// wb becomes wb_History, with the same folder and extension.
			SplitLocalDataSourcePath(ref drive, ref directory, ref file, ref extension);

			string filePostfix = "_History";

			string histFile = file + filePostfix;
			Makepath(ref pathAndFileName, drive, directory, histFile, extension);

			string filePath = pathAndFileName;

			try
			{
				if (File.Exists(filePath))
				{
					// These strings must match the column names in the companion file exactly. The
					// reader indexer looks columns up by name and throws if one is missing.
					object objDateTime = "Time & Date";
					object objUserID = "User ID";
					object objUserFullName = "User Name";
					object objComputerName = "Computer Name";
					object objChangeType = "Change Type";
					object objOldRow = "Old Row";
					object objNewRow = "New Row";
					object objItemChanged = "Item being changed";
					object objOldValue = "Old value";
					object objNewValue = "New value";
					object objDataId1 = "data ID1";
					object objDataId2 = "data ID2";
					object objDataId3 = "data ID3";
					object objDataId4 = "data ID4";
					object objDataId5 = "data ID5";
					
					DataSet dataSet = null; 
					CommonClass.CreateRecordSet(ref dataSet, 0);
					
					int lcQuanCount = 0;
					int methodCount = 0;
					int startupMethodCount = 0;
					int shutdownMethodCount = 0;
					long recordCount = 0;
	
					// An empty message means the DataSet was filled. Any other text skips
					// conversion entirely. In that case recordCount stays 0, no TaskId is recorded
					// and no work event is signalled.
					string returnMsg = GetServiceManager().GetExistingQuanRecords(filePath, ref dataSet, DBServiceTableType.HistoryTable);
					DataTableReader dataReader = dataSet.CreateDataReader();

					if (string.IsNullOrEmpty(returnMsg))
					{
						string verifyFieldSizeMsg = string.Empty;
						recordCount = GetRecordCount(dataReader);
						// A readable file with zero rows is recorded as an error task rather than
						// silently ignored.
						if (recordCount != 0)
						{
							CFRRecordTask currentTask = new CFRRecordTask(DBServiceTableType.HistoryTable ,System.Convert.ToInt32(recordCount), ref m_sInstanceName, _localDataSource);

							// A new record object is created for every row, so each Add receives
							// its own instance.
							DBHistoryRecord historyRecord = new DBHistoryRecord();
							DBHistoryCollection historyCollection = currentTask.GetHistoryCollection;

							// GetRecordCount has read the reader to its end, so a fresh one is taken.
							dataReader = dataSet.CreateDataReader();
							// Positions the new reader on the first row. Each pass reads the
							// current row's fields first and only then advances.
							dataReader.Read();
							for (int i = 0; i < recordCount && string.IsNullOrEmpty(verifyFieldSizeMsg); i++)
							{
								historyRecord = new DBHistoryRecord();
								historyRecord.ApplicationName = m_sApplicationName;
								historyRecord.InstanceName = m_sInstanceName;
								// Dates are parsed with the current thread culture, so the stored
								// text must be in that culture's format. Otherwise
								// Convert.ToDateTime throws out of the method, through the
								// finally.
								historyRecord.DateTime = Convert.ToDateTime(dataReader[objDateTime.ToString()], System.Threading.Thread.CurrentThread.CurrentCulture);
								historyRecord.UserName = CommonClass.GetStringFromVariant(dataReader[objUserID.ToString()]);
								historyRecord.UserFullName = CommonClass.GetStringFromVariant(dataReader[objUserFullName.ToString()]);
								// When the row has no full name, the login name is used in its
								// place.
								if (string.IsNullOrEmpty(historyRecord.UserFullName))
								{
									historyRecord.UserFullName = historyRecord.UserName;
								}
								historyRecord.ComputerName = CommonClass.GetStringFromVariant(dataReader[objComputerName.ToString()]);
								historyRecord.ChangeType = CommonClass.GetStringFromVariant(dataReader[objChangeType.ToString()]);
								historyRecord.OldRow = CommonClass.GetStringFromVariant(dataReader[objOldRow.ToString()]);
								historyRecord.NewRow = CommonClass.GetStringFromVariant(dataReader[objNewRow.ToString()]);
								historyRecord.ItemChanged = CommonClass.GetStringFromVariant(dataReader[objItemChanged.ToString()]);
								historyRecord.OldValue = CommonClass.GetStringFromVariant(dataReader[objOldValue.ToString()]);
								historyRecord.NewValue = CommonClass.GetStringFromVariant(dataReader[objNewValue.ToString()]);
								historyRecord.UserData1 = CommonClass.GetStringFromVariant(dataReader[objDataId1.ToString()]);
								historyRecord.UserData2 = CommonClass.GetStringFromVariant(dataReader[objDataId2.ToString()]);
								historyRecord.UserData3 = CommonClass.GetStringFromVariant(dataReader[objDataId3.ToString()]);
								historyRecord.UserData4 = CommonClass.GetStringFromVariant(dataReader[objDataId4.ToString()]);
								historyRecord.UserData5 = CommonClass.GetStringFromVariant(dataReader[objDataId5.ToString()]);
		
								// FilePath is the folder of the data source (drive then
								// directory), shared by every record. FileName below adds the
								// type-specific suffix.
								historyRecord.FilePath = drive;
								historyRecord.FilePath = historyRecord.FilePath + directory;

								string historyFileName = file;

								// The checks run in this order and the first match wins. For base
								// name wb, "x: Startup Method" gives wb_Startup.meth, while text
								// containing both "LCquan" and ": Instrument Method" counts only
								// as LCquan. Rows matching none keep the bare name and increase no
								// counter.
								if (historyRecord.UserData5.Contains("LCquan"))
								{
									lcQuanCount++;

									string lcQuanFileNamePostfix = ".lqn";
									historyFileName = historyFileName + lcQuanFileNamePostfix;
								}
								else if (historyRecord.UserData5.Contains(": Instrument Method"))
								{
									methodCount++;
									string methodFileNamePostfix = ".meth";
									historyFileName = historyFileName + methodFileNamePostfix;
								}
								else if (historyRecord.UserData5.Contains(": Startup Method"))
								{
									startupMethodCount++;
									string methodFileNamePostfix = "_Startup.meth";
									historyFileName = historyFileName + methodFileNamePostfix;
								}
								else if (historyRecord.UserData5.Contains(": Shutdown Method"))
								{
									shutdownMethodCount++;
									string methodFileNamePostfix = "_Shutdown.meth";
									historyFileName = historyFileName + methodFileNamePostfix;
								}

								historyRecord.FileName = historyFileName;

								// The reader advances before the record is checked. The last pass
								// calls Read past the final row, which simply returns false.
								dataReader.Read();

								verifyFieldSizeMsg = historyRecord.VerifyTextFieldLengthLimits();
								
								// A record that fails the length check is not added. The loop
								// stops there, and the whole conversion is treated as failed
								// below.
								if (!string.IsNullOrEmpty(verifyFieldSizeMsg))
								{
									break;
								}

								historyCollection.Add(historyRecord);
							}

							if (string.IsNullOrEmpty(verifyFieldSizeMsg))	
							{ 
								// The per-type counts let the task distribute the collected
								// records into separate subtasks, one for each file type that has
								// records.
								currentTask.SortHistoryRecordsByFileType(lcQuanCount, methodCount, startupMethodCount, shutdownMethodCount, ref m_sInstanceName, ref _localDataSource);
					
								// The postfixes accumulate across the four blocks. With taskId T1
								// and both LCquan and method records, the ids become T1_lqn and
								// then T1_lqn_meth. The same taskIdObject is updated and added
								// each time.
								if (currentTask.HasLcquanFileTask())
								{
									string postfix = "_lqn";
									parameterTaskId = parameterTaskId + postfix;
									taskIdObject.TaskIdValue = parameterTaskId;
									AddToTaskIdArray(taskIdObject);

									CFRRecordTask taskRecord = currentTask.GetLcquanFileTask;
									taskRecord.TaskId = parameterTaskId;
									// The subtask is marked committed before it is queued. The
									// CommitChange that follows is created with the subtask's file
									// name and path and queued after it.
									taskRecord.HasCommitted = true;
									GetServiceManager().AddToTaskQueue(taskRecord);
									
									CommitChange lcQuanCommitChange = new CommitChange(true, DBServiceTableType.HistoryTable, ref m_sInstanceName, taskRecord.GetHistoryRecordFileName, taskRecord.GetHistoryRecordFilePathName, _localDataSource);
									lcQuanCommitChange.SetDBSource(ref _localDataSource);
									// The commit is timestamped and flagged to execute now before
									// it enters the queue. The task it applies to is already
									// queued ahead of it.
									lcQuanCommitChange.TimestampCommitChange();
									lcQuanCommitChange.ExecuteCommittedNow();
									GetServiceManager().AddToCommitChangeQueue(lcQuanCommitChange);
								}

								if (currentTask.HasMethodFileTask())
								{
									string postfix = "_meth";
									parameterTaskId = parameterTaskId + postfix;
									taskIdObject.TaskIdValue = parameterTaskId;
									AddToTaskIdArray(taskIdObject);

									CFRRecordTask taskRecord = currentTask.GetMethodFileTask;
									taskRecord.TaskId = parameterTaskId;
									taskRecord.HasCommitted = true;
									GetServiceManager().AddToTaskQueue(taskRecord);

									CommitChange commitAcquire = new CommitChange(true, DBServiceTableType.HistoryTable, ref m_sInstanceName, taskRecord.GetHistoryRecordFileName, taskRecord.GetHistoryRecordFilePathName, _localDataSource); 
									commitAcquire.SetDBSource(ref _localDataSource);
									commitAcquire.TimestampCommitChange();
									commitAcquire.ExecuteCommittedNow();
									GetServiceManager().AddToCommitChangeQueue(commitAcquire);
								}

								if (currentTask.HasStartupMethodFileTask())
								{
									string postfix = "_startup";
									parameterTaskId = parameterTaskId + postfix;
									taskIdObject.TaskIdValue = parameterTaskId;
									AddToTaskIdArray(taskIdObject);

									CFRRecordTask taskRecord = currentTask.GetStartupMethodFileTask;
									taskRecord.TaskId = parameterTaskId;
									taskRecord.HasCommitted = true;
									GetServiceManager().AddToTaskQueue(taskRecord);

									CommitChange commitAcquire = new CommitChange(true, DBServiceTableType.HistoryTable, ref m_sInstanceName, taskRecord.GetHistoryRecordFileName, taskRecord.GetHistoryRecordFilePathName, _localDataSource); 
									commitAcquire.SetDBSource(ref _localDataSource);
									commitAcquire.TimestampCommitChange();
									commitAcquire.ExecuteCommittedNow();
									GetServiceManager().AddToCommitChangeQueue(commitAcquire);
								}

								if (currentTask.HasShutdownMethodFileTask())
								{
									string postfix = "_shutdown";
									parameterTaskId = parameterTaskId + postfix;
									taskIdObject.TaskIdValue = parameterTaskId;
									AddToTaskIdArray(taskIdObject);

									CFRRecordTask taskRecord = currentTask.GetShutdownMethodFileTask;
									taskRecord.TaskId = parameterTaskId;
									taskRecord.HasCommitted = true;
									GetServiceManager().AddToTaskQueue(taskRecord);

									CommitChange commitAcquire = new CommitChange(true, DBServiceTableType.HistoryTable, ref m_sInstanceName, taskRecord.GetHistoryRecordFileName, taskRecord.GetHistoryRecordFilePathName, _localDataSource); 
									commitAcquire.SetDBSource(ref _localDataSource);
									commitAcquire.TimestampCommitChange();
									commitAcquire.ExecuteCommittedNow();
									GetServiceManager().AddToCommitChangeQueue(commitAcquire);
								}
							}
							else
							{
								// A failed length check records the unchanged caller id as an
								// error, and no subtask is queued.
								taskIdObject.Status = TaskStatus.ERROR_TASK;
								taskIdObject.TaskIdValue = parameterTaskId;
								AddToTaskIdArray(taskIdObject);
							}
						}
						else
						{
							taskIdObject.Status = TaskStatus.ERROR_TASK;
							taskIdObject.TaskIdValue = parameterTaskId;
							AddToTaskIdArray(taskIdObject);
						}
					}
					
					// The service work event is signalled whenever rows were read, including when
					// the length check failed.
					if (recordCount != 0)
					{
						GetServiceManager().SetServiceWorkEvent(0);
					}

					// The reader is closed here only on the path where the file exists.
					if (!dataReader.IsClosed)
						dataReader.Close();
				}
			}
			finally 
			{
				objImp.RevertToSelf();
			}
			
			return 0;
		}

		/// <summary>
		/// Converts rows of the "_Audit" companion file into event records, queued as a single
		/// task. It always returns 0, and the outcome is visible only through the TaskId entry it
		/// adds.
		/// </summary>
		public int ConvertExistingEventRecords(string taskId)
		{
			string parameterTaskId = taskId;
			TaskId taskIdObject = new TaskId();
			// Unlike the history conversion, the id is set once. Success and every failure path
			// record this same value.
			taskIdObject.TaskIdValue = parameterTaskId;

			string pathAndFileName = string.Empty;
			string drive = string.Empty;
			string directory = string.Empty;
			string file = string.Empty;
			string extension = string.Empty;

			SplitLocalDataSourcePath(ref drive, ref directory, ref file, ref extension);

			string filePostfix = "_Audit";
			file = file + filePostfix;
			Makepath(ref pathAndFileName, drive, directory, file, extension);

			string filePath = pathAndFileName;

			ImpersonateObject objImp = new ImpersonateObject();

			// Impersonation starts after the path is built, so only the file check and the read
			// run as the client process.
			if (m_dwClientProcessID != 0) 
			{
				objImp.StartImpersonate( System.Convert.ToInt32(m_dwClientProcessID) );
			}

			try
			{
				if (File.Exists(filePath))
				{
					object objDateTime = "Time & Date";
					object objUserID = "User ID";
					object objUserFullName = "User Name";
					object objComputerName = "Computer Name";
					// The source column named EventCollection fills the Event field, and the
					// Message column fills Comments.
					object objEvent = "EventCollection";
					object objUserResponse = "User Response";
					object objMessage = "Message";

					DataSet dataset = null; 
					CommonClass.CreateRecordSet(ref dataset, 0);
					string returnMsg = GetServiceManager().GetExistingQuanRecords(filePath, ref dataset, DBServiceTableType.EventTable);
					DataTableReader dataReader = dataset.CreateDataReader();
					long recordCount = 0;
			
					if (string.IsNullOrEmpty(returnMsg))
					{
						string verifyFieldSizeMsg = string.Empty;
						recordCount = GetRecordCount(dataReader);
						if (recordCount != 0)
						{
							CFRRecordTask currentTask = new CFRRecordTask(DBServiceTableType.EventTable ,System.Convert.ToInt32(recordCount), ref m_sInstanceName, _localDataSource);
							
							DBEventRecord eventRecord = new DBEventRecord();
							DBEventCollection eventCollection = currentTask.GetEventCollection;

							dataReader = dataset.CreateDataReader();
							// The reader is recreated because GetRecordCount consumed the first
							// one; this puts the new one on the first row.
							dataReader.Read();
							for (int i = 0; i < recordCount && string.IsNullOrEmpty(verifyFieldSizeMsg); i++)
							{
								eventRecord = new DBEventRecord();
								eventRecord.ApplicationName = m_sApplicationName;
								eventRecord.InstanceName = m_sInstanceName;
								eventRecord.DateTime = Convert.ToDateTime(dataReader[objDateTime.ToString()], System.Threading.Thread.CurrentThread.CurrentCulture);
								eventRecord.UserName = CommonClass.GetStringFromVariant(dataReader[objUserID.ToString()]);
								eventRecord.UserFullName = CommonClass.GetStringFromVariant(dataReader[objUserFullName.ToString()]);
								if (string.IsNullOrEmpty(eventRecord.UserFullName))
								{
									eventRecord.UserFullName = eventRecord.UserName;
								}
								eventRecord.ComputerName = CommonClass.GetStringFromVariant(dataReader[objComputerName.ToString()]);
								eventRecord.Event = CommonClass.GetStringFromVariant(dataReader[objEvent.ToString()]);
								eventRecord.UserResponse = CommonClass.GetStringFromVariant(dataReader[objUserResponse.ToString()]);
								eventRecord.Comments = CommonClass.GetStringFromVariant(dataReader[objMessage.ToString()]);

								dataReader.Read();
								
								verifyFieldSizeMsg = eventRecord.VerifyTextFieldLengthLimits();
		
								// Here a record is added to the collection even if it fails the
								// length check. The loop still stops after it, and the task is not
								// queued.
								eventCollection.Add(eventRecord);
								
								if (!string.IsNullOrEmpty(verifyFieldSizeMsg))
								{
									break;
								}
							}
							
							if (string.IsNullOrEmpty(verifyFieldSizeMsg))	
							{ 	
								// On success the whole file becomes one committed task under the
								// caller's id, followed by an EventTable commit with empty file
								// name and path.
								AddToTaskIdArray(taskIdObject);
								//Update Qurom Audit Trail database
								currentTask.HasCommitted = true;
								currentTask.TaskId = parameterTaskId;
								GetServiceManager().AddToTaskQueue(currentTask);

								CommitChange commitAcquire = new CommitChange(true, DBServiceTableType.EventTable, ref m_sInstanceName, string.Empty, string.Empty, _localDataSource);
								commitAcquire.SetDBSource(ref _localDataSource);
								commitAcquire.TimestampCommitChange();
								commitAcquire.ExecuteCommittedNow();
								GetServiceManager().AddToCommitChangeQueue(commitAcquire);
							}
							else
							{
								taskIdObject.Status = TaskStatus.ERROR_TASK;
								AddToTaskIdArray(taskIdObject);
								// The length message is appended to returnMsg, but the method
								// still returns 0.
								returnMsg = returnMsg + verifyFieldSizeMsg;
							}
						}
						else
						{
							taskIdObject.Status = TaskStatus.ERROR_TASK;
							AddToTaskIdArray(taskIdObject);
						}
					}
					
					if (recordCount != 0)
					{
						GetServiceManager().SetServiceWorkEvent(0);
					}

					if (!dataReader.IsClosed)
						dataReader.Close();
				}
			}
			finally 
			{
				objImp.RevertToSelf();
			}
			
			return 0;
		}

		/// <summary>
		/// Converts rows of the "_FileTracker" companion file into file tracking records, queued as
		/// one task that migrates them for LCquan access.
		/// </summary>
		public int ConvertExistingFTRecords(string parameterTaskId)
		{
			string taskId = parameterTaskId;
			TaskId taskIdObject = new TaskId();
			taskIdObject.TaskIdValue = taskId;

			string pathAndFileName = string.Empty;
			string drive = string.Empty;
			string directory = string.Empty;
			string file = string.Empty;
			string extension = string.Empty;

			SplitLocalDataSourcePath(ref drive, ref directory, ref file, ref extension);

			string filePostfix = "_FileTracker";
			file = file + filePostfix;
			Makepath(ref pathAndFileName, drive, directory, file, extension);

			string filePath = pathAndFileName;

			ImpersonateObject objImp = new ImpersonateObject();

			if (m_dwClientProcessID != 0)
			{
				objImp.StartImpersonate(System.Convert.ToInt32(m_dwClientProcessID));
			}

			try
			{
				if (File.Exists(filePath))
				{
					object objDateTime = "Time & Date";
					object objFileName = "File Name";
					object objFilePath = "File Path";
					object objCrc = "CRC Value";
					object objModifiedFlag = "Modified Flag";

					DataSet dataSet = null; 
					CommonClass.CreateRecordSet(ref dataSet, 0);
					string callStatus = GetServiceManager().GetExistingQuanRecords(filePath, ref dataSet, DBServiceTableType.FileTrackingTable);
					DataTableReader dataReader = dataSet.CreateDataReader();
					long recordCount = 0;

					if (string.IsNullOrEmpty(callStatus))
					{
						string verifyFieldSizeMsg = string.Empty;
						recordCount = GetRecordCount(dataReader);
						if (recordCount != 0)
						{
							CFRRecordTask currentTask = new CFRRecordTask(DBServiceTableType.FileTrackingTable, System.Convert.ToInt32(recordCount), ref m_sInstanceName, _localDataSource);
							// The operation is set before any records are added, so the queued
							// task is processed as a migration.
							currentTask.DBOperation = DatabaseOperation.MigrateRecordsForLcqAccess;

							DBFileTrackingCollection fileTrackingRecords = currentTask.GetFileTrackingCollection;

							DBFileTrackingRecord fileTrackingRecord = new DBFileTrackingRecord();
							int i;
							dataReader = dataSet.CreateDataReader();
							dataReader.Read();
							for (i = 0; i < recordCount && string.IsNullOrEmpty(verifyFieldSizeMsg); i++)
							{
								fileTrackingRecord = new DBFileTrackingRecord();
								fileTrackingRecord.ApplicationName = m_sApplicationName;
								fileTrackingRecord.InstanceName = m_sInstanceName;
								// User, full name and computer come from this session's fields,
								// not from the row. Every migrated record therefore carries the
								// current session's identity.
								fileTrackingRecord.UserName = m_sUserName;
								fileTrackingRecord.UserFullName = m_sUserFullName;
								fileTrackingRecord.ComputerName = m_sComputerName;
								fileTrackingRecord.DateTime = Convert.ToDateTime(dataReader[objDateTime.ToString()], System.Threading.Thread.CurrentThread.CurrentCulture);
								fileTrackingRecord.FileName = CommonClass.GetStringFromVariant(dataReader[objFileName.ToString()]);
								fileTrackingRecord.FilePath = CommonClass.GetStringFromVariant(dataReader[objFilePath.ToString()]);

								string tempCrc = CommonClass.GetStringFromVariant(dataReader[objCrc.ToString()]);
								// The CRC is stored as text and parsed with the current culture.
								// Text that is not a valid 32-bit integer makes Convert.ToInt32
								// throw, which leaves the method through the finally.
								fileTrackingRecord.CRC = Convert.ToInt32(tempCrc, System.Threading.Thread.CurrentThread.CurrentCulture);

								string tempModifiedFlag = CommonClass.GetStringFromVariant(dataReader[objModifiedFlag.ToString()]);
								// Any non-empty Modified Flag text, whatever its value, marks the
								// file as changed. Only an empty value marks it as new. The status
								// is stored as the enum's integer in text form.
								if (tempModifiedFlag.Length != 0)
								{
									fileTrackingRecord.FileStatus = System.Convert.ToInt32(XcaliburFileStatus.CHANGED_FILEHEADERSTS, System.Threading.Thread.CurrentThread.CurrentCulture).ToString(System.Threading.Thread.CurrentThread.CurrentCulture);
								}
								else
								{
									fileTrackingRecord.FileStatus = System.Convert.ToInt32(XcaliburFileStatus.NEW_FILEHEADERSTS, System.Threading.Thread.CurrentThread.CurrentCulture).ToString(System.Threading.Thread.CurrentThread.CurrentCulture);
								}
		
								dataReader.Read();

								verifyFieldSizeMsg = fileTrackingRecord.VerifyTextFieldLengthLimits();
		
								fileTrackingRecords.Add(fileTrackingRecord);

								if (!string.IsNullOrEmpty(verifyFieldSizeMsg))
								{
									break;
								}
							}
							
							if (string.IsNullOrEmpty(verifyFieldSizeMsg))	
							{ 	
								AddToTaskIdArray(taskIdObject);
								//Update Qurom Audit Trail database
								currentTask.HasCommitted = true;
								// This call is made on the task before it is queued, after it is
								// marked committed.
								currentTask.RemoveLcquanOriginalAccessDatabaseFileRecords();
								currentTask.TaskId = parameterTaskId;
								GetServiceManager().AddToTaskQueue(currentTask);
								CommitChange commitAcquire = new CommitChange(true, 
								DBServiceTableType.FileTrackingTable, ref m_sInstanceName, string.Empty,string.Empty,
								_localDataSource);

								commitAcquire.SetDBSource(ref _localDataSource);

								commitAcquire.TimestampCommitChange();
								commitAcquire.ExecuteCommittedNow();
								GetServiceManager().AddToCommitChangeQueue(commitAcquire);
							}
							else
							{
								taskIdObject.Status = TaskStatus.ERROR_TASK;
								AddToTaskIdArray(taskIdObject);
								// The length message is appended to callStatus, but the method
								// still returns 0.
								callStatus = callStatus + verifyFieldSizeMsg;
							}
						}
						else
						{
							taskIdObject.Status = TaskStatus.ERROR_TASK;
							AddToTaskIdArray(taskIdObject);
						}
					}

					if (recordCount != 0)
					{
						GetServiceManager().SetServiceWorkEvent(0);
					}

					if (!dataReader.IsClosed)
						dataReader.Close();
				}
			}
			finally
			{
				objImp.RevertToSelf();
			}

			return 0;
		}

		/// <summary>
		/// Registers a session and passes labels back through objLabels. A null objLabels returns
		/// the null pointer code without registering. A value that is not an object array makes the
		/// cast throw.
		/// </summary>
		public int RegisterWorkbookSession(string computerName, string userName, string fullName, string appName, ref object objLabels)
		{
			ClearLastError();

			object[] labels = (object[])objLabels;

			if (labels == null)
			{
				return CFRDBDeclarations.DatabaseServiceNullPointer;
			}

			RegisterSession(computerName, userName, fullName, appName, ref labels);
			// Writes the array back so that changes RegisterSession makes to it reach the caller.
			objLabels = labels;
			return 0;
		}
		
		/// <summary>
		/// Same registration without labels. It always returns 0.
		/// </summary>
		public int RegisterWorkbookSession(string computerName, string userName, string fullName, string appName)
		{
			ClearLastError();

			RegisterSession(computerName, userName, fullName, appName);

			return 0;
		}
		
		/// <summary>
		/// Stores the process id that the conversion and copy methods impersonate. The service
		/// manager is told about it only when an instance name is already set. Otherwise the id is
		/// kept locally.
		/// </summary>
		public int SetClientProcessId(int processId)
		{
			m_dwClientProcessID = processId;
			if (!string.IsNullOrEmpty(m_sInstanceName))
			{
				GetServiceManager().AddClientProcessToken(m_sInstanceName, m_dwClientProcessID);
			}
			return 0;
		}
		
		/// <summary>
		/// Passes the old source by ref through a local copy. If the service manager replaces that
		/// value, the caller's string stays unchanged.
		/// </summary>
		public int DuplicateUncommittedRecordsForNewWorkbook(string oldDatabaseSource)
		{
			string parameterOldDatabaseSource = oldDatabaseSource;
			GetServiceManager().DuplicateUncommittedTasksForNewWorkbook(ref m_sInstanceName, ref parameterOldDatabaseSource, ref _localDataSource);

			return 0;
		}

		#endregion
		#region Utility functions
		/// <summary>
		/// Splits _localDataSource into four parts with SplitPath. The ConvertExisting methods
		/// rebuild companion paths from these parts with Makepath.
		/// </summary>
		public void SplitLocalDataSourcePath(ref string drive, ref string directory, ref string file, ref string extension)
		{
			string path = string.Empty;
			string tempfile = string.Empty;
			string tempext = string.Empty;

			string tempDrive = string.Empty;
			
			SplitPath(_localDataSource, ref tempDrive, ref path, ref tempfile, ref tempext);

			drive = tempDrive;
			directory = path;
			file = tempfile;
			extension = tempext;
		}
		
		#region Function copies History and Event records when first workbook is created
		/// <summary>
		/// Copies every history row from an older Access database into one committed task for the
		/// current workbook. Any exception is rethrown after impersonation is reverted.
		/// </summary>
		public int CopyHistoryRecordsToCurrentWorkbook(string oldDatabaseSource)
		{
			string parameterOldDatabaseSource = oldDatabaseSource;
			
			DataSet dataSet = null;
			DataTableReader dataReader = null;
			string sql;

			CommonClass.CreateRecordSet(ref dataSet, 0);

			//DatabaseServices is local version, so there is no passed in datasource
			//need to create the source
			CFRDBSource source = ServiceManagerClass.CreateAccessDBSource(ref parameterOldDatabaseSource);
			
			sql = "Select " + CFRDBDeclarations.GeneralPartialHistorySql;

			ImpersonateObject objImp = new ImpersonateObject();

			try
			{
				if (m_dwClientProcessID != 0) 
				{
					objImp.StartImpersonate( System.Convert.ToInt32(m_dwClientProcessID) );
				}

				GetServiceManager().ExecuteQuerySQL(ref sql, ref dataSet, ref source);

				
				dataReader = dataSet.CreateDataReader();
				
				int recordCount = GetRecordCount(dataReader);
				
				// Unlike the ConvertExisting methods, an empty result still creates and queues a
				// task, with zero records.
				CFRRecordTask currentTask = new CFRRecordTask(DBServiceTableType.HistoryTable ,recordCount, ref m_sInstanceName, _localDataSource);

				DBHistoryCollection historyCollection = currentTask.GetHistoryCollection;

				// The reader is not advanced here, so moving through rows depends on
				// CopyRecordsetToHistory.
				for (int i = 0; i < recordCount; i++)
				{
					DBHistoryRecord historyRecord = new DBHistoryRecord();
					CopyRecordsetToHistory(dataReader, historyRecord);
					historyCollection.Add(historyRecord);
				}

				currentTask.HasCommitted = true;
				GetServiceManager().AddToTaskQueue(currentTask);
			}
			catch(Exception excptn)
			{
				int hResult = CFRDBDeclarations.DatabaseServiceGeneralError;
				string lastErrorMessage = excptn.Message;
				throw ;
			}
			finally 
			{
				objImp.RevertToSelf();
			}

			// The commit is built after the finally, so it runs without impersonation. File name,
			// path and source are null; SetDBSource then supplies the local source.
			CommitChange commitAcquire = new CommitChange(true, 
				DBServiceTableType.HistoryTable, ref m_sInstanceName, null, null,
				null);
			
			commitAcquire.SetDBSource(ref _localDataSource);

			commitAcquire.TimestampCommitChange();
			commitAcquire.ExecuteCommittedNow();
			GetServiceManager().AddToCommitChangeQueue(commitAcquire);
			
			// A 2 ms pause separates queuing the commit from signalling the service work event.
			System.Threading.Thread.Sleep(2);

			GetServiceManager().SetServiceWorkEvent(0);

			// The reader is null only if the query threw, and in that case the method has already
			// left through the rethrow.
			if (dataReader != null)
			{
				dataReader.Close();
			}

			return 0;
		}
		
		/// <summary>
		/// Copies every event row from an older Access database into one committed task. This
		/// mirrors the history copy, but logs the SQL text and any exception message through
		/// WriteToFile.
		/// </summary>
		public int CopyEventRecordsToCurrentWorkbook(string parameterOldDatabaseSource)
		{
			DataSet dataSet = null;
			DataTableReader dataReader = null;
			string sql;

			CommonClass.CreateRecordSet(ref dataSet, 0);

			//DatabaseServices is local version, so there is no passed in datasource
			//need to create the source
			CFRDBSource source = ServiceManagerClass.CreateAccessDBSource(ref parameterOldDatabaseSource);

			sql = "Select " + CFRDBDeclarations.GeneralPartialEventSql;
			GetServiceManager().WriteToFile(sql, null);

			ImpersonateObject objImp = new ImpersonateObject();

			try
			{
				if (m_dwClientProcessID != 0) 
				{
					objImp.StartImpersonate( System.Convert.ToInt32(m_dwClientProcessID) );
				}

				// The query runs as the client process when an id is set; the task then gets one
				// event record per row counted.
				GetServiceManager().ExecuteQuerySQL(ref sql, ref dataSet, ref source);
				dataReader = dataSet.CreateDataReader();
				int recordCount = GetRecordCount(dataReader);
				
				CFRRecordTask currentTask = new CFRRecordTask(DBServiceTableType.EventTable, recordCount, ref m_sInstanceName, _localDataSource);

				DBEventCollection eventCollection = currentTask.GetEventCollection;
				for (int i = 0; i < recordCount; i++)
				{
					DBEventRecord eventRecord = new DBEventRecord();
					CopyRecordsetToEvent(dataReader, eventRecord);
					eventCollection.Add(eventRecord);
				}

				currentTask.HasCommitted = true;
				GetServiceManager().AddToTaskQueue(currentTask);
			}
			catch(Exception excptn)
			{
				GetServiceManager().WriteToFile(excptn.Message, this);
				throw ;
			}
			finally
			{
				objImp.RevertToSelf();
			}

			// The commit is created with the event table type, matching this task's events.
			CommitChange commitAcquire = new CommitChange(true, 
							DBServiceTableType.EventTable, ref m_sInstanceName, null, null,
							null);
			
			commitAcquire.SetDBSource(ref _localDataSource);

			commitAcquire.TimestampCommitChange();
			commitAcquire.ExecuteCommittedNow();
			GetServiceManager().AddToCommitChangeQueue(commitAcquire);
			System.Threading.Thread.Sleep(2);

			GetServiceManager().SetServiceWorkEvent(0);

			// On success the reader was created above, so it is closed once the commit has been
			// queued and the work event signalled.
			if (!dataReader.IsClosed)
				dataReader.Close();

			return 0;
		}
		#endregion
		
		/// <summary>
		/// Sets flag to false when the alternate source's provider equals the value cast from -1,
		/// and true for any other provider. It always returns 0.
		/// </summary>
		public int IsUsingAlternateDatabase(ref bool flag)
		{
			if ((CFRDBProvider)(-1) == _alternateDbSource.Provider)
			{
				flag = false;
			}
			else
			{
				flag = true;
			}

			return 0;
		}

		/// <summary>
		/// The exact inverse of IsUsingAlternateDatabase, using the same provider test. It always
		/// returns 0.
		/// </summary>
		public int NotUsingAlternateDatabase(ref bool flag)
		{
			if ((CFRDBProvider)(-1) == _alternateDbSource.Provider)
			{
				flag = true;
			}
			else
			{
				flag = false;
			}

			return 0;
		}
		#endregion
		#endregion
	}
}
