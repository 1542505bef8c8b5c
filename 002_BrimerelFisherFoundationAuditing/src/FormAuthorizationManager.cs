using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Drawing;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using BrimerelFisher.Foundation.Auditing.CommonUtil;
using BrimerelFisher.Foundation.Auditing.CFRUtil;

using BrimerelFisher.Foundation.Auditing.XcalUserManager.Properties;

using Win32;


namespace BrimerelFisher.Foundation.Auditing.XcalUserManager
{
	public partial class FormAuthorizationManager : System.Windows.Forms.Form
	{
		#region Events

		private void btnAddSecureGroup_Click(object sender, System.EventArgs e)
		{
			try
			{
				int index = lstDomainUsers.SelectedIndex;
				if (index != -1 && lstDomainUsers.Items.Count > 0)
				{
					string csgroup = lstDomainUsers.SelectedItem.ToString();
					if (rdDomain.Checked)
					{
						lstSecureGroups.Items.Add(csgroup);
						lbAvailableSignGroups.Items.Add(csgroup);
						lstDomainUsers.Items.Remove(csgroup);
						btnAddSecureGroup.Enabled = false;
						index = lstSecureGroups.FindStringExact(csgroup);
						lstSecureGroups.SelectedIndex = index;
						btnRemoveSecureGroup.Enabled = true;
						btnExpand.Enabled = true;
					}
					else
					{
						// Private groups carry their tree state with them. The entry is taken out
						// of the non-secure map before it is inserted or overwritten in the secure
						// map, so a group is never in both maps.
						TreeInfo tinfo = privateNonSecureGroups[csgroup];
						privateNonSecureGroups.Remove(csgroup);
						lstDomainUsers.Items.Remove(csgroup);

						if (!lstSecureGroups.Items.Contains(csgroup) && !privateSecureGroups.ContainsKey(csgroup))
						{
							// A TreeInfo with null collections is not added. ReLoadTree will then
							// treat the group as new and build it with Disallowed state.
							if (tinfo.appName != null && tinfo.keyValues != null)
							{
								privateSecureGroups.Add(csgroup, tinfo);
							}
							lstSecureGroups.Items.Add(csgroup);
							//Disallowed groups should be listed under Available for signing groups
							lbAvailableSignGroups.Items.Add(csgroup);
						}
						else
						{
							privateSecureGroups[csgroup] = tinfo;
						}

						index = lstSecureGroups.FindStringExact(csgroup);

						if (index > -1)
						{
							lstSecureGroups.SelectedIndex = index;
						}

						btnAddSecureGroup.Enabled = false;
					}
                    
                    //XCAL Business rule 045-97. Adding a record to have track of all changes for the selected secure group
                    // of the operator across domain, workstation or private groups
                    m_dataBaseEventsLog.CurrentApp = m_csCurrentApp;
                    // Every promotion is written to the audit trail as "Non-secure" to "Secure",
                    // with the action name showing whether it was a domain/workstation group or a
                    // private group.
                    string actionName = "Changed domain/workstation group status";
                    if (rdPrivate.Checked)
                        actionName = "Changed private group status";

                    m_dataBaseEventsLog.AppendHistoryRecordLight(csgroup, actionName, "Non-secure", "Secure", "");
				}
			}
			catch (System.Exception ex)
			{
				//An error occurred while creating a secure group across domain, workstation or either of the private groups
				BrimerelFisher.Foundation.Auditing.CommonUtil.DataBaseEventLog.
					ShowMessage(Properties.Resources.CreateSecureGroupError,
								Properties.Resources.AddSecureGroup);
				BrimerelFisher.Foundation.Auditing.CommonUtil.CommonUtils.
					WriteToLogFile(Properties.Resources.AddSecureGroup, ex.StackTrace);
			}
		}

		/// <summary>
		/// Fills the XML tree structure when the Access group or User name is loaded for the first time
		// with respective permissions get dissabled
		/// </summary>
		/// <param name="groupName"></param>
		/// <param name="domain"></param>
		private void FillStructureWithDisallowedState(string groupName, bool domain)
		{
			foreach (TreeNode node in IDC_TREE.Nodes)
			{
				foreach (TreeNode ttNode in node.Nodes)
				{
					foreach (TreeNode optionNode in ttNode.Nodes)
					{
						optionNode.ImageIndex = 0;
						optionNode.SelectedImageIndex = 0;
					}
				}
			}
			FillNullTreeStructure(groupName, domain);
			EnableExpandTreeButton();
		}

