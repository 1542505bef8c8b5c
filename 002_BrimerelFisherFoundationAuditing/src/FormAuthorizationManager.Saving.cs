/*
 * Keeps the form's per-group permission settings in memory and writes them out as an INI-style
 * file. Each tree node carries an INIPermission tag. Editing a node updates m_authorizations,
 * keyed "group:MenuId", and rewrites the matching comma-separated switch string in
 * secureGroupCollection or privateSecureGroups; the Private radio button chooses which collection.
 * The button and radio handlers add, delete and list groups, apply one permission level across a
 * branch of the tree, and keep the comment, grayed, current-user and signature lists in step.
 * SaveSecuritySettings reads these shared collections into one IniFileHandler and writes that
 * handler to the given path.
 */
using System;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using BrimerelFisher.Foundation.Auditing.CFRUtil;

using BrimerelFisher.Foundation.Auditing.CommonUtil;
using BrimerelFisher.Foundation.Auditing.XcalUserManager.Properties;

namespace BrimerelFisher.Foundation.Auditing.XcalUserManager
{
    public partial class FormAuthorizationManager : Form
    {
        #region Internal Methods
        /// <summary>
        /// Sets the permission digit for one node's entries in the selected group's switch string.
        /// For the selected node, the stored PermissionInfo (or a new one) gets the new
        /// permissionBit. Any other node reuses the selected node's entry, so it takes on the
        /// selected node's settings. The first segment of the node's path picks which row of
        /// keyValues to edit, and only the entries named in the node's Permission list are
        /// rewritten.
        /// </summary>
        private void UpdateTreePermission(int permission, TreeNode node)
        {
            string key = lstSecureGroups.SelectedItem.ToString();
            bool isPrivateGroup = rdPrivate.Checked ? true : false;

            INIPermission perm = (INIPermission)node.Tag;

            PermissionInfo info;
            string authorizedKey = key + ":" + perm.MenuId;

            if (node == IDC_TREE.SelectedNode)
            { //if its the leaf node itself
                if ((m_authorizations.Count > 0) && (m_authorizations.ContainsKey(authorizedKey)))
                    info = m_authorizations[authorizedKey];
                else
                    info = new PermissionInfo();
                info.permissionBit = permission;
            }
            else
            {
                string menuId = string.Concat(((INIPermission)IDC_TREE.SelectedNode.Tag).MenuId);
                info = m_authorizations[key + ":" + menuId]; //else if it is any parent node
            }

            // Removing first means the node's entry is replaced rather than added a second time.
            m_authorizations.Remove(authorizedKey);
            m_authorizations.Add(authorizedKey, info);

            string[] strArray = FetchValuesFromTreePermissions(string.Concat(perm.MenuId));
            int index;
            // workingPermission holds the option bits here, not the permission; only its low three
            // bits are written below.
            int workingPermission = info.optionBit;

            string originalTypeValue = string.Empty;

            if (isPrivateGroup)
            {
                // The first ':'-separated part of the node's path names the application. Its
                // position in m_lstAppNameBox is used directly as the row of keyValues, so the
                // list box order must match the order of keyValues.
                index = GetTreeIndex(strArray[0].ToString());
                if (index > -1)
                    originalTypeValue = privateSecureGroups[key].keyValues[index];
            }
            else
            {
                index = GetTreeIndex(strArray[0].ToString());
                if (index > -1)
                    originalTypeValue = secureGroupCollection[key].keyValues[index];

            }
            // An unknown application (index -1) leaves the value empty, so the method returns
            // here. The write at the end therefore always has a valid index.
            if (string.IsNullOrEmpty(originalTypeValue))
                return;

            // Both values are comma-separated lists. Each stored entry is a key followed by two
            // digits. Each Permission entry is a key, optionally followed by '.' and further text
            // that is dropped.
            string[] originalList = originalTypeValue.Split(',');
            string[] nodeList = perm.Permission.Split(',');

            string strNewTypeValue = originalTypeValue;

            foreach (string str in nodeList)
            {
                string newToken = str.Split('.')[0];
                string strToken = newToken.Trim(' ');
                bool isKeyExpected = false;

                foreach (string origkey in originalList)
                {
                    // The token must be followed by exactly the two digit value, so a token that
                    // is a prefix of another key does not match that key's entry. The first match
                    // wins and the loop stops.
                    if (origkey.StartsWith(strToken) && origkey.Length == strToken.Length + 2 && (strToken.Length > 0))
                    {
                        // Each digit is rebuilt by adding 48, the code of '0'. With permission 3
                        // and option bits 21 (21 & 7 = 5), the entry "AB00" becomes "AB35".
                        // Replace works on the whole string, so every occurrence of the old entry
                        // text changes.
                        strNewTypeValue = strNewTypeValue.Replace(origkey, strToken + (char)(permission + 48) + (char)((((uint)workingPermission) & 7) + 48));
                        isKeyExpected = true;
                        break;
                    }
                }
            }

            if (isPrivateGroup)
            {
                privateSecureGroups[key].keyValues[index] = strNewTypeValue;
            }
            else
            {
                secureGroupCollection[key].keyValues[index] = strNewTypeValue;
            }
        }

