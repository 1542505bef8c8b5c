using FENRALIX;
using System;

namespace FENRALIX
{


	public class SEARCH_IO
	{
		// managing the libraries

		public const int MAX_LIBS = 127;

		/// <summary>
		/// lib_paths holds all library paths in one string, split by this separator, matching
		/// num_libs.
		/// </summary>
		public const string PATH_SEPARATOR = "\r"; // what to separate library paths with

		public uint num_libs;          // number of libraries
		public string lib_paths;         /* paths for the libraries */
		public System.SByte[] lib_types;       // database codes

		public string work_dir_path; /* name of the user_work_dir */
		public System.SByte[] active_libs;     /* flags for active libraries for search */
		public int molfile_handle;   /* handle for the mol file */

		// input data
		public MASS_SPECTRUM userms;    /* user mass spectrum to search for */
		public SRCH_CONTROLS cntls;   /* controls for interpretation */
		public CONSTRAINTS constraints; /* initial constraints */
		public RECLOC input_spec_loc;  /* location of an experimental spectrum */
		public string string_in;           /* general purpose input string */

		// output data
		public RECLOC output_spec_loc; /* location of a spectrum to be retrieved  */
		public MASS_SPECTRUM libms;    /* library spectrum to retrieve */
		public STDATA stdata;   /* retrieved data */
		public HIT_LIST hit_list;    /* Search results. */
		public INC_NAME_INFO name_info;
		public PEAK_INFO peak_info;
		public AUX_DATA aux_data;    /* aux library info */
		public USER_STRUCT_INFO user_struct_info; /* aux struct info */
		public SearchCallBack callback;           /* general purpose callback */
		public int error_code;      /* error code */
		public INTERP_MS_CLI interp_ms;

		/// <summary>
		/// Encoded m/z values are compared as raw uint; anything at or above these thresholds is
		/// treated as encoded, and 0xFFFFFFFF is excluded as a marker.
		/// </summary>
		public const uint F32_VALUE_ONE = ((uint)((127 + 1) << 23));
		public const uint F32_VALUE_075 = ((uint)((127 - 7) << 23));
		public const uint PREC_MZ_ONE = 100; // 1.00 m/z
		public const uint FAKE_PREC_MZ = 75;  // 0.75 mz
		public const string MARK_LIBS_MSMS_SCREEN = "1";
		public const string MARK_LIBS_HIRES_NOPRESRCH = "2";
		public const string MARK_LIBS_NISTNO = "3";
		public const string MARK_LIBS_AP_EXACT_MASS = "4";
		public const string MARK_LIBS_CAS2 = "5";
		public const string MARK_LIBS_EXACT_MASS = "6";
		public const string MARK_LIBS_HIRES_SCREEN = "7";
		public const string MARK_LIBS_RI = "8";

		public const string NIST_DLL_VER = "2.2";
		public const int MAIN_LIB = 0x01;
		public const int USER_LIB = 0x02;
		public const int REP_LIB = 0x04;
		public const int NOT_A_LIBRARY = (-1);