		/// <summary>
		/// Creates the null filled structure into memory and fills with default value as "Disallowed"
		/// if the group is not found in collections
		/// </summary>
		/// <param name="groupName"></param>
		/// <param name="domain"></param>
		private void FillNullTreeStructure(string groupName, bool domain)
		{
			List<string> appColl = new List<string>();
			List<string> keyValColl = new List<string>();
			string[] tempKey = null;
			string Options = Convert.ToInt32(PermissionAuthorizationManager.Disallow,
					currentCulture).ToString(currentCulture);

			foreach (TreeNode node in IDC_TREE.Nodes)
			{
				string mlpName = node.Text;
				mlpName = GetActualName(mlpName);

				StringBuilder keyAppValues = new StringBuilder();

				foreach (TreeNode ttNode in node.Nodes)
				{
					foreach (TreeNode optionNode in ttNode.Nodes)
					{
						int ind = 0;
						string key = null;
						key = ((INIPermission)optionNode.Tag).Key;
						// tempKey stays set until a branch below uses it and clears it. A key that
						// contains both "," and "." is therefore expanded from its comma parts,
						// and the dotted truncation does not apply to it.
						if (key.Contains(","))
						{
							tempKey = key.Split(',');
						}
						if (key.Contains("."))
						{
							string[] arrkey = key.Split('.');
							string nKey = arrkey.GetValue(0).ToString();
							key = nKey;
						}
						if (keyAppValues.Length > 0)
						{
							if (tempKey != null)
							{
								for (int i = 0; i < tempKey.Length; i++)
								{
									key = tempKey[i].ToString();
									// Each entry is written as key, then the index 0, then the
									// Disallow option value. A comma-separated key writes one
									// entry per part. Example: key "A,B" gives "A0<d>,B0<d>" when
									// the list is empty, where <d> is the Disallow number.
									keyAppValues.Append("," + key + ind.ToString(
										System.Threading.Thread.CurrentThread.CurrentCulture) + Options);
								}
								tempKey = null;
							}
							else
							{
								keyAppValues.Append("," + key + ind.ToString(
									System.Threading.Thread.CurrentThread.CurrentCulture) + Options);
							}
						}
						else if (tempKey != null)
						{
							for (int i = 0; i < tempKey.Length; i++)
							{
								key = tempKey[i].ToString();
								keyAppValues.Append((i > 0 ? "," : "") + key + ind.ToString(
									System.Threading.Thread.CurrentThread.CurrentCulture) + Options);
							}
							tempKey = null;
						}
						else
						{
							keyAppValues.Append(key + ind.ToString(
								System.Threading.Thread.CurrentThread.CurrentCulture) + Options);
						}
					}
				}
				appColl.Add(mlpName);
				keyValColl.Add(keyAppValues.ToString());
			}
			// The in-memory structure is stored only while at least one secure group exists. Add
			// throws if groupName is already present, so callers must check for the key before
			// calling.
			if (lstSecureGroups.Items.Count > 0)
			{
				TreeInfo tinfo = new TreeInfo();
				tinfo.appName = appColl;
				tinfo.keyValues = keyValColl;
				if (domain)
				{
					this.secureGroupCollection.Add(groupName, tinfo);
				}
				else
				{
					this.privateSecureGroups.Add(groupName, tinfo);
				}
			}
		}

		/// <summary>
		/// Sets the structure with respective values to Image
		/// </summary>
		/// <param name="childNode"></param>
		/// <param name="value"></param>
		private void SetTreeNodeValues(TreeNode childNode, string value)
		{
			// Entries are keyed as "group:menuId", and IDC_TREE_AfterSelect and
			// RemoveCurrentUserOptionBits look them up in the same format. The two formats have to
			// stay identical.
			string comments = lstSecureGroups.SelectedItem + ":" + ((INIPermission)childNode.Tag).MenuId;
			//TS,AOC Feature Requirements.pdf -> Comment is Compulsory if “Disallowed” or “Allowed”
			if (value.EndsWith("1"))
			{
				m_lstComments.Add(comments);
			}
			if (value.EndsWith("5"))
			{
				m_lstComments.Add(comments);
				m_currentUserSign.Add(comments);
			}
			//Setting colletion when Hidden
			if (value.EndsWith("2"))
			{
				m_lstGrayed.Add(comments);
			}
			// This evaluates to 3, so a trailing "3" marks an entry as both commented and grayed.
			// "1" and "2" are separate flag values, and 3 is their sum.
			int hidden = Convert.ToInt32("1", currentCulture)
				+ Convert.ToInt32("2", currentCulture);
			if (value.EndsWith(hidden.ToString(currentCulture)))
			{
				m_lstComments.Add(comments);
				m_lstGrayed.Add(comments);
			}
			//TS,AOC Feature Requirements.pdf -> If the user must sign is "Disallowed" the "Current User" is unchecked 
			// and the check box grayed out.
			if (value.EndsWith("4"))
			{
				m_currentUserSign.Add(comments);
			}

			int length = value.Length;
			// The last character of value is the option flags and the one before it is the
			// permission image index. Example: for "KEY" + "4" + "1", the image index is 4
			// (Allowed) and the flag 1 sends the entry to the comments list. A value shorter than
			// two characters throws here.
			string nValue = value.Substring((length - 2), 1);
			childNode.ImageIndex = Convert.ToInt32(nValue,
				System.Threading.Thread.CurrentThread.CurrentCulture);
			childNode.SelectedImageIndex = Convert.ToInt32(nValue,
				System.Threading.Thread.CurrentThread.CurrentCulture);
        }

