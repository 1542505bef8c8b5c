using System;
using System.Drawing;
using System.Windows.Forms;
using BrimerelFisher.Foundation.Auditing.CommonUtil;

namespace BrimerelFisher.Foundation.Auditing.XcalUserManager
{
    /// <summary>
    /// Lists the users of a domain or workstation group.
    /// </summary>
    public class FormUsersInGroup : Form
    {
        private readonly ListBox lstUsers = new ListBox { Location = new Point(12, 12), Size = new Size(260, 200) };
        private readonly Button btnClose = new Button { Text = "Close", DialogResult = DialogResult.OK, Location = new Point(197, 220) };

        public FormUsersInGroup()
        {
            ClientSize = new Size(284, 256);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Controls.AddRange(new Control[] { lstUsers, btnClose });
            AcceptButton = CancelButton = btnClose;
        }

        /// <summary>
        /// The group whose users are shown.
        /// </summary>
        public string GroupName { get; set; }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Text = "Users in " + GroupName;
            lstUsers.Items.AddRange(DataBaseEventLog.GetGroupMembers(GroupName).ToArray());
        }
    }
}