        /// <summary>
        /// Recomputes a node's option bits from the form's comment, radio-visibility and
        /// user-must-sign flags, then writes them into the group's switch string together with the
        /// stored permission digit. Nothing changes when the selected group is missing from the
        /// collection for the current mode. As in UpdateTreePermission, a node other than the
        /// selected one takes the selected node's PermissionInfo.
        /// </summary>
        private void UpdateTreeOptionBits(TreeNode node)
        {
            string key = lstSecureGroups.SelectedItem.ToString();

            bool isPrivateGroup = false;
            if (rdPrivate.Checked)
            {
                isPrivateGroup = true;
                if (!privateSecureGroups.ContainsKey(key)) return;
            }
            else
            {
                isPrivateGroup = false;
                if (!secureGroupCollection.ContainsKey(key)) return;
            }

            INIPermission perm = (INIPermission)node.Tag;
            PermissionInfo info;
            string authorizedKey = key + ":" + perm.MenuId;

            if (node == IDC_TREE.SelectedNode)
            { //if its the leaf node itself
                if ((m_authorizations.Count > 0) && (m_authorizations.ContainsKey(authorizedKey)))
                    info = m_authorizations[authorizedKey];
                else
                    info = new PermissionInfo();
                // Bit layout: bit 0 is the comment flag, bit 1 radio visibility, bit 2 user must
                // sign, and the node's Option sits from bit 4 up. Option 1 with comment 1,
                // visibility 0 and sign 1 gives 16 + 1 + 0 + 4 = 21. The m_n fields must already
                // hold their new values when this runs.
                int bits = (perm.Option << 4);
                int total = bits + m_nComment + (m_nRadioVisibility << 1) + (m_nUserMustSign << 2);
                info.optionBit = total;
            }
            else
            {
                string menuId = string.Concat(((INIPermission)IDC_TREE.SelectedNode.Tag).MenuId);
                info = m_authorizations[key + ":" + menuId]; //else if it is any parent node
            }

            m_authorizations.Remove(key + ":" + perm.MenuId);
            m_authorizations.Add(authorizedKey, info);

            string[] strArray = FetchValuesFromTreePermissions(string.Concat(perm.MenuId));
            int index;
            // Both digits come from the stored PermissionInfo, so a non-selected node gets the
            // selected node's permission and option bits.
            int workingPermission = info.permissionBit;
            int workingOption = info.optionBit;

            string originalTypeValue = "";
            if (!isPrivateGroup)
            { //based upon the keyname(group name) the file location where the switches are stored            
                index = GetTreeIndex(strArray[0].ToString());
                if (index > -1)
                    originalTypeValue = secureGroupCollection[key].keyValues[index];
            }
            else
            {
                index = GetTreeIndex(strArray[0].ToString());
                if (index > -1)
                    originalTypeValue = privateSecureGroups[key].keyValues[index];
            }

            if (string.IsNullOrEmpty(originalTypeValue))
                return;

            string[] originalList = originalTypeValue.Split(',');
            string[] nodeList = perm.Permission.Split(',');

            string strNewTypeValue = originalTypeValue;

            foreach (string str in nodeList)
            {
                string newToken = str.Split('.')[0];
                string strToken = newToken.Trim(' ');
                bool isKeyExpected = false;

                foreach (string origkey in originalList)
                {
                    if (origkey.StartsWith(strToken) && origkey.Length == strToken.Length + 2 && (strToken.Length > 0))
                    {
                        // Writes the permission digit and the low three option bits: permissionBit
                        // 4 with optionBit 21 gives the token followed by "45". The Option part
                        // from bit 4 up is kept only in m_authorizations.
                        strNewTypeValue = strNewTypeValue.Replace(origkey, strToken + (char)(((uint)workingPermission) + 48) + (char)((((uint)workingOption) & 7) + 48));

                        isKeyExpected = true;
                        break;
                    }
                }
            }
            // Writes back to the collection for the current mode. An unmatched application already
            // returned early above.
            if (isPrivateGroup && index > -1)
                privateSecureGroups[key].keyValues[index] = strNewTypeValue;
            else if (index > -1)
                secureGroupCollection[key].keyValues[index] = strNewTypeValue;
        }

