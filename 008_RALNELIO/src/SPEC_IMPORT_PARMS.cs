/*
 * Settings for importing spectra: digit counts, an m/z multiply-and-add adjustment, intensity
 * thresholds and a switch for reading synonyms.
 */
using System;

namespace RALNELIO
{
    public class SPEC_IMPORT_PARMS
    {
        public Int32 nNumPrecursorMzDigits;
        public Int32 nNumProductPeakMzDigits;
        public Int32 nNumAccurateMs1PeakMzDigits;
        public bool bAccurateMs1ProdPeakMz;

        public double dMzMult;
        public double dMzAdd;
        public double dIntensityThresholdPercent;
        public double dIntensityThresholdAbs;
        public bool bGetSynonyms;

        /// <summary>
        /// The int argument only selects this overload, which sets the digit counts to -1 and
        /// bGetSynonyms to true. The parameterless constructor leaves them at 0 and false.
        /// </summary>
        public SPEC_IMPORT_PARMS(Int32 k)
        {
            this.nNumPrecursorMzDigits = -1;
            this.nNumProductPeakMzDigits = -1;
            this.nNumAccurateMs1PeakMzDigits = -1;
            this.bAccurateMs1ProdPeakMz = false;
            this.dMzMult = 0.0;	// 0 -> no change
            this.dMzAdd = 0.0;	// 0 -> no change
            this.dIntensityThresholdPercent = 0.0;
            this.dIntensityThresholdAbs = 0.0;
            this.bGetSynonyms = true;
        }
        public SPEC_IMPORT_PARMS()
        {
        }
    }
}
