using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using BrimerelFisher.Foundation.Auditing.CommonUtil;

namespace BrimerelFisher.Foundation.Auditing.XcalUserManager
{
    /// <summary>
    /// Edits the predefined comments that the secured applications offer.
    /// </summary>
    public class FormCommentList : Form
    {
        private readonly DataBaseEventLog log;
        private readonly ListBox lstComments = new ListBox { Location = new Point(12, 12), Size = new Size(260, 160) };
        private readonly TextBox txtComment = new TextBox { Location = new Point(12, 180), Size = new Size(179, 20) };
        private readonly Button btnAdd = new Button { Text = "Add", Location = new Point(197, 178) };
        private readonly Button btnRemove = new Button { Text = "Remove", Location = new Point(197, 206) };
        private readonly Button btnOk = new Button { Text = "OK", Location = new Point(116, 242) };
        private readonly Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(197, 242) };
        private List<string> comments = new List<string>();

        public FormCommentList(DataBaseEventLog log)
        {
            this.log = log;
            Text = "Predefined comments";
            ClientSize = new Size(284, 278);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            btnAdd.Click += btnAdd_Click;
            btnRemove.Click += btnRemove_Click;
            btnOk.Click += btnOk_Click;
            Controls.AddRange(new Control[] { lstComments, txtComment, btnAdd, btnRemove, btnOk, btnCancel });
            AcceptButton = btnAdd;
            CancelButton = btnCancel;
        }

        public void InitializeComments(List<string> predefinedComments)
        {
            comments = predefinedComments;
            lstComments.Items.AddRange(predefinedComments.ToArray());
        }

        /// <summary>
        /// The comments: as edited when closed with OK, else as they were.
        /// </summary>
        public List<string> Results
        {
            get { return comments; }
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            string comment = txtComment.Text.Trim();
            // A comma would split the comment in the settings file.
            if (comment.Length > 0 && comment.IndexOf(',') < 0 && !lstComments.Items.Contains(comment))
            {
                lstComments.Items.Add(comment);
            }
            txtComment.Clear();
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            if (lstComments.SelectedItem != null)
            {
                lstComments.Items.Remove(lstComments.SelectedItem);
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            var edited = new List<string>();
            foreach (object comment in lstComments.Items)
            {
                edited.Add(comment.ToString());
            }
            string before = string.Join(Constants.ValueSeparator, comments.ToArray()), after = string.Join(Constants.ValueSeparator, edited.ToArray());
            if (before != after)
            {
                log.AddAuditEntry(Constants.DefinedComments, string.Empty, before, after, string.Empty);
            }
            comments = edited;
            DialogResult = DialogResult.OK;
        }
    }
}
