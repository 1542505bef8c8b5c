using System;
using System.Drawing;
using System.Windows.Forms;
using BrimerelFisher.Foundation.Auditing.CommonUtil;

namespace BrimerelFisher.Foundation.Auditing.XcalUserManager
{
    /// <summary>
    /// Chooses the secure group whose permissions a group inherits.
    /// </summary>
    public class FormChooseSecureGroup : Form
    {
        private readonly string groupName;
        private readonly DataBaseEventLog log;
        private readonly ListBox lstGroups = new ListBox { Location = new Point(12, 12), Size = new Size(260, 160) };
        private readonly Button btnOk = new Button { Text = "OK", Location = new Point(116, 180) };
        private readonly Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(197, 180) };

        public FormChooseSecureGroup(string groupName, ListBox.ObjectCollection secureGroups, DataBaseEventLog log)
        {
            this.groupName = groupName;
            this.log = log;
            Text = "Inherit permissions of " + groupName + " from";
            ClientSize = new Size(284, 216);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            foreach (object group in secureGroups)
            {
                if (group.ToString() != groupName)
                {
                    lstGroups.Items.Add(group.ToString());
                }
            }
            btnOk.Click += btnOk_Click;
            lstGroups.DoubleClick += btnOk_Click;
            Controls.AddRange(new Control[] { lstGroups, btnOk, btnCancel });
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }

        /// <summary>
        /// True when a group was chosen with OK.
        /// </summary>
        public bool IsClosed { get; private set; }

        /// <summary>
        /// The group chosen.
        /// </summary>
        public string ChooseSecureInherit { get; private set; }

        private void btnOk_Click(object sender, EventArgs e)
        {
            if (lstGroups.SelectedItem == null)
            {
                return;
            }
            ChooseSecureInherit = lstGroups.SelectedItem.ToString();
            IsClosed = true;
            log.AddAuditEntry(groupName, "Inherited permissions", string.Empty, ChooseSecureInherit, groupName);
            DialogResult = DialogResult.OK;
        }
    }
}
