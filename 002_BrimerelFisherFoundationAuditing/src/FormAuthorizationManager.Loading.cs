/*
 * Loads the form's authorization settings from an INI-style file and handles the group, permission
 * and context-menu actions that edit them. When the form is shown, ReadSecuritySettings picks the
 * file path and either calls ReadOutiFile or only selects the mode radio. ReadOutiFile fills the
 * secure and non-secure group dictionaries and builds processAuthorization entries shaped
 * "group;app=values". ProcessAuthorizations then walks the three-level tree and stores a
 * PermissionInfo under "group:MenuId" in m_authorizations. The loading order matters, because the
 * later steps read what LoadAuthorizationSection fills. The remaining handlers move groups between
 * lists, copy authorizations between groups, set permissions for one node or for the whole tree,
 * and write audit entries through m_dataBaseEventsLog.
 */
namespace BrimerelFisher.Foundation.Auditing.XcalUserManager
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Security.Principal;
    using System.Threading;
    using System.Windows.Forms;
    using BrimerelFisher.Foundation.Auditing.CommonUtil;
    using BrimerelFisher.Foundation.Auditing.XcalUserManager.Properties;
    using BrimerelFisher.Win32;

    public partial class FormAuthorizationManager : Form
    {
        /// <summary>
        /// Moves the selected group out of the secure list, in domain or private mode according to
        /// rdDomain. It then clears and hides the tree, disables the controls that need a secure
        /// group and records the status change in the history log. Errors are shown and logged, not
        /// rethrown.
        /// </summary>
        private void btnRemoveSecureGroup_Click(object sender, EventArgs e)
        {
            try
            {
                // Nothing happens when no item is selected or the list is empty.
                if ((this.lstSecureGroups.SelectedIndex > -1) && (this.lstSecureGroups.Items.Count > 0))
                {
                    int selected = this.lstSecureGroups.SelectedIndex;
                    if (selected > -1)
                    {
                        String groupName = this.lstSecureGroups.SelectedItem.ToString();
                        // Drops the remembered current node, since the tree that showed it is
                        // cleared below.
                        this.m_currentNode = null;
                        if (this.rdDomain.Checked)
                        {
                            // Domain mode discards the group's tree data from
                            // secureGroupCollection instead of keeping it, and also takes the name
                            // off both signature group lists.
                            if (this.secureGroupCollection.ContainsKey(groupName))
                            {
                                this.secureGroupCollection.Remove(groupName);
                            }

                            this.lbAvailableSignGroups.Items.Remove(groupName);

                            if (this.lbAvailGroups4Sig.Items.Contains(groupName))
                            {
                                this.lbAvailGroups4Sig.Items.Remove(groupName);
                            }

                            this.lstSecureGroups.Items.Remove(groupName);
                            // Puts the name back into lstDomainUsers, which SelectAvailableDomain
                            // also fills with the non-secure groups in private mode.
                            this.lstDomainUsers.Items.Add(groupName);

                            this.IDC_TREE.Nodes.Clear();
                            this.IDC_TREE.Visible = false;
                            this.EnableGroups(false);
                            this.btnRemoveSecureGroup.Enabled = false;
                            this.btnExpand.Enabled = false;
                        }
                        else
                        {
                            // Private mode keeps the group's TreeInfo by moving it into
                            // privateNonSecureGroups. If the name is not in privateSecureGroups,
                            // this indexer throws KeyNotFoundException, which lands in the catch
                            // below.
                            TreeInfo treeInfo = this.privateSecureGroups[groupName];
                            if (!this.privateNonSecureGroups.ContainsKey(groupName))
                            {
                                this.privateNonSecureGroups.Add(groupName, treeInfo);
                            }

                            if (this.privateSecureGroups.ContainsKey(groupName))
                            {
                                this.privateSecureGroups.Remove(groupName);
                            }

                            this.lstSecureGroups.Items.Remove(groupName);
                            this.lbAvailableSignGroups.Items.Remove(groupName);
                            this.lstDomainUsers.Items.Add(groupName);

                            this.IDC_TREE.Nodes.Clear();
                            this.IDC_TREE.Visible = false;
                            this.EnableGroups(false);
                            this.btnRemoveSecureGroup.Enabled = false;
                            this.btnExpand.Enabled = false;
                            // Only the private branch also disables btnDelete.
                            this.btnDelete.Enabled = false;
                        }

                        // Runs in both modes after the lists are updated, with the plain group
                        // name.
                        this.UpdateSignatureList(groupName);

                        // Logs the change from "Secure" to "Non-secure" for the group.
                        this.m_dataBaseEventsLog.AppendHistoryRecordLight(groupName, "Group status", "Secure", "Non-secure", "");
                    }
                    else
                    {
                        this.btnRemoveSecureGroup.Enabled = false;
                        this.btnExpand.Enabled = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // The message box shows fixed resource strings; only the stack trace goes to the
                // log file.
                DataBaseEventLog.ShowMessage(Resources.DeletionError, Resources.DeleteSecureGroup);
                CommonUtils.WriteToLogFile(Resources.DeleteSecureGroup, ex.StackTrace);
            }
        }

        /// <summary>
        /// Reads every section of the settings file into the form's collections. A null handler
        /// from ReadIni leaves the form untouched and skips even SelectAvailableDomain.
        /// </summary>
        private void ReadOutiFile(string outiPath)
        {
            IniFileHandler handler = IniFileHandler.ReadIni(outiPath);

            if (handler == null)
            {
                return;
            }

            // privateMode holds the raw "Private Groups" value; SelectAvailableDomain compares it
            // with "TRUE", ignoring case.
            this.privateMode = handler.GetValue("System", "Private Groups");
            // LoadGlobalFlags returns the predefined comments and reports the comments flag
            // through the ref argument, which then sets chkComments.
            bool value = false;
            this.m_predefinedComments = this.m_dataBaseEventsLog.LoadGlobalFlags(handler, ref value);
            this.chkComments.Checked = value;

            this.pvtGroupMemberCollection = this.m_dataBaseEventsLog.LoadPrivateGroupMembers(handler, "Private Group Members");

            // The private group names are copied into a separate list and handed to
            // FillNonSecureGroups.
            var privateKeys = new List<string>();
            privateKeys.AddRange(this.pvtGroupMemberCollection.Keys);

            // Order matters here. LoadAuthorizationSection fills privateSecureGroups,
            // secureGroupCollection and processAuthorization. FillNonSecureGroups needs
            // privateSecureGroups to leave secure names out, SelectAvailableDomain lists
            // privateNonSecureGroups, and ProcessAuthorizations consumes processAuthorization
            // against the nodes then in IDC_TREE.
            this.LoadAuthorizationSection(handler);
            this.FillNonSecureGroups(privateKeys);
            this.SelectAvailableDomain();
            this.ProcessAuthorizations(this.processAuthorization);
            // Signature groups are loaded after the authorizations; GetFullNode matches against
            // m_lstTranslation, not the tree.
            this.LoadSignatureSection(handler);

            this.SecureTemplateFolders = this.m_dataBaseEventsLog.LoadSecureTemplateFolders(handler);
            this.SecureTemplateFolderSetCtrl();
            // "WorkBook Paths" is read with the same loader as the private group members, so
            // WorkBookPathCollection has the same shape as pvtGroupMemberCollection.
            this.WorkBookPathCollection = this.m_dataBaseEventsLog.LoadPrivateGroupMembers(handler, "WorkBook Paths");
        }

        /// <summary>
        /// Each "Signature Groups" key has the form "group;id", and its value is a member list. The
        /// group part, with a "private\" prefix reduced to the text after the backslash, is
        /// combined with every menu id that GetFullNode finds for the id. Each resulting
        /// "group|menuId" key maps to the one SignatureList built for that key.
        /// </summary>
        private void LoadSignatureSection(IniFileHandler handler)
        {
            try
            {
                List<string> key = handler.GetKeys("Signature Groups");
                // A null or empty key list leaves signatureCollection unchanged.
                if (key != null && key.Count > 0)
                {
                    foreach (string singleKey in key)
                    {
                        string[] keyArray = singleKey.Split(';');
                        string fullMemberList = handler.GetValue("Signature Groups", singleKey);
                        SignatureList sigList = new SignatureList();
                        // groupNames keeps the whole key, including the id part after ';'.
                        sigList.groupNames = singleKey;
                        string group = keyArray[0];
                        sigList.strMembers = this.m_dataBaseEventsLog.GetMembers(fullMemberList);

                        // For example, for the key "private\Lab;X" the group becomes "Lab".
                        if (group.Contains("private\\"))
                        {
                            group = group.Split('\\')[1];
                        }

                        List<string> fullAppIDList = this.GetFullNode(group, keyArray[1]);

                        foreach (string singleFullKey in fullAppIDList)
                        {
                            // Keys already present are skipped, so the first signature list loaded
                            // for a full node is the one kept.
                            if (!this.signatureCollection.ContainsKey(singleFullKey))
                            {
                                this.signatureCollection.Add(singleFullKey, sigList);
                            }
                        }
                    }
                }
            }

            catch (Exception ex)
            {
                // Failures are rethrown as a single exception that names the section.
                // ReadSecuritySettings catches it and shows its message.
                throw new Exception(Resources.SaveOutiFile + "" + "Signature List", ex.InnerException);
            }
        }

        /// <summary>
        /// Finds every translation entry whose text ends with id. It splits the part before '='
        /// into three '|'-separated fields and turns them into a menu id through GenerateMenuID,
        /// with the first field passed through GetTrueName. It returns one "group|menuId" string
        /// per match, or an empty list when none match. Because matching is by suffix, an entry
        /// ending with a longer value that has id as its tail also matches.
        /// </summary>
        private List<string> GetFullNode(string group, string id)
        {
            List<string> foundKeys = new List<string>();
            List<string> fullKeys = new List<string>();

            foreach (string strFullName in this.m_lstTranslation)
            {
                if (strFullName.EndsWith(id))
                {
                    foundKeys.Add(strFullName);
                }
            }

            foreach (string actualKey in foundKeys)
            {
                string keyWithoutValue = actualKey.Split('=')[0];
                string[] keyParts = keyWithoutValue.Split('|');

                // For example, the entry "App|Menu|Item=12" with id "12" yields "Lab|" followed by
                // GenerateMenuID(GetTrueName("App"), "Menu", "Item"). An entry with fewer than
                // three fields before '=' throws IndexOutOfRangeException, which reaches the
                // caller's catch.
                int key = this.m_dataBaseEventsLog.GenerateMenuID(this.GetTrueName(keyParts[0]), keyParts[1], keyParts[2]);

                fullKeys.Add(group + "|" + key);
            }

            return fullKeys;
        }

        /// <summary>
        /// Reads the group's "Authorization" value for each application in m_currentApplications,
        /// in that order, so keyValues lines up index by index with appName. As a side effect, it
        /// appends "group;app=value" to processAuthorization for each application.
        /// </summary>
        private TreeInfo GetTreeInfoStructure(string groupName, IniFileHandler handler)
        {
            List<string> listAppNames = new List<string>();

            for (int i = 0; i < this.m_currentApplications.Count; i++)
            {
                string strKey = groupName + ";" + this.m_currentApplications[i];

                string strValue = handler.GetValue("Authorization", strKey);
                listAppNames.Add(strValue);

                // Substring(8) drops the eight characters of "private\", so "private\Lab;App" is
                // recorded as "Lab;App=..." in processAuthorization. ProcessAuthorizations later
                // splits these entries on ';' and '='.
                if (strKey.Contains("private\\"))
                {
                    strKey = strKey.Substring(8);
                }

                this.processAuthorization.Add(strKey + "=" + strValue);
            }

            TreeInfo treeInfo = new TreeInfo();
            // appName is assigned the m_currentApplications list itself.
            treeInfo.appName = this.m_currentApplications;
            treeInfo.keyValues = listAppNames;
            return treeInfo;
        }

        /// <summary>
        /// Collects the distinct group parts of the "Authorization" keys, which have the form
        /// "group;app". It then builds one TreeInfo per group. Names containing "private\" go into
        /// privateSecureGroups under the name without the prefix; all others go into
        /// secureGroupCollection.
        /// </summary>
        private void LoadAuthorizationSection(IniFileHandler handler)
        {
            try
            {
                List<string> authKeys = handler.GetKeys("Authorization");
                List<string> deduplicatedKeys = new List<string>();

                foreach (string key in authKeys)
                {
                    string[] splitKey = key.Split(';');
                    // List.Contains compares case-sensitively and keeps the groups in first-seen
                    // order.
                    if (!deduplicatedKeys.Contains(splitKey[0]))
                    {
                        deduplicatedKeys.Add(splitKey[0]);
                    }
                }

                foreach (string key in deduplicatedKeys)
                {
                    if (key.Contains("private\\"))
                    {
                        string shortKey = key.Substring(8);
                        // Dictionary.Add throws ArgumentException if the name is already a key,
                        // and the catch rethrows it as a section error.
                        this.privateSecureGroups.Add(shortKey, this.GetTreeInfoStructure(key, handler));
                    }
                    else
                    {
                        this.secureGroupCollection.Add(key, this.GetTreeInfoStructure(key, handler));
                    }
                }
            }

            catch (Exception ex)
            {
                // Rethrown with the section name, for ReadSecuritySettings to report.
                throw new Exception(Resources.SaveOutiFile + "" + "Authorization", ex.InnerException);
            }
        }

        /// <summary>
        /// Gives each private group that has members but no authorization entry an empty TreeInfo
        /// in privateNonSecureGroups, so it is listed as non-secure. Names already secure or
        /// already non-secure are left alone.
        /// </summary>
        private void FillNonSecureGroups(List<string> keys)
        {
            for (int iter = 0; iter < keys.Count; iter++)
            {
                if (!this.privateSecureGroups.ContainsKey(keys[iter]) && !this.privateNonSecureGroups.ContainsKey(keys[iter]))
                {
                    this.privateNonSecureGroups.Add(keys[iter], new TreeInfo());
                }
            }
        }

        /// <summary>
        /// Looks the group up in the local group list when m_localName equals m_domainName ignoring
        /// case, and otherwise in the domain group list. The list lookup itself is case-sensitive.
        /// </summary>
        private bool IsMember(string groupName)
        {
            bool isMemberOf;

            if (string.Compare(this.m_localName, this.m_domainName, true, this.currentCulture) == 0)
            {
                isMemberOf = this.m_lstLocalGroups.Contains(groupName);
            }
            else
            {
                isMemberOf = this.m_lstDomainGroups.Contains(groupName);
            }

            return isMemberOf;
        }

        /// <summary>
        /// Turns each "group;app=values" string into PermissionInfo entries in m_authorizations,
        /// keyed "group:MenuId". It finds the top-level tree node whose text matches GetTrueName of
        /// the app, ignoring case, and visits every grandchild of that node. For each grandchild it
        /// reads the permission code from the INIPermission tag, finds the matching entry in the
        /// values through GetNodeValue and takes the last two characters of that entry as digits.
        /// </summary>
        private void ProcessAuthorizations(List<string> authKeys)
        {
            foreach (string key in authKeys)
            {
                string[] keyArray = key.Split(';');
                string group = keyArray[0];
                // A key without ';' or '=' throws IndexOutOfRangeException, which the callers'
                // catch blocks handle.
                string[] keyValue = keyArray[1].Split('=');
                string appName = keyValue[0];
                string keyValues = keyValue[1];

                foreach (TreeNode node in this.IDC_TREE.Nodes)
                {
                    if (string.Compare(node.Text, this.GetTrueName(appName.Trim()), true, this.currentCulture) == 0)
                    {
                        foreach (TreeNode childNode in node.Nodes)
                        {
                            foreach (TreeNode dataNode in childNode.Nodes)
                            {
                                INIPermission iniPerm = (INIPermission)dataNode.Tag;
                                string strKey = group + ":" + iniPerm.MenuId;

                                // Trims spaces and drops everything from the first '.' on, so "
                                // 12.3" becomes "12".
                                string strListValue = iniPerm.Permission.Trim('\x0020');
                                strListValue = strListValue.Contains(".") ? strListValue.Split('.')[0] : strListValue;

                                // The member list is parsed again for each data node.
                                List<string> enabled = this.m_dataBaseEventsLog.GetMembers(keyValues);

                                // A single code stores its entry directly; a comma-separated list
                                // of codes is handled in the else branch.
                                if (!strListValue.Contains(","))
                                {
                                    string nodeValue = this.GetNodeValue(enabled, strListValue);

                                    if (!string.IsNullOrEmpty(nodeValue))
                                    {
                                        int optionBit, permissionBit;

                                        // Subtracting 48 turns an ASCII digit into its value. For
                                        // an entry ending in "41", permissionBit is 4 and
                                        // optionBit is 1. The mask keeps only optionBit's low
                                        // three bits, giving 0 to 7.
                                        optionBit = nodeValue[nodeValue.Length - 1] - 48;
                                        optionBit &= 0x07;

                                        permissionBit = nodeValue[nodeValue.Length - 2] - 48;

                                        PermissionInfo prInfo = new PermissionInfo();
                                        prInfo.permissionBit = permissionBit;
                                        prInfo.optionBit = optionBit;
                                        // Remove followed by Add replaces any earlier entry, so
                                        // when keys repeat, the last one processed wins.
                                        if (this.m_authorizations.ContainsKey(strKey))
                                        {
                                            this.m_authorizations.Remove(strKey);
                                        }

                                        this.m_authorizations.Add(strKey, prInfo);
                                    }
                                }
                                else
                                {
                                    // With several codes, a value is stored only when every code
                                    // has an entry and all entries give the same two digits. For
                                    // example, codes "3,4" with entries ending "41" and "41" store
                                    // 4 and 1. Entries ending "41" and "40" store nothing and
                                    // leave any existing entry in place.
                                    string[] listValues = strListValue.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

                                    PermissionInfo prevPrInfo = new PermissionInfo();
                                    bool bNeedToSet = true;
                                    for (int i = 0; i < listValues.Length; i++)
                                    {
                                        string value = listValues[i];
                                        string nodeValue = this.GetNodeValue(enabled, value);

                                        if (!string.IsNullOrEmpty(nodeValue))
                                        {
                                            int optionBit, permissionBit;

                                            optionBit = nodeValue[nodeValue.Length - 1] - 48;
                                            optionBit &= 0x07;

                                            permissionBit = nodeValue[nodeValue.Length - 2] - 48;

                                            PermissionInfo prInfo = new PermissionInfo();
                                            prInfo.permissionBit = permissionBit;
                                            prInfo.optionBit = optionBit;
                                            if (i > 0)
                                            {
                                                if (prInfo.optionBit == prevPrInfo.optionBit && prInfo.permissionBit == prevPrInfo.permissionBit)
                                                {
                                                    // These digits equal the first code's digits, so the
                                                    // loop goes on checking the rest.
                                                    continue;
                                                }

                                                bNeedToSet = false;
                                                break;
                                            }
                                            else
                                            {
                                                prevPrInfo = prInfo;
                                            }
                                        }
                                        else
                                        {
                                            // A code without an entry cancels the update for the
                                            // whole node.
                                            bNeedToSet = false;
                                            break;
                                        }
                                    }

                                    if (bNeedToSet)
                                    {
                                        if (this.m_authorizations.ContainsKey(strKey))
                                        {
                                            this.m_authorizations.Remove(strKey);
                                        }

                                        this.m_authorizations.Add(strKey, prevPrInfo);
                                    }
                                }
                            }
                        }
                    }
                }                
            }
        }

        /// <summary>
        /// Updates the side controls for a selected node. grpBoxOthers is disabled for image
        /// indexes 0 and 5 and enabled for any other index. chkedComments shows whether finalNode
        /// is in m_lstComments. A null parentNode changes nothing.
        /// </summary>
        private void PersistValuesForComments(TreeNode parentNode, int imageIndex, string finalNode)
        {
            if (parentNode != null)
            {
                switch (imageIndex)
                {
                    case 0:
                    case 5:
                        this.grpBoxOthers.Enabled = false;
                        break;
                    default:
                        this.grpBoxOthers.Enabled = true;
                        break;
                }

                if (this.m_lstComments.Contains(finalNode))
                {
                    this.chkedComments.Checked = true;
                }
                else
                {
                    this.chkedComments.Checked = false;
                }
            }
        }

        /// <summary>
        /// Loads the settings once the form is first shown. Invoke on a MethodInvoker is an
        /// ordinary delegate call, so the loading runs synchronously on the UI thread.
        /// </summary>
        private void FormAuthorizationManager_Shown(object sender, EventArgs e)
        {
            MethodInvoker formShown = new MethodInvoker(this.ReadSecuritySettings);
            formShown.Invoke();
        }

        /// <summary>
        /// Uses the fixed default path unless Constants.PlatformInstallationPath is non-empty; in
        /// that case the file is looked up under CommonUtils.GetXcaliburIniFilesPath. When no file
        /// exists, only SelectAvailableDomain runs, with privateMode as it currently stands.
        /// </summary>
        private void ReadSecuritySettings()
        {
            string outiPath = @"c:\xcalibur\system\security\xcal.outi";

            string strIsPlatform = Constants.PlatformInstallationPath;

            if (!string.IsNullOrEmpty(strIsPlatform))
            {
                outiPath = CommonUtils.GetXcaliburIniFilesPath + "\\" + "xcal.outi";
            }

            try
            {
                if (File.Exists(outiPath))
                {
                    this.ReadOutiFile(outiPath);
                }
                else
                {
                    this.SelectAvailableDomain();
                }
            }
            catch (Exception ex)
            {
                // Any loading error, including the section exceptions rethrown above, is shown
                // with its message and logged. The form stays open with whatever had been loaded
                // by then.
                DataBaseEventLog.ShowMessage(Resources.AuthorizationManagerLoad, ex.Message);
                CommonUtils.WriteToLogFile(Resources.AuthorizationManagerLoad, ex.StackTrace);
            }
        }

        /// <summary>
        /// Sets the mode radios from privateMode and runs the matching click handler, after setting
        /// m_isFirstLoaded. In private mode, lstDomainUsers is cleared after rdPrivate_Click has
        /// run and is then refilled from privateNonSecureGroups in dictionary enumeration order.
        /// </summary>
        private void SelectAvailableDomain()
        {
            this.m_isFirstLoaded = true;

            EventArgs args = new EventArgs();

            // The comparison ignores case, so "true" also selects private mode; any other value,
            // including null, selects domain mode.
            if (string.Compare(this.privateMode, "TRUE", true, this.currentCulture) == 0)
            {
                this.rdPrivate.Checked = true;
                this.rdPrivate_Click(this, args);
                this.lstDomainUsers.Items.Clear();

                this.rdDomain.Checked = false;
                foreach (KeyValuePair<string, TreeInfo> pair in this.privateNonSecureGroups)
                {
                    this.lstDomainUsers.Items.Add(pair.Key);
                }
            }
            else
            {
                this.rdPrivate.Checked = false;
                this.rdDomain.Checked = true;
                this.rdDomain_Click(this, args);
            }
        }

        /// <summary>
        /// Marks the selected node's disallowed state as hidden. It sets m_nRadioVisibility to 0,
        /// writes an audit entry from Grayed to Hidden and moves the node's "group:MenuId" key from
        /// m_lstGrayed to m_lstRemoveGrayed. UpdateTreeOptionBits runs for the selected node
        /// whether or not the branch ran.
        /// </summary>
        private void rdbHidden_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.rdbHidden.Checked && this.lstSecureGroups.SelectedIndex > -1)
                {
                    this.m_nRadioVisibility = 0;
                    string groupName = this.lstSecureGroups.SelectedItem.ToString();
                    string appName = string.Empty;
                    if (this.IDC_TREE.SelectedNode != null && this.IDC_TREE.SelectedNode.Parent != null)
                    {
                        // The grandparent of a data node is the application node at the top of the
                        // three-level tree.
                        appName = this.IDC_TREE.SelectedNode.Parent.Parent.Text;
                    }

                    if (this.rdPrivate.Checked)
                    {
                        // The audit entry uses the "private\"-prefixed name in private mode, while
                        // the grayed key below is built from the plain list item.
                        groupName = "private\\" + groupName;
                    }

                    this.m_dataBaseEventsLog.CurrentApp = appName;
                    this.m_dataBaseEventsLog.AddAuditEntry("Disallow State", string.Empty, "Grayed", "Hidden", groupName);

                    string strKeyGrayed = this.lstSecureGroups.SelectedItem + ":" + ((INIPermission)this.IDC_TREE.SelectedNode.Tag).MenuId;

                    // Only keys that were grayed are queued in m_lstRemoveGrayed.
                    if (this.m_lstGrayed.Contains(strKeyGrayed))
                    {
                        this.m_lstRemoveGrayed.Add(strKeyGrayed);
                        this.m_lstGrayed.Remove(strKeyGrayed);
                    }
                }
                else
                {
                    this.m_nRadioVisibility = 0;
                }

                this.UpdateTreeOptionBits(this.IDC_TREE.SelectedNode);
            }
            catch (Exception ex)
            {
                DataBaseEventLog.ShowMessage(Resources.HiddenError, Resources.HiddenSelction);
                CommonUtils.WriteToLogFile(Resources.HiddenSelction, ex.StackTrace);
            }
        }

        /// <summary>
        /// Counterpart of rdbHidden_Click: it sets m_nRadioVisibility to 1, audits the change from
        /// Hidden to Grayed and records the node's "group:MenuId" key in m_lstGrayed.
        /// </summary>
        private void rdbGrayed_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.rdbGrayed.Checked && this.lstSecureGroups.SelectedIndex > -1)
                {
                    string groupName = this.lstSecureGroups.SelectedItem.ToString();
                    string appName = string.Empty;
                    if (this.IDC_TREE.SelectedNode != null && this.IDC_TREE.SelectedNode.Parent != null)
                    {
                        appName = this.IDC_TREE.SelectedNode.Parent.Parent.Text;
                    }

                    if (this.rdPrivate.Checked)
                    {
                        groupName = "private\\" + groupName;
                    }

                    this.m_dataBaseEventsLog.CurrentApp = appName;
                    this.m_dataBaseEventsLog.AddAuditEntry("Disallow State", string.Empty, "Hidden", "Grayed", groupName);

                    if (this.rdbGrayed.Checked)
                    {
                        this.m_nRadioVisibility = 1;

                        string strKeyGrayed = this.lstSecureGroups.SelectedItem + ":" + ((INIPermission)this.IDC_TREE.SelectedNode.Tag).MenuId;

                        // The Contains check keeps m_lstGrayed free of duplicates when Grayed is
                        // clicked again.
                        if (!this.m_lstGrayed.Contains(strKeyGrayed))
                        {
                            this.m_lstGrayed.Add(strKeyGrayed);
                        }
                    }
                }
                else
                {
                    this.m_nRadioVisibility = 0;
                }

                this.UpdateTreeOptionBits(this.IDC_TREE.SelectedNode);
            }
            catch (Exception ex)
            {
                DataBaseEventLog.ShowMessage(Resources.GrayedError, Resources.GrayedSelction);
                CommonUtils.WriteToLogFile(Resources.GrayedSelction, ex.StackTrace);
            }
        }

        /// <summary>
        /// Applies one permission to every data node that FlagsAllowIt accepts. For each such node,
        /// it replaces the "group:MenuId" entry with a new PermissionInfo whose permissionBit is
        /// the enum's integer value, refreshes the node's option bits and sets both image indexes
        /// to that same integer. A single audit entry then records the global change.
        /// </summary>
        private void SetNodesToPermission(PermissionAuthorizationManager ePerm)
        {
            string groupName = this.lstSecureGroups.SelectedItem.ToString();
            foreach (TreeNode parent in this.IDC_TREE.Nodes)
            {
                foreach (TreeNode child in parent.Nodes)
                {
                    foreach (TreeNode data in child.Nodes)
                    {
                        if (FlagsAllowIt(ePerm, (INIPermission)data.Tag))
                        {
                            INIPermission permData = (INIPermission)data.Tag;
                            PermissionInfo perm = new PermissionInfo();
                            perm.permissionBit = Convert.ToInt32(ePerm, this.currentCulture);

                            // Remove returns false when the key is absent, so this pair also adds
                            // entries that did not exist yet.
                            this.m_authorizations.Remove(groupName + ":" + permData.MenuId);
                            this.m_authorizations.Add(groupName + ":" + permData.MenuId, perm);

                            this.UpdateTreeOptionBits(data);

                            data.SelectedImageIndex = Convert.ToInt32(ePerm, System.Threading.Thread.CurrentThread.CurrentCulture);
                            data.ImageIndex = Convert.ToInt32(ePerm, System.Threading.Thread.CurrentThread.CurrentCulture);
                        }
                    }
                }
            }

            {
                // A selected node is required here, because its SelectedImageIndex is read first.
                // The audit's application is the node's own text when its image is 5, and
                // otherwise the text of its grandparent.
                string strPermChanged = GetPermissions(Convert.ToInt32(ePerm, System.Threading.Thread.CurrentThread.CurrentCulture));

                if (this.IDC_TREE.SelectedNode.SelectedImageIndex == 5)
                {
                    this.m_dataBaseEventsLog.CurrentApp = this.IDC_TREE.SelectedNode.Text;
                    this.grpBoxOthers.Enabled = false;
                }
                else if (this.IDC_TREE.SelectedNode != null && this.IDC_TREE.SelectedNode.Parent != null)
                {
                    this.m_dataBaseEventsLog.CurrentApp = this.IDC_TREE.SelectedNode.Parent.Parent.Text;
                }

                this.m_dataBaseEventsLog.AddAuditEntry(this.lstSecureGroups.SelectedItem.ToString(), "Globally set permissions", string.Empty, strPermChanged, string.Empty);
            }
        }

        /// <summary>
        /// In domain mode, shows FormUsersInGroup for the selected group. In private mode, opens
        /// FormCreatePrivateGroup in "EDIT" mode, preloaded with the local or domain group list and
        /// the group's current members. The edited list is stored back only when OK was clicked.
        /// </summary>
        private void membersToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.rdDomain.Checked)
                {
                    new FormUsersInGroup { GroupName = this.lstSecureGroups.SelectedItem.ToString() }.ShowDialog();
                }
                else
                {
                    var managePvt = new FormCreatePrivateGroup("EDIT", this.m_dataBaseEventsLog);
                    managePvt.Text = Convert.ToString("Edit user list of private group", System.Threading.Thread.CurrentThread.CurrentCulture);
                    // Local groups are offered when the domain name equals the local name ignoring
                    // case, the same test IsMember uses.
                    if (string.Compare(this.m_domainName, this.m_localName, true, this.currentCulture) == 0)
                    {
                        managePvt.ListOfLocalGroups.Clear();
                        managePvt.ListOfLocalGroups.AddRange(this.m_lstLocalGroups);
                    }
                    else
                    {
                        managePvt.ListOfDomainGroups.Clear();
                        managePvt.ListOfDomainGroups.AddRange(this.m_lstDomainGroups);
                    }

                    managePvt.AllListEdit.Clear();
                    String groupName = this.lstSecureGroups.SelectedItem.ToString();
                    if (this.pvtGroupMemberCollection.ContainsKey(groupName))
                    {
                        managePvt.AllListEdit.AddRange(this.pvtGroupMemberCollection[groupName]);
                    }
                    else
                    {
                        managePvt.AllListEdit.AddRange(new List<string>());
                    }

                    managePvt.ComboBoxGroupName.Text = groupName;

                    managePvt.ShowDialog();

                    if (managePvt.OkClicked)
                    {
                        // The indexer assignment adds the group if it had no member entry yet.
                        this.pvtGroupMemberCollection[groupName] = managePvt.PrivateUserGroup;
                    }
                }
            }
            catch (Exception ex)
            {
                // Shows two message boxes: the resource text first, then the exception message.
                DataBaseEventLog.ShowMessage(Resources.ContextMembers, ((ToolStripMenuItem)sender).Text);
                DataBaseEventLog.ShowMessage(ex.Message, ((ToolStripMenuItem)sender).Text);
            }
        }

        /// <summary>
        /// Gives the selected group the settings of another secure group chosen in a dialog. The
        /// chosen group's TreeInfo is assigned to the selected group. The chosen group's
        /// processAuthorization entries are rewritten for the target and applied through
        /// ProcessAuthorizations, and the tree is then reloaded.
        /// </summary>
        private void inheritFromToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string groupName = this.lstSecureGroups.SelectedItem.ToString();

            var secInherit = new FormChooseSecureGroup(groupName, this.lstSecureGroups.Items, this.m_dataBaseEventsLog);
            secInherit.ShowDialog();
            string strChoice = string.Empty;

            // If the dialog does not report itself closed or returns an empty choice, the method
            // returns with no change.
            if (secInherit.IsClosed)
            {
                strChoice = secInherit.ChooseSecureInherit;
            }

            if (string.IsNullOrEmpty(strChoice))
            {
                return;
            }

            try
            {
                if (this.rdPrivate.Checked)
                {
                    // The chosen name must exist in the dictionary for the current mode; otherwise
                    // the indexer throws and the catch reports the error.
                    TreeInfo tableInfo = this.privateSecureGroups[strChoice];
                    this.privateSecureGroups[groupName] = tableInfo;
                }
                else
                {
                    TreeInfo tableInfo = this.secureGroupCollection[strChoice];
                    this.secureGroupCollection[groupName] = tableInfo;
                }

                // processAuthorization stores private group names without "private\", so private
                // groups match by their plain name.
                List<string> inherit = this.InheritAuthorization(strChoice, groupName);
                this.ProcessAuthorizations(inherit);

                this.ReLoadTree(groupName, this.rdDomain.Checked);

                if (this.IDC_TREE.SelectedNode != null)
                {
                    // Refreshes the detail controls for the node that is selected after the
                    // reload.
                    this.ChangeTreeNodeIndex(this.IDC_TREE.SelectedNode.ImageIndex);
                }
            }
            catch (Exception ex)
            {
                DataBaseEventLog.ShowMessage(Resources.ContextMenuInheritence, ((ToolStripMenuItem)sender).Text);
                CommonUtils.WriteToLogFile(((ToolStripMenuItem)sender).Text, ex.StackTrace);
            }
        }

        /// <summary>
        /// Returns copies of the source group's processAuthorization entries with the group part
        /// replaced. For example, "Src;App=1,2" for the target "Dst" becomes "Dst;App=1,2". Group
        /// names match ignoring case. processAuthorization itself is not changed, and the result is
        /// empty when the list is empty or sourceGroup is null or empty.
        /// </summary>
        private List<string> InheritAuthorization(string sourceGroup, string targetGroup)
        {
            List<string> newKeys = new List<string>();
            if (this.processAuthorization.Count > 0 && !string.IsNullOrEmpty(sourceGroup))
            {
                foreach (string key in this.processAuthorization)
                {
                    string[] keyPair = key.Split(';');
                    if (string.Compare(keyPair[0], sourceGroup, true, this.currentCulture) == 0)
                    {
                        keyPair[0] = targetGroup;
                        newKeys.Add(keyPair[0] + ";" + keyPair[1]);
                    }
                }
            }

            return newKeys;
        }

        /// <summary>
        /// Runs the same action as the Create button.
        /// </summary>
        private void createGroupToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.btnCreate_Click(sender, e);
        }

        /// <summary>
        /// Sets the whole tree to Disallow. When the selected node has image 5, grpBoxDisallowed is
        /// disabled afterwards.
        /// </summary>
        private void cntxtDisallow_Click(object sender, EventArgs e)
        {
            try
            {
                this.SetNodesToPermission(PermissionAuthorizationManager.Disallow);

                if (this.IDC_TREE.SelectedNode.SelectedImageIndex == 5)
                {
                    this.grpBoxDisallowed.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                // The error text passes 0 to GetPermissions, the value these handlers pair with
                // Disallow.
                String strOperation = Resources.GloballySetto + GetPermissions(0);
                DataBaseEventLog.ShowMessage(Resources.TreeNodePermission, strOperation);
                CommonUtils.WriteToLogFile(strOperation, ex.StackTrace);
            }
        }

        /// <summary>
        /// Sets the whole tree to SignatureList, disabling grpBoxSignatureLst for a selected node
        /// with image 5.
        /// </summary>
        private void cntxtSignatureLst_Click(object sender, EventArgs e)
        {
            try
            {
                this.SetNodesToPermission(PermissionAuthorizationManager.SignatureList);

                if (this.IDC_TREE.SelectedNode.SelectedImageIndex == 5)
                {
                    this.grpBoxSignatureLst.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                String strOperation = Resources.GloballySetto + GetPermissions(1);
                DataBaseEventLog.ShowMessage(Resources.TreeNodePermission, strOperation);
                CommonUtils.WriteToLogFile(strOperation, ex.StackTrace);
            }
        }

        /// <summary>
        /// Sets the whole tree to SuperPass, disabling grpBoxOthers for a selected node with image
        /// 5.
        /// </summary>
        private void cntxtSupervisor_Click(object sender, EventArgs e)
        {
            try
            {
                this.SetNodesToPermission(PermissionAuthorizationManager.SuperPass);

                if (this.IDC_TREE.SelectedNode.SelectedImageIndex == 5)
                {
                    this.grpBoxOthers.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                String strOperation = Resources.GloballySetto + GetPermissions(2);
                DataBaseEventLog.ShowMessage(Resources.TreeNodePermission, strOperation);
                CommonUtils.WriteToLogFile(strOperation, ex.StackTrace);
            }
        }

        /// <summary>
        /// Sets the whole tree to Password, with the same grpBoxOthers handling as the supervisor
        /// action.
        /// </summary>
        private void cntxtPassword_Click(object sender, EventArgs e)
        {
            try
            {
                this.SetNodesToPermission(PermissionAuthorizationManager.Password);

                if (this.IDC_TREE.SelectedNode.SelectedImageIndex == 5)
                {
                    this.grpBoxOthers.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                String strOperation = Resources.GloballySetto + GetPermissions(3);
                DataBaseEventLog.ShowMessage(Resources.TreeNodePermission, strOperation);
                CommonUtils.WriteToLogFile(strOperation, ex.StackTrace);
            }
        }

        /// <summary>
        /// Sets the whole tree to Allow; unlike the other global setters, it disables no group box
        /// afterwards.
        /// </summary>
        private void cntxtAllow_Click(object sender, EventArgs e)
        {
            try
            {
                this.SetNodesToPermission(PermissionAuthorizationManager.Allow);
            }
            catch (Exception ex)
            {
                String strOperation = Resources.GloballySetto + GetPermissions(4);
                DataBaseEventLog.ShowMessage(Resources.TreeNodePermission, strOperation);
                CommonUtils.WriteToLogFile(strOperation, ex.StackTrace);
            }
        }

        /// <summary>
        /// Sets only the selected node to Disallow by checking the radio and running its click
        /// handler, then sets both images to 0 and refreshes the controls for that index. When no
        /// node is selected or the node has image 5, the groups are only disabled.
        /// </summary>
        private void disallowToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.IDC_TREE.SelectedNode != null &&
                this.IDC_TREE.SelectedNode.ImageIndex != 5)
            {
                this.rdDisallowed.Checked = true;
                this.rdDisallowed_Click(sender, e);
                this.IDC_TREE.SelectedNode.ImageIndex = 0;
                this.IDC_TREE.SelectedNode.SelectedImageIndex = 0;
                this.ChangeTreeNodeIndex(0);
            }
            else
            {
                this.EnableGroups(false);
            }
        }

        /// <summary>
        /// Same pattern as the Disallow item, using the signature list radio and image index 1.
        /// </summary>
        private void signatureListToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.IDC_TREE.SelectedNode != null &&
                this.IDC_TREE.SelectedNode.ImageIndex != 5)
            {
                this.rdSignatureLst.Checked = true;
                this.rdSignatureLst_Click(sender, e);
                this.IDC_TREE.SelectedNode.ImageIndex = 1;
                this.IDC_TREE.SelectedNode.SelectedImageIndex = 1;
                this.ChangeTreeNodeIndex(1);
            }
            else
            {
                this.EnableGroups(false);
            }
        }

        /// <summary>
        /// Same pattern, using the supervisor radio and image index 2.
        /// </summary>
        private void superVisorPasswordToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.IDC_TREE.SelectedNode != null &&
                this.IDC_TREE.SelectedNode.ImageIndex != 5)
            {
                this.rdSupervisor.Checked = true;
                this.rdSupervisor_Click(sender, e);
                this.IDC_TREE.SelectedNode.ImageIndex = 2;
                this.IDC_TREE.SelectedNode.SelectedImageIndex = 2;
                this.ChangeTreeNodeIndex(2);
            }
            else
            {
                this.EnableGroups(false);
            }
        }

        /// <summary>
        /// Same pattern, using the password-required radio and image index 3.
        /// </summary>
        private void passwordToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.IDC_TREE.SelectedNode != null &&
                this.IDC_TREE.SelectedNode.ImageIndex != 5)
            {
                this.rdPasswordRequired.Checked = true;
                this.rdPasswordRequired_Click(sender, e);
                this.IDC_TREE.SelectedNode.ImageIndex = 3;
                this.IDC_TREE.SelectedNode.SelectedImageIndex = 3;
                this.ChangeTreeNodeIndex(3);
            }
            else
            {
                this.EnableGroups(false);
            }
        }

        /// <summary>
        /// Same pattern, using the allowed radio and image index 4.
        /// </summary>
        private void allowedToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.IDC_TREE.SelectedNode != null &&
                this.IDC_TREE.SelectedNode.ImageIndex != 5)
            {
                this.rdAllowed.Checked = true;
                this.rdAllowed_Click(sender, e);
                this.IDC_TREE.SelectedNode.ImageIndex = 4;
                this.IDC_TREE.SelectedNode.SelectedImageIndex = 4;
                this.ChangeTreeNodeIndex(4);
            }
            else
            {
                this.EnableGroups(false);
            }
        }
    }
}
