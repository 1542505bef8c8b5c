namespace BrimerelFisher.Foundation.Auditing.XcalUserManager
{
    partial class FormAuthorizationManager
    {
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormAuthorizationManager));
            this.grpAvailable = new System.Windows.Forms.GroupBox();
            this.rdPrivate = new System.Windows.Forms.RadioButton();
            this.rdDomain = new System.Windows.Forms.RadioButton();
            this.lstDomainUsers = new System.Windows.Forms.ListBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.IDC_TREE = new System.Windows.Forms.TreeView();
            this.lmgLst = new System.Windows.Forms.ImageList(this.components);
            this.btnExpand = new System.Windows.Forms.Button();
            this.btnAddSecureGroup = new System.Windows.Forms.Button();
            this.btnRemoveSecureGroup = new System.Windows.Forms.Button();
            this.grpSecure = new System.Windows.Forms.GroupBox();
            this.btnDelete = new System.Windows.Forms.Button();
            this.btnCreate = new System.Windows.Forms.Button();
            this.lstSecureGroups = new System.Windows.Forms.ListBox();
            this.cntxtMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.membersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.globallySetToToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cntxtDisallow = new System.Windows.Forms.ToolStripMenuItem();
            this.cntxtSignatureLst = new System.Windows.Forms.ToolStripMenuItem();
            this.cntxtSupervisor = new System.Windows.Forms.ToolStripMenuItem();
            this.cntxtPassword = new System.Windows.Forms.ToolStripMenuItem();
            this.cntxtAllow = new System.Windows.Forms.ToolStripMenuItem();
            this.inheritFromToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.createGroupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.btnEdit = new System.Windows.Forms.Button();
            this.chkComments = new System.Windows.Forms.CheckBox();
            this.grpSecureFolders = new System.Windows.Forms.GroupBox();
            this.m_lbWorkBookPaths = new System.Windows.Forms.ListBox();
            this.btnDeleteWorkBook = new System.Windows.Forms.Button();
            this.btnAddFolder = new System.Windows.Forms.Button();
            this.grpboxPermissions = new System.Windows.Forms.GroupBox();
            this.rdAllowed = new System.Windows.Forms.RadioButton();
            this.rdPasswordRequired = new System.Windows.Forms.RadioButton();
            this.rdSupervisor = new System.Windows.Forms.RadioButton();
            this.rdSignatureLst = new System.Windows.Forms.RadioButton();
            this.rdDisallowed = new System.Windows.Forms.RadioButton();
            this.grpBoxDisallowed = new System.Windows.Forms.GroupBox();
            this.rdbGrayed = new System.Windows.Forms.RadioButton();
            this.rdbHidden = new System.Windows.Forms.RadioButton();
            this.grpBoxSignatureLst = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.lbAvailGroups4Sig = new System.Windows.Forms.ListBox();
            this.lbAvailableSignGroups = new System.Windows.Forms.ListBox();
            this.grpBoxMove = new System.Windows.Forms.GroupBox();
            this.btnSignatureMoveDown = new System.Windows.Forms.Button();
            this.btnSignatureMoveUp = new System.Windows.Forms.Button();
            this.chkCurrentUser = new System.Windows.Forms.CheckBox();
            this.btnRemoveSignature = new System.Windows.Forms.Button();
            this.btnAddSignature = new System.Windows.Forms.Button();
            this.grpBoxOthers = new System.Windows.Forms.GroupBox();
            this.chkedComments = new System.Windows.Forms.CheckBox();
            this.grpBoxAll = new System.Windows.Forms.GroupBox();
            this.btnSettoSame = new System.Windows.Forms.Button();
            this.rdThisapp = new System.Windows.Forms.RadioButton();
            this.rdAllApps = new System.Windows.Forms.RadioButton();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnHistorylog = new System.Windows.Forms.Button();
            this.btnPrint = new System.Windows.Forms.Button();
            this.btnExport = new System.Windows.Forms.Button();
            this.btnImport = new System.Windows.Forms.Button();
            this.btnHelp = new System.Windows.Forms.Button();
            this.printDialog1 = new System.Windows.Forms.PrintDialog();
            this.printDocument1 = new System.Drawing.Printing.PrintDocument();
            this.cntxtPermissions = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.disallowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.signatureListToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.superVisorPasswordToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.passwordToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.allowedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.btnBrowseSecureTemplateFolder = new System.Windows.Forms.Button();
            this.grpSecureTemplateFolder = new System.Windows.Forms.GroupBox();
            this.editSecureTemplateFolder = new System.Windows.Forms.TextBox();
            this.statusSave = new System.Windows.Forms.StatusBar();
            this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.grpAvailable.SuspendLayout();
            this.panel1.SuspendLayout();
            this.grpSecure.SuspendLayout();
            this.cntxtMenu.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.grpSecureFolders.SuspendLayout();
            this.grpboxPermissions.SuspendLayout();
            this.grpBoxDisallowed.SuspendLayout();
            this.grpBoxSignatureLst.SuspendLayout();
            this.grpBoxMove.SuspendLayout();
            this.grpBoxOthers.SuspendLayout();
            this.grpBoxAll.SuspendLayout();
            this.cntxtPermissions.SuspendLayout();
            this.grpSecureTemplateFolder.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpAvailable
            // 
            this.grpAvailable.Controls.Add(this.rdPrivate);
            this.grpAvailable.Controls.Add(this.rdDomain);
            this.grpAvailable.Controls.Add(this.lstDomainUsers);
            resources.ApplyResources(this.grpAvailable, "grpAvailable");
            this.grpAvailable.Name = "grpAvailable";
            this.grpAvailable.TabStop = false;
            // 
            // rdPrivate
            // 
            resources.ApplyResources(this.rdPrivate, "rdPrivate");
            this.rdPrivate.Name = "rdPrivate";
            this.toolTip1.SetToolTip(this.rdPrivate, resources.GetString("rdPrivate.ToolTip"));
            this.rdPrivate.UseVisualStyleBackColor = true;
            this.rdPrivate.Click += new System.EventHandler(this.rdPrivate_Click);
            // 
            // rdDomain
            // 
            resources.ApplyResources(this.rdDomain, "rdDomain");
            this.rdDomain.Name = "rdDomain";
            this.toolTip1.SetToolTip(this.rdDomain, resources.GetString("rdDomain.ToolTip"));
            this.rdDomain.UseVisualStyleBackColor = true;
            this.rdDomain.Click += new System.EventHandler(this.rdDomain_Click);
            // 
            // lstDomainUsers
            // 
            resources.ApplyResources(this.lstDomainUsers, "lstDomainUsers");
            this.lstDomainUsers.FormattingEnabled = true;
            this.lstDomainUsers.Name = "lstDomainUsers";
            this.lstDomainUsers.Sorted = true;
            this.lstDomainUsers.SelectedIndexChanged += new System.EventHandler(this.lstDomainUsers_SelectedIndexChanged);
            this.lstDomainUsers.DoubleClick += new System.EventHandler(this.lstDomainUsers_DoubleClick);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.IDC_TREE);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // IDC_TREE
            // 
            resources.ApplyResources(this.IDC_TREE, "IDC_TREE");
            this.IDC_TREE.ImageList = this.lmgLst;
            this.IDC_TREE.Name = "IDC_TREE";
            this.toolTip1.SetToolTip(this.IDC_TREE, resources.GetString("IDC_TREE.ToolTip"));
            this.IDC_TREE.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.IDC_TREE_AfterCollapse);
            this.IDC_TREE.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.IDC_TREE_AfterSelect);
            this.IDC_TREE.KeyUp += new System.Windows.Forms.KeyEventHandler(this.IDC_TREE_KeyUp);
            this.IDC_TREE.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.IDC_TREE_NodeMouseClick);
            this.IDC_TREE.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.IDC_TREE_AfterExpand);
            this.IDC_TREE.Click += new System.EventHandler(this.IDC_TREE_Click);
            // 
            // lmgLst
            // 
            this.lmgLst.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("lmgLst.ImageStream")));
            this.lmgLst.TransparentColor = System.Drawing.Color.Transparent;
            this.lmgLst.Images.SetKeyName(0, "no.bmp");
            this.lmgLst.Images.SetKeyName(1, "signatur.bmp");
            this.lmgLst.Images.SetKeyName(2, "yes2.bmp");
            this.lmgLst.Images.SetKeyName(3, "yes1.bmp");
            this.lmgLst.Images.SetKeyName(4, "yes.bmp");
            this.lmgLst.Images.SetKeyName(5, "menu.bmp");
            this.lmgLst.Images.SetKeyName(6, "no1.bmp");
            // 
            // btnExpand
            // 
            resources.ApplyResources(this.btnExpand, "btnExpand");
            this.btnExpand.Name = "btnExpand";
            this.toolTip1.SetToolTip(this.btnExpand, resources.GetString("btnExpand.ToolTip"));
            this.btnExpand.UseVisualStyleBackColor = true;
            this.btnExpand.Click += new System.EventHandler(this.btnExpand_Click);
            // 
            // btnAddSecureGroup
            // 
            resources.ApplyResources(this.btnAddSecureGroup, "btnAddSecureGroup");
            this.btnAddSecureGroup.Name = "btnAddSecureGroup";
            this.toolTip1.SetToolTip(this.btnAddSecureGroup, resources.GetString("btnAddSecureGroup.ToolTip"));
            this.btnAddSecureGroup.UseVisualStyleBackColor = true;
            this.btnAddSecureGroup.Click += new System.EventHandler(this.btnAddSecureGroup_Click);
            // 
            // btnRemoveSecureGroup
            // 
            resources.ApplyResources(this.btnRemoveSecureGroup, "btnRemoveSecureGroup");
            this.btnRemoveSecureGroup.Name = "btnRemoveSecureGroup";
            this.toolTip1.SetToolTip(this.btnRemoveSecureGroup, resources.GetString("btnRemoveSecureGroup.ToolTip"));
            this.btnRemoveSecureGroup.UseVisualStyleBackColor = true;
            this.btnRemoveSecureGroup.Click += new System.EventHandler(this.btnRemoveSecureGroup_Click);
            // 
            // grpSecure
            // 
            this.grpSecure.Controls.Add(this.btnDelete);
            this.grpSecure.Controls.Add(this.btnCreate);
            this.grpSecure.Controls.Add(this.lstSecureGroups);
            resources.ApplyResources(this.grpSecure, "grpSecure");
            this.grpSecure.Name = "grpSecure";
            this.grpSecure.TabStop = false;
            // 
            // btnDelete
            // 
            resources.ApplyResources(this.btnDelete, "btnDelete");
            this.btnDelete.Name = "btnDelete";
            this.toolTip1.SetToolTip(this.btnDelete, resources.GetString("btnDelete.ToolTip"));
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // btnCreate
            // 
            resources.ApplyResources(this.btnCreate, "btnCreate");
            this.btnCreate.Name = "btnCreate";
            this.toolTip1.SetToolTip(this.btnCreate, resources.GetString("btnCreate.ToolTip"));
            this.btnCreate.UseVisualStyleBackColor = true;
            this.btnCreate.Click += new System.EventHandler(this.btnCreate_Click);
            // 
            // lstSecureGroups
            // 
            resources.ApplyResources(this.lstSecureGroups, "lstSecureGroups");
            this.lstSecureGroups.FormattingEnabled = true;
            this.lstSecureGroups.Name = "lstSecureGroups";
            this.lstSecureGroups.Sorted = true;
            this.lstSecureGroups.SelectedIndexChanged += new System.EventHandler(this.lstSecureGroups_SelectedIndexChanged);
            this.lstSecureGroups.DoubleClick += new System.EventHandler(this.lstSecureGroups_DoubleClick);
            this.lstSecureGroups.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lstSecureGroups_MouseDown);
            this.lstSecureGroups.Click += new System.EventHandler(this.lstSecureGroups_Click);
            // 
            // cntxtMenu
            // 
            this.cntxtMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.membersToolStripMenuItem,
            this.globallySetToToolStripMenuItem,
            this.inheritFromToolStripMenuItem,
            this.createGroupToolStripMenuItem});
            this.cntxtMenu.Name = "cntxtMenu";
            resources.ApplyResources(this.cntxtMenu, "cntxtMenu");
            // 
            // membersToolStripMenuItem
            // 
            this.membersToolStripMenuItem.Name = "membersToolStripMenuItem";
            resources.ApplyResources(this.membersToolStripMenuItem, "membersToolStripMenuItem");
            this.membersToolStripMenuItem.Click += new System.EventHandler(this.membersToolStripMenuItem_Click);
            // 
            // globallySetToToolStripMenuItem
            // 
            this.globallySetToToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cntxtDisallow,
            this.cntxtSignatureLst,
            this.cntxtSupervisor,
            this.cntxtPassword,
            this.cntxtAllow});
            this.globallySetToToolStripMenuItem.Name = "globallySetToToolStripMenuItem";
            resources.ApplyResources(this.globallySetToToolStripMenuItem, "globallySetToToolStripMenuItem");
            // 
            // cntxtDisallow
            // 
            this.cntxtDisallow.Name = "cntxtDisallow";
            resources.ApplyResources(this.cntxtDisallow, "cntxtDisallow");
            this.cntxtDisallow.Click += new System.EventHandler(this.cntxtDisallow_Click);
            // 
            // cntxtSignatureLst
            // 
            this.cntxtSignatureLst.Name = "cntxtSignatureLst";
            resources.ApplyResources(this.cntxtSignatureLst, "cntxtSignatureLst");
            this.cntxtSignatureLst.Click += new System.EventHandler(this.cntxtSignatureLst_Click);
            // 
            // cntxtSupervisor
            // 
            this.cntxtSupervisor.Name = "cntxtSupervisor";
            resources.ApplyResources(this.cntxtSupervisor, "cntxtSupervisor");
            this.cntxtSupervisor.Click += new System.EventHandler(this.cntxtSupervisor_Click);
            // 
            // cntxtPassword
            // 
            this.cntxtPassword.Name = "cntxtPassword";
            resources.ApplyResources(this.cntxtPassword, "cntxtPassword");
            this.cntxtPassword.Click += new System.EventHandler(this.cntxtPassword_Click);
            // 
            // cntxtAllow
            // 
            this.cntxtAllow.Name = "cntxtAllow";
            resources.ApplyResources(this.cntxtAllow, "cntxtAllow");
            this.cntxtAllow.Click += new System.EventHandler(this.cntxtAllow_Click);
            // 
            // inheritFromToolStripMenuItem
            // 
            this.inheritFromToolStripMenuItem.Name = "inheritFromToolStripMenuItem";
            resources.ApplyResources(this.inheritFromToolStripMenuItem, "inheritFromToolStripMenuItem");
            this.inheritFromToolStripMenuItem.Click += new System.EventHandler(this.inheritFromToolStripMenuItem_Click);
            // 
            // createGroupToolStripMenuItem
            // 
            this.createGroupToolStripMenuItem.Name = "createGroupToolStripMenuItem";
            resources.ApplyResources(this.createGroupToolStripMenuItem, "createGroupToolStripMenuItem");
            this.createGroupToolStripMenuItem.Click += new System.EventHandler(this.createGroupToolStripMenuItem_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.btnEdit);
            this.groupBox2.Controls.Add(this.chkComments);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // btnEdit
            // 
            resources.ApplyResources(this.btnEdit, "btnEdit");
            this.btnEdit.Name = "btnEdit";
            this.toolTip1.SetToolTip(this.btnEdit, resources.GetString("btnEdit.ToolTip"));
            this.btnEdit.UseVisualStyleBackColor = true;
            this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
            // 
            // chkComments
            // 
            resources.ApplyResources(this.chkComments, "chkComments");
            this.chkComments.Name = "chkComments";
            this.toolTip1.SetToolTip(this.chkComments, resources.GetString("chkComments.ToolTip"));
            this.chkComments.UseVisualStyleBackColor = true;
            this.chkComments.CheckedChanged += new System.EventHandler(this.chkComments_CheckedChanged);
            // 
            // grpSecureFolders
            // 
            this.grpSecureFolders.Controls.Add(this.m_lbWorkBookPaths);
            this.grpSecureFolders.Controls.Add(this.btnDeleteWorkBook);
            this.grpSecureFolders.Controls.Add(this.btnAddFolder);
            resources.ApplyResources(this.grpSecureFolders, "grpSecureFolders");
            this.grpSecureFolders.Name = "grpSecureFolders";
            this.grpSecureFolders.TabStop = false;
            // 
            // m_lbWorkBookPaths
            // 
            resources.ApplyResources(this.m_lbWorkBookPaths, "m_lbWorkBookPaths");
            this.m_lbWorkBookPaths.FormattingEnabled = true;
            this.m_lbWorkBookPaths.Name = "m_lbWorkBookPaths";
            this.m_lbWorkBookPaths.SelectedIndexChanged += new System.EventHandler(this.m_lbWorkBookPaths_SelectedIndexChanged);
            // 
            // btnDeleteWorkBook
            // 
            resources.ApplyResources(this.btnDeleteWorkBook, "btnDeleteWorkBook");
            this.btnDeleteWorkBook.Name = "btnDeleteWorkBook";
            this.toolTip1.SetToolTip(this.btnDeleteWorkBook, resources.GetString("btnDeleteWorkBook.ToolTip"));
            this.btnDeleteWorkBook.UseVisualStyleBackColor = true;
            this.btnDeleteWorkBook.Click += new System.EventHandler(this.btnDeleteWorkBook_Click);
            // 
            // btnAddFolder
            // 
            resources.ApplyResources(this.btnAddFolder, "btnAddFolder");
            this.btnAddFolder.Name = "btnAddFolder";
            this.toolTip1.SetToolTip(this.btnAddFolder, resources.GetString("btnAddFolder.ToolTip"));
            this.btnAddFolder.UseVisualStyleBackColor = true;
            this.btnAddFolder.Click += new System.EventHandler(this.btnAddFolder_Click);
            // 
            // grpboxPermissions
            // 
            this.grpboxPermissions.Controls.Add(this.rdAllowed);
            this.grpboxPermissions.Controls.Add(this.rdPasswordRequired);
            this.grpboxPermissions.Controls.Add(this.rdSupervisor);
            this.grpboxPermissions.Controls.Add(this.rdSignatureLst);
            this.grpboxPermissions.Controls.Add(this.rdDisallowed);
            resources.ApplyResources(this.grpboxPermissions, "grpboxPermissions");
            this.grpboxPermissions.Name = "grpboxPermissions";
            this.grpboxPermissions.TabStop = false;
            // 
            // rdAllowed
            // 
            resources.ApplyResources(this.rdAllowed, "rdAllowed");
            this.rdAllowed.Name = "rdAllowed";
            this.rdAllowed.UseVisualStyleBackColor = true;
            this.rdAllowed.Click += new System.EventHandler(this.rdAllowed_Click);
            // 
            // rdPasswordRequired
            // 
            resources.ApplyResources(this.rdPasswordRequired, "rdPasswordRequired");
            this.rdPasswordRequired.Name = "rdPasswordRequired";
            this.rdPasswordRequired.UseVisualStyleBackColor = true;
            this.rdPasswordRequired.Click += new System.EventHandler(this.rdPasswordRequired_Click);
            // 
            // rdSupervisor
            // 
            resources.ApplyResources(this.rdSupervisor, "rdSupervisor");
            this.rdSupervisor.Name = "rdSupervisor";
            this.rdSupervisor.UseVisualStyleBackColor = true;
            this.rdSupervisor.Click += new System.EventHandler(this.rdSupervisor_Click);
            // 
            // rdSignatureLst
            // 
            resources.ApplyResources(this.rdSignatureLst, "rdSignatureLst");
            this.rdSignatureLst.Name = "rdSignatureLst";
            this.rdSignatureLst.UseVisualStyleBackColor = true;
            this.rdSignatureLst.Click += new System.EventHandler(this.rdSignatureLst_Click);
            // 
            // rdDisallowed
            // 
            resources.ApplyResources(this.rdDisallowed, "rdDisallowed");
            this.rdDisallowed.Checked = true;
            this.rdDisallowed.Name = "rdDisallowed";
            this.rdDisallowed.TabStop = true;
            this.rdDisallowed.UseVisualStyleBackColor = true;
            this.rdDisallowed.Click += new System.EventHandler(this.rdDisallowed_Click);
            // 
            // grpBoxDisallowed
            // 
            this.grpBoxDisallowed.Controls.Add(this.rdbGrayed);
            this.grpBoxDisallowed.Controls.Add(this.rdbHidden);
            resources.ApplyResources(this.grpBoxDisallowed, "grpBoxDisallowed");
            this.grpBoxDisallowed.Name = "grpBoxDisallowed";
            this.grpBoxDisallowed.TabStop = false;
            // 
            // rdbGrayed
            // 
            resources.ApplyResources(this.rdbGrayed, "rdbGrayed");
            this.rdbGrayed.Name = "rdbGrayed";
            this.rdbGrayed.UseVisualStyleBackColor = true;
            this.rdbGrayed.Click += new System.EventHandler(this.rdbGrayed_Click);
            // 
            // rdbHidden
            // 
            resources.ApplyResources(this.rdbHidden, "rdbHidden");
            this.rdbHidden.Checked = true;
            this.rdbHidden.Name = "rdbHidden";
            this.rdbHidden.TabStop = true;
            this.rdbHidden.UseVisualStyleBackColor = true;
            this.rdbHidden.Click += new System.EventHandler(this.rdbHidden_Click);
            // 
            // grpBoxSignatureLst
            // 
            this.grpBoxSignatureLst.Controls.Add(this.label2);
            this.grpBoxSignatureLst.Controls.Add(this.label1);
            this.grpBoxSignatureLst.Controls.Add(this.lbAvailGroups4Sig);
            this.grpBoxSignatureLst.Controls.Add(this.lbAvailableSignGroups);
            this.grpBoxSignatureLst.Controls.Add(this.grpBoxMove);
            this.grpBoxSignatureLst.Controls.Add(this.chkCurrentUser);
            this.grpBoxSignatureLst.Controls.Add(this.btnRemoveSignature);
            this.grpBoxSignatureLst.Controls.Add(this.btnAddSignature);
            resources.ApplyResources(this.grpBoxSignatureLst, "grpBoxSignatureLst");
            this.grpBoxSignatureLst.Name = "grpBoxSignatureLst";
            this.grpBoxSignatureLst.TabStop = false;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // lbAvailGroups4Sig
            // 
            this.lbAvailGroups4Sig.FormattingEnabled = true;
            resources.ApplyResources(this.lbAvailGroups4Sig, "lbAvailGroups4Sig");
            this.lbAvailGroups4Sig.Name = "lbAvailGroups4Sig";
            this.lbAvailGroups4Sig.SelectedIndexChanged += new System.EventHandler(this.lbAvailGroups4Sig_SelectedIndexChanged);
            this.lbAvailGroups4Sig.DoubleClick += new System.EventHandler(this.lbAvailGroups4Sig_DoubleClick);
            // 
            // lbAvailableSignGroups
            // 
            this.lbAvailableSignGroups.FormattingEnabled = true;
            resources.ApplyResources(this.lbAvailableSignGroups, "lbAvailableSignGroups");
            this.lbAvailableSignGroups.Name = "lbAvailableSignGroups";
            this.lbAvailableSignGroups.Sorted = true;
            this.lbAvailableSignGroups.SelectedIndexChanged += new System.EventHandler(this.lbAvailableSignGroups_SelectedIndexChanged);
            this.lbAvailableSignGroups.DoubleClick += new System.EventHandler(this.lbAvailableSignGroups_DoubleClick);
            // 
            // grpBoxMove
            // 
            this.grpBoxMove.Controls.Add(this.btnSignatureMoveDown);
            this.grpBoxMove.Controls.Add(this.btnSignatureMoveUp);
            resources.ApplyResources(this.grpBoxMove, "grpBoxMove");
            this.grpBoxMove.Name = "grpBoxMove";
            this.grpBoxMove.TabStop = false;
            // 
            // btnSignatureMoveDown
            // 
            resources.ApplyResources(this.btnSignatureMoveDown, "btnSignatureMoveDown");
            this.btnSignatureMoveDown.Name = "btnSignatureMoveDown";
            this.toolTip1.SetToolTip(this.btnSignatureMoveDown, resources.GetString("btnSignatureMoveDown.ToolTip"));
            this.btnSignatureMoveDown.UseVisualStyleBackColor = false;
            this.btnSignatureMoveDown.Click += new System.EventHandler(this.btnSignatureMoveDown_Click);
            // 
            // btnSignatureMoveUp
            // 
            resources.ApplyResources(this.btnSignatureMoveUp, "btnSignatureMoveUp");
            this.btnSignatureMoveUp.Name = "btnSignatureMoveUp";
            this.toolTip1.SetToolTip(this.btnSignatureMoveUp, resources.GetString("btnSignatureMoveUp.ToolTip"));
            this.btnSignatureMoveUp.UseVisualStyleBackColor = true;
            this.btnSignatureMoveUp.Click += new System.EventHandler(this.btnSignatureMoveUp_Click);
            // 
            // chkCurrentUser
            // 
            resources.ApplyResources(this.chkCurrentUser, "chkCurrentUser");
            this.chkCurrentUser.Name = "chkCurrentUser";
            this.toolTip1.SetToolTip(this.chkCurrentUser, resources.GetString("chkCurrentUser.ToolTip"));
            this.chkCurrentUser.UseVisualStyleBackColor = true;
            this.chkCurrentUser.CheckedChanged += new System.EventHandler(this.chkCurrentUser_CheckedChanged);
            // 
            // btnRemoveSignature
            // 
            resources.ApplyResources(this.btnRemoveSignature, "btnRemoveSignature");
            this.btnRemoveSignature.Name = "btnRemoveSignature";
            this.toolTip1.SetToolTip(this.btnRemoveSignature, resources.GetString("btnRemoveSignature.ToolTip"));
            this.btnRemoveSignature.UseVisualStyleBackColor = true;
            this.btnRemoveSignature.Click += new System.EventHandler(this.btnRemoveSignature_Click);
            // 
            // btnAddSignature
            // 
            resources.ApplyResources(this.btnAddSignature, "btnAddSignature");
            this.btnAddSignature.Name = "btnAddSignature";
            this.toolTip1.SetToolTip(this.btnAddSignature, resources.GetString("btnAddSignature.ToolTip"));
            this.btnAddSignature.UseVisualStyleBackColor = true;
            this.btnAddSignature.Click += new System.EventHandler(this.btnAddSignature_Click);
            // 
            // grpBoxOthers
            // 
            this.grpBoxOthers.Controls.Add(this.chkedComments);
            resources.ApplyResources(this.grpBoxOthers, "grpBoxOthers");
            this.grpBoxOthers.Name = "grpBoxOthers";
            this.grpBoxOthers.TabStop = false;
            // 
            // chkedComments
            // 
            resources.ApplyResources(this.chkedComments, "chkedComments");
            this.chkedComments.Name = "chkedComments";
            this.chkedComments.UseVisualStyleBackColor = true;
            this.chkedComments.CheckedChanged += new System.EventHandler(this.chkedComments_CheckedChanged);
            // 
            // grpBoxAll
            // 
            this.grpBoxAll.Controls.Add(this.btnSettoSame);
            this.grpBoxAll.Controls.Add(this.rdThisapp);
            this.grpBoxAll.Controls.Add(this.rdAllApps);
            resources.ApplyResources(this.grpBoxAll, "grpBoxAll");
            this.grpBoxAll.Name = "grpBoxAll";
            this.grpBoxAll.TabStop = false;
            // 
            // btnSettoSame
            // 
            resources.ApplyResources(this.btnSettoSame, "btnSettoSame");
            this.btnSettoSame.Name = "btnSettoSame";
            this.toolTip1.SetToolTip(this.btnSettoSame, resources.GetString("btnSettoSame.ToolTip"));
            this.btnSettoSame.UseVisualStyleBackColor = true;
            this.btnSettoSame.Click += new System.EventHandler(this.btnSettoSame_Click);
            // 
            // rdThisapp
            // 
            resources.ApplyResources(this.rdThisapp, "rdThisapp");
            this.rdThisapp.Checked = true;
            this.rdThisapp.Name = "rdThisapp";
            this.rdThisapp.TabStop = true;
            this.rdThisapp.UseVisualStyleBackColor = true;
            // 
            // rdAllApps
            // 
            resources.ApplyResources(this.rdAllApps, "rdAllApps");
            this.rdAllApps.Name = "rdAllApps";
            this.rdAllApps.UseVisualStyleBackColor = true;
            // 
            // btnOk
            // 
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.Name = "btnOk";
            this.toolTip1.SetToolTip(this.btnOk, resources.GetString("btnOk.ToolTip"));
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.toolTip1.SetToolTip(this.btnCancel, resources.GetString("btnCancel.ToolTip"));
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnHistorylog
            // 
            resources.ApplyResources(this.btnHistorylog, "btnHistorylog");
            this.btnHistorylog.Name = "btnHistorylog";
            this.toolTip1.SetToolTip(this.btnHistorylog, resources.GetString("btnHistorylog.ToolTip"));
            this.btnHistorylog.UseVisualStyleBackColor = true;
            this.btnHistorylog.Click += new System.EventHandler(this.btnHistorylog_Click);
            // 
            // btnPrint
            // 
            resources.ApplyResources(this.btnPrint, "btnPrint");
            this.btnPrint.Name = "btnPrint";
            this.toolTip1.SetToolTip(this.btnPrint, resources.GetString("btnPrint.ToolTip"));
            this.btnPrint.UseVisualStyleBackColor = true;
            this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
            // 
            // btnExport
            // 
            resources.ApplyResources(this.btnExport, "btnExport");
            this.btnExport.Name = "btnExport";
            this.toolTip1.SetToolTip(this.btnExport, resources.GetString("btnExport.ToolTip"));
            this.btnExport.UseVisualStyleBackColor = true;
            this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
            // 
            // btnImport
            // 
            resources.ApplyResources(this.btnImport, "btnImport");
            this.btnImport.Name = "btnImport";
            this.toolTip1.SetToolTip(this.btnImport, resources.GetString("btnImport.ToolTip"));
            this.btnImport.UseVisualStyleBackColor = true;
            this.btnImport.Click += new System.EventHandler(this.btnImport_Click);
            // 
            // btnHelp
            // 
            resources.ApplyResources(this.btnHelp, "btnHelp");
            this.btnHelp.Name = "btnHelp";
            this.toolTip1.SetToolTip(this.btnHelp, resources.GetString("btnHelp.ToolTip"));
            this.btnHelp.UseVisualStyleBackColor = true;
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // printDialog1
            // 
            this.printDialog1.AllowCurrentPage = true;
            this.printDialog1.AllowPrintToFile = false;
            this.printDialog1.Document = this.printDocument1;
            // 
            // printDocument1
            // 
            this.printDocument1.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.printDocument1_PrintPage);
            // 
            // cntxtPermissions
            // 
            this.cntxtPermissions.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.disallowToolStripMenuItem,
            this.signatureListToolStripMenuItem,
            this.superVisorPasswordToolStripMenuItem,
            this.passwordToolStripMenuItem,
            this.allowedToolStripMenuItem});
            this.cntxtPermissions.Name = "cntxtPermissions";
            resources.ApplyResources(this.cntxtPermissions, "cntxtPermissions");
            // 
            // disallowToolStripMenuItem
            // 
            this.disallowToolStripMenuItem.Name = "disallowToolStripMenuItem";
            resources.ApplyResources(this.disallowToolStripMenuItem, "disallowToolStripMenuItem");
            this.disallowToolStripMenuItem.Click += new System.EventHandler(this.disallowToolStripMenuItem_Click);
            // 
            // signatureListToolStripMenuItem
            // 
            this.signatureListToolStripMenuItem.Name = "signatureListToolStripMenuItem";
            resources.ApplyResources(this.signatureListToolStripMenuItem, "signatureListToolStripMenuItem");
            this.signatureListToolStripMenuItem.Click += new System.EventHandler(this.signatureListToolStripMenuItem_Click);
            // 
            // superVisorPasswordToolStripMenuItem
            // 
            this.superVisorPasswordToolStripMenuItem.Name = "superVisorPasswordToolStripMenuItem";
            resources.ApplyResources(this.superVisorPasswordToolStripMenuItem, "superVisorPasswordToolStripMenuItem");
            this.superVisorPasswordToolStripMenuItem.Click += new System.EventHandler(this.superVisorPasswordToolStripMenuItem_Click);
            // 
            // passwordToolStripMenuItem
            // 
            this.passwordToolStripMenuItem.Name = "passwordToolStripMenuItem";
            resources.ApplyResources(this.passwordToolStripMenuItem, "passwordToolStripMenuItem");
            this.passwordToolStripMenuItem.Click += new System.EventHandler(this.passwordToolStripMenuItem_Click);
            // 
            // allowedToolStripMenuItem
            // 
            this.allowedToolStripMenuItem.Name = "allowedToolStripMenuItem";
            resources.ApplyResources(this.allowedToolStripMenuItem, "allowedToolStripMenuItem");
            this.allowedToolStripMenuItem.Click += new System.EventHandler(this.allowedToolStripMenuItem_Click);
            // 
            // btnBrowseSecureTemplateFolder
            // 
            resources.ApplyResources(this.btnBrowseSecureTemplateFolder, "btnBrowseSecureTemplateFolder");
            this.btnBrowseSecureTemplateFolder.Name = "btnBrowseSecureTemplateFolder";
            this.toolTip1.SetToolTip(this.btnBrowseSecureTemplateFolder, resources.GetString("btnBrowseSecureTemplateFolder.ToolTip"));
            this.btnBrowseSecureTemplateFolder.UseVisualStyleBackColor = true;
            this.btnBrowseSecureTemplateFolder.Click += new System.EventHandler(this.btnBrowseSecureTemplateFolder_Click);
            // 
            // grpSecureTemplateFolder
            // 
            this.grpSecureTemplateFolder.Controls.Add(this.btnBrowseSecureTemplateFolder);
            this.grpSecureTemplateFolder.Controls.Add(this.editSecureTemplateFolder);
            resources.ApplyResources(this.grpSecureTemplateFolder, "grpSecureTemplateFolder");
            this.grpSecureTemplateFolder.Name = "grpSecureTemplateFolder";
            this.grpSecureTemplateFolder.TabStop = false;
            // 
            // editSecureTemplateFolder
            // 
            resources.ApplyResources(this.editSecureTemplateFolder, "editSecureTemplateFolder");
            this.editSecureTemplateFolder.Name = "editSecureTemplateFolder";
            this.editSecureTemplateFolder.ReadOnly = true;
            // 
            // statusSave
            // 
            resources.ApplyResources(this.statusSave, "statusSave");
            this.statusSave.Name = "statusSave";
            this.statusSave.ShowPanels = true;
            // 
            // FormAuthorizationManager
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.statusSave);
            this.Controls.Add(this.grpSecureTemplateFolder);
            this.Controls.Add(this.btnExport);
            this.Controls.Add(this.grpBoxAll);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.btnImport);
            this.Controls.Add(this.grpBoxOthers);
            this.Controls.Add(this.btnPrint);
            this.Controls.Add(this.btnHistorylog);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.grpBoxSignatureLst);
            this.Controls.Add(this.grpBoxDisallowed);
            this.Controls.Add(this.grpboxPermissions);
            this.Controls.Add(this.grpSecureFolders);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.grpSecure);
            this.Controls.Add(this.btnRemoveSecureGroup);
            this.Controls.Add(this.btnAddSecureGroup);
            this.Controls.Add(this.btnExpand);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.grpAvailable);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormAuthorizationManager";
            this.Load += new System.EventHandler(this.frmAuthrizationManager_Load);
            this.Shown += new System.EventHandler(this.FormAuthorizationManager_Shown);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormAuthorizationManager_FormClosing);
            this.grpAvailable.ResumeLayout(false);
            this.grpAvailable.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.grpSecure.ResumeLayout(false);
            this.cntxtMenu.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.grpSecureFolders.ResumeLayout(false);
            this.grpboxPermissions.ResumeLayout(false);
            this.grpboxPermissions.PerformLayout();
            this.grpBoxDisallowed.ResumeLayout(false);
            this.grpBoxDisallowed.PerformLayout();
            this.grpBoxSignatureLst.ResumeLayout(false);
            this.grpBoxSignatureLst.PerformLayout();
            this.grpBoxMove.ResumeLayout(false);
            this.grpBoxOthers.ResumeLayout(false);
            this.grpBoxOthers.PerformLayout();
            this.grpBoxAll.ResumeLayout(false);
            this.grpBoxAll.PerformLayout();
            this.cntxtPermissions.ResumeLayout(false);
            this.grpSecureTemplateFolder.ResumeLayout(false);
            this.grpSecureTemplateFolder.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
