namespace BrimerelFisher.Foundation.IO
{
    using System;

    /// <summary>
    /// This type supports the Xcalibur infrastructure and is not intended to be used directly from your code.
    /// </summary>
    public partial class XcaliburBracketGroup : ICloneable
    {
        private XcaliburSampleReportCollection m_SampleReports;

        private XcaliburSummaryReportCollection m_SummaryReports;

        private XcaliburQuanResultCollection m_QuanResults;

        /// <summary>
        /// This member supports the Xcalibur infrastructure, and is not intended to be used directly from your code.
        /// </summary>
        public XcaliburSampleReportCollection SampleReports
        {
            get { return m_SampleReports; }
        }

        /// <summary>
        /// This member supports the Xcalibur infrastructure, and is not intended to be used directly from your code.
        /// </summary>
        public XcaliburSummaryReportCollection SummaryReports
        {
            get { return m_SummaryReports; }
        }

        /// <summary>
        /// This member supports the Xcalibur infrastructure, and is not intended to be used directly from your code.
        /// </summary>
        public XcaliburQuanResultCollection QuanResults
        {
            get { return m_QuanResults; }
        }

        /// <summary>
        /// Deep copy: each non-null report collection and the quan result collection is replaced by
        /// its own clone. Null members stay null in the copy.
        /// </summary>
        public virtual object Clone()
        {
            XcaliburBracketGroup clone;
            clone = (XcaliburBracketGroup)this.MemberwiseClone();
            XcaliburQuanResultCollection quanResult;
            XcaliburSummaryReportCollection summaryReport;
            XcaliburSampleReportCollection sampleReport;
            sampleReport = this.m_SampleReports;
            if (sampleReport != null)
            {
                clone.m_SampleReports = (XcaliburSampleReportCollection)sampleReport.Clone();
            }
            summaryReport = this.m_SummaryReports;
            if (summaryReport != null)
            {
                clone.m_SummaryReports = (XcaliburSummaryReportCollection)summaryReport.Clone();
            }
            quanResult = this.m_QuanResults;
            if (quanResult != null)
            {
                clone.m_QuanResults = (XcaliburQuanResultCollection)quanResult.Clone();
            }
            return clone;
        }

        /// <summary>
        /// The bracket pointer is passed straight to the constructor and is not checked here.
        /// </summary>
        unsafe internal static XcaliburBracketGroup FromXcaliburBracketGroup(CBracket* pBracket)
        {
            return new XcaliburBracketGroup(pBracket);
        }
    }
}
