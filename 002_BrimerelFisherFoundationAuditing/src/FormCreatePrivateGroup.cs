using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using BrimerelFisher.Foundation.Auditing.CommonUtil;

namespace BrimerelFisher.Foundation.Auditing.XcalUserManager
{
    /// <summary>
    /// Creates a private group ("ADD") or edits its members ("EDIT"): the members are picked from the
    /// users of the domain or workstation groups.
    /// </summary>
    public class FormCreatePrivateGroup : Form
    {
        private readonly string mode;
        private readonly DataBaseEventLog log;
        private readonly ComboBox cmbGroups = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(140, 42), Size = new Size(288, 21) };
        private readonly ListBox lstUsers = new ListBox { Location = new Point(12, 72), Size = new Size(180, 200), Sorted = true };
        private readonly ListBox lstMembers = new ListBox { Location = new Point(248, 72), Size = new Size(180, 200), Sorted = true };
        private readonly Button btnAdd = new Button { Text = ">", Location = new Point(200, 110), Size = new Size(40, 24) };
        private readonly Button btnRemove = new Button { Text = "<", Location = new Point(200, 140), Size = new Size(40, 24) };
        private readonly Button btnOk = new Button { Text = "OK", Location = new Point(272, 290) };
        private readonly Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(353, 290) };

        public FormCreatePrivateGroup(string mode, DataBaseEventLog log)
        {
            this.mode = mode;
            this.log = log;
            ListOfLocalGroups = new List<string>();
            ListOfDomainGroups = new List<string>();
            AllListEdit = new List<string>();
            ComboBoxGroupName = new ComboBox { Location = new Point(140, 12), Size = new Size(288, 21), Text = Constants.privateGroupName };
            Text = "Create private group";
            ClientSize = new Size(440, 326);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            cmbGroups.SelectedIndexChanged += cmbGroups_SelectedIndexChanged;
            btnAdd.Click += btnAdd_Click;
            lstUsers.DoubleClick += btnAdd_Click;
            btnRemove.Click += btnRemove_Click;
            lstMembers.DoubleClick += btnRemove_Click;
            btnOk.Click += btnOk_Click;
            Controls.AddRange(new Control[] { new Label { Text = "Private group name:", Location = new Point(12, 15), AutoSize = true }, ComboBoxGroupName,
                new Label { Text = "Users of group:", Location = new Point(12, 45), AutoSize = true }, cmbGroups, lstUsers, btnAdd, btnRemove, lstMembers, btnOk, btnCancel });
            CancelButton = btnCancel;
        }

        public List<string> ListOfLocalGroups { get; private set; }

        public List<string> ListOfDomainGroups { get; private set; }

        /// <summary>
        /// The members of the group edited.
        /// </summary>
        public List<string> AllListEdit { get; private set; }

        public ComboBox ComboBoxGroupName { get; private set; }

        public bool OkClicked { get; private set; }

        public string PrivateGroupName { get; private set; }

        public List<string> PrivateUserGroup { get; private set; }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            ComboBoxGroupName.Enabled = mode != Constants.Edit;
            cmbGroups.Items.AddRange(ListOfLocalGroups.ToArray());
            cmbGroups.Items.AddRange(ListOfDomainGroups.ToArray());
            lstMembers.Items.AddRange(AllListEdit.ToArray());
        }

        private void cmbGroups_SelectedIndexChanged(object sender, EventArgs e)
        {
            lstUsers.Items.Clear();
            foreach (string user in DataBaseEventLog.GetGroupMembers(cmbGroups.Text))
            {
                if (!lstMembers.Items.Contains(user) && !lstUsers.Items.Contains(user))
                {
                    lstUsers.Items.Add(user);
                }
            }
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            if (lstUsers.SelectedItem != null)
            {
                lstMembers.Items.Add(lstUsers.SelectedItem);
                lstUsers.Items.Remove(lstUsers.SelectedItem);
            }
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            if (lstMembers.SelectedItem != null)
            {
                lstUsers.Items.Add(lstMembers.SelectedItem);
                lstMembers.Items.Remove(lstMembers.SelectedItem);
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            string name = ComboBoxGroupName.Text.Trim();
            // The name is a key of the settings file, and "\" separates "private\" from it.
            if (name.Length == 0 || name.IndexOfAny(new[] { '\\', ';', '=', ',', '|', ':' }) >= 0)
            {
                DataBaseEventLog.ShowMessage("Enter a group name without \\ ; = , | or :.", Text);
                return;
            }
            PrivateGroupName = name;
            PrivateUserGroup = new List<string>();
            foreach (object member in lstMembers.Items)
            {
                PrivateUserGroup.Add(member.ToString());
            }
            string before = string.Join(Constants.ValueSeparator, AllListEdit.ToArray()), after = string.Join(Constants.ValueSeparator, PrivateUserGroup.ToArray());
            if (mode != Constants.Edit || before != after)
            {
                log.AppendHistoryRecordLight(name, mode == Constants.Edit ? Constants.ChangePrivateGroupsLable : "Created private group", before, after, string.Empty);
            }
            OkClicked = true;
            DialogResult = DialogResult.OK;
        }
    }
}
