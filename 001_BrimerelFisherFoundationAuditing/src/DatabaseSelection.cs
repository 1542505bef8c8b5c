namespace BrimerelFisher.Foundation.Auditing.AuditViewer
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using BrimerelFisher.Foundation.Auditing.CFRDBResources;

    /// <summary>
    /// The database selection dialog: the audit database the viewer reads, an MS Access file
    /// with its password or an Oracle server with its instance, user and password.
    /// </summary>
    public class DatabaseSelection : Form
    {
        private readonly RadioButton rbtnAccess = new RadioButton();
        private readonly RadioButton rbtnOracle = new RadioButton();
        private readonly GroupBox gbxAccess = new GroupBox();
        private readonly GroupBox gbxOracle = new GroupBox();
        private readonly TextBox txtDatabaseFile = new TextBox();
        private readonly TextBox txtAccessPassword = new TextBox { PasswordChar = '*' };
        private readonly TextBox txtServer = new TextBox();
        private readonly TextBox txtInstance = new TextBox();
        private readonly TextBox txtUser = new TextBox();
        private readonly TextBox txtPassword = new TextBox { PasswordChar = '*' };
        private readonly Button btnBrowse = new Button();
        private readonly Button btnOk = new Button();
        private readonly Button btnCancel = new Button();

        /// <param name="activeDatabase">The database the viewer reads now.</param>
        public DatabaseSelection(string activeDatabase)
        {
            InitializeComponent(activeDatabase);
        }

        /// <summary>MS Access (Jet) or Oracle.</summary>
        public DBProvider Provider
        {
            get { return rbtnAccess.Checked ? DBProvider.MicrosoftJetOleDbProvider : DBProvider.OracleOleDbProvider; }
        }

        /// <summary>The .mdb file, or the Oracle server with its instance as server/instance.</summary>
        public string DataSource
        {
            get
            {
                if (rbtnAccess.Checked)
                {
                    return txtDatabaseFile.Text.Trim();
                }
                return txtServer.Text.Trim() + (txtInstance.Text.Trim().Length > 0 ? "/" + txtInstance.Text.Trim() : string.Empty);
            }
        }

        public string UserName
        {
            get { return rbtnAccess.Checked ? string.Empty : txtUser.Text.Trim(); }
        }

        public string Password
        {
            get { return rbtnAccess.Checked ? txtAccessPassword.Text : txtPassword.Text; }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            if (rbtnAccess.Checked && txtDatabaseFile.Text.Trim().Length == 0)
            {
                MessageBox.Show(this, Properties.Resources.ErrorMessageEnterAccessDBFileName, Properties.Resources.DatabaseSelection, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            DialogResult = DialogResult.OK;
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Filter = "MS Access (*.mdb)|*.mdb|*.*|*.*", CheckFileExists = true })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    txtDatabaseFile.Text = dialog.FileName;
                }
            }
        }

        private void Provider_CheckedChanged(object sender, EventArgs e)
        {
            gbxAccess.Enabled = rbtnAccess.Checked;
            gbxOracle.Enabled = rbtnOracle.Checked;
        }

        private static void AddField(GroupBox box, string label, Control field, int row)
        {
            box.Controls.Add(new Label { Text = label, Location = new Point(10, 24 + row * 28), Size = new Size(130, 20) });
            field.Location = new Point(145, 21 + row * 28);
            field.Size = new Size(220, 20);
            box.Controls.Add(field);
        }

        private void InitializeComponent(string activeDatabase)
        {
            Controls.Add(new Label { Text = Properties.Resources.ActiveDatabase + ":", Location = new Point(12, 15), Size = new Size(140, 20) });
            Controls.Add(new TextBox { Text = activeDatabase, ReadOnly = true, Location = new Point(157, 12), Size = new Size(330, 20) });

            rbtnAccess.Text = Properties.Resources.Access;
            rbtnAccess.Location = new Point(12, 44);
            rbtnAccess.Checked = true;
            gbxAccess.Location = new Point(12, 68);
            gbxAccess.Size = new Size(380, 88);
            AddField(gbxAccess, Properties.Resources.DatabaseFile, txtDatabaseFile, 0);
            AddField(gbxAccess, Properties.Resources.AccessDBPassword, txtAccessPassword, 1);
            btnBrowse.Text = Properties.Resources.Browse;
            btnBrowse.Location = new Point(400, 86);
            btnBrowse.Size = new Size(87, 26);
            btnBrowse.Click += new EventHandler(btnBrowse_Click);

            rbtnOracle.Text = Properties.Resources.Oracle;
            rbtnOracle.Location = new Point(12, 164);
            gbxOracle.Location = new Point(12, 188);
            gbxOracle.Size = new Size(380, 144);
            gbxOracle.Enabled = false;
            AddField(gbxOracle, Properties.Resources.Server, txtServer, 0);
            AddField(gbxOracle, Properties.Resources.InstanceName, txtInstance, 1);
            AddField(gbxOracle, Properties.Resources.UserName, txtUser, 2);
            AddField(gbxOracle, Properties.Resources.Password, txtPassword, 3);
            rbtnAccess.CheckedChanged += new EventHandler(Provider_CheckedChanged);
            rbtnOracle.CheckedChanged += new EventHandler(Provider_CheckedChanged);

            btnOk.Text = Properties.Resources.btnOk;
            btnOk.Location = new Point(400, 270);
            btnOk.Size = new Size(87, 26);
            btnOk.Click += new EventHandler(btnOk_Click);
            btnCancel.Text = Properties.Resources.btnCancel;
            btnCancel.Location = new Point(400, 304);
            btnCancel.Size = new Size(87, 26);
            btnCancel.DialogResult = DialogResult.Cancel;
            Controls.AddRange(new Control[] { rbtnAccess, gbxAccess, btnBrowse, rbtnOracle, gbxOracle, btnOk, btnCancel });

            AcceptButton = btnOk;
            CancelButton = btnCancel;
            ClientSize = new Size(500, 344);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = Properties.Resources.DatabaseSelection;
        }
    }
}