		/// <summary>
		/// Reload the tree with respective values
		/// </summary>
		/// <param name="groupName"></param>
		/// <param name="domain"></param>
		private void ReLoadTree(string groupName, bool domain)
		{
			try
			{
				//Fill the structure with disallowed state when loading the group or user name for the first time
				if (domain && !secureGroupCollection.ContainsKey(groupName))
				{
					FillStructureWithDisallowedState(groupName, domain);
				}
				else if (!domain && !privateSecureGroups.ContainsKey(groupName))
				{
					FillStructureWithDisallowedState(groupName, domain);
				}
				else
				{
					TreeInfo tinfo;
					if (domain)
					{
						tinfo = secureGroupCollection[groupName];
					}
					else
					{
						tinfo = privateSecureGroups[groupName];
					}
					foreach (TreeNode parentNode in IDC_TREE.Nodes)
					{
						int ind = parentNode.Index;
						string strValue = string.Empty;
						// Stored values are matched to tree nodes by position. This assumes
						// appName was built in the same order as IDC_TREE.Nodes. If the names
						// differ, strValue stays empty and every option falls back to its default.
						if (string.Compare(GetActualName(parentNode.Text), tinfo.appName[ind], true,
							this.currentCulture) == 0)
						{
							strValue = tinfo.keyValues[ind];
							// An empty stored value is replaced by defaults in which every key has
							// "00" (Disallowed, no flags). The defaults are written back, so later
							// loads reuse them.
							if (string.IsNullOrEmpty(strValue))
							{
								strValue = GetDefaultNodeValues(parentNode);
								tinfo.keyValues[ind] = strValue;
							}
						}
						List<string> nodeColl = m_dataBaseEventsLog.GetMembers(strValue);
						foreach (TreeNode childNode in parentNode.Nodes)
						{
							foreach (TreeNode optionNode in childNode.Nodes)
							{
								INIPermission permission = (INIPermission)optionNode.Tag;

								string key = permission.Key;
								// Only the first part of a comma key is looked up, because each
								// part is stored with the same permission.
								if (key.Contains(","))
								{
									key = key.Split(',')[0];
								}
								string nodeValue = GetNodeValue(nodeColl, key);
								if (string.IsNullOrEmpty(nodeValue))
								{
									// A key with no stored value is shown as Disallowed with no
									// option flags.
									nodeValue = key + "00";
								}
								SetTreeNodeValues(optionNode, nodeValue);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				//An error occured while reloading the tree and ond OnSelect Change event
				BrimerelFisher.Foundation.Auditing.CommonUtil.DataBaseEventLog.
					ShowMessage(Properties.Resources.ReloadTreeException, Properties.Resources.ReloadTree);
				BrimerelFisher.Foundation.Auditing.CommonUtil.CommonUtils.
					WriteToLogFile(Properties.Resources.ReloadTree, ex.StackTrace);
			}
		}

		/// <summary>
		/// Gets a string containing the default node values
		/// </summary>
		/// <param name="baseNode">Node to check</param>
		/// <returns></returns>
		private string GetDefaultNodeValues(TreeNode baseNode)
		{
			StringBuilder builder = new StringBuilder();
			foreach (TreeNode childNode in baseNode.Nodes)
			{
				foreach (TreeNode optionNode in childNode.Nodes)
				{
					INIPermission permission = (INIPermission)optionNode.Tag;

					string key = permission.Key;
					if (key.Contains(","))
					{
						for (int i = 0; i < key.Split(',').Length; i++)
						{
							string tempKey = key.Split(',')[i] + "00";
							AddNodeValues(builder, tempKey);
						}
					}
					else
					{
						string tempkey = key + "00";
						AddNodeValues(builder, tempkey);
					}
				}
			}
			return builder.ToString();
		}

		private static void AddNodeValues(StringBuilder builder, string value)
		{
			if (builder.Length == 0)
			{
				builder.Append(value);
			}
			else
			{
				builder.Append("," + value);
			}
		}

		/// <summary>
		/// Sets the node value string
		/// </summary>
		/// <param name="nodeColl">Contains the stored node values</param>
		/// <param name="key">Key value as key + 2 digit value</param>
		/// <returns></returns>
		private string GetNodeValue(List<string> nodeColl, string key)
		{
			foreach (string value in nodeColl)
			{
				// The key must be followed by exactly the two digit value, so a key that is a
				// prefix of another key does not pick up that key's value.
				if (value.StartsWith(key) && value.Length == key.Length + 2)
				{
					return value;
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Mouae Click event to show the context menu
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void IDC_TREE_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			try
			{
				m_currentNode = e.Node;
				if (e.Button == MouseButtons.Right)
				{
					IDC_TREE.SelectedNode = e.Node;

				}
				else
				//Do not show anything if its not right button click
				{
					return;
				}
				if (IDC_TREE.SelectedNode != null)
				{
					int index = IDC_TREE.SelectedNode.ImageIndex;
					// Image index 5 is excluded from the permission context menu. For such nodes
					// the permission groups are disabled instead.
					if (index != 5)
					{
						ChangeTreeNodeIndex(index);
					}
					if (e.Node.SelectedImageIndex != 5)
					{
						INIPermission permission = (INIPermission)e.Node.Tag;
						// Context menu items 0 to 4 map in order to Disallowed, Signature,
						// Supervisor, Password and Allowed. The option bits decide which of them
						// are shown.
						cntxtPermissions.Items[0].Visible = permission.CheckOptionAgainst(OptionBits.DisableDisallowed);
						cntxtPermissions.Items[1].Visible = permission.CheckOptionAgainst(OptionBits.DisableSignature);
						cntxtPermissions.Items[2].Visible = permission.CheckOptionAgainst(OptionBits.DisableSupervisor);
						cntxtPermissions.Items[3].Visible = permission.CheckOptionAgainst(OptionBits.DisablePassword);
						cntxtPermissions.Items[4].Visible = permission.CheckOptionAgainst(OptionBits.DisableAllowed);
						//Setting the respective context menu and make the options visible/invisible accordingly
						e.Node.ContextMenuStrip = this.cntxtPermissions;
					}
					else
					{
						//When user must sign is dissallowed do not enable the context menu
						EnableGroups(false);
					}
				}
				else
				{
					EnableGroups(false);
				}
			}
			catch (Exception ex)
			{
				//An error occured while reloading the tree and ond OnSelect Change event
				BrimerelFisher.Foundation.Auditing.CommonUtil.DataBaseEventLog.
					ShowMessage(Properties.Resources.ReloadTreeException, "Treenode MouseClick");
				BrimerelFisher.Foundation.Auditing.CommonUtil.CommonUtils.
					WriteToLogFile("Treenode MouseClick", ex.StackTrace);
			}
		}

		/// <summary>
		/// Changes the state of the checkbox used in the Windows Xp style context menu
		/// </summary>
		/// <param name="Index"></param>
		private void ChangeTreeNodeIndex(int Index)
		{
			// The cases are the image indexes 0 to 4 in the same order as the context menu. Any
			// other index leaves the controls unchanged.
			switch (Index)
			{
				case (int)PermissionAuthorizationManager.Disallow:
					rdDisallowed.Checked = true;
					grpBoxDisallowed.Enabled = true;
					grpBoxOthers.Enabled = false;
					grpBoxSignatureLst.Enabled = false;
					//Always indicates when user must sign as disabled for all options except sig
					chkCurrentUser.Enabled = false;
					grpBoxMove.Enabled = false;
					btnSignatureMoveUp.Enabled = false;
					btnSignatureMoveDown.Enabled = false;
					break;
				case (int)PermissionAuthorizationManager.SignatureList:
					rdSignatureLst.Checked = true;
					grpBoxDisallowed.Enabled = false;
					grpAvailable.Enabled = true;
					grpBoxOthers.Enabled = true;
					grpBoxSignatureLst.Enabled = true;
					if (lbAvailGroups4Sig.Items.Count > 0)
					{
						chkCurrentUser.Enabled = true;
					}
					else
					{
						chkCurrentUser.Enabled = false;
					}
					grpBoxMove.Enabled = true;
					btnSignatureMoveUp.Enabled = false;
					btnSignatureMoveDown.Enabled = false;
					break;
				case (int)PermissionAuthorizationManager.SuperPass:
					rdSupervisor.Checked = true;
					grpBoxOthers.Enabled = true;
					grpBoxSignatureLst.Enabled = false;
					grpBoxDisallowed.Enabled = false;
					break;
				case (int)PermissionAuthorizationManager.Password:
					rdPasswordRequired.Checked = true;
					grpBoxDisallowed.Enabled = false;
					grpBoxOthers.Enabled = true;
					grpBoxSignatureLst.Enabled = false;
					break;
				case (int)PermissionAuthorizationManager.Allow:   // Allowed
					rdAllowed.Checked = true;
					grpBoxOthers.Enabled = true;
					grpBoxSignatureLst.Enabled = false;
					grpBoxDisallowed.Enabled = false;
					break;
				default:
					return;
			}
		}

		/// <summary>
		/// Invoked when the groups need to be enabled or disabled
		/// </summary>
		/// <param name="flag"></param>
		private void EnableGroups(bool flag)
		{
			grpBoxAll.Enabled = flag;
			grpboxPermissions.Enabled = flag;
			grpBoxDisallowed.Enabled = flag;
			grpBoxOthers.Enabled = flag;
			grpBoxSignatureLst.Enabled = flag;
		}

		/// <summary>
		/// Invoked on OnSelect change of lstDomainUsers
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void lstDomainUsers_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (lstDomainUsers.Items.Count > 0)
			{
				if (lstDomainUsers.SelectedIndex != -1)
				{
					lstSecureGroups.SelectedItem = null;
					//Finally got to the bugz! When user selects an item in Available Domain/ Workstation/ or either of the private groups
					//m_currentNode anyways needs to be blank, but in a case where you define a custom profile (enable with password & comments for a subarct) 
					//for a sub-act in admin tool, and go to user manager, and create a new group and select small group, for sub-act node 
					//value was retained! This was causing the xml to get tampered when change has to be saved for a current group, memberid in m_currentNode
					//was causing the current custom profile to be applied to all the selected modes before, after selecting one!, below step is required!
					m_currentNode = null;
					if (lstSecureGroups.SelectedIndex == -1)
					{
						btnRemoveSecureGroup.Enabled = false;
						btnExpand.Enabled = false;
					}
					EnableGroups(false);
					// The tree is cleared whenever a non-secure group is selected, because
					// permissions are shown only for secure groups.
					IDC_TREE.Nodes.Clear();
					IDC_TREE.Visible = false;
					btnAddSecureGroup.Enabled = true;
				}
				else
				{
					btnAddSecureGroup.Enabled = false;
				}
			}
		}

		/// <summary>
		/// Invoked when any node in the tree is selected
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void IDC_TREE_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			try
			{
				if (lstSecureGroups.SelectedIndex == -1)
				{
					return;
				}

				SecureTemplateFolderSetCtrl();

				if (IDC_TREE.SelectedNode != null && IDC_TREE.SelectedNode.ImageIndex != 5)
				{
					grpboxPermissions.Enabled = true;
					grpBoxAll.Enabled = true;
					grpSecureFolders.Enabled = false;
					grpSecureTemplateFolder.Enabled = false;
					grpBoxDisallowed.Enabled = true;
					// The grandparent of an option node is the application node. The workbook
					// folders are only filled when that application is LCquan.
					AddWorkBookItemsToSecureFolder(IDC_TREE.SelectedNode.Parent.Parent);
					DisablePermissions(IDC_TREE.SelectedNode);

					// The first segment of the full path is the application name, which is used as
					// the current app for audit entries.
					string[] arrMenuPath = IDC_TREE.SelectedNode.FullPath.Split('\\');
					m_csCurrentApp = arrMenuPath[0].ToString();

					ChangeTreeNodeIndex(IDC_TREE.SelectedNode.SelectedImageIndex);
				}
				else
				{
					grpboxPermissions.Enabled = false;
					grpBoxOthers.Enabled = false;
					grpBoxAll.Enabled = false;
					grpBoxSignatureLst.Enabled = false;
					grpSecureFolders.Enabled = false;
					grpSecureTemplateFolder.Enabled = false;
					m_csCurrentApp = IDC_TREE.SelectedNode.Text;
					TreeNode tempNode = IDC_TREE.SelectedNode;
					if (IDC_TREE.SelectedNode.Parent != null)
					{
						tempNode = IDC_TREE.SelectedNode.Parent;
					}
					AddWorkBookItemsToSecureFolder(tempNode);
				}
				if (IDC_TREE.SelectedNode.ImageIndex == (int)PermissionAuthorizationManager.Disallow)
				{
					grpBoxDisallowed.Enabled = true;
				}
				else
				{
					grpBoxDisallowed.Enabled = false;
				}
				RecallSignatureList(IDC_TREE.SelectedNode);
				string menuID = "";
				if (IDC_TREE.SelectedNode.Tag != null)
				{
					menuID = ((INIPermission)IDC_TREE.SelectedNode.Tag).MenuId.ToString();
				}
				// This lookup key must match the "group:menuId" format used in SetTreeNodeValues.
				string commet = lstSecureGroups.SelectedItem + ":" + menuID;
				if (m_lstGrayed.Contains(commet))
				{
					rdbGrayed.Checked = true;
				}
				else
				{
					rdbHidden.Checked = true;
				}
				m_nRadioVisibility = rdbGrayed.Checked ? 1 : 0;
				if (m_currentUserSign.Contains(commet))
				{
					chkCurrentUser.Checked = true;
				}
				else
				{
					chkCurrentUser.Checked = false;
				}

				btnAddSignature.Enabled = false;
				if (lbAvailGroups4Sig.Items.Count > 0)
				{
					btnRemoveSignature.Enabled = true;
				}
				else
				{
					btnRemoveSignature.Enabled = false;
				}
				PersistValuesForComments(IDC_TREE.SelectedNode.Parent, IDC_TREE.SelectedNode.ImageIndex, commet);
			}
			catch (Exception ex)
			{
				//An error occured while reloading the tree and ond OnSelect Change event
				BrimerelFisher.Foundation.Auditing.CommonUtil.DataBaseEventLog.
					ShowMessage(Properties.Resources.ReloadTreeException, "IDC_TREE_AfterSelect");
				BrimerelFisher.Foundation.Auditing.CommonUtil.CommonUtils.
					WriteToLogFile("IDC_TREE_AfterSelect", ex.StackTrace);
			}
		}

		/// <summary>
		/// Invoked to recall the signature groups when the user must sign is set to abjority/ supervisor
		/// </summary>
		/// <param name="selectedNode"></param>
		private void RecallSignatureList(TreeNode selectedNode)
		{
			if (selectedNode != null && selectedNode.Parent != null && selectedNode.Parent.Parent != null &&
				selectedNode.ImageIndex == 1)
			{
				// Signature lists are keyed by the selected secure group plus the generated menu
				// id.
				string key = lstSecureGroups.SelectedItem.ToString() + "|" + (m_dataBaseEventsLog.GenerateMenuID(
					selectedNode.Parent.Parent.Text, selectedNode.Parent.Text, selectedNode.Text));
				SignatureList sList;
				sList = new SignatureList();
				if (signatureCollection.ContainsKey(key))
				{
					sList = signatureCollection[key];
				}
				lbAvailGroups4Sig.Items.Clear();

				foreach (string group in lstSecureGroups.Items)
				{
					if (!lbAvailableSignGroups.Items.Contains(group))
					{
						lbAvailableSignGroups.Items.Add(group);
					}
				}

				if (!string.IsNullOrEmpty(sList.groupNames) && sList.strMembers != null && sList.strMembers.Count > 0)
				{
					string strGroups = sList.groupNames;
					string strMembers = string.Empty;
					List<string> MemberColl = sList.strMembers;

					if (strGroups.Contains(";"))
					{
						// groupNames is expected to look like "group;member,...". Only the first
						// group and the first member are used, and for private groups the part
						// before "\\" is dropped. A group name without "\\" makes the [1] index
						// throw.
						string[] strarr = strGroups.Split(';');
						strGroups = strarr[0];
                        if (rdPrivate.Checked)
                            strGroups = strGroups.Split('\\')[1];
						strMembers = strarr[1];
						if (strMembers.Contains(","))
						{
							strMembers = strMembers.Split(',')[0];
						}
					}
					string key1 = GetActualName(selectedNode.Parent.Parent.Text) + "|" + selectedNode.Parent.Text 
						+ "|" + selectedNode.Text + "=" + strMembers;
					// Saved members are restored only when the translation entry exists and the
					// stored group matches the selected group, ignoring case.
					if (m_lstTranslation.Contains(key1) && string.Compare(strGroups,
						lstSecureGroups.SelectedItem.ToString(), true, this.currentCulture) == 0)
					{
						foreach (string Grpmember in MemberColl)
						{
							if (!lbAvailGroups4Sig.Items.Contains(Grpmember))
							{
								lbAvailGroups4Sig.Items.Add(Grpmember);
							}
							lbAvailableSignGroups.Items.Remove(Grpmember);
						}
						if (lbAvailGroups4Sig.Items.Count > 0)
						{
							lbAvailGroups4Sig.SelectedIndex = lbAvailGroups4Sig.Items.Count - 1;
						}
					}
				}
				else
				{
					MoveGroups();
				}
			}
			else
			{
				MoveGroups();
			}
		}
		private void MoveGroups()
		{
			if (lbAvailGroups4Sig.Items.Count > 0)
			{
				// The items are copied first because removing from a ListBox collection while
				// enumerating it throws.
				List<string> items = new List<string>();
				foreach (string item in lbAvailGroups4Sig.Items)
				{
					items.Add(item);
				}
				foreach (string sGroup in items)
				{
					if (lstSecureGroups.Items.Contains(sGroup))
					{
						lbAvailableSignGroups.Items.Add(sGroup);
					}
					lbAvailGroups4Sig.Items.Remove(sGroup);
				}
			}
		}

		private void AddWorkBookItemsToSecureFolder(TreeNode node)
		{
			if (node != null && string.Compare(node.Text, "LCquan", true, this.currentCulture) == 0)
			{
				grpSecureFolders.Enabled = true;
				grpSecureTemplateFolder.Enabled = true;

				m_csCurrentApp = "LCquan";

				List<string> list = new List<string>();
				if (WorkBookPathCollection.ContainsKey(m_csCurrentApp))
				{
					list = WorkBookPathCollection[m_csCurrentApp];
				}
				for (int idx = 0; idx < list.Count; idx++)
				{
					if (!string.IsNullOrEmpty(list[idx]) && !m_lbWorkBookPaths.Items.Contains(list[idx]))
					{
						m_lbWorkBookPaths.Items.Add(list[idx]);
					}
				}
			}
			else
			{
				m_lbWorkBookPaths.Items.Clear();
			}
		}

		private void DisablePermissions(TreeNode treeNode)
		{
			if (treeNode != null && treeNode.Tag != null)
			{
				INIPermission existPermission = (INIPermission)treeNode.Tag;
				rdDisallowed.Enabled = existPermission.CheckOptionAgainst(OptionBits.DisableDisallowed);
				rdSignatureLst.Enabled = existPermission.CheckOptionAgainst(OptionBits.DisableSignature);
				rdSupervisor.Enabled = existPermission.CheckOptionAgainst(OptionBits.DisableSupervisor);
				rdPasswordRequired.Enabled = existPermission.CheckOptionAgainst(OptionBits.DisablePassword);
				rdAllowed.Enabled = existPermission.CheckOptionAgainst(OptionBits.DisableAllowed);
				rdbHidden.Enabled = existPermission.CheckOptionAgainst(OptionBits.DisableHidden);
				rdbGrayed.Enabled = existPermission.CheckOptionAgainst(OptionBits.DisableGrayed);
				chkedComments.Enabled = existPermission.CheckOptionAgainst(OptionBits.DisableComment);

			}
			else
			{
				rdSignatureLst.Enabled = true;
				rdSupervisor.Enabled = true;
				rdPasswordRequired.Enabled = true;
			}
		}

		private void rdDisallowed_Click(object sender, System.EventArgs e)
		{
			try
			{
				if (lstSecureGroups.SelectedIndex > -1)
				{
					string csgroup = lstSecureGroups.SelectedItem.ToString();
					int index = Convert.ToInt32(PermissionAuthorizationManager.Disallow, currentCulture);
					// The audit entry is written only when the permission actually changes.
					// LogEvents also updates the node image, so it must run before
					// UpdateTreePermission.
					if (IDC_TREE.SelectedNode.ImageIndex != index && !string.IsNullOrEmpty(csgroup))
					{
						LogEvents(IDC_TREE.SelectedNode, index, csgroup);
					}
					m_ePermission = index;
					grpBoxDisallowed.Enabled = true;
					grpBoxOthers.Enabled = false;
					grpBoxSignatureLst.Enabled = false;
					//Always indicates when user must sign as disabled for all options except sig
					chkCurrentUser.Enabled = false;
					grpBoxMove.Enabled = false;
					btnSignatureMoveUp.Enabled = false;
					btnSignatureMoveDown.Enabled = false;

					UpdateTreePermission(m_ePermission, IDC_TREE.SelectedNode);

				}
			}
			catch (Exception ex)
			{
				BrimerelFisher.Foundation.Auditing.CommonUtil.DataBaseEventLog.
					ShowMessage(ex.Message, "Disallowed Click");
			}
		}

		private void LogEvents(TreeNode node, int Index, string secureGroup)
		{
			if (node != null && node.Parent != null && node.Parent.Parent != null)
			{
				// The previous value has to be read before the image index is overwritten, or the
				// audit would record the same value as both old and new.
				string preValue = GetPermissions(node.ImageIndex);
				node.ImageIndex = Index;
				node.SelectedImageIndex = Index;
				string curValue = GetPermissions(Index);
				string logEntry = node.Parent.Text + "|" + node.Text;
				m_dataBaseEventsLog.CurrentApp = node.Parent.Parent.Text;
				if (rdPrivate.Checked)
				{
					// Private groups are given the "Private\\" prefix in the audit trail so they
					// can be told apart from domain groups with the same name.
					secureGroup = "Private\\" + secureGroup;
				}
				m_dataBaseEventsLog.AddAuditEntry(logEntry, "Permission", preValue, curValue, secureGroup);
			}
		}

		private void rdSignatureLst_Click(object sender, System.EventArgs e)
		{
			try
			{
				if (lstSecureGroups.SelectedIndex > -1)
				{
					string csgroup = lstSecureGroups.SelectedItem.ToString();
					int index = Convert.ToInt32(PermissionAuthorizationManager.SignatureList, currentCulture);
					if (IDC_TREE.SelectedNode.ImageIndex != index && !string.IsNullOrEmpty(csgroup))
					{
						LogEvents(IDC_TREE.SelectedNode, index, csgroup);
					}
					m_ePermission = index;
					grpBoxDisallowed.Enabled = false;
					grpAvailable.Enabled = true;

					grpBoxOthers.Enabled = true;
					grpBoxSignatureLst.Enabled = true;
					chkCurrentUser.Enabled = false;
					grpBoxMove.Enabled = true;
					btnSignatureMoveUp.Enabled = false;
					btnSignatureMoveDown.Enabled = false;

					btnAddSignature.Enabled = false;
					if (lbAvailGroups4Sig.SelectedIndex > -1)
					{
						btnRemoveSignature.Enabled = true;
					}
					else
					{
						btnRemoveSignature.Enabled = false;
					}

					UpdateTreePermission(m_ePermission, IDC_TREE.SelectedNode);

				}
			}
			catch (Exception ex)
			{
				BrimerelFisher.Foundation.Auditing.CommonUtil.DataBaseEventLog.
					ShowMessage(ex.Message, "SignatureList Click");
			}
		}

		private void rdPasswordRequired_Click(object sender, System.EventArgs e)
		{
			try
			{
				if (lstSecureGroups.SelectedIndex > -1)
				{
					string csgroup = lstSecureGroups.SelectedItem.ToString();
					int index = Convert.ToInt32(PermissionAuthorizationManager.Password, currentCulture);

					if (IDC_TREE.SelectedNode.ImageIndex != index && !string.IsNullOrEmpty(csgroup))
					{
						LogEvents(IDC_TREE.SelectedNode, index, csgroup);
					}
					
					grpBoxDisallowed.Enabled = false;
					grpBoxOthers.Enabled = true;
					grpBoxSignatureLst.Enabled = false;

					m_ePermission = index;
					//TS,AOC Feature Requirements.pdf -> If the user must sign is "Disallowed" the "Current User" is unchecked 
					// and the check box grayed out.
					RemoveCurrentUserOptionBits(IDC_TREE.SelectedNode);

					UpdateTreePermission(m_ePermission, IDC_TREE.SelectedNode);

				}
			}
			catch (Exception ex)
			{
				BrimerelFisher.Foundation.Auditing.CommonUtil.DataBaseEventLog.
					ShowMessage(ex.Message, "Password Click");
			}
		}
		private void RemoveCurrentUserOptionBits(TreeNode node)
		{
			string menuID = ((INIPermission)node.Tag).MenuId.ToString();
			string commet = lstSecureGroups.SelectedItem + ":" + menuID;
			if (m_currentUserSign.Contains(commet))
			{
				m_currentUserSign.Remove(commet);
				m_lstRemoveCurrentUser.Add(commet);
				// Removing the current-user-sign flag also resets m_nUserMustSign before the
				// option bits are rewritten, because the current user cannot sign under the
				// password or supervisor permission.
				m_nUserMustSign = 0;
				UpdateTreeOptionBits(node);
			}
		}
		private void rdSupervisor_Click(object sender, System.EventArgs e)
		{
			try
			{
				if (lstSecureGroups.SelectedIndex > -1)
				{
					string csgroup = lstSecureGroups.SelectedItem.ToString();
					int index = Convert.ToInt32(PermissionAuthorizationManager.SuperPass, currentCulture);

					if (IDC_TREE.SelectedNode.ImageIndex != index && !string.IsNullOrEmpty(csgroup))
					{
						LogEvents(IDC_TREE.SelectedNode, index, csgroup);
					}
					grpBoxOthers.Enabled = true;
					grpBoxSignatureLst.Enabled = false;
					grpBoxDisallowed.Enabled = false;
					m_ePermission = index;
					//TS,AOC Feature Requirements.pdf -> If the user must sign is "Disallowed" the "Current User" is unchecked 
					// and the check box grayed out.
					RemoveCurrentUserOptionBits(IDC_TREE.SelectedNode);

					UpdateTreePermission(m_ePermission, IDC_TREE.SelectedNode);

				}
			}
			catch (Exception ex)
			{
				BrimerelFisher.Foundation.Auditing.CommonUtil.DataBaseEventLog.
					ShowMessage(ex.Message, "Supervisor Click");
			}
		}

		private void rdAllowed_Click(object sender, System.EventArgs e)
		{
			try
			{
				if (lstSecureGroups.SelectedIndex > -1)
				{
					string csgroup = lstSecureGroups.SelectedItem.ToString();
					int index = Convert.ToInt32(PermissionAuthorizationManager.Allow, currentCulture);

					if (IDC_TREE.SelectedNode.ImageIndex != index && !string.IsNullOrEmpty(csgroup))
					{
						LogEvents(IDC_TREE.SelectedNode, index, csgroup);
					}
					
					grpBoxOthers.Enabled = true;
					grpBoxSignatureLst.Enabled = false;
					grpBoxDisallowed.Enabled = false;
					m_ePermission = index;

					UpdateTreePermission(m_ePermission, IDC_TREE.SelectedNode);

				}
			}
			catch (Exception ex)
			{
				BrimerelFisher.Foundation.Auditing.CommonUtil.DataBaseEventLog.
					ShowMessage(ex.Message, "Allowed Click");
			}
		}
        #endregion
    }
}
