/*
 * A plain data record with public fields and no behaviour: locations, identifiers, text fields
 * paired with their own length counters, replicate locations, instrument type and charge.
 * Constants alongside give size limits and coded values for those fields.
 */
using System;

namespace RALNELIO
{
    public class AUX_DATA
    {
        public const Int32 MAXNAMELEN = 512;
        public const Int32 MAXFORMLEN = 24;
        public const Int32 MAXSYNONYMLEN = 4500;
        public const Int32 MAXREFERENCESLEN = 4096;
        public const Int32 MAXCONTRIBUTORLEN = 2048;
        public const Int32 MAXREPLICATES = 10;

        public const Int32 INSTR_TYPE_NONE = 0;
        public const Int32 INSTR_TYPE_IONTRAP = 1;
        public const Int32 INSTR_TYPE_QTOF = 2;
        public const Int32 INSTR_TYPE_QQQ = 3;
        public const Int32 INSTR_TYPE_HCD = 4;
        public const Int32 INSTR_TYPE_ITFT = 5;
        /// <summary>
        /// INSTR_TYPE_UNK equals INSTR_TYPE_MASK (31), so an unknown type fills all five low bits.
        /// INSTR_TYPE_NOT_IN_LIBREC (32) is the next bit up, outside that mask.
        /// </summary>
        public const Int32 INSTR_TYPE_UNK = 31;
        public const Int32 INSTR_TYPE_MASK = 31;
        public const Int32 INSTR_TYPE_NOT_IN_LIBREC = 32;

        public const Int32 SPEC_FLAG_PEPSEQ_NOT_SEARCHED = 0;
        public const Int32 SPEC_FLAG_PEPSEQ_IN_NAME = 1;
        public const Int32 SPEC_FLAG_PEPSEQ_IN_SYN = 2;
        public const Int32 SPEC_FLAG_PEPSEQ_NOT_PRESENT = 3;
        /// <summary>
        /// The peptide-sequence codes 0 to 3 fit exactly in the two low bits that
        /// SPEC_FLAG_PEPSEQ_MASK selects.
        /// </summary>
        public const Int32 SPEC_FLAG_PEPSEQ_MASK = 3;

        public Int32 spec_loc;
        public Int32 stru_loc;
        public uint ident;
        public Int32 casno;
        public Int32 specno;
        public uint mw;
        public Int32 other_dbs;
        public string name;
        public string formula;
        public string contributor;
        public Int32 contributor_len;
        public string synonyms;
        public Int32 synonyms_len;
        public Int32 num_synonyms;
        public Int32 num_rep_locs;
        public Int32[] rep_locs;
        public string references;
        public Int32 references_len;
        public Int32 num_references;
        public uint exact_mw;
        public uint spec_flags;
        public byte instr_type;
        public SByte charge;
        public RI_DATA riData;
        public STDATA stdata2;
        public string text;
        public Int32 text_len;
        public Int32 text_flags;
    }
}
