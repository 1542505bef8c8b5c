namespace BrimerelFisher.Foundation.Auditing.FinSSClientLibForm
{
    /// <summary>
    /// Asks the user for the password (and a comment) before a secured action.
    /// </summary>
    public class FormPassword : FinSSDialog
    {
        public FormPassword()
            : base("User name:")
        {
            Text = "Password";
        }

        /// <summary>
        /// The feature that asks.
        /// </summary>
        public string Title
        {
            get { return titleLabel.Text; }
            set { titleLabel.Text = value; }
        }

        public string User
        {
            get { return nameBox.Text; }
            set { nameBox.Text = value; }
        }
    }
}
