namespace BrimerelFisher.Foundation.Auditing.CommonUtil
{
    /// <summary>
    /// The severity of an instrument error as the audit trail stores it (inst_error_severity):
    /// the numbers rise with severity, as the acquisition service reports them.
    /// </summary>
    public enum ErrorSeverity
    {
        Information = 0,
        Warning = 1,
        Error = 2,
        Fatal = 3
    }
}