        /// <summary>
        /// Decides whether a permission level may be applied to a node. Each of the five levels is
        /// paired with one OptionBits flag, and the result is true only when the node's
        /// CheckOptionAgainst reports that flag. Any other level returns false. btnSettoSame_Click
        /// uses this to skip leaves that do not take the chosen level.
        /// </summary>
        private static bool FlagsAllowIt(PermissionAuthorizationManager ePermission, INIPermission perm)
        {
            bool allowIt = false;

            if (ePermission == PermissionAuthorizationManager.Disallow && perm.CheckOptionAgainst(OptionBits.DisableDisallowed))
                allowIt = true;
            else if (ePermission == PermissionAuthorizationManager.SignatureList && perm.CheckOptionAgainst(OptionBits.DisableSignature))
                allowIt = true;
            else if (ePermission == PermissionAuthorizationManager.SuperPass && perm.CheckOptionAgainst(OptionBits.DisableSupervisor))
                allowIt = true;
            else if (ePermission == PermissionAuthorizationManager.Password && perm.CheckOptionAgainst(OptionBits.DisablePassword))
                allowIt = true;
            else if (ePermission == PermissionAuthorizationManager.Allow && perm.CheckOptionAgainst(OptionBits.DisableAllowed))
                allowIt = true;

            return allowIt;
        }

        /// <summary>
        /// This function splits the path of the tree permission
        /// stored under the given key into its parts.
        /// </summary>
        /// <param name="key">Key of the tree permission</param>
        /// <returns>The path parts, or null if the key is unknown</returns>
        private string[] FetchValuesFromTreePermissions(string key)
        {
            // Stays null both for an unknown key and for a key stored with a null value. Otherwise
            // the node's Path is split on ':', and callers use element 0 as the application name.
            string[] strArray = null;
            if (m_treePermissions.ContainsKey(key))
            {
                INIPermission iper = m_treePermissions[key];
                if (iper != null)
                {
                    string strName = iper.Path;
                    strArray = strName.Split(':');
                }
            }
            return strArray;
        }

        /// <summary>
        /// Finds the row of an application name in m_lstAppNameBox. An empty list returns 0 without
        /// searching. Otherwise FindStringExact returns the first case-insensitive whole-string
        /// match, or -1 when there is none.
        /// </summary>
        private int GetTreeIndex(string strParentNode)
        {
            int iIndex = 0;
            if (m_lstAppNameBox.Items.Count > 0)
            {
                iIndex = m_lstAppNameBox.FindStringExact(strParentNode);
            }
            return iIndex;
        }

        /// <summary>
        /// Maps a permission level index to its display text, from 0 DisAllowed through 4 Allowed.
        /// This is the same numbering in which btnSettoSame_Click treats 0 as hidden or grayed and
        /// 1 as signature list. Any other index gives an empty string.
        /// </summary>
        private static string GetPermissions(int index)
        {
            string strRetVal = string.Empty;
            switch (index)
            {
                case 0:
                    strRetVal = "DisAllowed";
                    break;
                case 1:
                    strRetVal = "Signature List";
                    break;
                case 2:
                    strRetVal = "Supervisor Password";
                    break;
                case 3:
                    strRetVal = "Password";
                    break;
                case 4:
                    strRetVal = "Allowed";
                    break;
            }
            return strRetVal;
        }

