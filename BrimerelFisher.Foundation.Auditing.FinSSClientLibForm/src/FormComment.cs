namespace BrimerelFisher.Foundation.Auditing.FinSSClientLibForm
{
    /// <summary>
    /// Asks for the comment that an allowed action records.
    /// </summary>
    public class FormComment : FinSSDialog
    {
        public FormComment()
            : base(null)
        {
            Text = "Comment";
        }
    }
}
