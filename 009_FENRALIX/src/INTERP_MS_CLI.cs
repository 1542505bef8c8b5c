using FENRALIX;

namespace FENRALIX
{
	//  INTERPRETATION OF MASS SPECTRUM

	public class INTERP_MS_CLI
	{
		// CLI VERSIONS


		// bit flags for the constructor mode
		public const int MODE_CL_BR_EST = 1; //			/* compute cl and br */
		public const int MODE_SUBSTRUCT = 2; //			/* compute substructures */
		public const int MODE_MW_EST = 4;   //				/* compute MW estimates */
		public ClBrStruct_CLI ClBr;
		public const int NUM_SUBS_CLI = 541;			/* number of substructures */
		/* mw estimates */
		public const int NUM_MW_ESTIMATES_CLI = 5;
		public int[] mw_est;
		/* MW estimates */
		public int[] mw_est_prob;
		/* probabilities of these estimates */
		public int[] mw_si;
		/* index numbers of these estimates */


		/* the substructures */
		public int num_substrus;			/* final number of substructures */
		public int[] substru_prob;
		/* probabilities of the substructures */
		public int[] OffsetInNameFile;

		/// <summary>
		/// Only the parts whose bits are set in mode are allocated; the rest stay null, so check
		/// before use.
		/// </summary>
		public INTERP_MS_CLI(int mode)
		{
			if ((mode & MODE_CL_BR_EST) != 0)
				ClBr = new ClBrStruct_CLI(0);
			if ((mode & MODE_MW_EST) != 0)
			{
				mw_est = new int[NUM_MW_ESTIMATES_CLI];
				mw_est_prob = new int[NUM_MW_ESTIMATES_CLI];
				mw_si = new int[NUM_MW_ESTIMATES_CLI];
			}
			if ((mode & MODE_SUBSTRUCT) != 0)
			{
				// substru_prob and OffsetInNameFile are parallel, one entry per substructure.
				substru_prob = new int[NUM_SUBS_CLI];
				OffsetInNameFile = new int[NUM_SUBS_CLI];
			}
		}
		public INTERP_MS_CLI()
		{ }
	}

}
