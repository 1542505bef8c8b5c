/*
 * Bundles the inputs and outputs of a library search in one object: library paths and flags, query
 * and library spectra, controls, constraints, the hit list and interpretation results. Static
 * helpers pack a library number and a record location into one Int32. Others classify and convert
 * uint values that carry either a packed float or an integer in hundredths of m/z, and turn
 * zero-terminated buffers into strings. Float conversion itself is delegated to Module1.
 */
using System;
using System.Runtime.InteropServices;


namespace RALNELIO
{
    public class SEARCH_IO
    {
        public const Int32 MAX_LIBS = 16;
        public const string PATH_SEPARATOR = "\r";     // for a list of search/reject lib paths
        public const string NIST_DLL_VER = "2.2";
        public const Int32 MAIN_LIB = 1;
        public const Int32 USER_LIB = 2;
        public const Int32 REP_LIB = 4;
        public const Int32 NOT_A_LIBRARY = (-1);

        public const UInt32 F32_VALUE_ONE = 0x40000000;
        public const UInt32 F32_VALUE_075 = 0x3C000000;
        public const UInt32 PREC_MZ_ONE = 100;
        public const UInt32 FAKE_PREC_MZ = 75;

        public const string MARK_LIBS_MSMS_SCREEN = "1";
        public const string MARK_LIBS_HIRES_NOPRESRCH = "2";
        public const string MARK_LIBS_NISTNO = "3";
        public const string MARK_LIBS_AP_EXACT_MASS = "4";
        public const string MARK_LIBS_CAS2 = "5";
        public const string MARK_LIBS_EXACT_MASS = "6";
        public const string MARK_LIBS_HIRES_SCREEN = "7";
        public const string MARK_LIBS_RI = "8";

        public UInt32 num_libs;
        public string lib_paths;
        public SByte[] lib_types;
        public string work_dir_path;
        public SByte[] active_libs;
        public Int32 molfile_handle;
        public Int32 input_spec_loc;
        public string string_in;
        public MASS_SPECTRUM userms;
        public SRCH_CONTROLS cntls;
        public CONSTRAINTS constraints;
        public Int32 output_spec_loc;
        public MASS_SPECTRUM libms;
        public STDATA stdata;
        public HIT_LIST hit_list;
        public INC_NAME_INFO name_info;
        public PEAK_INFO peak_info;
        public AUX_DATA aux_data;
        public USER_STRUCT_INFO user_struct_info;
        public SearchCallBack callback;
        public Int32 error_code;
        public INTERP_MS_CLI interp_ms;

        private NISTMS_callback nistms_callback;
        private char[] CallbackMsg;
        /// <summary>
        /// Nulls or zeroes each data field but leaves callback and the private callback fields
        /// unchanged, so a registered callback survives the reset.
        /// </summary>
        public void clear()
        {
            this.num_libs = 0u;
            this.lib_paths = null;
            this.lib_types = null;
            this.work_dir_path = null;
            this.active_libs = null;
            this.molfile_handle = 0;
            this.input_spec_loc = 0;
            this.string_in = null;
            this.userms = null;
            this.cntls = null;
            this.constraints = null;
            this.output_spec_loc = 0;
            this.libms = null;
            this.stdata = null;
            this.hit_list = null;
            this.name_info = null;
            this.peak_info = null;
            this.aux_data = null;
            this.user_struct_info = null;
            this.error_code = 0;
            this.interp_ms = null;
        }