		private NISTMS_callback nistms_callback;
		private char[] CallbackMsg;
		public void clear()
		{
			num_libs = 0;
			lib_paths = default(string);
			lib_types = default(System.SByte[]);
			work_dir_path = default(string);
			active_libs = default(System.SByte[]);
			molfile_handle = 0;	// MOL file
			RECLOC _struct;
			_struct.loc = 0;
			_struct.ftype = 0;
			_struct.lib = 0;
			input_spec_loc = _struct;
			string_in = default(string);
			// default() on these reference types sets them to null, dropping the objects rather
			// than clearing them.
			userms = default(MASS_SPECTRUM);
			cntls = default(SRCH_CONTROLS);
			constraints = default(CONSTRAINTS);
			RECLOC _struct1;
			_struct1.loc = 0;
			_struct1.ftype = 0;
			_struct1.lib = 0;
			output_spec_loc = _struct1;
			libms = default(MASS_SPECTRUM);
			stdata = default(STDATA);
			hit_list = default(HIT_LIST);
			name_info = default(INC_NAME_INFO);
			peak_info = default(PEAK_INFO);
			aux_data = default(AUX_DATA);
			user_struct_info = default(USER_STRUCT_INFO);
			error_code = 0;
			interp_ms = default(INTERP_MS_CLI);
		}
		/* convert specially encoded float to double */
		public static double f32_to_dbl(uint f32)
		{
			// Module1 does the conversion; these methods only forward to it.
			return Module1.NISTMS_F32_TO_DBL(f32);
		}
		/* convert double to specially encoded float */
		public static uint dbl_to_f32(double d)
		{
			return Module1.NISTMS_DBL_TO_F32(d);
		}
		/* how many decimal places are there in an encoded float? */
		public static int f32_dec_places(uint f32)
		{
			return Module1.NISTMS_F32_DEC_PLACES(f32);
		}
		public static void clear_RECLOC(ref RECLOC x)
		{
			x.ftype = 0;
			x.lib = 0;
			x.loc = 0;
		}
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public static bool IS_F32_PEAK_MZ(uint x)
		{
			return x >= F32_VALUE_ONE && x != 0xFFFFFFFF;
		}
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public static bool IS_F32_MZ(uint x)
		{
			return x >= F32_VALUE_075 && x != 0xFFFFFFFF;
		}
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public static bool IS_PRECURSOR(uint x)
		{
			// A precursor is either an encoded peak m/z, or a plain value times 100 from
			// PREC_MZ_ONE (1.00) up to below F32_VALUE_075.
			bool isPeakMz = x >= F32_VALUE_ONE && x != 0xFFFFFFFF;
			if (!isPeakMz)
			{
				if (x < PREC_MZ_ONE || x >= F32_VALUE_075)
					return false;
			}
			return true;
		}
		public static double PRECUR_MZ_TO_DBL(uint x)
		{
		
			double result;
			bool isEncodedMz;
			isEncodedMz = x >= F32_VALUE_075;
			if (isEncodedMz)
			{
				isEncodedMz = x != 0xFFFFFFFF;
			}
			// Plain values are m/z times 100, e.g. 50025 gives 500.25.
			if (isEncodedMz)
				result = Module1.NISTMS_F32_TO_DBL(x);
			else
				result = x * .01;
			return result;
		}
		public static int LIB_NUM(ref RECLOC x)
		{
	    	return x.lib;
		}
		public static int LIB_LOC(ref RECLOC x)
		{
	     	return x.loc;
		}
		public static int LIB_FTYPE(ref RECLOC x)
		{
	     	return x.ftype;
		}	
		/// <summary>
		/// lib and ftype are narrowed to sbyte, so values outside -128..127 wrap.
		/// </summary>
		public static RECLOC LIB_RECLOC(int loc, int lib, int ftype)
		{
			RECLOC result;
			result = new RECLOC();
			result.loc = loc;
			result.lib = (SByte) lib;
			result.ftype = (SByte)ftype;
			return result;
		}
		// returns the part of s starting at pos that stops at the next zero char
		public static string RemZeroTerm(string s, int pos, int maxlen)
		{
			if (s != null)
			{
				int len = s.Length;
				// Returns null when s is null or pos is at or past the end.
				if (len > pos)
				{
					int index = s.IndexOf('\0',pos);
					int len1 = ( (index != -1) ? index : len);
					// A negative maxlen means no limit; otherwise the result is cut at maxlen or
					// the zero char, whichever comes first. E.g. "ab\0cd", pos 0, maxlen 5 gives
					// "ab".
					if (maxlen < 0 || (len1 - pos) < maxlen)
						maxlen = (len1 - pos);
					// When maxlen equals the full length, s itself is returned without a copy.
					return ( (maxlen == len) ? s : s.Substring( pos, maxlen) );
				}
			}
			return null;
		}
		public static string ZeroTermWCharToString(char[] w)
		{
			// A missing zero char gives -1 and a leading one gives 0; both return an empty string.
			int len = Array.IndexOf(w, '\0');
			if (len > 0)
				return new string(w, 0, len);
			else
				return "";
		}
	}
}
