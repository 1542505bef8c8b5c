/*
 * Collects search constraints in one mutable object: mass ranges, an element list, peak
 * requirements, peptide limits and a bit set of instrument types. The int constructor allocates
 * the six per-element and per-peak arrays at length 10 and fills in sentinel defaults. The
 * parameterless constructor leaves the arrays null and every number zero. Clear returns an
 * existing object to the int constructor's defaults and zeroes the arrays in place, so their
 * references and lengths survive and one instance can be reset and refilled.
 */
using System;

namespace RALNELIO
{
    public class CONSTRAINTS
    {
        public const Int32 MS_ELS_EXACT = 0;
        public const Int32 MS_ELS_IN_LIST = 1;
        public const Int32 MS_REL_PEAKS = 0;
        public const Int32 MS_ABS_PEAKS = 1;
        public const Int32 MAX_NUM_EL = 10;
        public const Int32 MAX_EL_LEN = 2;
        public const Int32 MAX_NUM_PK = 10;
        public const Int32 MAX_NAME_FRAG_LEN = 40;
        public const Int32 MAX_COMMENT_TAG_LEN = 1024;
        public const Int32 MAX_PEP_NAME_FRAG_LEN = 128;
        public const Int32 NOVALUE = 999999999;

        /// <summary>
        /// Each BIT_INSTR_TYPE_ value is 1 shifted left by the matching AUX_DATA INSTR_TYPE_ code;
        /// for example, QTOF code 2 gives bit 4. Because of this, bits_instr_type can OR several
        /// instrument types together.
        /// </summary>
        public const Int32 BIT_INSTR_TYPE_NONE = 1;
        public const Int32 BIT_INSTR_TYPE_IONTRAP = 2;
        public const Int32 BIT_INSTR_TYPE_QTOF = 4;
        public const Int32 BIT_INSTR_TYPE_QQQ = 8;
        public const Int32 BIT_INSTR_TYPE_HCD = 16;
        public const Int32 BIT_INSTR_TYPE_ITFT = 32;
        /// <summary>
        /// -64 in two's complement has every bit from 64 upward set, so "other" covers every bit
        /// above ITFT.
        /// </summary>
        public const Int32 BIT_INSTR_TYPE_OTHER = (-2 * BIT_INSTR_TYPE_ITFT);

        public uint mw_min;
        public uint mw_max;
        public string name_frag;
        public Int32 mode_el_list;
        public Int32 num_el_list;
        public string el_list;
        public Int32 num_atom_comp;
        public string comp_list;
        public char[] sign;
        public Int32[] num_each_el;
        public Int32 mode_peaks;
        public Int32 num_other_peaks;
        public uint[] abmin;
        public uint[] abmax;
        public uint[] mass;
        public char[] peak_type;
        public Int32 max_misses;
        public Int32 other_dbs;
        public string comment_tags;
        public string pep_name_frag;
        public Int32 pep_min_charge;
        public Int32 pep_max_charge;
        public Int32 pep_min_protons;
        public Int32 pep_max_protons;
        public Int32 pep_min_residues;
        public Int32 pep_max_residues;
        public Int32 num_top_isotopes;
        public uint exact_mw_min;
        public uint exact_mw_max;
        public uint bits_instr_type;

        /// <summary>
        /// The dummy argument only selects this overload. The array length of 10 matches MAX_NUM_EL
        /// and MAX_NUM_PK. mw_min and mw_max start at 999999999, the same number as NOVALUE, while
        /// exact_mw_min, exact_mw_max and bits_instr_type start at 0.
        /// </summary>
        public CONSTRAINTS(int dummy)
        {
            this.sign = new char[10];
            this.num_each_el = new int[10];
            this.abmin = new uint[10];
            this.abmax = new uint[10];
            this.mass = new uint[10];
            this.peak_type = new char[10];
            this.mw_min = 999999999u;
            this.mw_max = 999999999u;
            this.pep_max_charge = NOVALUE;
            this.pep_min_charge = NOVALUE;
            this.pep_max_protons = NOVALUE;
            this.pep_min_protons = NOVALUE;
            this.pep_max_residues = NOVALUE;
            this.pep_min_residues = NOVALUE;
            this.num_top_isotopes = 0;
            this.exact_mw_min = 0u;
            this.exact_mw_max = 0u;
            this.bits_instr_type = 0u;
        }
        public CONSTRAINTS()
        {
        }
        /// <summary>
        /// Resets every field to the int constructor's defaults and nulls the strings. Arrays that
        /// are null stay null rather than being allocated, so an object built by the parameterless
        /// constructor still has no arrays after Clear.
        /// </summary>
        public void Clear()
        {
            char[] signs = this.sign;
            if (signs != null)
            {
                // GetLowerBound(0) is 0 for these one-dimensional arrays, so the whole array is
                // zeroed; the same pattern repeats for the other five arrays.
                Array.Clear(this.sign, signs.GetLowerBound(0), signs.GetLength(0));
            }
            int[] elementCounts = this.num_each_el;
            if (elementCounts != null)
            {
                Array.Clear(this.num_each_el, elementCounts.GetLowerBound(0), elementCounts.GetLength(0));
            }
            uint[] minAbundances = this.abmin;
            if (minAbundances != null)
            {
                Array.Clear(this.abmin, minAbundances.GetLowerBound(0), minAbundances.GetLength(0));
            }
            uint[] maxAbundances = this.abmax;
            if (maxAbundances != null)
            {
                Array.Clear(this.abmax, maxAbundances.GetLowerBound(0), maxAbundances.GetLength(0));
            }
            uint[] masses = this.mass;
            if (masses != null)
            {
                Array.Clear(this.mass, masses.GetLowerBound(0), masses.GetLength(0));
            }
            char[] peakTypes = this.peak_type;
            if (peakTypes != null)
            {
                Array.Clear(this.peak_type, peakTypes.GetLowerBound(0), peakTypes.GetLength(0));
            }
            this.name_frag = null;
            this.el_list = null;
            this.comp_list = null;
            this.comment_tags = null;
            // The literal 999999999u is the same number as NOVALUE, written as uint to match the
            // field type.
            this.mw_min = 999999999u;
            this.mw_max = 999999999u;
            this.mode_el_list = 0;
            this.num_el_list = 0;
            this.num_atom_comp = 0;
            this.mode_peaks = 0;
            this.num_other_peaks = 0;
            this.max_misses = 0;
            this.other_dbs = 0;
            this.pep_max_charge = NOVALUE;
            this.pep_min_charge = NOVALUE;
            this.pep_max_protons = NOVALUE;
            this.pep_min_protons = NOVALUE;
            this.pep_max_residues = NOVALUE;
            this.pep_min_residues = NOVALUE;
            this.pep_name_frag = null;
            this.num_top_isotopes = 0;
            this.exact_mw_min = 0u;
            this.exact_mw_max = 0u;
            this.bits_instr_type = 0u;
        }
    }
}
