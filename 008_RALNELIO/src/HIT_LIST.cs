/*
 * Holds search result arrays: spectrum locations, match scores, probabilities, structure
 * positions, CAS numbers and library names. The class has no constructor, so every array stays
 * null until a caller assigns it.
 */
using System;

namespace RALNELIO
{
    public class HIT_LIST
    {
        public const Int32 MAX_NUM_SPEC_LOCS = 6000;
        public const Int32 MAX_HITS_DESIRED_NOPRESEARCH = 400;
        public const Int32 MAX_HITS_DESIRED_PRESEARCH = 100;

        public uint max_spec_locs;
        public Int32[] spec_locs;
        public uint num_hits_found;
        public Int32 max_hits_desired;
        public Int32[] sim_num;
        public Int32[] rev_sim_num;
        public Int32[] hit_prob;
        public Int32 in_library_prob;
        public string lib_names;
        public uint lib_names_len;
        public Int32 max_one_lib_name_len;
        public Int32[] stru_pos;
        public Int32[] casnos;
        /// <summary>
        /// NUM_SPEC_MATCHFACT equals the count of the five header constants pep_hdr_Mf0 to
        /// pep_hdr_Mf4 declared below.
        /// </summary>
        public const Int32 NUM_SPEC_MATCHFACT = 5;

        public float[][] pep_Mf;
        public const Int32 COL_HDR_LEN = 12;
        public const string pep_hdr_Mf0 = "T/F-qry";
        public const string pep_hdr_Mf1 = "E-Omssa";
        public const string pep_hdr_Mf2 = "T/F-lib";
        public const string pep_hdr_Mf3 = "Rev-Dot";
        public const string pep_hdr_Mf4 = "RefPeak";
        public string[] pep_hdr_Mf;

        public const string ri_hdr_MfNoRI = "Match no RI";
        public const string ri_hdr_RI = "RI";

    }
}
