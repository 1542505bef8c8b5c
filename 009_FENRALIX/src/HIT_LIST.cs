using FENRALIX;

namespace FENRALIX
{
	public class HIT_LIST
	{
		/// <summary>
		/// The per-hit arrays (sim_num, rev_sim_num, hit_prob, stru_pos, casnos) are parallel to
		/// spec_locs, indexed by hit number.
		/// </summary>
		public const int MAX_NUM_SPEC_LOCS = 6000;
		public const int MAX_HITS_DESIRED_NOPRESEARCH = 400;
		public const int MAX_HITS_DESIRED_PRESEARCH = 100;

		public uint max_spec_locs;    /* max size of spec_locs array */
		public RECLOC[] spec_locs;   /* array of spectral locations for hits */
		public uint num_hits_found;  /* number of hits found */
		public int max_hits_desired;  /* max number of hits desired during searching */
		public int[] sim_num;    /* similarity numbers of the hits */
		public int[] rev_sim_num;    /* reverse similarity numbers */
		public int[] hit_prob;   /* probabilities of the hits being the unknown */
		public int in_library_prob;  /* probability of the unknown  being in the library at all */
		public string lib_names;   /* names of the libraries the hits come from */
		/// <summary>
		/// lib_names packs one name per hit, each slot max_one_lib_name_len chars wide, so this
		/// total should cover hits times that width.
		/// </summary>
		public uint lib_names_len;   /* max number of chars in all lib names in array */
		public int max_one_lib_name_len; /* max number of chars in a single name */
		public RECLOC[] stru_pos;    /* Locations into .MOL file for each structure */
		public int[] casnos;     /* CAS numbers */

		/// <summary>
		/// pep_Mf and pep_hdr_Mf hold NUM_SPEC_MATCHFACT columns, labelled by the pep_hdr_Mf0..4
		/// defaults; headers fit in COL_HDR_LEN chars.
		/// </summary>
		public const int NUM_SPEC_MATCHFACT = 5; // MSMS
		public const int COL_HDR_LEN = 12; // MSMS

		// define default headers for peak search data
		public const string pep_hdr_Mf0 = "T/F-qry";
		public const string pep_hdr_Mf1 = "E-Omssa";
		public const string pep_hdr_Mf2 = "T/F-lib";
		public const string pep_hdr_Mf3 = "Rev-Dot";
		public const string pep_hdr_Mf4 = "RefPeak";
		public const string ri_hdr_MfNoRI = "Match no RI";
		public const string ri_hdr_RI = "RI";


		public float[][] pep_Mf;     // array of match factors
		public string[] pep_hdr_Mf;      // type of match factor
		

	
		public HIT_LIST()
		{
		}
	}

}
