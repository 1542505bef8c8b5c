using FENRALIX;

namespace FENRALIX
{
	public class USER_STRUCT_INFO
	{
		public int max_structs_desired;
		public string name_filter;
		public int num_structs_found;
		public string struct_names;

		/* size of array */
		/* name filter (only works for names, currently) */

		/* number of structures that were found */
		/* names of structures found */
		public int max_one_struct_name_len;
		/* length of space for each struct_name */
		public RECLOC[] stru_pos;
		/* where we found the struct data */
		public int[] stru_seq_nums;

		/// <summary>
		/// max_structs_desired is reset but num_structs_found keeps its value.
		/// </summary>
		public void clear()
		{
			max_structs_desired = 0;
			name_filter = default(string);
			struct_names = default(string);
			max_one_struct_name_len = 0;
			stru_pos = default(RECLOC[]);
			stru_seq_nums = default(int[]);
		}
		public USER_STRUCT_INFO()
		{
		}
	}

}
