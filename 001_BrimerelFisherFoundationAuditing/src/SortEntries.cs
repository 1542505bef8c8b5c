namespace BrimerelFisher.Foundation.Auditing.AuditViewer
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;
    using BrimerelFisher.Foundation.Auditing.CFRDBResources;
    using BrimerelFisher.Foundation.Auditing.CommonUtil;

    /// <summary>
    /// The sort dialog: up to three fields of the tab, each ascending or descending. A field
    /// may only be chosen when the fields before it are.
    /// </summary>
    public class SortEntries : Form
    {
        private readonly KeyValuePair<string, string>[] fields;
        private readonly ComboBox[] cmbFields = new ComboBox[3];
        private readonly RadioButton[] rbtnAscending = new RadioButton[3];
        private readonly Button btnOk = new Button();
        private readonly Button btnCancel = new Button();
        private readonly Button btnHelp = new Button();

        /// <param name="fields">The header and the database column of each field.</param>
        public SortEntries(KeyValuePair<string, string>[] fields)
        {
            this.fields = fields;
            SortConditions = new SortCriteriaCollection();
            SortText = string.Empty;
            InitializeComponent();
        }

        /// <summary>
        /// The chosen sort keys, empty when no field was chosen.
        /// </summary>
        public SortCriteriaCollection SortConditions { get; private set; }

        /// <summary>
        /// The chosen sort keys as the print heading shows them, e.g. "User Name Ascend, Date/Time Descend".
        /// </summary>
        public string SortText { get; private set; }

        /// <summary>
        /// The message that refuses the choice (indexes into the field lists, 0 for none), or null.
        /// </summary>
        public static string CheckSortFields(int first, int second, int third)
        {
            if (first == 0 && (second != 0 || third != 0))
            {
                return Properties.Resources.ErrorMessageFirstSortFieldCannotBeEmpty.Split('\r', '\n')[0];
            }
            if (second == 0 && third != 0)
            {
                return Properties.Resources.ErrorMessageFirstSecondSortFieldCannotBeEmpty.Split('\r', '\n')[0];
            }
            return null;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            string message = CheckSortFields(cmbFields[0].SelectedIndex, cmbFields[1].SelectedIndex, cmbFields[2].SelectedIndex);
            if (message != null)
            {
                MessageBox.Show(this, message, Properties.Resources.AppName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            List<string> texts = new List<string>();
            for (int i = 0; i < cmbFields.Length && cmbFields[i].SelectedIndex > 0; i++)
            {
                KeyValuePair<string, string> field = fields[cmbFields[i].SelectedIndex - 1];
                SortCriteria criteria = new SortCriteria(field.Key, rbtnAscending[i].Checked);
                criteria.SetDBSortField(field.Value);
                SortConditions.Add(criteria);
                texts.Add(field.Key + (rbtnAscending[i].Checked ? " Ascend" : " Descend"));
            }
            SortText = string.Join(", ", texts.ToArray());
            DialogResult = DialogResult.OK;
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            string helpPath = CommonUtils.GetPlatformHelpFilePath;
            if (File.Exists(helpPath))
            {
                Help.ShowHelp(this, helpPath);
            }
            else
            {
                MessageBox.Show("No Help File Found", "AuditViewer");
            }
        }

        private void InitializeComponent()
        {
            string[] titles = { Properties.Resources.FirstSortField, Properties.Resources.SecondSortField, Properties.Resources.ThirdSortField };
            for (int i = 0; i < 3; i++)
            {
                GroupBox box = new GroupBox { Text = titles[i], Location = new Point(12, 12 + i * 62), Size = new Size(380, 54) };
                cmbFields[i] = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(10, 20), Size = new Size(170, 21) };
                cmbFields[i].Items.Add(string.Empty);
                foreach (KeyValuePair<string, string> field in fields)
                {
                    cmbFields[i].Items.Add(field.Key);
                }
                cmbFields[i].SelectedIndex = 0;
                rbtnAscending[i] = new RadioButton { Text = Properties.Resources.Ascending, Location = new Point(188, 20), Size = new Size(86, 22), Checked = true };
                RadioButton descending = new RadioButton { Text = Properties.Resources.Descending, Location = new Point(276, 20), Size = new Size(100, 22) };
                box.Controls.AddRange(new Control[] { cmbFields[i], rbtnAscending[i], descending });
                Controls.Add(box);
            }
            Button[] buttons = { btnOk, btnCancel, btnHelp };
            string[] texts = { Properties.Resources.btnOk, Properties.Resources.btnCancel, Properties.Resources.btnHelp };
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].Text = texts[i];
                buttons[i].Location = new Point(404, 18 + i * 32);
                buttons[i].Size = new Size(80, 26);
                Controls.Add(buttons[i]);
            }
            btnOk.Click += new EventHandler(btnOk_Click);
            btnCancel.DialogResult = DialogResult.Cancel;
            btnHelp.Click += new EventHandler(btnHelp_Click);
            AcceptButton = btnOk;
            CancelButton = btnCancel;
            ClientSize = new Size(496, 200);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = Properties.Resources.SortOrder;
        }
    }
}
