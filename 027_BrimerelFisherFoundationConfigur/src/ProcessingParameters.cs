/*
 * Holds on/off switches for processing a sample, in three groups: quantitation steps, qualitative
 * steps, and report and output options. ShouldDoQuan and ShouldDoQual each OR their group's three
 * flags, and ShouldProcess ORs those two; the report and output flags take no part in them.
 * Because quan peak detection starts true, a new instance already reports ShouldProcess as true.
 */
using System;

namespace BrimerelFisher.Foundation.Configuration
{
    public class ProcessingParameters : ICloneable
    {
        /// <summary>
        /// Quan defaults: only peak detection is on, so ShouldDoQuan starts true.
        /// </summary>
        private bool m_shouldQuanCalibrate = false;
        private bool m_shouldQuanQuantitate = false;
        private bool m_shouldQuanDetectPeaks = true;

        /// <summary>
        /// All qual flags start false, so ShouldDoQual is false until one is set.
        /// </summary>
        private bool m_shouldQualDetectPeaks = false;
        private bool m_shouldQualSpectrumEnhancement = false;
        private bool m_shouldQualLibrarySearch = false;

        /// <summary>
        /// Sample and summary reports are on by default; the rest start off.
        /// </summary>
        private bool m_shouldReportSamples = true;
        private bool m_shouldReportSummary = true;
        private bool m_shouldRunPrograms = false;
        private bool m_shouldPrintMethods = false;
        private bool m_shouldCreateQuanSummary = false;
        private bool m_shouldReplaceSampleInfo = false;

        public ProcessingParameters()
        {
        }

        /// <summary>
        /// Virtual so a subclass can change the rule. Example: only ShouldQualLibrarySearch set
        /// gives ShouldDoQual true, so this returns true.
        /// </summary>
        public virtual bool ShouldProcess
        {
            get { return (ShouldDoQuan || ShouldDoQual); }
        }

        public bool ShouldDoQuan
        {
            // Clearing ShouldQuanDetectPeaks while the other two quan flags stay false makes this
            // false.
            get { return (m_shouldQuanDetectPeaks || m_shouldQuanCalibrate || m_shouldQuanQuantitate); }
        }

        public bool ShouldQuanDetectPeaks
        {
            get { return m_shouldQuanDetectPeaks; }
            set { m_shouldQuanDetectPeaks = value; }
        }

        public bool ShouldQuanCalibrate
        {
            get { return m_shouldQuanCalibrate; }
            set { m_shouldQuanCalibrate = value; }
        }

        public bool ShouldQuanQuantitate
        {
            get { return m_shouldQuanQuantitate; }
            set { m_shouldQuanQuantitate = value; }
        }

        public bool ShouldDoQual
        {
            get { return (m_shouldQualDetectPeaks || m_shouldQualSpectrumEnhancement || m_shouldQualLibrarySearch); }
        }

        public bool ShouldQualDetectPeaks
        {
            get { return m_shouldQualDetectPeaks; }
            set { m_shouldQualDetectPeaks = value; }
        }
        public bool ShouldQualSpectrumEnhancement
        {
            get { return m_shouldQualSpectrumEnhancement; }
            set { m_shouldQualSpectrumEnhancement = value; }
        }
        public bool ShouldQualLibrarySearch
        {
            get { return m_shouldQualLibrarySearch; }
            set { m_shouldQualLibrarySearch = value; }
        }
        public bool ShouldReportSamples
        {
            get { return m_shouldReportSamples; }
            set { m_shouldReportSamples = value; }
        }
        public bool ShouldReportSummary
        {
            get { return m_shouldReportSummary; }
            set { m_shouldReportSummary = value; }
        }
        public bool ShouldRunPrograms
        {
            get { return m_shouldRunPrograms; }
            set { m_shouldRunPrograms = value; }
        }
        public bool ShouldPrintMethods
        {
            get { return m_shouldPrintMethods; }
            set { m_shouldPrintMethods = value; }
        }
        public bool ShouldCreateQuanSummary
        {
            get { return m_shouldCreateQuanSummary; }
            set { m_shouldCreateQuanSummary = value; }
        }

        public bool ShouldReplaceSampleInfo
        {
            get { return m_shouldReplaceSampleInfo; }
            set { m_shouldReplaceSampleInfo = value; }
        }

        public object Clone()
        {
            // MemberwiseClone copies every field, and since all of them here are bools the copy
            // shares no state with the original.
            return this.MemberwiseClone();
        }
    }
}
