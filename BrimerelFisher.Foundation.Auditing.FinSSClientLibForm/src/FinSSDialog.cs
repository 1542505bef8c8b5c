using System;
using System.Drawing;
using System.Windows.Forms;

namespace BrimerelFisher.Foundation.Auditing.FinSSClientLibForm
{
    /// <summary>
    /// The layout the security dialogs share: an optional heading, an optional name and password,
    /// a comment (typed, or picked from the predefined comments), OK and Cancel.
    /// </summary>
    public class FinSSDialog : Form
    {
        protected readonly Label titleLabel = new Label();
        protected readonly Label nameLabel = new Label();
        protected readonly TextBox nameBox = new TextBox();
        protected readonly TextBox passwordBox = new TextBox();
        protected readonly ComboBox commentBox = new ComboBox();
        private readonly Button okButton = new Button();
        private readonly Button cancelButton = new Button();
        private readonly bool withPassword;
        private bool commentRequired;

        /// <summary>
        /// name labels the account box; null leaves out the account and password.
        /// </summary>
        protected FinSSDialog(string name)
        {
            withPassword = name != null;
            int y = 12;
            titleLabel.SetBounds(12, y, 336, 20);
            Controls.Add(titleLabel);
            y += 28;
            if (withPassword)
            {
                y = AddRow(nameLabel, name, nameBox, y);
                y = AddRow(new Label(), "Password:", passwordBox, y);
                passwordBox.PasswordChar = '*';
            }
            y = AddRow(new Label(), "Comment:", commentBox, y);
            okButton.Text = "OK";
            okButton.DialogResult = DialogResult.OK;
            okButton.SetBounds(192, y + 8, 75, 25);
            cancelButton.Text = "Cancel";
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.SetBounds(273, y + 8, 75, 25);
            Controls.AddRange(new Control[] { okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
            ClientSize = new Size(360, y + 45);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            nameBox.TextChanged += delegate { EnableOk(); };
            passwordBox.TextChanged += delegate { EnableOk(); };
            commentBox.TextChanged += delegate { EnableOk(); };
            EnableOk();
        }

        private int AddRow(Label label, string text, Control box, int y)
        {
            label.Text = text;
            label.SetBounds(12, y + 3, 90, 20);
            box.SetBounds(108, y, 240, 20);
            Controls.Add(label);
            Controls.Add(box);
            return y + 30;
        }

        /// <summary>
        /// Sets whether a comment must be given and whether it is picked from the comments list.
        /// </summary>
        public void Initialize(bool bCommentRequired, bool usePredefinedComments, ref string[] comments)
        {
            commentRequired = bCommentRequired;
            commentBox.DropDownStyle = usePredefinedComments ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown;
            commentBox.Items.Clear();
            commentBox.Items.AddRange(comments ?? new string[0]);
            EnableOk();
        }

        public string Password
        {
            get { return passwordBox.Text; }
        }

        public string Comments
        {
            get { return commentBox.Text; }
        }

        /// <summary>
        /// Each showing asks for the password afresh.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible)
            {
                passwordBox.Clear();
                ActiveControl = withPassword && nameBox.Text.Length > 0 ? passwordBox : withPassword ? nameBox : (Control)commentBox;
            }
        }

        private void EnableOk()
        {
            okButton.Enabled = (!withPassword || (nameBox.Text.Length > 0 && passwordBox.Text.Length > 0))
                && (!commentRequired || commentBox.Text.Trim().Length > 0);
        }
    }
}
