using System;

namespace BrimerelFisher.Foundation.IO
{
    #region Raw File access support classes
    /// <summary>
    /// Information regarding matches to target ion ratios.
    /// </summary>
    public class XcaliburIonRatioQualifierIon : ICloneable
    {
        /// <summary>
        /// The absolute window.
        /// </summary>
        internal double m_AbsoluteWindow;

        /// <summary>
        /// true if passed coelution test.
        /// </summary>
        internal bool m_PassedIonCoelutionTest;

        /// <summary>
        /// true if passed ion ratio test.
        /// </summary>
        internal bool m_PassedIonRatioTest;

        /// <summary>
        /// true if target ion peak was found.
        /// </summary>
        internal bool m_PeakFound;

        /// <summary>
        /// The target ratio as a percentage.
        /// </summary>
        internal double m_TargetRatioPercent;

        /// <summary>
        /// Initializes a new instance of the XcaliburIonRatioQualifierIon class.
        /// </summary>
        /// <param name="pIon"> The p ion. </param>
        private unsafe XcaliburIonRatioQualifierIon(CQualifierIon* pIon)
        {
            // All five values are copied out once here, so the object stays valid after the native
            // qualifier ion is released and never reflects later native changes.
            m_AbsoluteWindow = Module1.QualifierIonGetAbsoluteWindow(pIon);
            m_PassedIonCoelutionTest = Module1.QualifierIonGetPassedIonCoelutionTest(pIon);
            m_PassedIonRatioTest = Module1.QualifierIonGetPassedIonRatioTest(pIon);
            m_PeakFound = Module1.QualifierIonGetPeakFound(pIon);
            m_TargetRatioPercent = Module1.QualifierIonGetTargetRatioPercent(pIon);
        }

        /// <summary>
        /// Gets the absolute window.
        /// </summary>
        public double AbsoluteWindow
        {
            get { return m_AbsoluteWindow; }
        }

        /// <summary>
        /// Gets true if passed coelution test.
        /// </summary>
        public bool PassedIonCoelutionTest
        {
            get { return m_PassedIonCoelutionTest; }
        }

        /// <summary>
        /// Gets true if passed ion ratio test.
        /// </summary>
        public bool PassedIonRatioTest
        {
            get { return m_PassedIonRatioTest; }
        }

        /// <summary>
        /// Gets true if target ion peak was found.
        /// </summary>
        public bool PeakFound
        {
            get { return m_PeakFound; }
        }

        /// <summary>
        /// Gets the target ratio as a percentage.
        /// </summary>
        public double TargetRatioPercent
        {
            get { return m_TargetRatioPercent; }
        }

        /// <summary>
        /// Creates a copy of this <see cref="XcaliburIonRatioQualifierIon"/> object.
        /// </summary>
        /// <returns>
        ///     A new object that is a copy of this instance.
        /// </returns>
        public virtual object Clone()
        {
            // A shallow copy is a full copy here because every field is a double or a bool.
            return (XcaliburIonRatioQualifierIon) this.MemberwiseClone();
        }

        /// <summary>
        /// Initializes a new instance of the XcaliburIonRatioQualifierIon class from a native CQualifierIon structure.
        /// </summary>
        /// <param name="pIon"> The p ion. </param>
        ///
        /// <returns>
        ///     The new <see cref="BrimerelFisher.Foundation.IO.XcaliburIonRatioQualifierIon"/>.
        /// </returns>
        internal unsafe static XcaliburIonRatioQualifierIon FromXcaliburIonRatioQualifierIon(CQualifierIon* pIon)
        {
            // The pointer must be valid for the duration of this call only; nothing keeps it
            // afterwards.
            return new XcaliburIonRatioQualifierIon(pIon);
        }
    }
    #endregion
}
