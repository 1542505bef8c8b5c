namespace BrimerelFisher.Foundation.Auditing.AuditViewer
{
    /// <summary>
    /// The numbers the viewer compares indexes with: no selection (-1) and the tab indexes
    /// 0 All, 1 History, 2 Event, 3 File Tracking, 4 Instrument Error.
    /// </summary>
    public static class AuditViewerConstant
    {
        public const int MINUS_ONE = -1;
        public const int ZERO = 0;
        public const int ONE = 1;
        public const int TWO = 2;
        public const int THREE = 3;
        public const int FOUR = 4;
    }
}
