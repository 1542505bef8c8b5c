using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using BrimerelFisher.Foundation.Auditing.CommonUtil;
using BrimerelFisher.Foundation.Auditing.XcalUserManager.Properties;
using BrimerelFisher.Foundation.NativeMethods.Win32;

namespace BrimerelFisher.Foundation.Auditing.XcalUserManager
{
    /// <summary>
    /// The form's start, its state and the tree of the secured applications. An application is
    /// secured by its .ini file in the security folder: the optional "[System]" line "True Name=..."
    /// gives the name shown, every other section is a menu and each of its lines an item,
    /// "item=ids[.option]" (ids as the application asks them, option the OptionBits it refuses).
    /// </summary>
    public partial class FormAuthorizationManager : Form
    {
        #region Fields

        private DataBaseEventLog m_dataBaseEventsLog;
        private CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
        private string m_localName;
        private string m_domainName;
        private List<string> m_lstLocalGroups = new List<string>();
        private List<string> m_lstDomainGroups = new List<string>();

        // The secured applications: their names (as in the files), the names shown, their items.
        private List<string> m_currentApplications = new List<string>();
        private ListBox m_lstAppNameBox = new ListBox();
        private Dictionary<string, string> m_trueNames = new Dictionary<string, string>();
        private List<INIPermission> m_permissionList = new List<INIPermission>();
        private Dictionary<string, INIPermission> m_treePermissions = new Dictionary<string, INIPermission>();
        private List<string> m_lstTranslation = new List<string>();

        // The settings: each secure group's permission values per application, members, signatures, folders.
        private Dictionary<string, TreeInfo> secureGroupCollection = new Dictionary<string, TreeInfo>();
        private Dictionary<string, TreeInfo> privateSecureGroups = new Dictionary<string, TreeInfo>();
        private Dictionary<string, TreeInfo> privateNonSecureGroups = new Dictionary<string, TreeInfo>();
        private Dictionary<string, List<string>> pvtGroupMemberCollection = new Dictionary<string, List<string>>();
        private Dictionary<string, SignatureList> signatureCollection = new Dictionary<string, SignatureList>();
        private Dictionary<string, PermissionInfo> m_authorizations = new Dictionary<string, PermissionInfo>();
        private Dictionary<string, List<string>> WorkBookPathCollection = new Dictionary<string, List<string>>();
        private Dictionary<string, string> SecureTemplateFolders = new Dictionary<string, string>();
        private List<string> processAuthorization = new List<string>();
        private List<string> m_predefinedComments = new List<string>();
        private string privateMode;

        // "group:menu id" of the items with comment, current user must sign and grayed set or removed.
        private List<string> m_lstComments = new List<string>();
        private List<string> m_lstRemoveComments = new List<string>();
        private List<string> m_currentUserSign = new List<string>();
        private List<string> m_lstRemoveCurrentUser = new List<string>();
        private List<string> m_lstGrayed = new List<string>();
        private List<string> m_lstRemoveGrayed = new List<string>();

        private TreeNode m_currentNode;
        private string m_csCurrentApp = string.Empty;
        private int m_ePermission;
        private int m_nComment;
        private int m_nRadioVisibility;
        private int m_nUserMustSign;
        private bool m_isFirstLoaded;
        private bool isCancelled;
        private bool m_bCFR21_PART_11;
        private StreamReader m_streamReader;

