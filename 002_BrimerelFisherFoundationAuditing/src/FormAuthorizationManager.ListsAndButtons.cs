/*
 * Event handlers for the authorization manager form: editing the workbook folder list, selecting
 * secure groups, ordering the signature list, and the OK, Cancel, Export, Import, Help and history
 * buttons. Selecting a secure group drives most of the state. It rebuilds the permission tree,
 * then syncs the folder groups, context menu, signature list and current-user check box from the
 * selected tree node. Edits live in shared in-memory collections keyed by the current application
 * or by a group and menu ID, and most changes add an audit or history record through
 * m_dataBaseEventsLog. OK writes the settings file and commits events on a worker thread, and the
 * isCancelled flag then tells the closing handler that the stop event is already recorded.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using System.Diagnostics;
using System.ComponentModel;
using System.Drawing;
using BrimerelFisher.Win32;
using System.Security;
using System.Security.Permissions;

using BrimerelFisher.Foundation.Auditing.CommonUtil;
using BrimerelFisher.Foundation.Auditing.CFRDBResources;
using BrimerelFisher.Foundation.Auditing.CFRUtil;

namespace BrimerelFisher.Foundation.Auditing.XcalUserManager
{
    public partial class FormAuthorizationManager : Form
    {
        #region Event Sink

        #region File Menu
        #endregion

        #region Browse Through the Folders
        /// <summary>
        /// Lets the user pick a folder and adds it once to both the list box and the current
        /// application's path list, then records a history entry. The dialog opens on the last path
        /// in the list, or on the platform path when the list is empty.
        /// </summary>
        private void btnAddFolder_Click(object sender, EventArgs e)
        {
            string selectedFolder;
            FolderBrowserDialog folderDialog = new FolderBrowserDialog();
            if (m_lbWorkBookPaths.Items.Count > 0)
            {
                // With three paths listed the count is 3, so the dialog starts at Items[2], the
                // most recently added path.
                int nLastIndex = m_lbWorkBookPaths.Items.Count;
                folderDialog.SelectedPath = Convert.ToString(m_lbWorkBookPaths.Items[nLastIndex - 1], currentCulture);
            }
            else
            {
                folderDialog.SelectedPath = CommonUtils.GetPlatformPath;
            }

            folderDialog.Description = Properties.Resources.WorkBookDecription;
            folderDialog.ShowNewFolderButton = false;
            if (folderDialog.ShowDialog() == DialogResult.OK)
            {
                selectedFolder = folderDialog.SelectedPath;
            }
            else
            {
                // Cancelling the dialog leaves the list and the collections untouched.
                return;
            }
            try
            {
                // Contains keeps the list free of duplicates; choosing a folder that is already
                // listed does nothing and writes no history record.
                if (!m_lbWorkBookPaths.Items.Contains(selectedFolder))
                {
                    m_lbWorkBookPaths.Items.Add(selectedFolder);
                    // The first path for an application creates its list in
                    // WorkBookPathCollection, and later paths append to it.
                    if (!WorkBookPathCollection.ContainsKey(m_csCurrentApp))
                    {
                        WorkBookPathCollection.Add(m_csCurrentApp, new List<string>());
                    }
                    List<string> workBookPaths = WorkBookPathCollection[m_csCurrentApp];
                    workBookPaths.Add(selectedFolder);
                    WorkBookPathCollection[m_csCurrentApp] = workBookPaths;


                    // The history record names the selected secure group. In domain mode the name
                    // gets the private\ prefix, so a group Admins is logged as private\Admins.
                    string groupName = lstSecureGroups.SelectedItem.ToString();
                    if (rdDomain.Checked == true)
                        groupName = @"private\" + lstSecureGroups.SelectedItem;

                    // CurrentApp is set before the record is appended so the entry is tied to the
                    // application whose paths changed.
                    m_dataBaseEventsLog.CurrentApp = m_csCurrentApp;
                    m_dataBaseEventsLog.AppendHistoryRecordLight(selectedFolder, "Added Workbook path", "Non-Secure", "Secure", groupName);
                }
            }
            catch (Exception ex)
            {
                // A failure shows a message and logs only the stack trace; anything already added
                // before the failure stays in place.
                DataBaseEventLog.ShowMessage(Properties.Resources.SecureFolderError, Properties.Resources.AddSecureFolder);
                CommonUtils.WriteToLogFile(Properties.Resources.AddSecureFolder, ex.StackTrace);
            }
        }
        #endregion Browse Through the Folders
        #region Cancel
        /// <summary>
        /// The delete button is usable only while a path is selected.
        /// </summary>
        private void m_lbWorkBookPaths_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_lbWorkBookPaths.SelectedIndex > -1)
                btnDeleteWorkBook.Enabled = true;
            else
                btnDeleteWorkBook.Enabled = false;
        }

        /// <summary>
        /// Removes the selected path from the list box and from the current application's path
        /// list. With no selection, an empty list or no current application, it only disables the
        /// button.
        /// </summary>
        private void btnDeleteWorkBook_Click(object sender, EventArgs e)
        {
            if (m_lbWorkBookPaths.Items.Count > 0 && m_lbWorkBookPaths.SelectedIndex > -1
                && (!String.IsNullOrEmpty(m_csCurrentApp)))
            {
                btnDeleteWorkBook.Enabled = true;
                // The path text is captured first and then used as the key for both removals.
                string selectedWorkBookPath = m_lbWorkBookPaths.SelectedItem.ToString();
                m_lbWorkBookPaths.Items.Remove(selectedWorkBookPath);
                List<string> workBookPaths = WorkBookPathCollection[m_csCurrentApp];
                workBookPaths.Remove(selectedWorkBookPath);
                WorkBookPathCollection[m_csCurrentApp] = workBookPaths;
            }
            else
            {
                btnDeleteWorkBook.Enabled = false;
            }
        }
        #endregion
        #region Radio button group


        #endregion
        #region SecureGroup

        /// <summary>
        /// Double-clicking a domain user acts like the Add button.
        /// </summary>
        private void lstDomainUsers_DoubleClick(object sender, EventArgs e)
        {
            btnAddSecureGroup_Click(sender, e);
        }
        /// <summary>
        /// Resets the tree, context menu and buttons when a click leaves no secure group selected,
        /// for example after the last group was removed.
        /// </summary>
        private void lstSecureGroups_Click(object sender, EventArgs e)
        {
            // Fix CSDR AUr-95165 2.0 : [Authorization Manager]After removing the Last Secure Group, right-clicking on a listbox item does not show Context menu     
            if (lstSecureGroups.Items.Count == 0 || lstSecureGroups.SelectedIndex == -1)
            {
                IDC_TREE.Nodes.Clear();
                IDC_TREE.Visible = false;
                lstSecureGroups.ContextMenuStrip = null;
                btnRemoveSecureGroup.Enabled = false;
                btnExpand.Enabled = false;

                // Add is disabled only when no domain user is selected either.
                if (lstDomainUsers.SelectedIndex == -1)
                {
                    btnAddSecureGroup.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Double-clicking a secure group acts like the Remove button.
        /// </summary>
        private void lstSecureGroups_DoubleClick(object sender, EventArgs e)
        {
            btnRemoveSecureGroup_Click(sender, e);
        }
        /// <summary>
        /// Sets up the context menu on mouse down, before it opens, based on whether a group is
        /// selected and which radio button is checked.
        /// </summary>
        private void lstSecureGroups_MouseDown(object sender, MouseEventArgs e)
        {
            int inxs = lstSecureGroups.SelectedIndex;
            //if last sec. gp is removed - no item selected disable  the tree
            if (lstSecureGroups.Items.Count == 0 || inxs == -1)
            {
                IDC_TREE.Nodes.Clear();
                IDC_TREE.Visible = false;

                // In domain mode with no selection there is no context menu; in private mode only
                // the fourth menu item is shown.
                if (rdDomain.Checked == true)
                {
                    lstSecureGroups.ContextMenuStrip = null;
                }

                else
                {
                    cntxtMenu.Items[0].Visible = false;
                    cntxtMenu.Items[1].Visible = false;
                    cntxtMenu.Items[2].Visible = false;
                    cntxtMenu.Items[3].Visible = true;
                    lstSecureGroups.ContextMenuStrip = cntxtMenu;
                }
                btnRemoveSecureGroup.Enabled = false;
                btnExpand.Enabled = false;
                //PS-1934 After removing all secure groups, "Add" -> Not avaialble
                if (lstDomainUsers.SelectedIndex == -1)
                {
                    btnAddSecureGroup.Enabled = false;
                }
            }
            else if (rdPrivate.Checked == true)
            {
                cntxtMenu.Items[0].Visible = true;
                cntxtMenu.Items[1].Visible = true;
                cntxtMenu.Items[2].Visible = true;
                cntxtMenu.Items[3].Visible = true;
                lstSecureGroups.ContextMenuStrip = cntxtMenu;
            }
        }
        /// <summary>
        /// Main selection handler. When a group is first selected it shows the tree and enables
        /// buttons; when nothing is selected it clears the folder state. It then reloads the tree
        /// for the group and syncs the dependent controls from the selected node. Any exception
        /// shows a reload message and logs the stack trace.
        /// </summary>
        private void lstSecureGroups_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Runs only while the tree is hidden, that is, on the first selection after no
                // group was selected; switching between groups skips this block.
                if (lstSecureGroups.Items.Count > 0 && IDC_TREE.Visible == false && lstSecureGroups.SelectedIndex != -1)
                {
                    IDC_TREE.Visible = true;
                    btnRemoveSecureGroup.Enabled = true;
                    btnExpand.Enabled = true;
                    // Clearing the domain user selection keeps only one of the two lists selected
                    // at a time.
                    lstDomainUsers.SelectedItem = null;
                    FillTreeView();

                    // Private mode shows the fourth context menu item and enables Delete; domain
                    // mode hides that item.
                    if (rdPrivate.Checked == true)
                    {
                        if (lstSecureGroups.SelectedIndex > -1)
                        {
                            cntxtMenu.Items[3].Visible = true;
                            lstSecureGroups.ContextMenuStrip = cntxtMenu;
                        }
                        btnDelete.Enabled = true;
                    }
                    else if (rdDomain.Checked == true)
                    {
                        if (lstSecureGroups.SelectedIndex > -1)
                        {
                            cntxtMenu.Items[3].Visible = false;
                            lstSecureGroups.ContextMenuStrip = cntxtMenu;
                        }
                    }
                }
                else if (lstSecureGroups.SelectedIndex == -1)
                {
                    lstSecureGroups.ContextMenuStrip = null;
                    btnRemoveSecureGroup.Enabled = false;
                    btnExpand.Enabled = false;
                    btnAddSecureGroup.Enabled = false;
                    m_lbWorkBookPaths.Items.Clear();
                    grpSecureFolders.Enabled = false;
                    grpSecureTemplateFolder.Enabled = false;
                }

                // Runs for every valid selection, including a switch between groups.
                // EnableSecureFolder runs before ReLoadTree, so the folder groups follow
                // m_currentNode as it stood before the tree is rebuilt for the new group.
                if (lstSecureGroups.Items.Count > 0 && lstSecureGroups.SelectedIndex > -1 && IDC_TREE != null)
                {
                    IDC_TREE.Focus();
                    EnableSecureFolder();

                    ReLoadTree(lstSecureGroups.SelectedItem.ToString(), rdDomain.Checked);
                }




                if (IDC_TREE.SelectedNode != null)
                {
                    // A selected node with image index 5 disables the disallowed group box; other
                    // indexes leave it as it was.
                    if (IDC_TREE.SelectedNode.ImageIndex == 5)
                    {
                        grpBoxDisallowed.Enabled = false;
                    }
                }
                if (IDC_TREE.SelectedNode != null)
                {
                    // ChangeTreeNodeIndex, MoveGroups and RecallSignatureList then refresh the
                    // dependent controls from the selected node, in this order.
                    this.ChangeTreeNodeIndex(IDC_TREE.SelectedNode.ImageIndex);
                    MoveGroups();
                    RecallSignatureList(IDC_TREE.SelectedNode);
                }

                if (lstSecureGroups.SelectedIndex > -1 && lstSecureGroups.SelectedItem != null
                    && IDC_TREE.SelectedNode != null)
                {
                    // Builds the group:menu key used by m_currentUserSign. With no Tag the menu ID
                    // is empty, so group Admins gives "Admins:".
                    string menuID = string.Empty;
                    if (IDC_TREE.SelectedNode.Tag != null)
                    {
                        menuID = "" + ((INIPermission)IDC_TREE.SelectedNode.Tag).MenuId;
                    }
                    string selectedValue = lstSecureGroups.SelectedItem + ":" + menuID;
                    // Setting Checked raises CheckedChanged when the value changes. The Contains
                    // checks in that handler mean this sync adds or removes no key and logs no
                    // audit entry.
                    if (m_currentUserSign.Contains(selectedValue))
                    {
                        chkCurrentUser.Checked = true;
                    }
                    else
                    {
                        chkCurrentUser.Checked = false;
                    }
                    // PersistValuesForComments gets the node's parent, its image index and the
                    // same group:menu key.
                    PersistValuesForComments(IDC_TREE.SelectedNode.Parent, IDC_TREE.SelectedNode.ImageIndex, selectedValue);
                }
            }
            catch (Exception ex)
            {
                DataBaseEventLog.ShowMessage(Properties.Resources.ReloadTreeException, "SecureGroup Item SelectionChange");
                CommonUtils.WriteToLogFile("SecureGroup Item SelectionChange", ex.StackTrace);
            }
        }
        /// <summary>
        /// Sets up the expand button and, for nodes under the LCQuan root, the secure folder
        /// groups. With no current node it starts at the first tree node and resets the expand
        /// button to its expand text with Tag 0.
        /// </summary>
        private void EnableSecureFolder()
        {
            if (m_currentNode == null)
            {
                m_currentNode = IDC_TREE.Nodes[0];
                btnExpand.Enabled = true;
                btnExpand.Text = Properties.Resources.ExpandTree;
                btnExpand.Tag = 0;
            }
            else
            {
                // Climbs at most two levels. A node with a grandparent resolves to that
                // grandparent, so a grandchild of LCQuan resolves to LCQuan.
                TreeNode rootNode = (TreeNode)m_currentNode;
                if (m_currentNode.Parent != null)
                {
                    rootNode = m_currentNode.Parent;
                }
                // Feather restricted - depth to 2
                if (m_currentNode.Parent != null && m_currentNode.Parent.Parent != null)
                {
                    rootNode = m_currentNode.Parent.Parent;
                }
                // The comparison ignores case, so lcquan also matches; other roots leave the
                // folder groups as they were.
                if (String.Compare(rootNode.Text, "LCQuan", true) == 0)
                {
                    grpSecureFolders.Enabled = true;
                    grpSecureTemplateFolder.Enabled = true;
                    AddWorkBookItemsToSecureFolder(rootNode);
                }
            }
            // Runs on both branches.
            EnableExpandTreeButton();
        }

        #endregion

        #region Form BUTTON CLICK EVENTS, CLOSE, CANCEL, SAVE, HELP, EXPORT, etc.
        /// <summary>
        /// Button Click on OK this method will be triggered
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                // OK saves only when the predefined comments check passes; otherwise it shows a
                // message and the form stays open.
                if (CheckPredefinedComments() == true)
                {
                    // The fixed default index path is replaced by one under the ini files path
                    // whenever the platform installation path is set.
                    string indexFilename = @"c:\xcalibur\system\security\xcal.outi";

                    //ps-6617 changes to get xcalibur related outi files path from "CommonUtils" class
                    string platform_Path = Constants.PlatformInstallationPath;
                    if (!String.IsNullOrEmpty(platform_Path))
                    {
                        indexFilename = CommonUtils.GetXcaliburIniFilesPath + @"\" + "xcal.outi";
                    }
                    // Data Base Service Running or Not
                    bool isServiceRunning = CFRUtility.IsServiceRunning("DaltelixDatabaseService", true);

                    // The status bar is shown before the save so it is visible while the work
                    // runs.
                    ShowStatusMessage();
                    // Settings are written only when the database service is running and at least
                    // one secure group exists. Otherwise the index file is deleted, and
                    // File.Delete does not throw if the file is already absent.
                    if (isServiceRunning && lstSecureGroups.Items.Count > 0)
                    {//this saves settings to xcal.outi
                        SaveSecuritySettings(indexFilename);
                    }
                    else
                    {
                        File.Delete(indexFilename);
                    }

                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                    // CommitAllEvents runs on a separate thread, but Join blocks the UI thread
                    // until it ends, so the form closes only after the events are committed.
                    ThreadStart threadStart = new ThreadStart(CommitAllEvents);
                    Thread pingThread = new Thread(threadStart);
                    pingThread.Start();
                    // isCancelled is set before closing so FormClosing does not discard the
                    // records and log the stop event a second time.
                    isCancelled = true;//saved- if release the thread	
                    pingThread.Join();
                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                    this.Close();
                }
                else
                {
                    DataBaseEventLog.ShowMessage(Properties.Resources.PredefinedCommentsMessage, Properties.Resources.Save);
                }
            }
            catch (Exception ex)
            {
                DataBaseEventLog.ShowMessage(ex.Message, Properties.Resources.Save);
                CommonUtils.WriteToLogFile(Properties.Resources.Save, ex.StackTrace);
            }
        }
        /// <summary>
        /// this method checks if predefined comments are available to proceed with
        /// </summary>
        /// <returns>bool</returns>
        private bool CheckPredefinedComments()
        {
            // Fails only when comment entry is required but no predefined comments exist, and
            // always passes when there are no secure groups. For example, comments required with
            // zero predefined comments and two groups gives false; the same with zero groups gives
            // true.
            bool canProceed = true;
            if (chkComments.Checked == true && m_predefinedComments.Count == 0)
            {
                canProceed = false;
            }
            if (lstSecureGroups.Items.Count == 0)
            {
                canProceed = true;
            }
            return canProceed;
        }
        //to display status message
        private void ShowStatusMessage()
        {
            // Builds two auto-sized panels, a save label and the current time, and makes the
            // status bar visible. Each call appends two more panels without clearing earlier ones.
            System.Windows.Forms.StatusBarPanel statPanel = new System.Windows.Forms.StatusBarPanel();
            System.Windows.Forms.StatusBarPanel statPanel1 = new System.Windows.Forms.StatusBarPanel();
            statPanel.Text = Properties.Resources.SaveSettings;
            statPanel.Width = 60;
            statPanel.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
            statPanel1.Text = DateTime.Now.ToString();
            statPanel1.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
            statPanel1.Width = 50;
            statusSave.Visible = true;
            statusSave.Font = new Font("Trebuchet MS", 9, FontStyle.Bold);
            statusSave.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] { statPanel, statPanel1 });
        } // End of ShowStatusMessage method
        /// <summary>
        /// Button Click on Export this method will be triggered
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnExport_Click(object sender, System.EventArgs e)
        {
            // Export needs at least one secure group and must pass the same predefined comments
            // check as OK.
            if (lstSecureGroups.Items.Count > 0)
            {
                // when predefined comments are empty show warning message
                if (CheckPredefinedComments() == false)
                {
                    DataBaseEventLog.ShowMessage(Properties.Resources.PredefinedCommentsMessage, Properties.Resources.Save);
                    return;
                }
                SaveFileDialog saveDialog = new SaveFileDialog();
                string platform_Path = Constants.PlatformInstallationPath;
                saveDialog.InitialDirectory = platform_Path;
                saveDialog.FileName = "permissions.eperm";
                if (saveDialog.ShowDialog() == DialogResult.OK)
                {
                    string filename = saveDialog.FileName;
                    // A name not ending in eperm gets the extension, so perms becomes perms.eperm.
                    if (!filename.EndsWith("eperm"))
                    {
                        filename += ".eperm";
                    }

                    try
                    {
                        // SaveSecuritySettings is the same writer OK uses for the index file, here
                        // aimed at the chosen file.
                        SaveSecuritySettings(filename);
                    }
                    catch (Exception ex)
                    {
                        DataBaseEventLog.ShowMessage(Properties.Resources.ExportError, Properties.Resources.Export);
                        CommonUtils.WriteToLogFile(Properties.Resources.Export, ex.StackTrace);
                    }
                    // Audit events for export and import are added only when m_bCFR21_PART_11 is
                    // set.
                    if (m_bCFR21_PART_11 == true)
                    {
                        m_dataBaseEventsLog.AddAuditEvent("Export permissions file", filename, string.Empty);
                    }
                }
            }
            else
            {
                DataBaseEventLog.ShowMessage(Properties.Resources.ExportMessage, Properties.Resources.Export);
            }
        }//End of Export button click

        /// <summary>
        /// Button Click on Import this method will be triggered
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnImport_Click(object sender, System.EventArgs e)
        {
            // Imports by copying the chosen file over the new security file, clearing all
            // in-memory state and reading the copy back in.
            OpenFileDialog openDialog = new OpenFileDialog();
            openDialog.ShowReadOnly = true;
            string platform_Path = Constants.PlatformInstallationPath;
            openDialog.InitialDirectory = platform_Path;
            openDialog.Filter = "Exported Permissions |*.eperm";
            if (openDialog.ShowDialog() == DialogResult.OK)
            {
                string filename = openDialog.FileName;
                // The bare default file name is used unless the ini files path is set, in which
                // case the file goes under that folder.
                string strDefaultPath = Constants.NewSecurityFile;
                string platformPath = CommonUtils.GetXcaliburIniFilesPath;
                if (!String.IsNullOrEmpty(platformPath))
                {
                    strDefaultPath = platformPath + @"\" + Constants.NewSecurityFile;
                }
                try
                {
                    // Copy runs first, so if it fails nothing has been cleared and the current
                    // settings stay loaded. The clears must come before ReadOutiFile so the reload
                    // starts from empty collections and lists.
                    File.Copy(filename, strDefaultPath, true);
                    secureGroupCollection.Clear();
                    pvtGroupMemberCollection.Clear();
                    privateSecureGroups.Clear();
                    privateNonSecureGroups.Clear();
                    lstDomainUsers.Items.Clear(); 
                    lstSecureGroups.Items.Clear();
                    signatureCollection.Clear();
                    ClearCollections(); 

                    ReadOutiFile(strDefaultPath);
                }
                catch (Exception ex)
                {
                    DataBaseEventLog.ShowMessage(ex.Message, Properties.Resources.Import);
                    CommonUtils.WriteToLogFile(Properties.Resources.Import, ex.StackTrace);
                }
                if (m_bCFR21_PART_11 == true)
                {
                    m_dataBaseEventsLog.AddAuditEvent("Import permissions file", filename, string.Empty);
                }
            }
        }//End of Import button click
        /// <summary>
        /// Method to clear all the collections
        /// </summary>
        private void ClearCollections()
        {
            // Empties the comment, current-user and grayed lists along with their matching removal
            // lists; import calls it before reloading.
            m_lstComments.Clear();
            m_lstRemoveComments.Clear();
            m_currentUserSign.Clear();
            m_lstRemoveCurrentUser.Clear();
            m_lstGrayed.Clear();
            m_lstRemoveGrayed.Clear();
        }
        /// <summary>
        /// Commit all the events, if Data Base Service Running
        /// </summary>
        private void CommitAllEvents()
        {
            // Runs on the worker thread started by OK. Only when the event log is configured and
            // m_bCFR21_PART_11 is set does it record the save and the stop, then commit them
            // against the index file name and ini path.
            if (m_dataBaseEventsLog.IsConfigured() == true && m_bCFR21_PART_11 == true)
            {
                m_dataBaseEventsLog.AddAuditEvent("Settings saved", string.Empty, string.Empty);
                m_dataBaseEventsLog.AddAuditEvent("Application stopped", string.Empty, string.Empty);
                m_dataBaseEventsLog.Commit("xcal.outi", CommonUtils.GetXcaliburIniFilesPath);
            }
        }
        /// <summary>
        ///  Button Click on HELP this method will be triggered
        /// </summary>
        private void btnHelp_Click(object sender, EventArgs e)
        {
            // Opens the help file at a fixed topic ID, or shows a message when the file does not
            // exist.
            string filename = CommonUtils.GetPlatformHelpFilePath;
            if (File.Exists(filename))
            {
                Help.ShowHelp(this, filename, HelpNavigator.TopicId, "102");
            }
            else
            {
                MessageBox.Show("No Help File Found", "Authorization Manager");
            }
        }
        /// <summary>
        /// Button Click on History log this method will be triggered
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnHistorylog_Click(object sender, EventArgs e)
        {
            if (File.Exists(Constants.AuditViewerPath))
            {
                // The argument string is "/App " "Authorization Manager", with each part wrapped
                // in double quotes.
                Process.Start(Constants.AuditViewerPath, "" + '"' + "/App " + '"' + " " + '"' + "Authorization Manager" + '"');
            }
            else
            {
                DataBaseEventLog.ShowMessage(Constants.AuditViewerPath + ".." + "Not Found",
                    "Authorization Manager");
            }

        }//End of History log button click


        /// <summary>
        /// Button Click on CANCEL this method will be triggered
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            //If Advanced Security for Audit & Review installed    
            //then no need to show table as service will show required event.     
            bool isServiceRunning = CFRUtility.IsServiceRunning("DaltelixDatabaseService", true);

            // With the service running and the log configured, pending records are discarded and
            // only the stop event is committed.
            if (isServiceRunning == true && m_dataBaseEventsLog.IsConfigured() == true)
            {
                ShowStatusMessage();
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                m_dataBaseEventsLog.DiscardAllRecords();
                m_dataBaseEventsLog.AddAuditEvent(Convert.ToString("Application stopped",
                    System.Threading.Thread.CurrentThread.CurrentCulture), "", "");
                m_dataBaseEventsLog.Commit(string.Empty, string.Empty);
                // isCancelled stops FormClosing from committing the stop event again.
                isCancelled = true;
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                Close();
            }
            else
            {
                Close();
            }
        }//End of Cancel button click
        /// <summary>
        /// Covers closes that did not go through OK or Cancel, such as the title bar button. When
        /// isCancelled is still false and the service is running, pending records are discarded and
        /// the stop event is committed.
        /// </summary>
        private void FormAuthorizationManager_FormClosing(object sender, FormClosingEventArgs e)
        {
            bool isServiceRunning = CFRUtility.IsServiceRunning("DaltelixDatabaseService", true);

            if (isServiceRunning == true && m_dataBaseEventsLog.IsConfigured() == true && isCancelled == false)
            {

                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                m_dataBaseEventsLog.DiscardAllRecords();
                m_dataBaseEventsLog.AddAuditEvent("Application stopped", "", "");
                m_dataBaseEventsLog.Commit(string.Empty, string.Empty);
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                return;
            }
        }
        #endregion

        #region Template Related Code

        /// <summary>
        /// The browser opens on the current template folder text and updates it only on OK;
        /// SecureTemplateFolderGetCtrl runs whether or not the dialog was confirmed.
        /// </summary>
        private void btnBrowseSecureTemplateFolder_Click(object sender, System.EventArgs e)
        {
            folderBrowserDialog.Description = Properties.Resources.LabelSelectSecureTemplate;
            folderBrowserDialog.ShowNewFolderButton = false;
            folderBrowserDialog.SelectedPath = editSecureTemplateFolder.Text;
            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                editSecureTemplateFolder.Text = folderBrowserDialog.SelectedPath;
            }
            SecureTemplateFolderGetCtrl(GetSelectedAppName());
        }//End of btnBrowseSecureTemplateFolder_Click

        #endregion

        #region Signatures tab
        /// <summary>
        /// Added for implementing signature tab
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkCurrentUser_CheckedChanged(object sender, EventArgs e)
        {
            // Without a selected secure group there is no key to update.
            if (lstSecureGroups.SelectedIndex == -1)
            {
                return;
            }
            try
            {
                // The key is group:menuId with a colon, the same form the selection handler looks
                // up, for example Admins:12.
                string strSelected = lstSecureGroups.SelectedItem + ":" + ((INIPermission)IDC_TREE.SelectedNode.Tag).MenuId;
                if (chkCurrentUser.Checked)
                {
                    // m_nUserMustSign is set to 1 or 0 to match the box before the tree option
                    // bits are updated.
                    m_nUserMustSign = 1;
                    if (m_currentUserSign.Contains(strSelected) == false)
                    {
                        // Earlier group and menu pairs keep their current-user rule, as those
                        // read from the settings file do.
                        m_currentUserSign.Add(strSelected);
                        // The audit entry records the change from NO to Yes for the selected
                        // group.
                        m_dataBaseEventsLog.AddAuditEntry("Current User Must Sign", "", "NO", "Yes", lstSecureGroups.SelectedItem.ToString());
                    }

                }
                else
                {
                    m_nUserMustSign = 0;
                    if (m_currentUserSign.Contains(strSelected))
                    {
                        m_currentUserSign.Remove(strSelected);
                        m_dataBaseEventsLog.AddAuditEntry("Current User Must Sign", "", "Yes", "NO", lstSecureGroups.SelectedItem.ToString());
                        // Removed keys are also kept in m_lstRemoveCurrentUser as well as being
                        // dropped from m_currentUserSign.
                        m_lstRemoveCurrentUser.Add(strSelected);
                    }
                }
                // Runs whether or not the key set changed.
                UpdateTreeOptionBits(IDC_TREE.SelectedNode);
            }
            catch (Exception ex)
            {
                DataBaseEventLog.ShowMessage(ex.Message, Properties.Resources.CurrentUserCheck);
                CommonUtils.WriteToLogFile(Properties.Resources.CurrentUserCheck, ex.StackTrace);
            }
        }

        /// <summary>
        /// Moves the selected group from the available list into the signature list, without adding
        /// it twice. It then persists the list for the selected node and records an audit entry.
        /// </summary>
        private void btnAddSignature_Click(object sender, EventArgs e)
        {
            try
            {
                if (lbAvailableSignGroups.SelectedIndex > -1)
                {
                    string groupName = lbAvailableSignGroups.SelectedItem.ToString();
                    if (!lbAvailGroups4Sig.Items.Contains(groupName))
                        lbAvailGroups4Sig.Items.Add(groupName);
                    lbAvailableSignGroups.Items.Remove(groupName);
                    // Selecting the last item raises the signature list selection handler, which
                    // sets the Remove and move buttons.
                    lbAvailGroups4Sig.SelectedIndex = lbAvailGroups4Sig.Items.Count - 1;
                    PersistSignatures(IDC_TREE.SelectedNode, rdDomain.Checked);
                    chkCurrentUser.Enabled = true;
                    m_dataBaseEventsLog.CurrentApp = m_csCurrentApp;
                    m_dataBaseEventsLog.AddAuditEntry("Signature List membership for ","Added group","",groupName,groupName);
                }
            }
            catch (Exception ex)
            {
                DataBaseEventLog.ShowMessage(ex.Message, Properties.Resources.AddSignature);
                CommonUtils.WriteToLogFile(Properties.Resources.AddSignature, ex.StackTrace);
            }
        }
        private void lbAvailableSignGroups_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Add and Remove are enabled for opposite lists, so only the button for the list in
            // use is active.
            if (lbAvailableSignGroups.SelectedIndex > -1)
            {
                btnAddSignature.Enabled = true;
                btnRemoveSignature.Enabled = false;
            }
            else
                btnAddSignature.Enabled = false;
        }

        private void lbAvailGroups4Sig_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Move Up needs a selection past the first item, and Move Down needs one before
                // the last. With three items, index 0 enables only Down and index 2 enables only
                // Up.
                int selIndex = lbAvailGroups4Sig.SelectedIndex;
                int itemCount = lbAvailGroups4Sig.Items.Count;
                if (itemCount > -1)
                {
                    chkCurrentUser.Enabled = true;
                    btnRemoveSignature.Enabled = true;
                    btnAddSignature.Enabled = false;
                    if (selIndex > 0)
                        btnSignatureMoveUp.Enabled = true;
                    else
                        btnSignatureMoveUp.Enabled = false;

                    if (selIndex < itemCount - 1)
                        btnSignatureMoveDown.Enabled = true;
                    else
                        btnSignatureMoveDown.Enabled = false;
                }
                else
                {
                    chkCurrentUser.Enabled = false;
                    btnRemoveSignature.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                DataBaseEventLog.ShowMessage(ex.Message, "Available Signature Selection Changed");
            }
        }
        /// <summary>
        /// To remove the secure group from signature list
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnRemoveSignature_Click(object sender, EventArgs e)
        {
            try
            {
                if (lbAvailGroups4Sig.SelectedIndex != -1)
                {
                    string groupName = lbAvailGroups4Sig.SelectedItem.ToString();
                    // signatureCollection keys use a pipe, group|menuId, unlike the colon keys in
                    // m_currentUserSign.
                    string strKey = lstSecureGroups.SelectedItem + "|" + ((INIPermission)IDC_TREE.SelectedNode.Tag).MenuId;
                    if (signatureCollection.Count > 0 && signatureCollection.ContainsKey(strKey))
                    {
                        SignatureList current_strMemberList = signatureCollection[strKey];
                        List<string> non_blank = current_strMemberList.strMembers;
                        if (non_blank.Contains(groupName))
                        {
                            non_blank.Remove(groupName);
                            lbAvailGroups4Sig.Items.Remove(groupName);
                            if (lstSecureGroups.Items.Contains(groupName))
                                lbAvailableSignGroups.Items.Add(groupName);
                        }
                        current_strMemberList.strMembers = non_blank;
                        // The updated member list is stored back under the same key.
                        signatureCollection[strKey] = current_strMemberList; 
                        m_dataBaseEventsLog.CurrentApp = m_csCurrentApp;
                        m_dataBaseEventsLog.AddAuditEntry("Signature List membership for ","Removed Group","",groupName,groupName);
                    
                    }
                }
                // An empty list disables the check box and all list buttons; otherwise the last
                // item is selected so the selection handler resets the buttons.
                if (lbAvailGroups4Sig.Items.Count == 0)
                {
                    chkCurrentUser.Enabled = false;
                    btnSignatureMoveDown.Enabled = false;
                    btnSignatureMoveUp.Enabled = false;
                    btnRemoveSignature.Enabled = false;
                }
                else
                {
                    lbAvailGroups4Sig.SelectedIndex = lbAvailGroups4Sig.Items.Count - 1;
                }
            }
            catch (Exception ex)
            {
                DataBaseEventLog.ShowMessage(ex.Message, "RemoveSignature");
            }
        } //End of btnRemoveSignature
        /// <summary>
        /// Added - Adding group on double click to move it up
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lbAvailableSignGroups_DoubleClick(object sender, EventArgs e)
        {
            // Double-clicking an available group acts like Add.
            btnAddSignature_Click(sender, e);
        }
        /// <summary>
        /// Added - Removing group on double click to move it down
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lbAvailGroups4Sig_DoubleClick(object sender, EventArgs e)
        {
            // Double-clicking a signature group acts like Remove.
            btnRemoveSignature_Click(sender, e);
        }
        /// <summary>
        /// Moves the selected signature group one place up, persists the new order for the selected
        /// node and records an audit entry. From index 2 the item is reinserted at 1 and selected,
        /// and Up stays enabled because 1 is above 0.
        /// </summary>
        private void btnSignatureMoveUp_Click(object sender, EventArgs e)
        {
            try
            {
                if (lbAvailGroups4Sig.SelectedIndex != -1)
                {
                    int indx = lbAvailGroups4Sig.SelectedIndex;

                    string strSelectedItem = lbAvailGroups4Sig.SelectedItem.ToString();
                    lbAvailGroups4Sig.Items.Remove(strSelectedItem);
                    lbAvailGroups4Sig.Items.Insert(indx - 1, strSelectedItem);
                    TreeNode node = IDC_TREE.SelectedNode;
                    lbAvailGroups4Sig.SelectedIndex = indx - 1;

                    if ((indx - 1) > 0)
                        btnSignatureMoveUp.Enabled = true;

                    else
                        btnSignatureMoveUp.Enabled = false;

                    PersistSignatures(node, rdDomain.Checked);

                    // The entry names the moved group and the selected secure group.
                    m_dataBaseEventsLog.AddAuditEntry("Signature List membership for ","Moved group up","",strSelectedItem ,lstSecureGroups.SelectedItem.ToString());
                }
                else
                {
                    btnSignatureMoveUp.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                DataBaseEventLog.ShowMessage(ex.Message, "Signature MoveUp");
            }
        }
        /// <summary>
        /// Moves the selected signature group one place down, then persists and audits as Move Up
        /// does. With three items, index 0 moves to 1 and Down stays enabled because 1 is below the
        /// last index 2; index 1 moves to 2 and Down is disabled.
        /// </summary>
        private void btnSignatureMoveDown_Click(object sender, EventArgs e)
        {
            try
            {
                if (lbAvailGroups4Sig.SelectedIndex != -1)
                {
                    int indx = lbAvailGroups4Sig.SelectedIndex;

                    string strSelectedItem = lbAvailGroups4Sig.SelectedItem.ToString();
                    lbAvailGroups4Sig.Items.Remove(strSelectedItem);
                    lbAvailGroups4Sig.Items.Insert(indx + 1, strSelectedItem);
                    lbAvailGroups4Sig.SelectedIndex = indx + 1;
                    int itemCount = lbAvailGroups4Sig.Items.Count;
                    TreeNode node = IDC_TREE.SelectedNode;
                    // The check that follows overrides this value.
                    btnSignatureMoveDown.Enabled = true;

                    if ((indx + 1) < (itemCount - 1))
                        btnSignatureMoveDown.Enabled = true;

                    else
                        btnSignatureMoveDown.Enabled = false;

                    PersistSignatures(node, rdDomain.Checked);
                    m_dataBaseEventsLog.AddAuditEntry("Signature List membership for ","Moved group down","",strSelectedItem ,lstSecureGroups.SelectedItem.ToString()); 
                }
                else
                {
                    btnSignatureMoveDown.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                DataBaseEventLog.ShowMessage(ex.Message, "Signature MoveDown");
            }
        }
        #endregion
        #endregion
    }
}
