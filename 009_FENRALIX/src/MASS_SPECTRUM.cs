namespace FENRALIX
{
	public class MASS_SPECTRUM
	{
		public const int MAXPEAKS = 800;
		public const int DEFAULT_MAXNUM_EXACT_MZ_PEAKS = 10000;
		public const int DEFAULT_MAXLEN_EXACT_MZ_PEAKS = 140000;

		public uint num_peaks;
		/* number of data points */
		public uint[] mass;
		/* masses, uint = mz*100 */
		public uint[] abund;
		public uint precursor_ion_100mz;
		/* highest precursor ion times 100 */
		public int num_exact_mz;
		/* number of valid mz values */
		public int[] exact_mz;
		/* mz values are mz*1000 */
		public int exact_mz_len;
		/* max num exact_mz values in array (= to the array size) */
		public string buf_exact_mz;
		public int buf_exact_mz_len;
		/* max length of buffer */
		public MASS_SPECTRUM DeepCopy()
		{
			// The three arrays are cloned so the copy does not share peak storage with this
			// spectrum; buf_exact_mz is a string and needs no copy.
			MASS_SPECTRUM other = (MASS_SPECTRUM)this.MemberwiseClone();
			uint[] original;
			object cloneddata;
			uint[] segment;
			object data;
			int[] srcarr;
			object destdata;
			original = this.mass;
			if (original == null)
				cloneddata = null;
			else
				cloneddata = original.Clone();
			other.mass = (uint[])cloneddata;
			segment = this.abund;
			if (segment == null)
				data = null;
			else
				data = segment.Clone();
			other.abund = (uint[])data;
			srcarr = this.exact_mz;
			if (srcarr == null)
				destdata = null;
			else
				destdata = srcarr.Clone();
			other.exact_mz = (int[])destdata;
			return other;
		}
		// MASS SPECTRUM initialization
		public MASS_SPECTRUM(int maxnum_exact_mz_peaks, int maxlen_exact_mz_peaks)
		{
			// Only the parameterized constructor allocates arrays; the parameterless one leaves
			// them all null.
			mass = new uint[MAXPEAKS];
			abund = new uint[MAXPEAKS];
			// allocate exact mz arrays
			if (maxnum_exact_mz_peaks == 0)
				maxnum_exact_mz_peaks = DEFAULT_MAXNUM_EXACT_MZ_PEAKS;
			if (maxlen_exact_mz_peaks == 0)
				maxlen_exact_mz_peaks = DEFAULT_MAXLEN_EXACT_MZ_PEAKS;
			if (maxnum_exact_mz_peaks > 0 && maxlen_exact_mz_peaks > 0)
			{
				// exact_mz_len must equal exact_mz.Length, so readers can bound their writes by
				// it.
				exact_mz_len = maxnum_exact_mz_peaks;
				exact_mz = new int[maxnum_exact_mz_peaks];        // the actual exact mz numbers
				buf_exact_mz_len = maxlen_exact_mz_peaks;
			}
		}
		public MASS_SPECTRUM()
		{
		}
	}

}