        private System.ComponentModel.IContainer components;
        private GroupBox grpAvailable, grpSecure, groupBox2, grpSecureFolders, grpboxPermissions, grpBoxDisallowed,
            grpBoxSignatureLst, grpBoxMove, grpBoxOthers, grpBoxAll, grpSecureTemplateFolder;
        private RadioButton rdPrivate, rdDomain, rdAllowed, rdPasswordRequired, rdSupervisor, rdSignatureLst, rdDisallowed,
            rdbGrayed, rdbHidden, rdThisapp, rdAllApps;
        private ListBox lstDomainUsers, lstSecureGroups, m_lbWorkBookPaths, lbAvailGroups4Sig, lbAvailableSignGroups;
        private Panel panel1;
        private TreeView IDC_TREE;
        private ImageList lmgLst;
        private Button btnExpand, btnAddSecureGroup, btnRemoveSecureGroup, btnDelete, btnCreate, btnEdit, btnDeleteWorkBook,
            btnAddFolder, btnSignatureMoveDown, btnSignatureMoveUp, btnRemoveSignature, btnAddSignature, btnSettoSame, btnOk,
            btnCancel, btnHistorylog, btnPrint, btnExport, btnImport, btnHelp, btnBrowseSecureTemplateFolder;
        private ContextMenuStrip cntxtMenu, cntxtPermissions;
        private ToolStripMenuItem membersToolStripMenuItem, globallySetToToolStripMenuItem, cntxtDisallow, cntxtSignatureLst,
            cntxtSupervisor, cntxtPassword, cntxtAllow, inheritFromToolStripMenuItem, createGroupToolStripMenuItem,
            disallowToolStripMenuItem, signatureListToolStripMenuItem, superVisorPasswordToolStripMenuItem,
            passwordToolStripMenuItem, allowedToolStripMenuItem;
        private CheckBox chkComments, chkCurrentUser, chkedComments;
        private Label label1, label2;
        private PrintDialog printDialog1;
        private System.Drawing.Printing.PrintDocument printDocument1;
        private ToolTip toolTip1;
        private TextBox editSecureTemplateFolder;
        private StatusBar statusSave;
        private FolderBrowserDialog folderBrowserDialog;

        #endregion

        public FormAuthorizationManager()
        {
            InitializeComponent();
            m_dataBaseEventsLog = new DataBaseEventLog(Constants.ApplicationName);
        }

        private void frmAuthrizationManager_Load(object sender, EventArgs e)
        {
            m_localName = Environment.MachineName;
            m_domainName = Environment.UserDomainName;
            if (string.Compare(m_domainName, m_localName, true, currentCulture) == 0)
            {
                m_lstLocalGroups = NetApi32.EnumLocalGroups();
            }
            else
            {
                m_lstDomainGroups = DomainGroupsHelper.EnumGroupsInAllDomains(m_domainName);
            }
            LoadApplications(CommonUtils.GetXcaliburIniFilesPath);
            m_bCFR21_PART_11 = m_dataBaseEventsLog.IsConfigured();
            if (m_bCFR21_PART_11)
            {
                m_dataBaseEventsLog.AddAuditEvent(Constants.ApplicationSatrted, string.Empty, string.Empty);
                m_dataBaseEventsLog.Commit(string.Empty, string.Empty);
            }
        }

