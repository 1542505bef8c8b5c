/*
 * Holds search settings in public fields, together with constants describing the bit layout of
 * search_mode and the retention index matching options and slope levels.
 */
using System;

namespace RALNELIO
{
    public class SRCH_CONTROLS
    {
        /// <summary>
        /// search_mode is split in two. The low 16 bits, selected by SEARCH_MODE_CHAR_MASK
        /// (0xFFFF), carry the mode value. The high 16 bits, selected by SEARCH_MODE_FLAG_MASK
        /// (-65536, i.e. 0xFFFF0000), carry these flags, each a single bit from 1&lt;&lt;16 to
        /// 1&lt;&lt;24, so flags combine with | and are tested with &amp;.
        /// </summary>
        public const Int32 SEARCH_MODE_FLAG_IGNORE_PRECURSOR = 65536;
        public const Int32 SEARCH_MODE_FLAG_FAST_PRESEARCH = 131072;
        public const Int32 SEARCH_MODE_FLAG_ALT_PEAK_MATCHING = 262144;
        public const Int32 SEARCH_MODE_FLAG_GENERIC_MSMS = 524288;
        public const Int32 SEARCH_MODE_FLAG_REJECT_OTHER = 1048576;
        public const Int32 SEARCH_MODE_FLAG_PRECUR_MZ_TOL_PPM = 2097152;
        public const Int32 SEARCH_MODE_FLAG_PROD_PEAK_TOL_PPM = 4194304;
        public const Int32 SEARCH_MODE_FLAG_HIGH_RES_SRCH = 8388608;
        public const Int32 SEARCH_MODE_FLAG_PURE_DOT_PROD_SRCH = 16777216;
        public const Int32 SEARCH_MODE_FLAG_MASK = -65536;
        public const Int32 SEARCH_MODE_CHAR_MASK = 65535;

        public const Int32 RI_MATCH_SEMI_STD_NON_POLAR = 1;
        public const Int32 RI_MATCH_STD_NON_POLAR = 2;
        public const Int32 RI_MATCH_STD_POLAR = 4;
        public const Int32 RI_MATCH_ALSO_ANOTHER_NON_POLAR = 8;
        public const Int32 RI_MATCH_RESTRICT_TO_SELECTED = 16;
        public const Int32 RI_MATCH_INCL_UNKN_COL_CLASS = 32;		// include unknown column class at same rank as standard phase
        public const Int32 RI_MATCH_USE_RI_IN_SEARCH = 64;		// Weight RI information in the search
        /// <summary>
        /// RI_ADD_TO_HITLIST is 256, which skips 128, so it does not overlap any of the match bits
        /// above.
        /// </summary>
        public const Int32 RI_ADD_TO_HITLIST = 256;
        /// <summary>
        /// Equals 1 | 2 | 4 = 7, all three column-class bits together.
        /// </summary>
        public const Int32 RI_MATCH_SRCH_COL_CLASS = (
            RI_MATCH_SEMI_STD_NON_POLAR | RI_MATCH_STD_NON_POLAR | RI_MATCH_STD_POLAR);

        public const Int32 RI_MATCH_SLOPE_VERY_WEAK = 10;
        public const Int32 RI_MATCH_SLOPE_WEAK = 20;
        public const Int32 RI_MATCH_SLOPE_AVERAGE = 50;
        public const Int32 RI_MATCH_SLOPE_STRONG = 100;
        public const Int32 RI_MATCH_SLOPE_VERY_STRONG = 200;
        /// <summary>
        /// The slope constants are plain levels rather than bits; the largest, 65535, is the full
        /// 16-bit value.
        /// </summary>
        public const Int32 RI_MATCH_SLOPE_INFINITE = 65535;//0xffff


        public Int32 search_mode;
        public Int32 user_mw;
        public Int32 impure;
        public Int32 min_mass;
        public Int32 max_mass;
        public Int32 min_abund;
        public float precursor_ion_tolerance;
        public float product_ions_tolerance;
        public uint precursor_ion_100mz;
        public SByte pep_bTF_qry;
        public SByte pep_bE_Omssa;
        public SByte pep_bTF_lib;
        public SByte bRevImpure;
        public SByte pep_bOmssa;
        public SByte pep_bNumReplicates;
        public SByte pep_bQ_TOF;
        public SByte pep_cThreshold;
        public Int32 pep_nCysteineModification;
        public SByte pep_bRefPeakFraction;
        public SByte cUnusedFlag1;
        public SByte cUnusedFlag2;
        public SByte cUnusedFlag3;
        public Int32 nRiMatch;
        public Int32 nRiWindow;
        public Int32 nRiSlope;
    }
}
