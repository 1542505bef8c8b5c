using System;

namespace BrimerelFisher.Foundation.IO
{
    #region Raw File access support classes
    /// <summary>
    /// Settings for qualifying mass spectra.
    /// </summary>
    public partial class XcaliburQual : ICloneable
    {
        /// <summary>
        /// Qualifies the peak in a spectrum to determine if it is an identified compound.
        /// </summary>
        internal XcaliburIdentification m_Identification;

        /// <summary>
        /// Library search parameters.
        /// </summary>
        internal XcaliburLibrarySearchParams m_LibrarySearchParams;

        /// <summary>
        /// Qualifies the peak purity of a compound.
        /// </summary>
        internal XcaliburPeakPurity m_PeakPurity;

        /// <summary>
        /// Qualifies processing of spectral background subtraction.
        /// </summary>
        internal XcaliburSpectralEnhancement m_SpectralEnhancement;

        /// <summary>
        /// Gets the identification of the qualified peak in a mass spectrum as a compound.
        /// </summary>
        public XcaliburIdentification XIdentification
        {
            // Returns the shared reference; use Clone for an independent copy.
            get { return m_Identification; }
        }

        /// <summary>
        /// Gets the search parameters for a library search of the qualified peak.
        /// </summary>
        public XcaliburLibrarySearchParams XLibraryParams
        {
            get { return m_LibrarySearchParams; }
        }

        /// <summary>
        /// Gets the peak purity of a compound.
        /// </summary>
        public XcaliburPeakPurity XPeakPurity
        {
            get { return m_PeakPurity; }
        }

        /// <summary>
        /// Gets the spectral background subtraction for an Extracted Ion Chromatogram.
        /// </summary>
        public XcaliburSpectralEnhancement XSpectralEnhancement
        {
            get { return m_SpectralEnhancement; }
        }

        /// <summary>
        /// Creates a copy of this <see cref="XcaliburQual"/> object.
        /// </summary>
        /// <returns>
        ///     A new object that is a copy of this instance.
        /// </returns>
        public virtual object Clone()
        {
            // MemberwiseClone alone would leave the copy sharing the four settings objects with
            // this one, so each is replaced by its own clone below.
            XcaliburQual xcaliburQual = (XcaliburQual)this.MemberwiseClone();

            // Any of the four parts may be null; a null part stays null in the copy. Cloning the
            // library search parameters also deep-copies their collections through
            // XcaliburLibrarySearchParams.Clone.
            XcaliburIdentification identification = m_Identification;
            if (identification != null)
                xcaliburQual.m_Identification = (XcaliburIdentification)identification.Clone();

            XcaliburLibrarySearchParams search = m_LibrarySearchParams;
            if (search != null)
                xcaliburQual.m_LibrarySearchParams = (XcaliburLibrarySearchParams)search.Clone();

            XcaliburPeakPurity purity = m_PeakPurity;
            if (purity != null)
                xcaliburQual.m_PeakPurity = (XcaliburPeakPurity)purity.Clone();

            XcaliburSpectralEnhancement enhancement = m_SpectralEnhancement;
            if (enhancement != null)
                xcaliburQual.m_SpectralEnhancement = (XcaliburSpectralEnhancement)enhancement.Clone();

            return xcaliburQual;
        }


        /// <summary>
        /// Initializes a new instance of the XcaliburQual class from a native CProcMethod structure.
        /// </summary>
        /// <param name="pProcMethod"> The p proc method. </param>
        ///
        /// <returns>
        ///     The new <see cref="BrimerelFisher.Foundation.IO.XcaliburQual"/>.
        /// </returns>
        internal unsafe static XcaliburQual FromXcaliburQual(CProcMethod* pProcMethod)
        {
            // The native method pointer is only read while constructing; the result holds no
            // native reference.
            return new XcaliburQual(pProcMethod);
        }
    }
    #endregion
}
