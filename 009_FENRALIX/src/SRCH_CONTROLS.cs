using FENRALIX;

namespace FENRALIX
{
	public class SRCH_CONTROLS
	{
		// SEARCH_MODE_FLAG bits in search_mode


		public const int SEARCH_MODE_FLAG_IGNORE_PRECURSOR = 0x00010000;  // ignore the presence of a precursor in peak data
		/// <summary>
		/// The flag bits sit in the upper 16 bits of search_mode; the lower 16 bits hold a
		/// character search mode, kept apart by the two masks below.
		/// </summary>
		public const int SEARCH_MODE_FLAG_FAST_PRESEARCH = 0x00020000;  // fast presearch
		public const int SEARCH_MODE_FLAG_ALT_PEAK_MATCHING = 0x00040000;  // alternate peak matching
		public const int SEARCH_MODE_FLAG_GENERIC_MSMS = 0x00080000;
		public const int SEARCH_MODE_FLAG_REJECT_OTHER = 0x00100000;
		public const int SEARCH_MODE_FLAG_PRECUR_MZ_TOL_PPM = 0x00200000;  // precursor_ion_tolerance is in PPM
		public const int SEARCH_MODE_FLAG_PROD_PEAK_TOL_PPM = 0x00400000;  // product_ions_tolerance is in PPM
		public const int SEARCH_MODE_FLAG_HIGH_RES_SRCH = 0x00800000;  // hi-res MSMS search mode
		public const int SEARCH_MODE_FLAG_PURE_DOT_PROD_SRCH = 0x01000000;  // use pure dot product scores
		// define a constant for the mask bits and the character bits
		public const int SEARCH_MODE_FLAG_MASK = unchecked((int)0xFFFF0000);  // masks the flag bits
		public const int SEARCH_MODE_CHAR_MASK = unchecked((int)0x0000FFFF);  // masks the char search mode
		// nRiSrchFlags
		public const int RI_MATCH_SEMI_STD_NON_POLAR = 1;
		public const int RI_MATCH_STD_NON_POLAR = 2;
		public const int RI_MATCH_STD_POLAR = 4;
		public const int RI_MATCH_ALSO_ANOTHER_NON_POLAR = (8);
		public const int RI_MATCH_RESTRICT_TO_SELECTED = 16;
		public const int RI_MATCH_INCL_UNKN_COL_CLASS = 32;
		public const int RI_MATCH_USE_RI_IN_SEARCH = 64;
		public const int RI_ADD_TO_HITLIST = 256;
		public const int RI_MATCH_SRCH_COL_CLASS = 7;  // bit mask

		/// <summary>
		/// Slope values go in nRiSlope; INFINITE (65535) turns RI matching off.
		/// </summary>
		public const int RI_MATCH_SLOPE_VERY_WEAK = 10;
		public const int RI_MATCH_SLOPE_WEAK = 20;
		public const int RI_MATCH_SLOPE_AVERAGE = 50;
		public const int RI_MATCH_SLOPE_STRONG = 100;
		public const int RI_MATCH_SLOPE_VERY_STRONG = 200;
		public const int RI_MATCH_SLOPE_INFINITE = 65535;

		// parameters that affect MS peak similarity calculations
		public int search_mode;
		public int user_mw;
		public int impure;
		public int min_mass;  /* any peaks with smaller mass are ignored */
		public int max_mass;  /* any peaks with larger mass are ignored */
		public int min_abund;



		public float precursor_ion_tolerance;  // precursor peaks within this tolerance are treated as similar in MS searches
		public float product_ions_tolerance;  // product ion search tolerance
		/// <summary>
		/// Precursor m/z times 100, as in MASS_SPECTRUM, e.g. 500.25 is stored as 50025.
		/// </summary>
		public uint precursor_ion_100mz;
		public sbyte pep_bTF_qry;
		public sbyte pep_bE_Omssa;
		public sbyte pep_bTF_lib;
		public sbyte bRevImpure;
		public sbyte pep_bOmssa;
		public sbyte pep_bNumReplicates;
		public sbyte pep_bQ_TOF;
		public sbyte pep_cThreshold;

		public int pep_nCysteineModification;   // modifications at cysteine residues
		public sbyte pep_bRefPeakFraction;
		public sbyte cUnusedFlag1;
		public sbyte cUnusedFlag2;
		public sbyte cUnusedFlag3;

		public int nRiMatch;   /* search flag for RI match, 0-disable RI match */
		public int nRiWindow;
		public int nRiSlope;   /* search flag  10-200 to determine RI match strength, 65535 to disable RI match  see defines above */



	

		
	}

}