        /// <summary>
        /// Reads the secured applications' .ini files of the folder (see the class comment).
        /// </summary>
        private void LoadApplications(string folder)
        {
            string[] files = Directory.Exists(folder) ? Directory.GetFiles(folder, "*.ini") : new string[0];
            Array.Sort(files, StringComparer.OrdinalIgnoreCase);
            foreach (string file in files)
            {
                IniFileHandler ini = IniFileHandler.ReadIni(file);
                string application = Path.GetFileNameWithoutExtension(file);
                string trueName = ini == null ? null : ini.GetValue(Constants.System, Constants.TrueName);
                m_trueNames[application] = string.IsNullOrEmpty(trueName) ? application : trueName;
                m_currentApplications.Add(application);
                m_lstAppNameBox.Items.Add(application);
                foreach (string menu in ini == null ? new List<string>() : ini.GetSections())
                {
                    if (string.Compare(menu, Constants.System, true, currentCulture) == 0)
                    {
                        continue;
                    }
                    foreach (string item in ini.GetKeys(menu))
                    {
                        string value = ini.GetValue(menu, item);
                        int dot = value.IndexOf('.');
                        var permission = new INIPermission
                        {
                            MenuId = m_dataBaseEventsLog.GenerateMenuID(GetTrueName(application), menu, item),
                            Permission = value,
                            Key = (dot < 0 ? value : value.Substring(0, dot)).Replace(" ", string.Empty),
                            Option = dot < 0 ? 0 : int.Parse(value.Substring(dot + 1), CultureInfo.InvariantCulture),
                            Path = application + Constants.NodeSeparator + menu + Constants.NodeSeparator + item,
                        };
                        m_permissionList.Add(permission);
                        m_treePermissions[permission.MenuId.ToString(CultureInfo.InvariantCulture)] = permission;
                        m_lstTranslation.Add(application + "|" + menu + "|" + item + "=" + permission.Key.Split(',')[0]);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the tree: applications, their menus, and the menus' items (with their permission).
        /// </summary>
        private void FillTreeView()
        {
            IDC_TREE.BeginUpdate();
            IDC_TREE.Nodes.Clear();
            foreach (string application in m_currentApplications)
            {
                IDC_TREE.Nodes.Add(application, GetTrueName(application), 5, 5);
            }
            foreach (INIPermission permission in m_permissionList)
            {
                string[] path = permission.Path.Split(':');
                TreeNode application = IDC_TREE.Nodes[path[0]];
                TreeNode menu = application.Nodes[path[1]] ?? application.Nodes.Add(path[1], path[1], 5, 5);
                menu.Nodes.Add(path[2], path[2], 0, 0).Tag = permission;
            }
            IDC_TREE.EndUpdate();
        }

        /// <summary>
        /// The name shown for an application.
        /// </summary>
        private string GetTrueName(string application)
        {
            string trueName;
            return m_trueNames.TryGetValue(application, out trueName) ? trueName : application;
        }

        /// <summary>
        /// The application's name (as in the files) of a name shown.
        /// </summary>
        private string GetActualName(string trueName)
        {
            foreach (KeyValuePair<string, string> name in m_trueNames)
            {
                if (name.Value == trueName)
                {
                    return name.Key;
                }
            }
            return trueName;
        }

        /// <summary>
        /// The application of the selected tree node, or an empty string.
        /// </summary>
        private string GetSelectedAppName()
        {
            TreeNode node = IDC_TREE.SelectedNode;
            while (node != null && node.Parent != null)
            {
                node = node.Parent;
            }
            return node == null ? string.Empty : GetActualName(node.Text);
        }

        /// <summary>
        /// Takes the secure template folder of the edit box for the application, auditing a change.
        /// </summary>
        private void SecureTemplateFolderGetCtrl(string application)
        {
            if (string.IsNullOrEmpty(application))
            {
                return;
            }
            string oldFolder;
            SecureTemplateFolders.TryGetValue(application, out oldFolder);
            if ((oldFolder ?? string.Empty) != editSecureTemplateFolder.Text)
            {
                SecureTemplateFolders[application] = editSecureTemplateFolder.Text;
                m_dataBaseEventsLog.CurrentApp = application;
                m_dataBaseEventsLog.AddAuditEntry(Constants.SecureTemplateFolderSectionName, Resources.Folder, oldFolder ?? string.Empty,
                    editSecureTemplateFolder.Text, lstSecureGroups.SelectedItem == null ? string.Empty : lstSecureGroups.SelectedItem.ToString());
            }
        }

        /// <summary>
        /// Shows the secure template folder of the selected application.
        /// </summary>
        private void SecureTemplateFolderSetCtrl()
        {
            string folder;
            SecureTemplateFolders.TryGetValue(GetSelectedAppName(), out folder);
            editSecureTemplateFolder.Text = folder ?? string.Empty;
        }

        private void EnableExpandTreeButton()
        {
            btnExpand.Enabled = IDC_TREE.Nodes.Count > 0;
        }

        private void btnExpand_Click(object sender, EventArgs e)
        {
            if (Convert.ToInt32(btnExpand.Tag, currentCulture) == 0)
            {
                IDC_TREE.ExpandAll();
            }
            else
            {
                IDC_TREE.CollapseAll();
            }
        }

        private void IDC_TREE_AfterExpand(object sender, TreeViewEventArgs e)
        {
            btnExpand.Text = Resources.CollapseTree;
            btnExpand.Tag = 1;
        }

        private void IDC_TREE_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            foreach (TreeNode node in IDC_TREE.Nodes)
            {
                if (node.IsExpanded)
                {
                    return;
                }
            }
            btnExpand.Text = Resources.ExpandTree;
            btnExpand.Tag = 0;
        }

        private void IDC_TREE_Click(object sender, EventArgs e)
        {
            m_currentNode = IDC_TREE.SelectedNode;
        }

        private void IDC_TREE_KeyUp(object sender, KeyEventArgs e)
        {
            m_currentNode = IDC_TREE.SelectedNode;
        }
    }
}
