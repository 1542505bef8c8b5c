/*
 * Drives a Windows Forms dialog that checks each file's CRC computed from disk against the CRC
 * stored by a compliance database service. It counts matches, mismatches, files missing from the
 * database and files missing from disk. Files come either from a folder walk with a file mask
 * (pattern mode) or from a database query built from user filters (filter mode), and
 * m_bIsFileFilter selects the mode. btnCheck_Click starts GetFileInfo on a thread-pool thread; the
 * worker writes shared counter and CRC fields and pushes each result through LoadFilesInList and
 * ShowProgress, which marshal to the UI thread with BeginInvoke, and ResetCursor re-enables the
 * form at the end. Folder history, the last source type and the history size are kept in
 * current-user registry values, loaded in the constructor and saved on exit or close.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Runtime.Versioning;
using System.Windows.Forms;
using Microsoft.Win32;
using BrimerelFisher.Foundation.Auditing.CFRDBResources;
using BrimerelFisher.Foundation.Auditing.CFRUtil;
using BrimerelFisher.Foundation.Auditing.CommonUtil;
using BrimerelFisher.Foundation.Auditing.CRCValidation.Properties;
using BrimerelFisher.Foundation.Auditing.FinSSClientLibrary;
using BrimerelFisher.Foundation.Configuration;
using System.Globalization;
using System.Threading;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Security.Permissions;
using System.Text;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;

namespace BrimerelFisher.Foundation.Auditing.CRCValidation
{
	/// <summary>
	/// Summary description for frmCrcValidation.
	/// </summary>
	public partial class FormCrcValidation : Form
	{
		/// <summary>
		/// Command identifier appended to the system menu in the Load handler and matched against
		/// WParam in WndProc.
		/// </summary>
		private const int m_AboutID = 256; // for "About CRV Validation" in system menu

		/// <summary>
		/// Default history size, written to the registry when MaxHistList is absent or zero;
		/// btnCheck_Click also uses it as the cap when adding the typed folder.
		/// </summary>
		private const int MAXHITLIST = 25; // Max # of source names in the Source Path History list

		/// <summary>
		/// Returns the live collection, so callers that modify it change the filters used by
		/// filter-mode scans.
		/// </summary>
		public DBFilterCollection Filter
		{
			get { return m_filterArr; }
		}

		/// <summary>
		/// Replaces the contents of the existing collection rather than the reference, so anything
		/// already holding Filter sees the new entries.
		/// </summary>
		public void SetFilterArray(DBFilterCollection item)
		{
			Filter.Clear();
			Filter.AddRange(item.ToArray());
			
		}

		/// <summary>
		/// Number of SPathN registry slots read and written for the folder history; zero until the
		/// constructor loads or defaults it.
		/// </summary>
		public int MaxHistoryList
		{
			get{return m_nMaxHist;}
			set{m_nMaxHist=value;}
		}
		public string FolderName
		{
			get{return m_szFolderName;}
			set{m_szFolderName=value;}
		}
		/// <summary>
		/// Folder a scan starts from; btnCheck_Click sets it from the folder combo box and uses C:\
		/// when the box is empty.
		/// </summary>
		public string StartingPath
		{
			get{return m_sStartingPath;}
			set{m_sStartingPath=value;}
		}
		/// <summary>
		/// File mask passed to DirectoryInfo.GetFiles in pattern mode, taken from the source type
		/// combo box text.
		/// </summary>
		public string FileSpec
		{
			get{return m_sFileSpec;}
			set{m_sFileSpec=value;}
		}
		public bool IncludeSubfolders
		{
			get{return m_bIncludeSubFolders;}
			set{m_bIncludeSubFolders=value;}
		}
		public string ReportTitle
		{
			get{return m_sReportTitle;}
			set{m_sReportTitle=value;}
		}
		public bool UseTitle
		{
			get{return m_bUseTitle;}
			set{m_bUseTitle=value;}
		}

		public string CurrentDSName
		{
			get{return m_sCurrentDSName;}
			set{m_sCurrentDSName=value;}
		}

		/// <summary>
		/// Values captured at load for the audit trail when the validation object reports CFR mode.
		/// </summary>
		public System.Collections.ArrayList ArrayOldValueForCFR
		{
			get{return m_arrOldValueForCFR;}
		}

		public void SetArrayOldValueForCFR(System.Collections.ArrayList item)
		{
			ArrayOldValueForCFR.Clear();
			ArrayOldValueForCFR.AddRange(item);
		}

		#region Members [Variables,Constructor,Destructor]

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Set true here and never reassigned in this class, so every branch that tests it takes
		/// the true path.
		/// </summary>
		private bool isInstanceMethod = true;
		/// <summary>
		/// Display strings of the filters last returned by the filter dialog, handed back to it on
		/// the next edit.
		/// </summary>
		private ArrayList filters =new ArrayList();
		private DBFilterCollection m_filterArr = new DBFilterCollection();
		private string m_szFolderName=String.Empty;
		private string m_sStartingPath=String.Empty;
		private string m_sFileSpec=String.Empty;
		private bool m_bIncludeSubFolders;
		private string m_sReportTitle=String.Empty;
		private bool m_bUseTitle;

		/// <summary>
		/// Filter on the dataset_name column, built in the Load handler from the LocalMachine
		/// Selected Name value.
		/// </summary>
		private CFRDBResources.DatabaseFilter rDefaultFilter;
		private System.Collections.ArrayList m_arrOldValueForCFR=new System.Collections.ArrayList();
		private string m_sCurrentDSName=String.Empty;

		private SystemMenu m_SystemMenu;
		/// <summary>
		/// Per-scan tallies, reset at the start of GetFileInfo and written by the worker thread;
		/// ShowProgress copies them into the text boxes.
		/// </summary>
		private int filesTested;
		private int filesNotInDatabase;
		private int filesNotOnDisc;
		private int crcMatch;
		private int crcDoesNotMatch;
		/// <summary>
		/// CRC computed from the file on disk and CRC read from the database for the file being
		/// processed. Zero means the value was not obtained, and ReturnFileStatus treats zero as
		/// missing.
		/// </summary>
		private long crcNumber;
		private long dbCrcNumber;
		/// <summary>
		/// CRC rows for the starting folder, fetched once per pattern-mode scan; column 0 is
		/// matched against file names and column 1 is read as the stored CRC.
		/// </summary>
		private DataSet fileCRCDataSet;
		/// <summary>
		/// Holds a BooleanState value as an int: True selects pattern mode and False selects filter
		/// mode in GetFileInfo.
		/// </summary>
		private int m_bIsFileFilter;
		private bool isServiceUp;
		private int m_nMaxHist;
		/// <summary>
		/// Print-only copy of the results with an Item# column. It is created at the end of the
		/// Load handler, so scans and ResetCursor need Load to have completed.
		/// </summary>
		private PrintableListView lstPrint;
		/// <summary>
		/// Running item number for lstPrint rows; btnCheck_Click resets it and the report prints it
		/// as the tested-item count.
		/// </summary>
		private int NoOfItemsTested;
		private CRCValidationClass objCRCValidation;
		private Authorization objAuthorization;

		/// <summary>
		/// Delegate types used to run GetFileInfo asynchronously and to re-post UI updates onto the
		/// form's thread with BeginInvoke.
		/// </summary>
		private delegate void GetFileInfoDelegate();
		private delegate void LoadFile(XcaliburFile fia);
		private delegate void ResetCursorDelegate();
		private delegate void ShowMessage();
		private delegate void ShowProgressDelegate(XcaliburFile fia);

		public CFRDBResources.DatabaseFilter DefaultFilter
		{
			get
			{
				if (isInstanceMethod)
				{
					return rDefaultFilter;
				}
				return rDefaultFilter;
			}
		}

		// Registry keys
		private const string XCONVERT_REG_KEY_LAST_SRC_TYPE = "LastSrcType";
		/// <summary>
		/// SetLastSourceDestinationType writes the same source type index under both of these
		/// values.
		/// </summary>
		private const string XCONVERT_REG_KEY_LAST_DEST_TYPE = "LastDestType";
		/// <summary>
		/// Names the value that stores the folder selected when the history was last saved; the
		/// history entries themselves are stored as SPath0, SPath1 and so on.
		/// </summary>
		private const string XCONVERT_REG_KEY_SPATH_LAST = "SPathLast";
		private const string XCONVERT_REG_KEY_MAXHISTLIST="MaxHistList";
		
		/// <summary>
		/// virtual application name
		/// </summary>
		private string GetDefaultAppName 
		{  
			get 
			{
				string strAppName = String.Empty;
				strAppName = System.Convert.ToString("CRCValidation", System.Globalization.CultureInfo.CurrentCulture);
				return strAppName; 
			} 
		}
		/// <summary>
		/// In pattern mode count and countOfFiles both grow by one per file; countOfFiles is reset
		/// by btnCheck_Click and decides whether the no-files placeholder is shown.
		/// </summary>
		private int count;
		private int countOfFiles;
		private bool check_Duplicate;
        /// <summary>
        /// Client used for CRC calculation and database lookups; it is created in the constructor.
        /// </summary>
        private CFRUtility remoteObject;
		#endregion
		#region Constructor
		/// <summary>
		/// Builds the controls, loads the history size, fills the folder history and creates the
		/// validation object. Convert.ToInt32 of a missing registry value yields 0, which triggers
		/// the MAXHITLIST default. Any failure is wrapped in NoSystemMenuException and caught by
		/// the outer handler. That handler shows the inner exception's own message, not the wrapper
		/// text, and ends the process, so no half-built form is returned.
		/// </summary>
		public FormCrcValidation()
		{
			try
			{
				try
				{
					// Required for Windows Form Designer support
					InitializeComponent();
					m_sReportTitle="CRC Validation Report";
					m_bUseTitle=true;
					m_nMaxHist=0;
	                m_bIsFileFilter = (int)BooleanState.True;
	                this.objAuthorization = new Authorization();
	                remoteObject = new CFRUtility();

	                // Impersonating the zero token runs the registry work under the process
	                // identity instead of any thread impersonation; wc.Undo restores the previous
	                // identity.
	                WindowsImpersonationContext wc = WindowsIdentity.Impersonate(System.IntPtr.Zero);
	                RegistryKey rk = PlatformRegistry.GetCurrentUserRegistryKey(AuditingCurrentUserRegistryKey.BrimerelXCALIBURRegistryKeyPath, RegistryKeyPermissionCheck.ReadWriteSubTree);
	                if (rk != null)
	                {
	                    m_nMaxHist = Convert.ToInt32(rk.GetValue(XCONVERT_REG_KEY_MAXHISTLIST), System.Threading.Thread.CurrentThread.CurrentCulture);
	                }
	                // Both tests matter: without a key there is nowhere to persist the default, so
	                // m_nMaxHist stays 0 and no history slots are read.
	                if (m_nMaxHist == 0 && rk != null)
	                {
	                    rk.SetValue(XCONVERT_REG_KEY_MAXHISTLIST, MAXHITLIST);
	                    m_nMaxHist = MAXHITLIST;
	                }
	                m_sCurrentDSName = string.Empty;
	                // Must follow the MaxHistList read because GetSourcePathHistoryList loops
	                // m_nMaxHist times.
	                this.GetSourcePathHistoryList();
	                this.objCRCValidation = new CRCValidationClass();
	                wc.Undo();
				}
				catch (Exception ex)
				{
	                throw new NoSystemMenuException(
	                    Convert.ToString("The application has failed to create an instance of the compliance database service.\n It will be shut down to comply with 21 CFR Part 11 requirements.\n Please contact your system administrator for possible configuration or network errors.", System.Globalization.CultureInfo.CurrentCulture), ex);
				}
			}
			catch (NoSystemMenuException nsmEx)
			{
				MessageBox.Show(Convert.ToString(nsmEx.InnerException.Message, System.Threading.Thread.CurrentThread.CurrentCulture), Convert.ToString("CrcValidation", System.Threading.Thread.CurrentThread.CurrentCulture), MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, (MessageBoxOptions)0);
				Environment.Exit(0);
			}
		}
		#endregion
        /// <summary>
        /// Copies the five counters into their text boxes on the UI thread. From a worker thread it
        /// re-posts itself with BeginInvoke and returns at once, so the boxes show the counter
        /// values at the time the posted call runs, not when it was queued. fia is only carried
        /// through the delegate and may be null.
        /// </summary>
        private void ShowProgress(XcaliburFile fia)
		{
            if (this.txtFileTested.InvokeRequired == false)
            {
                this.txtFilesCRCsMatch.Text = Convert.ToString(this.crcMatch, System.Threading.Thread.CurrentThread.CurrentCulture);
                this.txtFilesCRCsDiffer.Text = Convert.ToString(this.crcDoesNotMatch, System.Threading.Thread.CurrentThread.CurrentCulture);
                this.txtFileTested.Text = Convert.ToString(this.filesTested, System.Threading.Thread.CurrentThread.CurrentCulture);
                this.txtFilesnotinDatabase.Text = Convert.ToString(this.filesNotInDatabase, System.Threading.Thread.CurrentThread.CurrentCulture);
                this.txtFilesnotinDisc.Text = Convert.ToString(this.filesNotOnDisc, System.Threading.Thread.CurrentThread.CurrentCulture);
            }
            else
            {
                ShowProgressDelegate sedel = new ShowProgressDelegate(ShowProgress);
                object[] obParams = new object[1];
                obParams[0] = fia;
                this.BeginInvoke(sedel, obParams);
            }
		}

		/// <summary>
		/// Classifies the current file from crcNumber and dbCrcNumber, increments one tally and
		/// returns the CRCStatus as an int. When both are nonzero, equal values such as 4660 and
		/// 4660 give CRCMatch and different values give CRCDoesNotMatch. Otherwise a zero database
		/// CRC wins, so a file with both values zero counts as NotInDatabase. Only a zero disk CRC
		/// with a nonzero database CRC gives NotOnDisc.
		/// </summary>
		private int ReturnFileStatus() 
		{
			int returnStatus = 0;
            if (dbCrcNumber != 0 && crcNumber != 0)
			{
                if (crcNumber == dbCrcNumber)
				{
					crcMatch++;
					returnStatus = Convert.ToInt32(CRCStatus.CRCMatch, System.Threading.Thread.CurrentThread.CurrentCulture);
				} 
				else 
				{
					crcDoesNotMatch++;
					returnStatus = Convert.ToInt32(CRCStatus.CRCDoesNotMatch, System.Threading.Thread.CurrentThread.CurrentCulture);
				}
			} 
            else if (dbCrcNumber == 0)
			{
				filesNotInDatabase++;
				returnStatus = Convert.ToInt32(CRCStatus.NotInDatabase, System.Threading.Thread.CurrentThread.CurrentCulture);
			} 
            else if (crcNumber == 0)
			{
				filesNotOnDisc++;
				returnStatus = Convert.ToInt32(CRCStatus.NotOnDisc, System.Threading.Thread.CurrentThread.CurrentCulture);
			}

			return returnStatus;
		}
		/// <summary>
		/// On the UI thread, adds one row to lstView (name, status text, folder) and one to
		/// lstPrint (item number, name, status, path). From the worker it re-posts itself via
		/// BeginInvoke. A null argument shows the placeholder row instead.
		/// </summary>
		private void LoadFilesInList(XcaliburFile fia)
		{
			if(fia!=null)
			{
				if(this.lstView.InvokeRequired==false)
				{
					this.lstView.View = System.Windows.Forms.View.Details;
					this.lstPrint.View=View.Details; 
					ListViewItem item = new ListViewItem(fia.FileName);
					item.SubItems.Add(returnCRCStatus(fia.Status));
					item.SubItems.Add(fia.FilePath);
					this.lstView.Items.Add(item);   
					// Increments NoOfItemsTested inside the call, so the first row is numbered 1
					// and the counter ends equal to the number of printed rows.
					ListViewItem itemToPrint = new ListViewItem(
						Convert.ToString(NoOfItemsTested=NoOfItemsTested+1, System.Threading.Thread.CurrentThread.CurrentCulture));
					itemToPrint.SubItems.Add(fia.FileName);
					itemToPrint.SubItems.Add(returnCRCStatus(fia.Status));
					itemToPrint.SubItems.Add(fia.FilePath);
					this.lstPrint.Sorting=SortOrder.Ascending;
					this.lstPrint.Items.Add(itemToPrint);
					check_Duplicate=true;
				}
				else
				{
					LoadFile sedel =new LoadFile(LoadFilesInList);
					object[] obParams = new object[1];
					obParams[0] = fia;
					this.BeginInvoke(sedel,obParams);
				}
			}
			else
			{
				showDefaultData();
			}
		}

		/// <summary>
		/// When on the UI thread with lstView still empty, adds a single "No files found" row to
		/// both lists; in every other case it posts itself to the form with BeginInvoke and
		/// returns.
		/// </summary>
		private void showDefaultData()
		{
			if(this.lstView.InvokeRequired==false && this.lstView.Items.Count == 0)
			{
				this.lstView.View = System.Windows.Forms.View.Details;
				lstPrint.View=View.Details; 
				string displayString = "No files found using current filter";
				ListViewItem itemToShow = new ListViewItem(
					Convert.ToString(displayString, System.Threading.Thread.CurrentThread.CurrentCulture));
				lstView.Items.Add(itemToShow);
				// The print row gets item number 1 and the message in the File Name column, so the
				// report still has one row.
				ListViewItem itemToPrint = new ListViewItem(
					Convert.ToString("1", System.Threading.Thread.CurrentThread.CurrentCulture));
				itemToPrint.SubItems.Add(Convert.ToString(displayString, System.Threading.Thread.CurrentThread.CurrentCulture));
				lstPrint.Items.Add(itemToPrint);
				
			}
			else
			{
				ShowMessage sedel =new ShowMessage(showDefaultData);
				this.BeginInvoke(sedel);	
			}				
		}


		/// <summary>
		/// Appends to rFileList the full paths of the files matching mask, optionally preceded by
		/// subdirectory paths, and descends into every subdirectory when recurse is set. A failure
		/// shows a message, restores the cursor, logs the stack trace and rethrows, so one
		/// unreadable folder ends the whole listing.
		/// </summary>
		private void ListDirectory(DirectoryInfo dir, string mask, ref DBXcaliburFileCArrayCollection rFileList, bool includeDir,  bool recurse)
		{
			if (includeDir)
			{
				foreach (DirectoryInfo subDir in dir.GetDirectories())
				{
					if((subDir.Attributes!=FileAttributes.Hidden || subDir.Attributes!=FileAttributes.System))
						rFileList.Add(subDir.FullName);
				}
			}

			try
			{
				if(dir.Exists)
				{
					foreach (FileInfo fInfo in dir.GetFiles(mask))
					{
						rFileList.Add(fInfo.FullName);
					}

					if (recurse)
					{
						foreach (DirectoryInfo subDir in dir.GetDirectories()) 
						{ 
							ListDirectory(subDir, mask,ref rFileList, includeDir, recurse); 
						}
					}
				}
			}
			catch(Exception ex)
			{
                MessageBox.Show(ex.Message, Convert.ToString("CRCValidation", System.Globalization.CultureInfo.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, (MessageBoxOptions)0);
				this.Cursor=Cursors.Default;
				CommonUtils.WriteToLogFile("ListDirectory",ex.StackTrace);
				throw;
			}
		}

		/// <summary>
		/// Handles one disk file in pattern mode. It counts the file as tested, looks up its name
		/// in the prefetched CRC table, computes the disk CRC, classifies the file through
		/// ReturnFileStatus and pushes the row and counters to the UI. Any exception shows a
		/// message box and is rethrown, which ends the walk.
		/// </summary>
		private void populateXCaliburFileListArray(DirectoryInfo dir, FileInfo f)
		{
			try
			{
				filesTested++;
                XcaliburFile xFile = new XcaliburFile();
                // Both CRCs are cleared for each file so that a value left from the previous file
                // cannot affect this file's status.
                crcNumber = 0;
                dbCrcNumber = 0;
				xFile.FileName = f.Name;
				xFile.FilePath = dir.FullName;

				DataRow[] rowCollection = null;

                if (fileCRCDataSet!=null && fileCRCDataSet.Tables.Count > 0)
				{
					// Apostrophes are doubled because DataTable.Select parses a filter expression
					// in which a single quote ends the literal; a'b.raw becomes 'a''b.raw'.
					fileCRCDataSet.Tables[0].DefaultView.Sort = "file_name";
					rowCollection = fileCRCDataSet.Tables[0].Select("file_name = '" + (f.Name.Replace("'", "''")) + "'");
				}

				// Select returns an empty array rather than null when nothing matches, so the disk
				// CRC is computed whenever a table exists. Only without a table do both CRCs stay
				// zero, and the file then counts as not in the database.
				if (rowCollection != null) 
				{
                    WindowsImpersonationContext wc = WindowsIdentity.Impersonate(System.IntPtr.Zero);
					remoteObject.CalculateFileCRC(f.FullName, ref crcNumber);
					wc.Undo();
					// The exact, case-sensitive Equals test narrows Select's case-insensitive
					// match; when it fails, dbCrcNumber stays zero and the file counts as not in
					// the database.
					if(rowCollection.Length > 0 && f.Name.Equals(rowCollection[0][0]))
					{
                        this.dbCrcNumber = Convert.ToInt64(rowCollection[0][1], System.Threading.Thread.CurrentThread.CurrentCulture);
					} 
				}

				xFile.Status = Convert.ToInt32(CRCStatus.UnknownStatus, System.Threading.Thread.CurrentThread.CurrentCulture);
				xFile.Status = ReturnFileStatus();
				
				LoadFilesInList(xFile);

				// GetFileInfo later uses countOfFiles to tell whether any file was found.
				this.countOfFiles++;
                ShowProgress(xFile);
			}
			catch(Exception ex)
			{
                MessageBox.Show(ex.Message, Convert.ToString("CRCValidation", System.Globalization.CultureInfo.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, (MessageBoxOptions)0);
				this.Cursor=Cursors.Default;
				throw;
			}
		}

		/// <summary>
		/// Fills the folder combo box from registry values SPath0 to SPath{m_nMaxHist-1}, creating
		/// each missing value as an empty string and skipping empty entries. It then selects the
		/// entry equal to SPathLast, if present, and stores that value in m_szFolderName. With a
		/// null key nothing is read and the box stays empty.
		/// </summary>
		protected void GetSourcePathHistoryList()
		{
			string holdSource = String.Empty;
			string holdData = String.Empty;
            
			RegistryKey regkeyCU = Registry.CurrentUser;
            regkeyCU = PlatformRegistry.GetCurrentUserRegistryKey(AuditingCurrentUserRegistryKey.BrimerelXCALIBURRegistryKeyPath, RegistryKeyPermissionCheck
                    .ReadWriteSubTree, RegistryRights.QueryValues | RegistryRights.SetValue);
			this.cmbCBSourceFolder.Items.Clear();

            for (int i = 0; i < m_nMaxHist; i++)
			{
                holdData = "SPath" + Convert.ToString(i, System.Threading.Thread.CurrentThread.CurrentCulture);
				if (regkeyCU != null) 
				{
					if (regkeyCU.GetValue(holdData) == null) 
					{
						regkeyCU.SetValue(holdData, "");
					} 
					else 
					{
                        holdSource = regkeyCU.GetValue(holdData).ToString();
					}
				}
				if (String.Compare(holdSource, "") != 0)
				{
                    this.cmbCBSourceFolder.Items.Add(holdSource);
				}
			}
			if (regkeyCU != null) 
			{
				if (regkeyCU.GetValue(XCONVERT_REG_KEY_SPATH_LAST) == null) 
				{
					regkeyCU.SetValue(XCONVERT_REG_KEY_SPATH_LAST, "");
				} 
				else 
				{
					holdSource = regkeyCU.GetValue(XCONVERT_REG_KEY_SPATH_LAST).ToString();
				}
			}
			// FindStringExact returns -1 when SPathLast is not among the history entries, and then
			// no item is selected.
			int sel = this.cmbCBSourceFolder.FindStringExact(holdSource);
			if (sel >= 0) 
			{
				this.cmbCBSourceFolder.SelectedIndex = sel;
			}
            m_szFolderName = holdSource;
		}

		/// <summary>
		/// Walks dirInfo in pattern mode, handling each file that matches mask, and visits every
		/// subdirectory recursively when IncludeSubDirs is set. Files are skipped only in a
		/// non-root directory that is both hidden and system, and that directory's subdirectories
		/// are still visited. UnauthorizedAccessException is logged and the walk moves on; other
		/// exceptions go to the caller.
		/// </summary>
		private void populateListViewData(DirectoryInfo dirInfo, string mask, bool IncludeSubDirs)
		{
			if (dirInfo.Exists)
			{
                if ((dirInfo.Parent == null) || (dirInfo.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden || (dirInfo.Attributes & FileAttributes.System) != FileAttributes.System)
				{
                    try
					{
                        foreach (FileInfo fInfo in dirInfo.GetFiles(mask))
                        {
                            populateXCaliburFileListArray(dirInfo, fInfo);
                            this.count++;
                        }
                    }
                    catch (UnauthorizedAccessException ex)
                    {
                        CommonUtils.WriteToLogFile("populateListViewData", ex.Message);
                    }
				}
				if (IncludeSubDirs)
				{
                    try
                    {
                        foreach (DirectoryInfo subDirInfo in dirInfo.GetDirectories())
                        {
                            populateListViewData(subDirInfo, mask, IncludeSubDirs);
                        }
                    }
                    catch (UnauthorizedAccessException ex)
                    {
                        CommonUtils.WriteToLogFile("populateListViewData", ex.StackTrace);
                    }
				}
			}
		}

		/// <summary>
		/// Applies the security policy to btnCheck. When the control is forbidden and security
		/// warnings are not suppressed, it is hidden or disabled depending on IsTheControlHidden.
		/// Convert.ToInt32 of the Enabled flag passes 1 or 0 as the control argument.
		/// </summary>
		private void HandleConvertBNState() 
		{
			if(objAuthorization!=null)
			{
				bool bNoMessage = objAuthorization.UseSecurityWarnings(GetDefaultAppName);
				BrimerelFisher.Foundation.Auditing.FinSSClientLibrary.SecurityCheck LocalSecurity = objCRCValidation.SecurityObject();
				bool bForbidden = objAuthorization.IsTheControlForbidden(Convert.ToInt32(btnCheck.Enabled), ref LocalSecurity);

				if(bForbidden == true && bNoMessage == false)
				{
                    bool bHidden = this.objAuthorization.IsTheControlHidden(Convert.ToInt32(this.btnCheck.Enabled), ref LocalSecurity);

					if(bHidden == true)
                    {
						this.btnCheck.Hide();
                    }
					else
                    {
						this.btnCheck.Enabled = false;
                    }
				}
			}
		}

		/// <summary>
		/// Selecting index 0 makes the first of the designer's mask items the text that
		/// OnChangeComboBoxSourceType then copies.
		/// </summary>
		private void PopulateSourceFormatComboBox()
		{
			this.cmbCBSourceType.SelectedIndex = 0;
			this.cmbCBSourceType.MaxLength = 255;
		}

		/// <summary>
		/// Replaces the array contents with two Modify entries, the current source type and the
		/// selected folder, for the audit trail. When no folder is selected the array is left
		/// empty, which also drops anything the caller added before.
		/// </summary>
		private void SetArrayWithCurrentValues(ref ArrayList array)
		{
			StructureUI rStruct = new StructureUI();

			if (array != null)
			{
				array.Clear();

				if (this.cmbCBSourceFolder.SelectedIndex != -1)
				{
					rStruct.Data = this.cmbCBSourceType.Items[this.cmbCBSourceType.SelectedIndex].ToString();
					rStruct.ItemChanged = "Source data type";
					rStruct.Type = "Modify";
					array.Add(rStruct);

					rStruct.Data = this.cmbCBSourceFolder.Items[this.cmbCBSourceFolder.SelectedIndex].ToString();
					rStruct.ItemChanged = "Source data folder";
					rStruct.Type = "Modify";
					array.Add(rStruct);
				}
			}
		}

		/// <summary>
		/// Runs on the worker thread started by btnCheck_Click and performs one full scan. It
		/// resets the tallies, then either walks the folder (pattern mode) or checks the files
		/// returned by the database query (filter mode). It ends by calling ResetCursor to sort the
		/// lists and re-enable Check. When no file is processed, it adds the placeholder row and
		/// refreshes the counters.
		/// </summary>
		private void GetFileInfo()
		{
            filesTested = 0;
            filesNotInDatabase = 0;
            filesNotOnDisc = 0;
            this.crcDoesNotMatch = 0;
            this.crcMatch = 0;

            this.crcNumber = 0;
            this.dbCrcNumber = 0;

			string HoldStartingPath;
			// Make sure the starting path ends with a slash.
			HoldStartingPath = this.m_sStartingPath;
			// Example: C:\Data becomes C:\Data\, so GetFileCRC and DirectoryInfo receive the same
			// trailing-slash form.
			if ( ! HoldStartingPath.EndsWith("\\")) 
			{
				HoldStartingPath = HoldStartingPath + "\\";
			}

            // Any value other than False counts as pattern mode.
            if (m_bIsFileFilter != (int)BooleanState.False)
			{
                try
                {
                    #region Show All Files
                    this.fileCRCDataSet = new DataSet();
                    this.fileCRCDataSet.Locale = System.Threading.Thread.CurrentThread.CurrentCulture;

                    // Without a configured service the dataset has no tables, so no disk CRC is
                    // computed and every file counts as not in the database.
                    if (this.remoteObject.IsConfigured() == true)
                    {
                        this.remoteObject.GetFileCRC(HoldStartingPath, ref fileCRCDataSet);
                    }

                    populateListViewData(new DirectoryInfo(HoldStartingPath), m_sFileSpec, m_bIncludeSubFolders);

                    #endregion
                }
                catch (ArgumentException ex)
                {
                    CommonUtils.WriteToLogFile("GetFileInfo", ex.StackTrace);
                    ResetCursor();
                }
				// btnCheck_Click reset countOfFiles, so zero here means the walk found no matching
				// file.
				if (this.countOfFiles <= 0)
				{
					LoadFilesInList(null);
					ShowProgress(null);
				}
			}
			else if (m_bIsFileFilter == (int)BooleanState.False)
			{
				DBXcaliburFileCArrayCollection fileList = new DBXcaliburFileCArrayCollection();
				string fileName = String.Empty;
				string filePath = String.Empty;

				StringBuilder fName = new StringBuilder();
				string compareHoldPath = String.Empty;
					
					
				if(this.remoteObject.IsConfigured()==true)
				{
					this.GetFileListFromDatabase(ref m_filterArr, ref fileList);
				}

				// Each entry's folder and name are joined with a backslash. An entry whose joined
				// path equals the previously processed one, ignoring case, is skipped without
				// being counted, so only adjacent repeats are dropped. Example: C:\Data with a.raw
				// followed by C:\DATA\ with A.RAW gives one tested file.
				for (int cnt = 0; cnt < fileList.Count; cnt++)
				{
					fName.Append(((XcaliburFile)fileList[cnt]).FilePath);
					XcaliburFile xFile = new XcaliburFile();

					if(!fName.ToString().EndsWith(@"\"))
						fName.Append(@"\");

					string strCompare = fName.ToString() + ((XcaliburFile)fileList[cnt]).FileName;
					if (cnt > 0 && String.Compare(compareHoldPath, strCompare, true,System.Threading.Thread.CurrentThread.CurrentCulture) == 0)
					{
						// fName is reused across iterations, so it must be emptied on both the
						// skip path and the normal path.
						fName.Remove(0,fName.Length);
						continue;
					}

					filesTested++;
					compareHoldPath = fName.ToString() + ((XcaliburFile)fileList[cnt]).FileName;

					fileName = System.IO.Path.GetFileName(compareHoldPath);
					// GetFullPath returns the full path including the file name, and that is what
					// File.Exists, CalculateFileCRC and the Folder Name column receive.
					filePath = System.IO.Path.GetFullPath(compareHoldPath);

					fName.Remove(0,fName.Length);

					xFile.FileName = fileName;
					xFile.FilePath = filePath;

                    WindowsImpersonationContext wc = WindowsIdentity.Impersonate(System.IntPtr.Zero);
					// Only crcNumber is reset here; dbCrcNumber receives this path's value through
					// the GetFileCRC lookup. A missing file keeps crcNumber at zero, which
					// ReturnFileStatus reports as not on disc when the database value is nonzero.
					crcNumber = 0;
					if(File.Exists(filePath))  
					{
						remoteObject.CalculateFileCRC(filePath,ref crcNumber);
					}
					remoteObject.GetFileCRC(filePath,ref dbCrcNumber); 
					wc.Undo();
                               
					xFile.Status = Convert.ToInt32(CRCStatus.UnknownStatus, System.Threading.Thread.CurrentThread.CurrentCulture);
					xFile.Status = this.ReturnFileStatus();

					LoadFilesInList(xFile);
                    ShowProgress(xFile);
				}
				// An empty database result shows the placeholder row and zeroed counters.
				if(fileList.Count<=0)
				{
					LoadFilesInList(null);
					ShowProgress(null);
				}
			}
			// Runs in both modes and posts the cursor reset, sort and button re-enable to the UI
			// thread.
			ResetCursor();
		}
		/// <summary>
		/// Rebuilds the filter list box with one display string per filter, taken from
		/// ComposeFilterString; a null collection leaves the box empty.
		/// </summary>
		private void ShowFilterInListBox(ref DBFilterCollection filter)
		{
			string HoldString = String.Empty;
			this.lstDatabaseFilter.Items.Clear();

			if (filter != null)
			{
				
				for (int currentFilter = 0; currentFilter < filter.Count; currentFilter++)
				{
					//This will create a baseline string to add to the listbox
					this.lstDatabaseFilter.Items.Add(((DatabaseFilter)filter[currentFilter]).ComposeFilterString(ref HoldString));
				}
			}
		}

		/// <summary>
		/// Retrieves a listing of the files located within the directory managed by the
		/// File-Tracking-System
		/// </summary>
		/// <param name="filter">Collection containing any Filtering information desired</param>
		/// <param name="fileListing">Collection receiving the listing of files to be returned</param>
		private void GetFileListFromDatabase(ref DBFilterCollection filter,  ref DBXcaliburFileCArrayCollection fileListing)
		{
			CFRDBResources.DBFilterCollection lestrictFilter = new CFRDBResources.DBFilterCollection();
			CFRDBResources.DBFilterCollection lsrestrictFilter = new CFRDBResources.DBFilterCollection();
            CFRDBResources.SortCriteriaCollection lsortFilter = new CFRDBResources.SortCriteriaCollection();
			long FileNameID = 0;

			// user-defined filters
			DatabaseFilter dbLEFilter = new DatabaseFilter();
			DatabaseFilter dbSEFilter = new DatabaseFilter();

			if (filter != null)
			{
				if (filter.Count > 0)
				{
					// Filters on the Date_Time column go into the separate date restriction set
					// and all others into the general set; both are passed to the query with an
					// empty sort set.
					for (int currentFilter=0; currentFilter < filter.Count; currentFilter++)
					{
						dbSEFilter = ((DatabaseFilter)filter[currentFilter]);
						if (dbSEFilter.DBColumn == "Date_Time")
						{
							lsrestrictFilter.Add(dbSEFilter);;
						} 
						else 
						{
							dbLEFilter = ((DatabaseFilter)filter[currentFilter]);
							lestrictFilter.Add(dbLEFilter);
						}
					}
				}                    
				// start with the directory query
				object[] obj = { "", "", "", ""};
				// The list is seeded with one array of four empty strings. If element 0 of the
				// array at index 0 is still empty after the call, no files are added.
				BrimerelXcaliburList lstXcalibur = new BrimerelXcaliburList();
				lstXcalibur.Add(obj);
                Int64 SweepCount = 0;
                // When the database service is not running, the user is told and fileListing is
                // left unchanged, so the caller shows the no-files placeholder.
                if (CFRUtility.IsServiceRunning("DaltelixDatabaseService", true))
                    remoteObject.GetFileNamePathFromFileTrackingTable(FileNameID, lestrictFilter, lsortFilter, lsrestrictFilter, ref lstXcalibur, SweepCount);
                else
                {
                    MessageBox.Show(System.Convert.ToString("Service is not running", System.Globalization.CultureInfo.CurrentCulture), Convert.ToString("CRCValidation", System.Globalization.CultureInfo.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, (MessageBoxOptions)0);
                    return;
                }

				//Return the file list to the requesting procedure
				object[] objFileList =(object[]) lstXcalibur[0];

				if(objFileList[0].ToString().Length==0)
					return;

				// The result is a flat array that alternates file name and path: {a.raw, C:\Data,
				// b.raw, C:\Data} gives Length 2 and two entries. A trailing odd element is
				// dropped by the integer division.
				int Length = objFileList.Length/2;
				if (objFileList != null) 
				{
					for (int i = 0; i < Length; i++) 
					{
						XcaliburFile DBXcaliburFileArr = new XcaliburFile();
						DBXcaliburFileArr.FileName = objFileList[i*2].ToString();
						DBXcaliburFileArr.FilePath = objFileList[i*2+1].ToString();
						DBXcaliburFileArr.Status = 0;
						
						if (fileListing != null)
							fileListing.Add(DBXcaliburFileArr);
					}
				}
			}
		}

		/// <summary>
		/// Maps a CRCStatus value to the status text shown in both lists; values outside the five
		/// cases return an empty string.
		/// </summary>
		private string returnCRCStatus(int Status)
		{
			string strCRCStatus=String.Empty;
			if(isInstanceMethod)
			{
				switch (Status)
				{
					case (int)CRCStatus.UnknownStatus:
						Convert.ToInt32(CRCStatus.UnknownStatus, System.Threading.Thread.CurrentThread.CurrentCulture);
						strCRCStatus="Unknown";
						break;

					case (int)CRCStatus.NotInDatabase:
						Convert.ToInt32(CRCStatus.NotInDatabase, System.Threading.Thread.CurrentThread.CurrentCulture);
						strCRCStatus="File Not in Database";
						break;

					case (int)CRCStatus.NotOnDisc:
						Convert.ToInt32(CRCStatus.NotOnDisc, System.Threading.Thread.CurrentThread.CurrentCulture);
						strCRCStatus="File Not on Disc";
						break;

					case (int)CRCStatus.CRCMatch:
						Convert.ToInt32(CRCStatus.CRCMatch, System.Threading.Thread.CurrentThread.CurrentCulture);
						strCRCStatus="CRCs Match";
						break;

					case (int)CRCStatus.CRCDoesNotMatch:
						Convert.ToInt32(CRCStatus.CRCDoesNotMatch, System.Threading.Thread.CurrentThread.CurrentCulture);
						strCRCStatus="CRCs Do Not Match";
						break;
				}
			}
			return strCRCStatus;
		}
		/// <summary>
		/// Ends a scan on the UI thread. It restores the cursor, sorts both lists ascending and
		/// re-enables btnCheck, which also re-enables Print through btnCheck_EnabledChanged. From
		/// another thread it re-posts itself with BeginInvoke.
		/// </summary>
		private void ResetCursor()
        {
            if (this.lstView.InvokeRequired == false)
            {
                this.Cursor = Cursors.Default;
                this.lstView.Sorting = SortOrder.Ascending;
                this.lstPrint.Sorting = SortOrder.Ascending;
                this.lstView.Sort();
                this.lstPrint.Sort();
                this.btnCheck.Enabled = true;
            }
            else
            {
                ResetCursorDelegate resetCursorDel = new ResetCursorDelegate(ResetCursor);
                this.BeginInvoke(resetCursorDel);
            }
		}

		/// <summary>
		/// Switches the form to pattern mode. It sets the mode flag, checks the pattern radio
		/// button, enables the folder, mask, browse and subfolder controls and disables the
		/// database filter controls.
		/// </summary>
		private void OnChangeFileSpecificationFilter()
		{
            this.m_bIsFileFilter = (int)BooleanState.True;
			this.rbtnfileMatchingFilter.Checked = false;
			this.rbtnFilesMatchingPattern.Checked = true;
			this.lblFilePath.Enabled = true;
			this.lblfileName.Enabled = true;
			this.rbtnFilesMatchingPattern.Enabled = true;
			this.cmbCBSourceFolder.Enabled = true;
			this.cmbCBSourceType.Enabled = true;
			this.btnSourceBrowse.Enabled = true;
			this.cbxSubFolder.Enabled = true;
			this.lblDatabaseFilter.Enabled = false;
			this.lstDatabaseFilter.Enabled = false;
			this.btnEditFilters.Enabled = false;
			this.gbxfilesmatchingpattern.Enabled=true;
		}

		private bool IsValidDir(string dirName)
		{
			bool bReturn = false;

			if (this.isInstanceMethod)
			{
				bReturn = System.IO.Directory.Exists(dirName);
			}

			return bReturn;
		}

		/// <summary>
		/// Method used to update registry with last-used source/destination types
		/// </summary>
		private void SetLastSourceDestinationType()
		{
			if (this.cmbCBSourceType.SelectedIndex > -1)
			{
				int selIndex = this.cmbCBSourceType.SelectedIndex;

				if (selIndex != -1) 
				{
					RegistryKey regkeyCU = PlatformRegistry.GetCurrentUserRegistryKey(AuditingCurrentUserRegistryKey.BrimerelXCALIBURRegistryKeyPath, RegistryKeyPermissionCheck
                        .ReadWriteSubTree, RegistryRights.QueryValues | RegistryRights.SetValue);
					if (regkeyCU != null) 
					{
						// The same source type index is stored under both the source and
						// destination values.
						regkeyCU.SetValue(XCONVERT_REG_KEY_LAST_SRC_TYPE, selIndex);
						regkeyCU.SetValue(XCONVERT_REG_KEY_LAST_DEST_TYPE, selIndex);
						regkeyCU.Close();
					}
				}
			}
		}

		/// <summary>
		/// Sets path to the platform path followed by \Data and stores it in the DataFolders
		/// registry value. When the platform path is empty it returns false and leaves path
		/// unchanged.
		/// </summary>
		private bool GetXcaliburDataPath(ref string path)
		{
			string rootPath = String.Empty;
			RegistryKey regkeyLM = Registry.CurrentUser;
            if (isInstanceMethod) regkeyLM = PlatformRegistry.GetCurrentUserRegistryKey(AuditingCurrentUserRegistryKey.XcaliburRootPathRegistryKeyPath, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.QueryValues | RegistryRights.SetValue);
			if (regkeyLM != null)
			{
				string holdDataFolders="DataFolders";
				string dataFolders = CommonUtils.GetPlatformPath + @"\"+"Data";

				regkeyLM.SetValue(holdDataFolders,dataFolders);
			}
			if (regkeyLM != null && regkeyLM.GetValue("DataFolders") != null) 
			{
				rootPath = regkeyLM.GetValue("DataFolders").ToString();
			}
			string tmpPath = String.Empty;
			if (!GetXcaliburPath(ref tmpPath)) 
			{
				return false;
			}
			path = tmpPath + @"\Data";
			// update the registry with this path for future use....
			SetXcaliburDataPath(path);
			return true;
		}


		/// <summary>
		/// Writes path to DataFolders under the root-path key when that key opens; it returns true
		/// even when the key is null.
		/// </summary>
		private bool SetXcaliburDataPath(string path)
		{
			RegistryKey regkeyLM = Registry.CurrentUser;
            if (isInstanceMethod) regkeyLM = PlatformRegistry.GetCurrentUserRegistryKey(AuditingCurrentUserRegistryKey.XcaliburRootPathRegistryKeyPath, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.SetValue);

			if (regkeyLM != null) 
			{
				regkeyLM.SetValue("DataFolders", path);
			}
			return true;
		}
		/// <summary>
		/// Succeeds only when CommonUtils.GetPlatformPath is nonempty.
		/// </summary>
		private bool GetXcaliburPath(ref string path)
		{
			bool rV = false;
			if (!String.IsNullOrEmpty(CommonUtils.GetPlatformPath)) 
			{
				path = CommonUtils.GetPlatformPath;
				rV = true;
			}
			return rV;
		}

		/// <summary>
		/// Writes every history slot from SPath0 to SPath{m_nMaxHist-1}, blanking slots beyond the
		/// combo box items so that entries removed from the list are cleared from the registry. It
		/// then stores the selected item, or the typed text when nothing is selected, as SPathLast.
		/// Items beyond m_nMaxHist are not saved, and errors are rethrown.
		/// </summary>
		private bool SetSourcePathHistoryList()
		{
			bool rV = false;
			try
			{
				string holdData = String.Empty;
				string holdDataValue = String.Empty;
				RegistryKey regkeyCU = Registry.CurrentUser;
                regkeyCU = PlatformRegistry.GetCurrentUserRegistryKey(AuditingCurrentUserRegistryKey.BrimerelXCALIBURRegistryKeyPath, RegistryKeyPermissionCheck
                        .ReadWriteSubTree, RegistryRights.QueryValues | RegistryRights.SetValue);
				int idx = this.cmbCBSourceFolder.Items.Count;
				for (int i = 0; i < m_nMaxHist; i++) 
				{
					if (i < idx) 
					{
                        holdData = this.cmbCBSourceFolder.Items[i].ToString();
					} 
					else 
					{
						holdData = "";
					}	
					holdDataValue = "SPath" + Convert.ToString(i, System.Threading.Thread.CurrentThread.CurrentCulture);
					if (regkeyCU != null) 
					{
						regkeyCU.SetValue(holdDataValue, holdData);
					}
				}
				if (this.cmbCBSourceFolder.SelectedIndex == -1) 
				{
					holdData = this.cmbCBSourceFolder.Text;
				} 
				else 
				{
					holdData = this.cmbCBSourceFolder.SelectedItem.ToString();
				}

				if (regkeyCU != null) 
				{
					regkeyCU.SetValue(XCONVERT_REG_KEY_SPATH_LAST, holdData);
					regkeyCU.Close();
				}
				rV = true;
			}
			catch
			{
				throw;
			}
			return rV;
		}
		/// <summary>
		/// Seeds an empty folder history with the platform data folder, or with the process's
		/// current directory when there is no platform path, and selects it. It then selects the
		/// first source type and copies its text into m_sFileSpec. A history that is not empty is
		/// left as loaded.
		/// </summary>
		private bool InitializeSourceGroup()
		{
			string strPlatformPath = String.Empty;
			string path = String.Empty;
			
			try
			{
				if (this.cmbCBSourceFolder.Items.Count == 0) 
				{
					if (GetXcaliburDataPath(ref strPlatformPath))
						this.cmbCBSourceFolder.Items.Add(strPlatformPath);
					else
					{
						path = System.IO.Directory.GetCurrentDirectory();
						this.cmbCBSourceFolder.Items.Add(path);
					}
					this.cmbCBSourceFolder.SelectedIndex = 0;
				}
				PopulateSourceFormatComboBox();
				OnChangeComboBoxSourceType();
			}
			catch
			{
				throw;
			}
			return true;
		}
		/// <summary>
		/// btnCheck_Click re-reads the mask text before every scan, so this value matters only
		/// until the next check.
		/// </summary>
		private void OnChangeComboBoxSourceType()
		{
			this.m_sFileSpec = cmbCBSourceType.Text;
		}
		#region Event Handlers

		/// <summary>
		/// Opens the folder dialog at the current folder text. On OK, when the history already
		/// holds m_nMaxHist entries, the oldest (index 0) is removed first, even if the chosen
		/// folder is already listed. A new folder is appended and shown; a folder already in the
		/// list is reselected.
		/// </summary>
		private void btnSourceBrowse_Click(object sender, System.EventArgs e)
		{
			this.folderBrowserDialog1.SelectedPath = this.cmbCBSourceFolder.Text;
			this.folderBrowserDialog1.ShowNewFolderButton = false;
			this.folderBrowserDialog1.Description = "Select Source Folder";
			if (DialogResult.OK == this.folderBrowserDialog1.ShowDialog()) 
			{
				if (this.cmbCBSourceFolder.Items.Count >= m_nMaxHist)
				{
					this.cmbCBSourceFolder.Items.RemoveAt(0);
				}
				if (this.cmbCBSourceFolder.Items.Contains(this.folderBrowserDialog1.SelectedPath) == false) 
				{
					this.cmbCBSourceFolder.Items.Add(this.folderBrowserDialog1.SelectedPath);
					this.cmbCBSourceFolder.Text = this.folderBrowserDialog1.SelectedPath;
				}
				else
				{
					this.cmbCBSourceFolder.SelectedItem =this.folderBrowserDialog1.SelectedPath;
				}

			}
		}

		private void cmbCBSourceType_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.m_sFileSpec = cmbCBSourceType.Text;
		}

		/// <summary>
		/// Saves the folder history and source type, and logs events through the validation object
		/// only when the database service is running, then ends the process.
		/// </summary>
		private void btnExit_Click(object sender, System.EventArgs e)
		{
			SetSourcePathHistoryList();
			SetLastSourceDestinationType();
            if (CFRUtility.IsServiceRunning("DaltelixDatabaseService", true))
                objCRCValidation.LogEvents();
			Environment.Exit(0);
		}

		private void btnHelp_Click(object sender, System.EventArgs e)
		{
			string thePathHF = CommonUtils.GetPlatformHelpFilePath;
            if (File.Exists(thePathHF))
			{
                Help.ShowHelp(this, thePathHF, HelpNavigator.TopicId, "16634");
				return;
			}
			else
			{
				MessageBox.Show("No Help File Found", "CRCValidation");
				return;
			}
		}

		/// <summary>
		/// Sets the mode flag and the radio states only, leaving the enabled state of the other
		/// controls unchanged.
		/// </summary>
		private void rbtnFilesMatchingPattern_Click(object sender, System.EventArgs e)
		{
            this.m_bIsFileFilter = (int)BooleanState.True;
			this.rbtnFilesMatchingPattern.Checked = true;
			this.rbtnfileMatchingFilter.Checked = false;
		}

		/// <summary>
		/// Opens the filter dialog with the previous display strings and the current filters.
		/// Whatever the dialog result, it then replaces m_filterArr with the dialog's DBFilterList
		/// and refreshes both the list box and filters from FilterValues.
		/// </summary>
		private void btnEditFilters_Click(object sender, System.EventArgs e)
		{
			FilterEntries dlg = new FilterEntries() ;
			dlg.SetListOfFilterValues(filters);
			dlg.SetFilterArray(this.m_filterArr);
			dlg.ShowDialog();
			this.lstDatabaseFilter.Items.Clear();

			if(dlg.Filter==null)
			{
				m_filterArr=null;
			}
			m_filterArr=null;
			m_filterArr=dlg.DBFilterList;
			this.filters =  ArrayList.Adapter(dlg.FilterValues) ;
			this.lstDatabaseFilter.Items.AddRange(dlg.FilterValues.ToArray());
		}

		#endregion 

		/// <summary>
		/// Closes the form at once when the validation object reports the service down. Otherwise
		/// it adds About to the system menu, prepares the source controls, applies security to
		/// btnCheck, switches to pattern mode, records audit values in CFR mode and adds a
		/// dataset_name filter to m_filterArr. lstPrint is created last, so LoadFilesInList and
		/// ResetCursor depend on Load completing.
		/// </summary>
		private void frmCrcValidation_Load(object sender, System.EventArgs e)
		{
			rbtnFilesMatchingPattern.Checked=true;
			rbtnfileMatchingFilter.Checked=false;
			btnCheck.Enabled=true;

            this.isServiceUp = objCRCValidation.ServiceUp;

			if (isServiceUp==false)
			{
				MessageBox.Show(System.Convert.ToString("Service is not running", System.Globalization.CultureInfo.CurrentCulture), System.Convert.ToString("CRCValidation", System.Globalization.CultureInfo.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, (MessageBoxOptions)0);
				Close();
				return ;
			}

			try
			{
				// add menu items to standard Windows menu
				m_SystemMenu = SystemMenu.FromForm(this);

				// append a separator
				m_SystemMenu.AppendSeparator();

				// append the About... menu item
                m_SystemMenu.AppendMenu(m_AboutID, CRCValidation.Properties.Resources.AboutDialogText);
			}
			catch(Exception ex)
			{
                MessageBox.Show(ex.Message, Convert.ToString("CRCValidation", System.Globalization.CultureInfo.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, (MessageBoxOptions)0);
				CommonUtils.WriteToLogFile("Form Load", ex.StackTrace);
				throw;
			}

			this.InitializeSourceGroup();

			this.HandleConvertBNState();

			this.OnChangeFileSpecificationFilter();
            
            if (this.objCRCValidation.IsCFR)
            {
                this.m_arrOldValueForCFR.Add(this.objCRCValidation.ArrayStructureUI);
                this.SetArrayWithCurrentValues(ref m_arrOldValueForCFR);
            }

			// Selected Name is created empty when missing, so whenever the key opens the default
			// filter is added, possibly with an empty dataset name.
			RegistryKey regkeyLM = Registry.LocalMachine;
            regkeyLM = PlatformRegistry.GetLocalMachineRegistryKey(AuditingLocalMachineRegistryKey.BrimerelXCALIBURRegistryKeyPath, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.QueryValues | RegistryRights.SetValue);
			if (regkeyLM != null)
			{
                string holdData = "Selected Name";
                if (regkeyLM.GetValue(holdData) == null)
                {
                    regkeyLM.SetValue(holdData, "");
				}
                if (regkeyLM.GetValue(holdData) != null)
                {
                    this.m_sCurrentDSName = regkeyLM.GetValue(holdData).ToString();
                    this.rDefaultFilter = new CFRDBResources.DatabaseFilter(" AND ", Convert.ToString("dataset_name", System.Globalization.CultureInfo.CurrentCulture), this.m_sCurrentDSName);
                    this.m_filterArr.Add(rDefaultFilter);
                    ShowFilterInListBox(ref this.m_filterArr);
                }
			}
            

            // Added for File-Tracking System
            lstPrint = new PrintableListView();
            
            ControlFlatStyle.SetFlatStyleSystem(this);
		}
        #region WndProc
        [SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode=true) ]
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            if (m.Msg == 0x0112) // WM_SYSCOMMAND
			{
				// get forwarded message IDs
				IntPtr sParam = m.WParam;
				// The command identifier arrives in WParam; the base handler still runs afterwards
				// for every message, including the About command.
				int id = sParam.ToInt32();

				if (id == m_AboutID) 
				{
					// display About... dialog
					CommonUtils.ShowAboutDialog("CRC Validator");
				}
			}
			base.WndProc(ref m);
        }

        #endregion

		/// <summary>
		/// Prepares and starts one scan. It disables Check (and Print through EnabledChanged),
		/// records the folder text in the history, clears the counters and both lists, captures the
		/// starting folder and mask, then runs GetFileInfo on a thread-pool thread through the
		/// delegate's BeginInvoke. The columns are added after the scan starts because
		/// ListView.Clear also removes columns. Rows the worker posts with BeginInvoke only run
		/// after this handler returns.
		/// </summary>
		private void btnCheck_Click(object sender, System.EventArgs e)
		{
            this.btnCheck.Enabled = false;
            this.lstView.Items.Clear();
			countOfFiles=0;
			this.NoOfItemsTested=0;
            // Below the MAXHITLIST cap the typed folder is added if it is new. At or above the
            // cap, the oldest entry is removed after the add attempt, even when the text was
            // already listed.
            if (this.cmbCBSourceFolder.Items.Count < MAXHITLIST)
            {
                if (!this.cmbCBSourceFolder.Items.Contains(this.cmbCBSourceFolder.Text))
                    this.cmbCBSourceFolder.Items.Add(this.cmbCBSourceFolder.Text);
            }
            else
            {
                if (!this.cmbCBSourceFolder.Items.Contains(this.cmbCBSourceFolder.Text))
                    this.cmbCBSourceFolder.Items.Add(this.cmbCBSourceFolder.Text);
                this.cmbCBSourceFolder.Items.RemoveAt(0);
            }
            this.Cursor = Cursors.WaitCursor;
			this.txtFilesCRCsMatch.Text=Convert.ToString("0", System.Threading.Thread.CurrentThread.CurrentCulture);
			this.txtFilesCRCsDiffer.Text=Convert.ToString("0", System.Threading.Thread.CurrentThread.CurrentCulture);
			this.txtFileTested.Text=Convert.ToString("0", System.Threading.Thread.CurrentThread.CurrentCulture);
			this.txtFilesnotinDatabase.Text=Convert.ToString("0", System.Threading.Thread.CurrentThread.CurrentCulture);
			this.txtFilesnotinDisc.Text=Convert.ToString("0", System.Threading.Thread.CurrentThread.CurrentCulture);
			this.lstView.Clear();
			this.lstPrint.Clear();
			// An empty folder box makes the scan start at C:\.
			this.m_sStartingPath = this.cmbCBSourceFolder.Text.Length == 0 ? @"C:\" : this.cmbCBSourceFolder.Text;
            this.m_sFileSpec = this.cmbCBSourceType.Text;
			this.NoOfItemsTested=0;
            this.Cursor = Cursors.WaitCursor;
			try
			{
				GetFileInfoDelegate sedel = new GetFileInfoDelegate(GetFileInfo);
				// The completion callback calls EndInvoke to observe any exception from
				// GetFileInfo, logs it and resets the cursor so the form becomes usable again.
				sedel.BeginInvoke(delegate(IAsyncResult ar)
				{
					try
					{
						sedel.EndInvoke(ar);
					}
					catch (Exception scanEx)
					{
						CommonUtils.WriteToLogFile("GetFileInfo", scanEx.StackTrace);
						ResetCursor();
					}
				}, null);
                this.lstView.Columns.Add(Convert.ToString("File Name", System.Globalization.CultureInfo.CurrentCulture), 200, HorizontalAlignment.Left);
                this.lstView.Columns.Add(Convert.ToString("Status", System.Globalization.CultureInfo.CurrentCulture), 200, HorizontalAlignment.Left);
                this.lstView.Columns.Add(Convert.ToString("Folder Name", System.Globalization.CultureInfo.CurrentCulture), 250, HorizontalAlignment.Left);
                this.lstPrint.Columns.Add(Convert.ToString("Item#", System.Globalization.CultureInfo.CurrentCulture), 200, HorizontalAlignment.Left);
                this.lstPrint.Columns.Add(Convert.ToString("File Name", System.Globalization.CultureInfo.CurrentCulture), 200, HorizontalAlignment.Left);
                this.lstPrint.Columns.Add(Convert.ToString("CRC Status", System.Globalization.CultureInfo.CurrentCulture), 200, HorizontalAlignment.Left);
                this.lstPrint.Columns.Add(Convert.ToString("File Path", System.Globalization.CultureInfo.CurrentCulture), 250, HorizontalAlignment.Left);
                
			}
			catch(Exception ex)
			{
				this.Cursor=Cursors.Default;
                this.btnCheck.Enabled = true;
                CommonUtils.WriteToLogFile("btnCheck_Click", ex.StackTrace);
                MessageBox.Show(ex.Message, Convert.ToString("CRCValidation", System.Globalization.CultureInfo.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, (MessageBoxOptions)0);
				throw;
			}

			finally
            {
				// Runs as soon as the scan has started, not when it finishes; PreparePrint only
				// sets report header fields from the current settings.
				PreparePrint();
			}
		}

		/// <summary>
		/// Reads the check box state after the click has toggled it.
		/// </summary>
		private void cbxSubFolder_Click(object sender, System.EventArgs e)
		{
			m_bIncludeSubFolders = false;
			if (((CheckBox)sender).Checked)
			{
				m_bIncludeSubFolders = true;
			}
		}

		/// <summary>
		/// Switches to filter mode: the folder, mask, browse and subfolder controls are disabled
		/// and the filter list and edit button enabled; OnChangeFileSpecificationFilter reverses
		/// this.
		/// </summary>
		private void rbtnfileMatchingFilter_Click(object sender, System.EventArgs e)
		{
            this.m_bIsFileFilter = (int)BooleanState.False;
			this.rbtnfileMatchingFilter.Checked = true;
			this.rbtnFilesMatchingPattern.Checked = false;
			this.lblFilePath.Enabled = false;
			this.lblfileName.Enabled = false;
			this.cmbCBSourceFolder.Enabled = false;
			this.cmbCBSourceType.Enabled = false;
			this.btnSourceBrowse.Enabled = false;
			this.cbxSubFolder.Enabled = false;
			this.lblDatabaseFilter.Enabled = true;
			this.lstDatabaseFilter.Enabled = true;
			this.btnEditFilters.Enabled = true;
			this.groupBox1.Enabled = true;
		}
		private void rbtnFilesMatchingPattern_Click_1(object sender, System.EventArgs e)
		{
			this.rbtnFilesMatchingPattern.Checked = true;
			this.rbtnfileMatchingFilter.Checked = false;
			OnChangeFileSpecificationFilter();
		}

		/// <summary>
		/// Fills the lstPrint header with the scan criteria. In pattern mode a trailing backslash
		/// is removed before the path is rejoined, so C:\Data\ with *.raw gives "FileSpec:
		/// C:\Data\*.raw". In filter mode each filter's display string is listed, and "@" becomes
		/// "@ " in strings that contain both From and To.
		/// </summary>
		private void PreparePrint()
        {
			string newPath=String.Empty;
			if (this.m_sStartingPath.EndsWith(@"\"))
			{
				newPath=this.m_sStartingPath.Substring(0,this.m_sStartingPath.Length-1);
			}
            else
			{
				newPath=m_sStartingPath;
			}
			
			this.lstPrint.FiltersArray.Clear();
			if (rbtnFilesMatchingPattern.Checked)
			{
                this.lstPrint.Path = "FileSpec: " + newPath + @"\" + this.m_sFileSpec;
                if (this.cbxSubFolder.Checked)
					lstPrint.Subfolders="Include Subfolders: yes";
				else 
					lstPrint.Subfolders="Include Subfolders: No";
			}
			else if (rbtnfileMatchingFilter.Checked)
			{
				lstPrint.Path="Database Filter:";
				lstPrint.Subfolders=String.Empty;
				StringCollection strCol = new StringCollection();
				string HoldString = String.Empty;
				for (int i=0; i<m_filterArr.Count; i++)
				{
					strCol.Add(((DatabaseFilter)m_filterArr[i]).ComposeFilterString(ref HoldString));
				}
				string[] strTemp=new string[strCol.Count];
				for(int j=0;j<strCol.Count;j++)
				{
					if(strCol[j].Contains("From") && strCol[j].Contains("To"))
					{
						strCol[j]=strCol[j].Replace("@","@ ");
						strTemp[j]=strCol[j];
					}
					else
						strTemp[j]=strCol[j];
				}
				lstPrint.SetFiltersArray(strTemp);
			}
		}

		/// <summary>
		/// Sets the title, timestamp, product version and item count, sorts with a
		/// ListViewItemComparer built with 1, the index of lstPrint's File Name column, and prints.
		/// Any failure is shown in a message box and not rethrown.
		/// </summary>
		private void btnPrint_Click(object sender, System.EventArgs e)
		{
			try
			{
				lstPrint.Title=@"CRC Validation Report";
				lstPrint.DateTime=System.DateTime.Now.ToString("dddd, MMMM dd,yyyy HH:mm:ss",System.Threading.Thread.CurrentThread.CurrentCulture);
				lstPrint.Version= BrimerelFisher.Foundation.Auditing.CommonUtil.CommonUtils.GetProductVersion;
                lstPrint.NumberOfItemsTested = "Number of Items Tested: " + this.NoOfItemsTested.ToString(System.Threading.Thread.CurrentThread.CurrentCulture);
				lstPrint.FitToPage=true;
				lstPrint.ListViewItemSorter = new ListViewItemComparer(1);
				lstPrint.Sort();
				lstPrint.Print();
			}
			catch (Exception ex)
			{
                MessageBox.Show(ex.Message, Convert.ToString("CRC Validation", System.Globalization.CultureInfo.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, (MessageBoxOptions)0);
			}
		}

		/// <summary>
		/// Persists the folder history and the last source type whenever the form closes.
		/// </summary>
		private void FormCrcValidation_FormClosing(object sender, 
            System.Windows.Forms.FormClosingEventArgs e)
		{
			SetSourcePathHistoryList();
			SetLastSourceDestinationType();
		}

		/// <summary>
		/// Widens the drop-down so the longest history path fits, adding the scroll bar width when
		/// there are more items than MaxDropDownItems. Example: with 30 items and 8 visible, the
		/// bar width is added to each measured width. DropDownWidth only grows here and never
		/// shrinks.
		/// </summary>
		private void cmbCBSourceFolder_DropDown(object sender, System.EventArgs e)
		{
			ComboBox o = (ComboBox)sender;
			// If the number of the items exceeds the maximum number of items to be displayed 
			// in the dropdown list, a vertical scroll bar will be added to the list.
			// The width of the vertical scroll bar should be taken into account:

			//  The number of items exceeds the maximum number of items
			// to be displayed in the dropdown list?
			int vertScrollBarWidth =
				(o.Items.Count > o.MaxDropDownItems)
				? SystemInformation.VerticalScrollBarWidth : 0;

			int newWidth;

			using (Graphics g = o.CreateGraphics()) 
			{
				// For each list item...
				foreach (string s in o.Items) 
				{
					// Calculate the string's width
					newWidth = (int) g.MeasureString(s, o.Font).Width
						+ vertScrollBarWidth;

					// If the width is greater than the current DropDownWidth...
					if (o.DropDownWidth < newWidth) 
					{
						// Adjust the width
						o.DropDownWidth = newWidth;
					}
				}
			}
		}

		/// <summary>
		/// Keeps Print enabled exactly when Check is, so printing is unavailable while a scan runs.
		/// </summary>
		private void btnCheck_EnabledChanged(object sender, System.EventArgs e)
		{
			btnPrint.Enabled = btnCheck.Enabled;
		}
	}
}