        public static double f32_to_dbl(uint f32)
        {
            return Module1.NISTMS_F32_TO_DBL(f32);
        }
        public static uint dbl_to_f32(double d)
        {
            return Module1.NISTMS_DBL_TO_F32(d);
        }
        public static Int32 f32_dec_places(uint f32)
        {
            return Module1.NISTMS_F32_DEC_PLACES(f32);
        }
        public static void clear_RECLOC(ref Int32 x)
        {
            x = 0;
        }
        /// <summary>
        /// Values at or above F32_VALUE_ONE count as peak m/z, except 0xFFFFFFFF, which these tests
        /// exclude. IS_F32_MZ uses the lower F32_VALUE_075 bound instead.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IS_F32_PEAK_MZ(uint x)
        {
            return x >= F32_VALUE_ONE && x != 4294967295u;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IS_F32_MZ(uint x)
        {
            return x >= F32_VALUE_075 && x != 4294967295u;
        }
        /// <summary>
        /// A precursor is either a value passing the IS_F32_PEAK_MZ test or an integer from
        /// PREC_MZ_ONE (100) up to just below F32_VALUE_075. Values under 100 are not precursors.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IS_PRECURSOR(uint x)
        {
            return (x >= F32_VALUE_ONE && x != 4294967295u) || (PREC_MZ_ONE <= x && x < F32_VALUE_075);
        }
        /// <summary>
        /// Anything IS_F32_MZ accepts is decoded as a packed float; everything else is read as
        /// hundredths, so 12345 gives 123.45.
        /// </summary>
        public static double PRECUR_MZ_TO_DBL(uint x)
        {
            double result;
            if (x >= F32_VALUE_075 && x != 4294967295u)
            {
                result = Module1.NISTMS_F32_TO_DBL(x);
            }
            else
            {
                result = x * 0.01;
            }
            return result;
        }
        /// <summary>
        /// The unsigned shift yields the top four bits as 0 to 15 without sign extension. Library
        /// numbers 8 and above make the packed Int32 negative but still decode to 8 through 15.
        /// </summary>
        public static Int32 LIB_NUM(ref Int32 x)
        {
            return (Int32)((uint)x >> 28);
        }
        public static Int32 LIB_LOC(ref Int32 x)
        {
            return x & 268435455;
        }
        public static Int32 LIB_FTYPE(ref Int32 x)
        {
            return 0;
        }
        /// <summary>
        /// lib goes in the top 4 bits and loc in the low 28 bits, matching LIB_NUM and LIB_LOC;
        /// ftype is not used.
        /// </summary>
        public static Int32 LIB_RECLOC(Int32 loc, Int32 lib, Int32 ftype)
        {
            // For example, loc 5 and lib 3 give 0x30000005, from which LIB_NUM returns 3 and
            // LIB_LOC returns 5. Any loc bits above the low 28 (mask 0x0FFFFFFF) are dropped.
            return lib << 28 | (loc & 268435455);
        }
        /// <summary>
        /// Returns the text from pos up to the first '\0' or the end, cut to maxlen when maxlen is
        /// non-negative and shorter. For "abc" followed by '\0' and then "de", starting at pos 0,
        /// maxlen -1 gives "abc" and maxlen 2 gives "ab". A null string, or a pos at or past the
        /// end, gives null.
        /// </summary>
        public static string RemZeroTerm(string s, Int32 pos, Int32 maxlen)
        {
            if (s != null)
            {
                Int32 length = s.Length;
                if (length > pos)
                {
                    Int32 num = s.IndexOf('\0', pos);
                    num = ((num != -1) ? num : length);
                    if (maxlen < 0 || num - pos < maxlen)
                    {
                        maxlen = num - pos;
                    }
                    string result;
                    // This branch is reached when pos is 0 and no '\0' was found, so s is returned
                    // whole without copying.
                    if (maxlen == length)
                    {
                        result = s;
                    }
                    else
                    {
                        result = s.Substring(pos, maxlen);
                    }
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the characters before the first '\0'. When the array has no '\0', or starts with
        /// one, the result is the empty string.
        /// </summary>
        public static string ZeroTermWCharToString(char[] w)
        {
            Int32 num = Array.IndexOf<char>(w, '\0');
            string result;
            if (num > 0)
            {
                result = new string(w, 0, num);
            }
            else
            {
                result = "";
            }
            return result;
        }
    }
}
