namespace FENRALIX
{
	public class AUX_DATA
	{

		public const int MAXNAMELEN = 512;  /* longest name of any substance */
		public const int MAXFORMLEN = 24;  /* longest formula of any substance */
		public const int MAXSYNONYMLEN = 4500;  /* length of synonym string; must be > MAXNAMELEN */
		public const int MAXREFERENCESLEN = 4096;
		public const int MAXCONTRIBUTORLEN = 2048;  /* longest name of any contributor in a list of contributors */
		public const int MAXREPLICATES = 10;  /* max number of replicates */

		// OPTIONAL  instrument type FOR THIS SPECTRUM PEAK DATA
		public const int INSTR_TYPE_NONE = 0;  // old style or generally unknown or un-set or inaccurate or whatever you want
		/// <summary>
		/// Instrument types live in the low five bits of instr_type; mask with INSTR_TYPE_MASK
		/// before comparing, so NOT_IN_LIBREC (32) stays separate.
		/// </summary>
		public const int INSTR_TYPE_IONTRAP = 1;
		public const int INSTR_TYPE_QTOF = 2;
		public const int INSTR_TYPE_QQQ = 3;
		public const int INSTR_TYPE_HCD = 4;
		public const int INSTR_TYPE_ITFT = 5;
		/// <summary>
		/// UNK equals the mask, so it is the all-ones value of the five type bits.
		/// </summary>
		public const int INSTR_TYPE_UNK = 31;
		public const int INSTR_TYPE_MASK = 31;
		// Optional...Only version 2.2 and above.
		// If this is a spectrum from NIST14 or later, AND if it is not present in the special
		// OLD spectral libraries, then you can set this flag.
		public const int INSTR_TYPE_NOT_IN_LIBREC = 32;
		/// <summary>
		/// These four values fill the two bits picked out by SPEC_FLAG_PEPSEQ_MASK in spec_flags.
		/// </summary>
		public const int SPEC_FLAG_PEPSEQ_NOT_SEARCHED = 0;   // this spectrum was not searched for sequences at build time
		public const int SPEC_FLAG_PEPSEQ_IN_NAME = 1;   // the sequence was in the NAME
		public const int SPEC_FLAG_PEPSEQ_IN_SYN = 2;   // the sequence was in a synonym
		public const int SPEC_FLAG_PEPSEQ_NOT_PRESENT = 3;   // sequence was not present
		public const int SPEC_FLAG_PEPSEQ_MASK = 3;
		// location and identity information
		public RECLOC spec_loc;  /* location of this spectrum in the MS file */
		public RECLOC stru_loc;  /* location of structure in mol file */
		public uint ident;    /* structure identification number */
		public int casno;    /* CAS registry number */
		public int specno;    /* spectrum number if this is a spectrum of this substance, else 0 */
		public uint mw;     /* molecular weight */
		public int other_dbs;  /* counts of other databases that contain this entry */
		public string name;   /* name of substance */
		public string formula;  /* formula of substance */
		public string contributor;   /* contributor string */
		/// <summary>
		/// Each *_len field is the capacity paired with the string above it, not its current
		/// length.
		/// </summary>
		public int contributor_len;   /* max possible length of contributor string */
		public string synonyms;   /* synonym string */
		public int synonyms_len;   /* max possible length of synonym string */
		public int num_synonyms;   /* number of synonyms in synonym string, for the GUI */

		/// <summary>
		/// num_rep_locs counts the used entries of rep_locs and should not exceed MAXREPLICATES.
		/// </summary>
		public int num_rep_locs;   /* number of replicates */
		public RECLOC[] rep_locs;   /* array of replicate locations */

		public string references;
		/* references */
		public int references_len;
		/* max possible length of references string */
		public int num_references;
		/* number of these, for the GUI */
		public uint exact_mw;   /* exact mw */
		public uint spec_flags;   /* these have to do with specpep searches */
		public byte instr_type;  /* OPTIONAL, ONLY for files generated with 2.2 programs and above, store instrument type */

		public sbyte charge;  /* charge */
		public RI_DATA riData;   /* retention index data */
		public STDATA stdata2;
		public string text;
		public int text_len;   /* allocated length of text */

		public int text_flags;
	}

}
