/*
 * Holds Cl and Br counts, probabilities, an error string and warning texts with parallel type
 * codes, all as public fields.
 */
namespace FENRALIX
{
	public class ClBrStruct_CLI
	{


		public string Error;
		public int nCl;
		public int nBr;
		public int nWarnings;
		public string[] Warnings;
		public int[] WarningTypes;
		public int prob;
		public int prob_clbr;
		public int any_cl;
		public int any_br;

		public const int WARNING_NUM_CLI = 8;
		public const int MAX_WARN_STR_CLI = 70;
		public const int ERR_STR_LEN = 40;
		/// <summary>
		/// The int argument is unused; this constructor alone allocates both warning arrays at
		/// WARNING_NUM_CLI slots, while the parameterless one leaves them null.
		/// </summary>
		public ClBrStruct_CLI(int dummy)
		{
			Warnings = new string[WARNING_NUM_CLI];
			WarningTypes = new int[WARNING_NUM_CLI];
		}
		public ClBrStruct_CLI()
		{ }
	}


}
