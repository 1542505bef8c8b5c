/*
 * A peak list made of parallel mass and abundance arrays plus an optional exact m/z array. The
 * constructor sizes the exact array, and DeepCopy duplicates all three arrays.
 */
namespace RALNELIO
{
    public class MASS_SPECTRUM
    {
        public const int MAXPEAKS = 800;
        public const int DEFAULT_MAXNUM_EXACT_MZ_PEAKS = 10000;
        public const int DEFAULT_MAXLEN_EXACT_MZ_PEAKS = 140000;

        public uint num_peaks;
        public uint[] mass;
        public uint[] abund;
        public uint precursor_ion_100mz;
        public int num_exact_mz;
        public int[] exact_mz;
	    public int exact_mz_len;
	    public string buf_exact_mz;
        public int buf_exact_mz_len;
        /// <summary>
        /// MemberwiseClone shares array references, so the three arrays are cloned afterwards; this
        /// lets the copy's peaks be edited without touching the original. A null array stays null.
        /// </summary>
        public MASS_SPECTRUM DeepCopy()
        {
            MASS_SPECTRUM other = (MASS_SPECTRUM)this.MemberwiseClone();
            object value = this.mass == null ? (object)null : this.mass.Clone();
            other.mass = (uint[])value;
            value = this.abund == null ? (object)null : this.abund.Clone();
            other.abund = (uint[])value;
            value = this.exact_mz == null ? (object)null : this.exact_mz.Clone();
            other.exact_mz = (int[])value;
            return other;
        }
        public MASS_SPECTRUM(int maxnum_exact_mz_peaks, int maxlen_exact_mz_peaks)
        {
            this.mass = new uint[800];
            this.abund = new uint[800];

            // Zero asks for the default size, while a negative value for either argument leaves
            // exact_mz null. For example, (0, -1) becomes (10000, -1) and allocates no exact
            // array. buf_exact_mz only has its length recorded here.
            if (maxnum_exact_mz_peaks == 0)
                maxnum_exact_mz_peaks = 10000;
            if (maxlen_exact_mz_peaks == 0)
                maxlen_exact_mz_peaks = 140000;
            if (maxnum_exact_mz_peaks > 0 && maxlen_exact_mz_peaks > 0)
            {
                this.exact_mz_len = maxnum_exact_mz_peaks;
                this.exact_mz = new int[maxnum_exact_mz_peaks];
                this.buf_exact_mz_len = maxlen_exact_mz_peaks;
            }
        }
        public MASS_SPECTRUM()
        {

        }

    }
}