        /// <summary>
        /// Gives a leaf the selected node's PermissionInfo and records whether the leaf's
        /// "group:MenuId" key is grayed. With Grayed chosen, the key is added to m_lstGrayed once.
        /// With Hidden chosen, a grayed key moves to m_lstRemoveGrayed. With neither checked, the
        /// lists are untouched. A null node does nothing.
        /// </summary>
        private void SetHiddenValues(TreeNode childNode)
        {
            if (childNode == null) return;

            string key = lstSecureGroups.SelectedItem.ToString();
            string menuId = string.Concat(((INIPermission)IDC_TREE.SelectedNode.Tag).MenuId);
            string menuId1 = string.Concat(((INIPermission)childNode.Tag).MenuId);

            PermissionInfo info;
            // The selected node's entry is shared when it exists; otherwise the child gets a fresh
            // PermissionInfo that is not stored for the selected node.
            if ((m_authorizations.Count > 0) && (m_authorizations.ContainsKey(key + ":" + menuId)))
                info = m_authorizations[key + ":" + menuId];
            else
                info = new PermissionInfo();

            if (m_authorizations.ContainsKey(key + ":" + menuId1))
                m_authorizations.Remove(key + ":" + menuId1);

            m_authorizations.Add(key + ":" + menuId1, info);

            // Builds the same text as key + ":" + menuId1, taken straight from SelectedItem.
            string keys = lstSecureGroups.SelectedItem + ":" + ((INIPermission)childNode.Tag).MenuId;

            if (rdbGrayed.Checked)
            {
                if (!m_lstGrayed.Contains(keys))
                    m_lstGrayed.Add(keys);
            }
            else if (rdbHidden.Checked)
            {
                if (m_lstGrayed.Contains(keys))
                {
                    m_lstRemoveGrayed.Add(keys);
                    m_lstGrayed.Remove(keys);
                }
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Public function used to store audit entries in the modified
        /// Tree Structure.
        /// </summary>
        /// <param name="outIFilePath">File Path in which the modified policies will be written</param>
        public void SaveSecuritySettings(string outIFilePath)
        {
            // Every section goes into one handler, and the file is written once at the end. An
            // exception from any section therefore stops this call before the output file is
            // written. Domain groups are added to Authorization before private groups, whose keys
            // carry a "private\" prefix.
            IniFileHandler fileHandler = new IniFileHandler();
            SaveAuthorizationSection(secureGroupCollection, fileHandler, true);
            SaveAuthorizationSection(privateSecureGroups, fileHandler, false);
            m_dataBaseEventsLog.SaveEntriesToOutiFile(pvtGroupMemberCollection, fileHandler, "Private Group Members");
            SaveSignatureListSection(fileHandler);
            m_dataBaseEventsLog.SaveGlobalFlagSection(m_predefinedComments, fileHandler, chkComments.Checked);
            m_dataBaseEventsLog.SaveTranslationSection(m_lstTranslation, fileHandler);
            m_dataBaseEventsLog.SaveEntriesToOutiFile(WorkBookPathCollection, fileHandler, "WorkBook Paths");
            m_dataBaseEventsLog.SaveSecureTemplateFolders(fileHandler, SecureTemplateFolders);
            // The current Private or Domain choice is saved with the system section.
            m_dataBaseEventsLog.SaveSystemSection(fileHandler, rdPrivate.Checked);
            IniFileHandler.WriteIni(fileHandler, outIFilePath);
        }
        
        #endregion

        #region Form Events

        /// <summary>
        /// Removes a group name from the member list of every signature list; btnDelete_Click calls
        /// this when a private group is deleted. The lists are copied into a temporary dictionary,
        /// signatureCollection is cleared, then it is refilled from the copy, leaving the same keys
        /// with the name taken out. A failure is logged and rethrown as a new exception naming the
        /// Signature Groups section.
        /// </summary>
        private void UpdateSignatureList(string groupName)
        {
            try
            {
                if (signatureCollection.Count > 0)
                {
                    Dictionary<string, SignatureList> dummy = new Dictionary<string, SignatureList>();
                    SignatureList sign;
                    List<string> details;
                    foreach (var sigList in signatureCollection)
                    {
                        sign = sigList.Value;
                        details = sign.strMembers;
                        // List.Remove takes out only the first occurrence of the name.
                        if (details.Contains(groupName))
                            details.Remove(groupName);

                        sign.strMembers = details;

                        if (!dummy.ContainsKey(sigList.Key))
                            dummy.Add(sigList.Key, sign);
                    }
                    signatureCollection.Clear();
                    foreach (var entry in dummy)
                    {
                        if (!signatureCollection.ContainsKey(entry.Key))
                            signatureCollection.Add(entry.Key, entry.Value);
                    }
                    dummy.Clear();
                }
            }
            catch (Exception ex)
            {
                CommonUtils.WriteToLogFile("UpdateSignatureList", ex.StackTrace);
                throw new Exception(Resources.SaveOutiFile + "Signature Groups", ex.InnerException);
            }
        }

        /// <summary>
        /// Writes the Signature Groups section header, then one line per signature list. The key is
        /// sign.groupNames and the value is the members joined with commas, so members A and B give
        /// "A,B". Lists with no members get no line, but the header is always written.
        /// </summary>
        private void SaveSignatureListSection(IniFileHandler handler)
        {
            try
            {
                handler.WriteSection("Signature Groups");
                if (signatureCollection.Count > 0)
                {
                    SignatureList sign;
                    StringBuilder stringVals;
                    string strValues;
                    foreach (var sigList in signatureCollection)
                    {
                        sign = sigList.Value;
                        stringVals = new StringBuilder();

                        foreach (string str in sign.strMembers)
                        {
                            if (string.IsNullOrEmpty(stringVals.ToString()))
                            {
                                stringVals.Append(str);
                            }
                            else
                            {
                                stringVals.Append("," + str);
                            }
                        }
                        strValues = stringVals.ToString();
                        if (!string.IsNullOrEmpty(strValues))
                            handler.AddValue("Signature Groups", sign.groupNames, strValues);
                    }
                }
            }
            catch (Exception ex)
            {
                CommonUtils.WriteToLogFile("SaveSignatureListSection", ex.StackTrace);
                throw new Exception(Resources.SaveOutiFile + "Signature Groups", ex.InnerException);
            }
        }

        /// <summary>
        /// Adds one Authorization line per application of each group. The key is "group;app", with
        /// a "private\" prefix when domain is false, and the value is the switch string at the same
        /// index. A private group QA with application App1 gives the key "private\QA;App1". appName
        /// and keyValues are parallel lists, so keyValues needs at least as many entries as
        /// appName.
        /// </summary>
        private void SaveAuthorizationSection(Dictionary<string, TreeInfo> secureGroups, IniFileHandler handler, bool domain)
        {
            try
            {
                foreach (var VARIABLE in secureGroups)
                {
                    TreeInfo info = VARIABLE.Value;
                    for (int i = 0; i < info.appName.Count; i++)
                    {
                        string secureTreeKey = VARIABLE.Key + ";" + info.appName[i];
                        string secureTreeValue = info.keyValues[i];
                        if (!domain)
                            secureTreeKey = @"private\" + secureTreeKey;

                        handler.AddValue("Authorization", secureTreeKey, secureTreeValue);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(Resources.SaveOutiFile + "Authorization", ex.InnerException);
            }
        }

        /// <summary>
        /// Opens the predefined-comment editor modally, seeded with the current comments.
        /// Afterwards, whatever its Results holds becomes the new list.
        /// </summary>
        private void btnEdit_Click(object sender, EventArgs e)
        {
            FormCommentList frmCommentList = new FormCommentList(m_dataBaseEventsLog);
            frmCommentList.InitializeComments(m_predefinedComments);
            frmCommentList.ShowDialog();
            m_predefinedComments = frmCommentList.Results;
        }

        /// <summary>
        /// The Edit button is usable only while the global comments option is checked.
        /// </summary>
        private void chkComments_CheckedChanged(object sender, EventArgs e)
        {
            if (chkComments.Checked)
                btnEdit.Enabled = true;
            else
                btnEdit.Enabled = false;
        }

        /// <summary>
        /// Turns the comment-required flag for the selected node on or off. It sets m_nComment,
        /// keeps m_lstComments and m_lstRemoveComments in step, and adds an audit entry only when
        /// the list actually changes. m_nComment is set before UpdateTreeOptionBits runs, because
        /// that call reads it into bit 0 of the node's option bits. Errors are shown to the user
        /// and logged.
        /// </summary>
        private void chkedComments_CheckedChanged(object sender, EventArgs e)
        {
            if (lstSecureGroups.SelectedIndex == -1)
                return;

            try
            {
                string strSec = lstSecureGroups.SelectedItem.ToString();
                string keys = lstSecureGroups.SelectedItem + ":" + ((INIPermission)IDC_TREE.SelectedNode.Tag).MenuId;

                // Audit entries name private groups with the same "private\" prefix used in the
                // saved file.
                if (rdPrivate.Checked)
                    strSec = @"private\" + strSec;

                if (chkedComments.Checked)
                {
                    m_nComment = 1;

                    if (!m_lstComments.Contains(keys))
                    {
                        m_lstComments.Add(keys);
                        m_dataBaseEventsLog.AddAuditEntry("CommentRequired", "", "NO", "Yes", strSec);
                    }
                }
                else
                {
                    m_nComment = 0;

                    if (m_lstComments.Contains(keys))
                    {
                        m_lstRemoveComments.Add(keys);
                        m_lstComments.Remove(keys);

                        m_dataBaseEventsLog.AddAuditEntry("CommentRequired", "", "Yes", "NO", strSec);
                    }
                }
                UpdateTreeOptionBits(IDC_TREE.SelectedNode);
            }
            catch (Exception ex)
            {
                DataBaseEventLog.ShowMessage(ex.Message, "CommentCheckBox Changes");
                CommonUtils.WriteToLogFile("CommentCheckBox Changes", ex.StackTrace);
            }
        }

        /// <summary>
        /// Acts only when no secure groups are listed. It resets the tree node index, sets the
        /// enabled state of the permission group boxes to flag, and clears the workbook paths. When
        /// groups are present, the call does nothing.
        /// </summary>
        private void DisableGroups(bool flag)
        {
            if (lstSecureGroups.Items.Count == 0)
            {
                ChangeTreeNodeIndex(0);
                grpboxPermissions.Enabled = flag;
                grpBoxAll.Enabled = flag;
                grpBoxDisallowed.Enabled = flag;
                grpSecureFolders.Enabled = flag;
                grpSecureTemplateFolder.Enabled = flag;

                m_lbWorkBookPaths.Items.Clear();
            }
        }
        /// <summary>
        /// Switches the form to domain or workstation groups. All lists and the tree are cleared.
        /// The available list gets the local groups when the domain name equals the local name
        /// (ignoring case), and the domain groups otherwise. Each secure group that passes IsMember
        /// moves from the available list to the secure and signature lists.
        /// </summary>
        private void rdDomain_Click(object sender, EventArgs e)
        {
            try
            {
                lstDomainUsers.Items.Clear();
                lstSecureGroups.Items.Clear();
                lbAvailableSignGroups.Items.Clear();
                lbAvailGroups4Sig.Items.Clear();
                btnAddSecureGroup.Enabled = false;
                btnRemoveSecureGroup.Enabled = false;
                btnExpand.Enabled = false;
                btnDelete.Enabled = false;
                btnCreate.Enabled = false;
                IDC_TREE.Nodes.Clear();
                IDC_TREE.Visible = false;
                m_currentNode = null;
                DisableGroups(false);

                if (string.Compare(m_domainName, m_localName, true, currentCulture) == 0)
                {
                    lstDomainUsers.Items.AddRange(m_lstLocalGroups.ToArray());
                }
                else
                {
                    lstDomainUsers.Items.AddRange(m_lstDomainGroups.ToArray());
                }

                foreach (var secureGrp in secureGroupCollection)
                {
                    if (IsMember(secureGrp.Key))
                    {
                        if (lstDomainUsers.Items.Contains(secureGrp.Key))
                            lstDomainUsers.Items.Remove(secureGrp.Key);
                        lstSecureGroups.Items.Add(secureGrp.Key);
                        lbAvailableSignGroups.Items.Add(secureGrp.Key);
                    }
                }

                if (lstSecureGroups.Items.Count > 0)
                {
                    lstSecureGroups.SelectedIndex = 0;
                    btnRemoveSecureGroup.Enabled = true;
                    btnExpand.Enabled = true;
                    // Delete stays off in this mode; btnDelete_Click removes entries from the
                    // private collections.
                    btnDelete.Enabled = false;
                }

                // The first switch after m_isFirstLoaded is set is not audited; every later switch
                // is.
                if (!m_isFirstLoaded)
                    m_dataBaseEventsLog.AddAuditEntry("Groups to use", "Group usage", "Private", "Domain/Workstation", string.Empty);

                m_isFirstLoaded = false;
            }
            catch (Exception ex)
            {
                DataBaseEventLog.ShowMessage(ex.Message, "Domain/Workstation Click");
            }
        }

        /// <summary>
        /// Switches the form to private groups. The secure and signature lists get every key of
        /// privateSecureGroups, and the available list gets the private non-secure groups without
        /// duplicates. The first group is then selected with Delete enabled.
        /// </summary>
        private void rdPrivate_Click(object sender, EventArgs e)
        {
            try
            {
                btnCreate.Enabled = true;
                btnAddSecureGroup.Enabled = false;
                btnRemoveSecureGroup.Enabled = false;
                btnExpand.Enabled = false;
                IDC_TREE.Nodes.Clear();
                IDC_TREE.Visible = false;
                lstSecureGroups.Items.Clear();
                lbAvailableSignGroups.Items.Clear();
                lbAvailGroups4Sig.Items.Clear();
                m_lbWorkBookPaths.Items.Clear();
                DisableGroups(false);
                m_currentNode = null;

                if (lstDomainUsers.Items.Count > 0)
                    lstDomainUsers.Items.Clear();

                List<string> list = new List<string>();
                list.AddRange(privateSecureGroups.Keys);
                lstSecureGroups.Items.AddRange(list.ToArray());
                lbAvailableSignGroups.Items.AddRange(list.ToArray());

                if (lstSecureGroups.Items.Count > 0)
                {
                    lstSecureGroups.SelectedIndex = 0;
                    btnRemoveSecureGroup.Enabled = true;
                    btnExpand.Enabled = true;
                    btnDelete.Enabled = true;
                }

                foreach (var pvtGrp in privateNonSecureGroups)
                {
                    if (!lstDomainUsers.Items.Contains(pvtGrp.Key))
                        lstDomainUsers.Items.Add(pvtGrp.Key);
                }

                if (!m_isFirstLoaded)
                    m_dataBaseEventsLog.AddAuditEntry("Groups to use", "Group usage", "Domain/Workstation", "Private", string.Empty);

                m_isFirstLoaded = false;
            }
            catch (Exception ex)
            {
                DataBaseEventLog.ShowMessage(ex.Message, "Private Domain Click");
            }
        }

        /// <summary>
        /// Returns the names from both the available and secure lists, sorted, for the name-clash
        /// search in btnCreate_Click. Each item is cast to string, so both lists must hold strings.
        /// </summary>
        private List<string> GetExistingCollection()
        {
            List<string> lstColl = new List<string>();

            foreach (string str in lstDomainUsers.Items)
            {
                lstColl.Add(str);
            }

            foreach (string str in lstSecureGroups.Items)
            {
                lstColl.Add(str);
            }

            lstColl.Sort();
            return lstColl;
        }

        /// <summary>
        /// Creates a private group through the create dialog. The dialog is offered the local
        /// groups when the domain name equals the local name, and the domain groups otherwise.
        /// </summary>
        private void btnCreate_Click(object sender, EventArgs e)
        {
            FormCreatePrivateGroup frm = new FormCreatePrivateGroup("ADD", m_dataBaseEventsLog);
            if (string.Compare(m_domainName, m_localName, true, currentCulture) == 0)
            {
                frm.ListOfLocalGroups.Clear();
                frm.ListOfLocalGroups.AddRange(m_lstLocalGroups);
            }

            else
            {
                frm.ListOfDomainGroups.Clear();
                frm.ListOfDomainGroups.AddRange(m_lstDomainGroups);
            }
            frm.ShowDialog();

            if (frm.OkClicked && !string.IsNullOrEmpty(frm.PrivateGroupName))
            {
                string strGrpName = frm.PrivateGroupName;
                // On a name clash, the last name in sorted order that starts with the entered name
                // (ignoring case) gets "0" appended. Entering QA when QA and QA0 exist picks QA0
                // and yields QA00.
                if (lstSecureGroups.Items.Contains(strGrpName) || lstDomainUsers.Items.Contains(strGrpName))
                {
                    List<string> lstExistingColl = GetExistingCollection();
                    string strActualGrp = string.Empty;

                    foreach (string str in lstExistingColl)
                    {
                        if (str.ToUpper(currentCulture).StartsWith(frm.PrivateGroupName.ToUpper(currentCulture)))
                            strActualGrp = str;
                    }

                    if (!string.IsNullOrEmpty(strActualGrp))
                        strGrpName = strActualGrp + "0";
                }

                try
                {
                    // A failure in any of these steps is shown and logged by the catch below.
                    lstSecureGroups.Items.Add(strGrpName);
                    lbAvailableSignGroups.Items.Add(strGrpName);
                    pvtGroupMemberCollection.Add(strGrpName, frm.PrivateUserGroup);

                    int selIndex = lstSecureGroups.FindStringExact(strGrpName);
                    lstSecureGroups.SelectedIndex = selIndex;
                    btnDelete.Enabled = true;
                }
                catch (Exception ex)
                {
                    DataBaseEventLog.ShowMessage(Resources.CreateSecureGroupError, Resources.PrivateSecureGroup);
                    CommonUtils.WriteToLogFile(Resources.PrivateSecureGroup, ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Deletes the selected private group after confirmation. Its members, tree settings and
        /// signature-list membership are removed, a history record is added, and the last remaining
        /// group is selected. When no group is left, the tree is cleared and the group boxes are
        /// disabled.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            try
            {
                if (lstSecureGroups.SelectedIndex > -1 && lstSecureGroups.Items.Count > 0)
                {
                    string grpName = lstSecureGroups.SelectedItem.ToString();
                    
                    if (MessageBox.Show(Convert.ToString(Resources.DeleteConfirmation, currentCulture), Convert.ToString(Resources.DeleteSecureGroup, currentCulture), MessageBoxButtons.OKCancel, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1) == DialogResult.OK)
                    {
                        if (pvtGroupMemberCollection.ContainsKey(grpName))
                            pvtGroupMemberCollection.Remove(grpName);
                        if (privateSecureGroups.ContainsKey(grpName))
                            privateSecureGroups.Remove(grpName);

                        UpdateSignatureList(grpName);
                        lbAvailableSignGroups.Items.Remove(grpName);
                        lstSecureGroups.Items.Remove(grpName);
                        m_dataBaseEventsLog.AppendHistoryRecordLight(grpName, "Delete Private group", string.Empty, string.Empty, string.Empty);
                        if (lstSecureGroups.Items.Count > 0)
                        {
                            lstSecureGroups.SelectedIndex = lstSecureGroups.Items.Count - 1;
                            btnRemoveSecureGroup.Enabled = true;
                            btnExpand.Enabled = true;
                            btnDelete.Enabled = true;
                        }
                        else
                        {
                            btnDelete.Enabled = false;
                            btnRemoveSecureGroup.Enabled = false;
                            btnExpand.Enabled = false;
                            IDC_TREE.Nodes.Clear();
                            IDC_TREE.Visible = false;
                            m_currentNode = null;
                            EnableGroups(false);
                        }
                    }
                }
                else
                    btnDelete.Enabled = false;
            }
            catch (Exception ex)
            {
                DataBaseEventLog.ShowMessage(Resources.DeletionError, Resources.DeleteSecureGroup);
                CommonUtils.WriteToLogFile(Resources.DeleteSecureGroup, ex.StackTrace);
            }
        }

        /// <summary>
        /// Applies the selected node's permission level to every leaf, either of all applications
        /// or of the selected node's application. The level is read from the selected node's
        /// SelectedImageIndex, so image index and PermissionAuthorizationManager value must match.
        /// Each leaf that FlagsAllowIt accepts gets the level's side effects, the selected node's
        /// PermissionInfo, new images, and comment and current-user entries matching the
        /// checkboxes. One history record is written at the end.
        /// </summary>
        private void btnSettoSame_Click(object sender, System.EventArgs e)
        {
            try
            {
                string strNodeName = string.Empty  ;
                if (lstSecureGroups.Items.Count > 0)
                {
                    var nodes = new ArrayList();
                    if (rdAllApps.Checked)
                    {
                        nodes.AddRange(IDC_TREE.Nodes);
                        strNodeName = "all apps";
                    }
                    else if (rdThisapp.Checked)
                    {
                        // The selected node must be a leaf two levels below its application node,
                        // since its grandparent is taken as the application.
                        nodes.Add(IDC_TREE.SelectedNode.Parent.Parent);
                        strNodeName = GetActualName(IDC_TREE.SelectedNode.Parent.Parent.Text);
                    }
                    m_ePermission = IDC_TREE.SelectedNode.SelectedImageIndex;
                    var ePermission = (PermissionAuthorizationManager)m_ePermission;

                    // Walks three levels: the application node, its child nodes, and their
                    // children, which are the only nodes changed.
                    foreach (TreeNode mainNode in nodes)
                    {
                        foreach (TreeNode node in mainNode.Nodes)
                        {
                            foreach (TreeNode childnode in node.Nodes)
                            {
                                if (FlagsAllowIt(ePermission, (INIPermission)childnode.Tag))
                                {
                                    // Level 0 marks the leaf grayed or hidden, every level except
                                    // 1 clears current-user option bits, and level 1 saves a
                                    // signature list further down.
                                    if (Convert.ToInt32(ePermission, Thread.CurrentThread.CurrentCulture) == 0)
                                        SetHiddenValues(childnode);
                                    if (Convert.ToInt32(ePermission, Thread.CurrentThread.CurrentCulture) != 1)
                                        RemoveCurrentUserOptionBits(childnode);

                                    // For any leaf other than the selected node, this copies the
                                    // selected node's PermissionInfo to the leaf and writes those
                                    // permission and option digits into the leaf's switch entries.
                                    UpdateTreeOptionBits(childnode);
                                    childnode.SelectedImageIndex = Convert.ToInt32(ePermission, Thread.CurrentThread.CurrentCulture);
                                    childnode.ImageIndex = Convert.ToInt32(ePermission, Thread.CurrentThread.CurrentCulture);
                                    
                                    string menuId = string.Concat(((INIPermission)childnode.Tag).MenuId);
                                    string menuKey = lstSecureGroups.SelectedItem + ":" + menuId;

                                    if (chkedComments.Checked)
                                    {
                                        if (!m_lstComments.Contains(menuKey))
                                            m_lstComments.Add(menuKey);
                                    }
                                    else
                                    {
                                        if (m_lstComments.Contains(menuKey))
                                        {
                                            m_lstRemoveComments.Add(menuKey);
                                            m_lstComments.Remove(menuKey);
                                        }
                                    }

                                    if (chkCurrentUser.Checked)
                                    {
                                        if (!m_currentUserSign.Contains(menuKey))
                                            m_currentUserSign.Add(menuKey);
                                    }

                                    else
                                    {
                                        if (m_currentUserSign.Contains(menuKey))
                                        {
                                            m_currentUserSign.Remove(menuKey);
                                            m_lstRemoveCurrentUser.Add(menuKey);
                                        }
                                    }

                                    if (Convert.ToInt32(ePermission, Thread.CurrentThread.CurrentCulture) == 1)
                                     PersistSignatures(childnode,rdDomain.Checked);

                                }
                            }
                        }
                    }
                    string grpName = lstSecureGroups.SelectedItem.ToString();
                    // If neither scope radio button is checked, no leaf changes, but this record
                    // is still written.
                    m_dataBaseEventsLog.AppendHistoryRecordLight(strNodeName, "Set all permissions", "Various States", string.Concat(((PermissionAuthorizationManager)m_ePermission)), grpName);
                }

            }
            catch (Exception ex)
            {
                DataBaseEventLog.ShowMessage(Resources.ButtonSeToSameError, Resources.ButtonSetToSame);
                CommonUtils.WriteToLogFile(ex.StackTrace, Resources.ButtonSetToSame);
            }
        }

        /// <summary>
        /// Saves a signature list for one node. Its groupNames is the group, prefixed with
        /// "private\" when flag is false, followed by ";" and the first comma-separated part of the
        /// node's Key. Its members are all items of lbAvailGroups4Sig. Private group QA with Key
        /// "K1,K2" gives "private\QA;K1".
        /// </summary>
        private void PersistSignatures(TreeNode selectedNode, bool flag)
        {
            if (selectedNode == null)
                return;

            SignatureList sigList;
            sigList = new SignatureList();

            string strPvtGrp = "";
            if (!flag)
                strPvtGrp = @"private\";

            string strKey = ((INIPermission)selectedNode.Tag).Key;
            if (strKey.Contains(","))
                strKey = strKey.Split(',')[0];

            sigList.groupNames = strPvtGrp + lstSecureGroups.SelectedItem + ";" + strKey;

            int iCount = lbAvailGroups4Sig.Items.Count;
            sigList.strMembers = new List<string>();
            for (int i = 0; i < iCount; i++)
            {
                string strMember = lbAvailGroups4Sig.Items[i].ToString();
                sigList.strMembers.Add(strMember);
            }

            // The entry is stored under "group|MenuId", using '|' rather than the ':' of
            // m_authorizations keys, and it replaces any earlier entry.
            string key = lstSecureGroups.SelectedItem + "|" + ((INIPermission)selectedNode.Tag).MenuId;
            if (signatureCollection.ContainsKey(key))
                signatureCollection.Remove(key);

            if (!signatureCollection.ContainsKey(key))
                signatureCollection.Add(key, sigList);
        }


        #endregion
    }
}
