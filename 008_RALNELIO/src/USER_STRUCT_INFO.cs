/*
 * Holds a structure name filter, a result count, names and position arrays. clear() nulls or
 * zeroes every field except num_structs_found, which keeps its previous value.
 */
using System;

namespace RALNELIO
{
    public class USER_STRUCT_INFO
    {
        public Int32 max_structs_desired;
        public string name_filter;
        public Int32 num_structs_found;
        public string struct_names;
        public Int32 max_one_struct_name_len;
        public Int32[] stru_pos;
        public Int32[] stru_seq_nums;
        public void clear()
        {
            this.max_structs_desired = 0;
            this.name_filter = null;
            this.struct_names = null;
            this.max_one_struct_name_len = 0;
            this.stru_pos = null;
            this.stru_seq_nums = null;
        }
    }
}
