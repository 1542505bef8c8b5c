namespace BrimerelFisher.Foundation.Auditing.FinSSClientLibForm
{
    /// <summary>
    /// Asks a supervisor, or the next signer of a signature list, for name and password.
    /// </summary>
    public class FormSupervisorPassword : FinSSDialog
    {
        public FormSupervisorPassword()
            : base("Supervisor:")
        {
            Text = "Supervisor password";
        }

        public string SupervisorName
        {
            get { return nameBox.Text; }
            set { nameBox.Text = value; }
        }

        /// <summary>
        /// True when a signer of a signature list, not a supervisor, is asked.
        /// </summary>
        public bool SignatureList
        {
            get { return nameLabel.Text == "Signer:"; }
            set { nameLabel.Text = value ? "Signer:" : "Supervisor:"; }
        }
    }
}
