namespace BrimerelFisher.Foundation.Auditing.AuditViewer
{
    using System.Drawing;
    using System.Windows.Forms;
    using BrimerelFisher.Foundation.Auditing.AuditViewer.Resources;

    partial class AuditViewerForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.mnuMain = new MenuStrip();
            this.fileToolStrip = new ToolStripMenuItem();
            this.dbSelectionToolStripMenu = new ToolStripMenuItem();
            this.exitToolStripMenu = new ToolStripMenuItem();
            this.helpToolStrip = new ToolStripMenuItem();
            this.helpToolStripMenu = new ToolStripMenuItem();
            this.abtToolStripMenu = new ToolStripMenuItem();
            this.tabAudit = new TabControl();
            this.tabAll = new TabPage();
            this.tabHistory = new TabPage();
            this.tabEvent = new TabPage();
            this.tabFileTracking = new TabPage();
            this.tabInstError = new TabPage();
            this.dgvAll = new DataGridView();
            this.dgvHistory = new DataGridView();
            this.dgvEvent = new DataGridView();
            this.dgvFileTracking = new DataGridView();
            this.dgvInstError = new DataGridView();
            this.pnlButtons = new Panel();
            this.lblRecRange = new Label();
            this.btnStart = new Button();
            this.btnBack = new Button();
            this.btnFwd = new Button();
            this.btnEnd = new Button();
            this.btnFilter = new Button();
            this.btnSort = new Button();
            this.btnPrint = new Button();
            this.btnRefresh = new Button();
            this.btnAutoWidth = new Button();
            this.btnHelp = new Button();
            this.btnExit = new Button();
            this.SuspendLayout();
            // 
            // mnuMain
            // 
            this.fileToolStrip.Text = AuditViewerResource.fileToolStrip;
            this.fileToolStrip.DropDownItems.AddRange(new ToolStripItem[] { this.dbSelectionToolStripMenu, new ToolStripSeparator(), this.exitToolStripMenu });
            this.dbSelectionToolStripMenu.Text = Properties.Resources.DatabaseSelection + "...";
            this.dbSelectionToolStripMenu.Click += new System.EventHandler(this.dbSelectionToolStripMenu_Click);
            this.exitToolStripMenu.Text = AuditViewerResource.btnExit;
            this.exitToolStripMenu.Click += new System.EventHandler(this.btnExit_Click);
            this.helpToolStrip.Text = AuditViewerResource.btnHelp;
            this.helpToolStrip.DropDownItems.AddRange(new ToolStripItem[] { this.helpToolStripMenu, this.abtToolStripMenu });
            this.helpToolStripMenu.Text = AuditViewerResource.btnHelp;
            this.helpToolStripMenu.Click += new System.EventHandler(this.btnHelp_Click);
            this.abtToolStripMenu.Text = AuditViewerResource.abtToolStripMenu;
            this.abtToolStripMenu.Click += new System.EventHandler(this.abtToolStripMenu_Click);
            this.mnuMain.Items.AddRange(new ToolStripItem[] { this.fileToolStrip, this.helpToolStrip });
            // 
            // tabAudit: one page and grid per record kind, in the order of AuditViewerConstant
            // 
            this.tabAudit.Dock = DockStyle.Fill;
            this.tabAudit.TabPages.AddRange(new TabPage[] { this.tabAll, this.tabHistory, this.tabEvent, this.tabFileTracking, this.tabInstError });
            this.tabAudit.SelectedIndexChanged += new System.EventHandler(this.tabAudit_SelectedIndexChanged);
            InitializePage(this.tabAll, this.dgvAll, AuditViewerResource.All);
            InitializePage(this.tabHistory, this.dgvHistory, AuditViewerResource.History);
            InitializePage(this.tabEvent, this.dgvEvent, AuditViewerResource.Event);
            InitializePage(this.tabFileTracking, this.dgvFileTracking, AuditViewerResource.Filetracking);
            InitializePage(this.tabInstError, this.dgvInstError, AuditViewerResource.InstrumentError);
            // 
            // pnlButtons
            // 
            this.pnlButtons.Dock = DockStyle.Bottom;
            this.pnlButtons.Height = 64;
            this.lblRecRange.AutoSize = true;
            this.lblRecRange.Location = new Point(8, 8);
            this.pnlButtons.Controls.Add(this.lblRecRange);
            Button[] buttons = { this.btnStart, this.btnBack, this.btnFwd, this.btnEnd, this.btnFilter, this.btnSort, this.btnPrint,
                                 this.btnRefresh, this.btnAutoWidth, this.btnHelp, this.btnExit };
            string[] texts = { AuditViewerResource.btnStart, AuditViewerResource.btnBack, AuditViewerResource.btnFwd, AuditViewerResource.btnEnd,
                               AuditViewerResource.btnFilter, AuditViewerResource.btnSort, AuditViewerResource.btnPrint, AuditViewerResource.btnRefresh,
                               AuditViewerResource.btnAutoWidth, AuditViewerResource.btnHelp, AuditViewerResource.btnExit };
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].Text = texts[i];
                buttons[i].Size = new Size(82, 26);
                buttons[i].Location = new Point(8 + i * 88 + (i > 3 ? 16 : 0) + (i > 8 ? 16 : 0), 30);
                buttons[i].UseVisualStyleBackColor = true;
                this.pnlButtons.Controls.Add(buttons[i]);
            }
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
            this.btnFwd.Click += new System.EventHandler(this.btnFwd_Click);
            this.btnEnd.Click += new System.EventHandler(this.btnEnd_Click);
            this.btnFilter.Click += new System.EventHandler(this.btnFilter_Click);
            this.btnSort.Click += new System.EventHandler(this.btnSort_Click);
            this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
            this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
            this.btnAutoWidth.Click += new System.EventHandler(this.btnAutoWidth_Click);
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // AuditViewerForm
            // 
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1040, 600);
            this.Controls.Add(this.tabAudit);
            this.Controls.Add(this.pnlButtons);
            this.Controls.Add(this.mnuMain);
            this.MainMenuStrip = this.mnuMain;
            this.Name = "AuditViewerForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = AuditViewerResource.AppName;
            this.Load += new System.EventHandler(this.AuditViewerForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private static void InitializePage(TabPage page, DataGridView grid, string text)
        {
            page.Text = text;
            page.Controls.Add(grid);
            grid.Dock = DockStyle.Fill;
            grid.ReadOnly = true;
            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = false;
            grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            grid.RowHeadersVisible = false;
        }

        #endregion

        private MenuStrip mnuMain;
        private ToolStripMenuItem fileToolStrip;
        private ToolStripMenuItem dbSelectionToolStripMenu;
        private ToolStripMenuItem exitToolStripMenu;
        private ToolStripMenuItem helpToolStrip;
        private ToolStripMenuItem helpToolStripMenu;
        private ToolStripMenuItem abtToolStripMenu;
        private TabControl tabAudit;
        private TabPage tabAll;
        private TabPage tabHistory;
        private TabPage tabEvent;
        private TabPage tabFileTracking;
        private TabPage tabInstError;
        private DataGridView dgvAll;
        private DataGridView dgvHistory;
        private DataGridView dgvEvent;
        private DataGridView dgvFileTracking;
        private DataGridView dgvInstError;
        private Panel pnlButtons;
        private Label lblRecRange;
        private Button btnStart;
        private Button btnBack;
        private Button btnFwd;
        private Button btnEnd;
        private Button btnFilter;
        private Button btnSort;
        private Button btnPrint;
        private Button btnRefresh;
        private Button btnAutoWidth;
        private Button btnHelp;
        private Button btnExit;
    }
}
