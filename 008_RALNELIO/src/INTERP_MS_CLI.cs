/*
 * Holds interpretation results whose parts are allocated on demand, according to the mode bits
 * passed to the int constructor.
 */
using System;

namespace RALNELIO
{
    public class INTERP_MS_CLI
    {
        public const Int32 NUM_SUBS_CLI = 541;
        public const Int32 NUM_MW_ESTIMATES_CLI = 5;
        public const Int32 MODE_CL_BR_EST = 1;
        public const Int32 MODE_SUBSTRUCT = 2;
        public const Int32 MODE_MW_EST = 4;

        public ClBrStruct_CLI ClBr;
        public Int32[] mw_est;
        public Int32[] mw_est_prob;
        public Int32[] mw_si;
        public Int32 num_substrus;
        public Int32[] substru_prob;
        public Int32[] OffsetInNameFile;
        /// <summary>
        /// Each MODE_ bit allocates its own group. Bit 1 creates the ClBr record, bit 4 creates
        /// three arrays of NUM_MW_ESTIMATES_CLI (5), and bit 2 creates two arrays of NUM_SUBS_CLI
        /// (541). Mode 7 allocates all of them; mode 0 allocates none and leaves those fields null.
        /// </summary>
        public INTERP_MS_CLI(int mode)
        {
            if ((mode & 1) != 0)
            {
                this.ClBr = new ClBrStruct_CLI(0);
            }
            if ((mode & 4) != 0)
            {
                this.mw_est = new Int32[5];
                this.mw_est_prob = new Int32[5];
                this.mw_si = new Int32[5];
            }
            if ((mode & 2) != 0)
            {
                this.substru_prob = new Int32[541];
                this.OffsetInNameFile = new Int32[541];
            }
        }
        public INTERP_MS_CLI()
        {
        }
    }
}
