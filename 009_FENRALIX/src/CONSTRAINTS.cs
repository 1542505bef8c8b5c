using FENRALIX;
using System;

namespace FENRALIX
{
	public class CONSTRAINTS
	{
		// CLI CONSTRAINTS
		public const int MS_ELS_EXACT = 0;
		public const int MS_ELS_IN_LIST = 1;
		public const int MS_REL_PEAKS = 0;
		public const int MS_ABS_PEAKS = 1;
		public const int MAX_NUM_EL = 10;
		public const int MAX_EL_LEN = 2;
		public const int MAX_NUM_PK = 10;
		public const int MAX_NAME_FRAG_LEN = 40;
		public const int MAX_COMMENT_TAG_LEN = 1024;
		public const int MAX_PEP_NAME_FRAG_LEN = 128;
		/// <summary>
		/// NOVALUE (999999999) marks a limit as unset; the constructor and Clear use it for mw and
		/// peptide bounds.
		/// </summary>
		public const int NOVALUE = (999999999);
		public const int BIT_INSTR_TYPE_NONE = 0x00000001;  // old style or generally unknown or un-set or inaccurate or whatever you want
		public const int BIT_INSTR_TYPE_IONTRAP = 0x00000002;
		public const int BIT_INSTR_TYPE_QTOF = 0x00000004;
		public const int BIT_INSTR_TYPE_QQQ = 0x00000008;
		public const int BIT_INSTR_TYPE_HCD = 0x00000010;
		public const int BIT_INSTR_TYPE_ITFT = 0x00000020;
		/// <summary>
		/// OTHER covers every bit above the named types, so bits_instr_type can accept any unlisted
		/// type.
		/// </summary>
		public const int BIT_INSTR_TYPE_OTHER = unchecked((int)0xFFFFFFC0);
		/* max components */
		/* length of elements */
		/* max peaks */
		/* length of the name fragment constraint */
		/* max length of comment_tags */
		/* max pep_name_frag_len */
		public uint mw_min;
		public uint mw_max;
		public string name_frag;
		/* match compounds only if their names have this fragment in them */
		public int mode_el_list;
		/* constraints as elements */
		public int num_el_list;
		public string el_list;
		public int num_atom_comp;
		public string comp_list;
		public char[] sign;
		public int[] num_each_el;
		public int mode_peaks;
		public int num_other_peaks;
		/* number of other peaks that must be present */
		public uint[] abmin;
		/* other peaks mz (mz*100.0) and abundance (0-1000.0)  */
		public uint[] abmax;
		public uint[] mass;
		public char[] peak_type;
		public int max_misses;
		public int other_dbs;    /* search flags for other databases */
		public string comment_tags;

		/* content of comment tags */
		public string pep_name_frag;
		/* compound names must contain this when using peptide search mode */
		public int pep_min_charge;
		/* For the peptide library */
		public int pep_max_charge;
		/* charge state constraints. */
		public int pep_min_protons;
		public int pep_max_protons;
		public int pep_min_residues;
		/* number of residues constraints */
		public int pep_max_residues;

		public int num_top_isotopes;     // not used in ms search
		public uint exact_mw_min;    // not used in ms search
		public uint exact_mw_max;
		public uint bits_instr_type;   // bits representing the desired instrument types of matching spectra

		/// <summary>
		/// The int argument only selects this allocating constructor; the parameterless one leaves
		/// arrays null.
		/// </summary>
		public CONSTRAINTS(int dummy)
		{
			// Element arrays have MAX_NUM_EL slots and peak arrays MAX_NUM_PK; num_el_list,
			// num_atom_comp and num_other_peaks must stay within them.
			sign = new char[MAX_NUM_EL];
			num_each_el = new int[MAX_NUM_EL];
			abmin = new uint[MAX_NUM_PK];
			abmax = new uint[MAX_NUM_PK];
			mass = new uint[MAX_NUM_PK];
			peak_type = new char[MAX_NUM_PK];

			mw_min = (999999999);
			mw_max = (999999999);
			pep_max_charge = (999999999);
			pep_min_charge = (999999999);
			pep_max_protons = (999999999);
			pep_min_protons = (999999999);
			pep_max_residues = (999999999);
			pep_min_residues = (999999999);
			num_top_isotopes = 0;	// not used in ms search
			exact_mw_min = 0;	// not used in ms search
			exact_mw_max = 0;	// not used in MS/MS search
			bits_instr_type = 0;
		}

		public CONSTRAINTS()
		{ }


		public void Clear()
		{
			// Arrays are zeroed in place and kept, so Clear does not reallocate; null arrays are
			// skipped.
			if (sign != null)
				Array.Clear(sign, sign.GetLowerBound(0), sign.GetLength(0));
			if (num_each_el != null)
				Array.Clear(num_each_el, num_each_el.GetLowerBound(0), num_each_el.GetLength(0));
			if (abmin != null)
				Array.Clear(abmin, abmin.GetLowerBound(0), abmin.GetLength(0));
			if (abmax != null)
				Array.Clear(abmax, abmax.GetLowerBound(0), abmax.GetLength(0));
			if (mass != null)
				Array.Clear(mass, mass.GetLowerBound(0), mass.GetLength(0));
			if (peak_type != null)
				Array.Clear(peak_type, peak_type.GetLowerBound(0), peak_type.GetLength(0));

			name_frag = default(string);
			el_list = default(string);
			comp_list = default(string);
			comment_tags = default(string);
			mw_min = 999999999;
			mw_max = 999999999;
			mode_el_list = 0;
			num_el_list = 0;
			num_atom_comp = 0;
			mode_peaks = 0;
			num_other_peaks = 0;
			max_misses = 0;
			other_dbs = 0;
			pep_max_charge = 999999999;
			pep_min_charge = 999999999;
			pep_max_protons = 999999999;
			pep_min_protons = 999999999;
			pep_max_residues = 999999999;
			pep_min_residues = 999999999;
			pep_name_frag = default(string);
			num_top_isotopes = 0;
			exact_mw_min = 0;
			exact_mw_max = 0;
			bits_instr_type = 0;
		}
	}
}
