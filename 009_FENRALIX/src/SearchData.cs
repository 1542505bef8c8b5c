using System.Runtime.InteropServices;

namespace FENRALIX
{
	/* location of a record: offset in its file, library number and file type */
	public struct RECLOC
	{
		public int loc;
		public sbyte lib;
		public sbyte ftype;
	}

	/* result blocks of the search library that the managed side only hands on */
	public class RI_DATA
	{
	}

	public class STDATA
	{
	}

	public class INC_NAME_INFO
	{
	}

	public class PEAK_INFO
	{
	}

	/* the search library's progress record that NISTMS_callback points at */
	internal struct tagIQ
	{
	}

	public partial class SYNONYM_TAG
	{
		private partial class SyntagSrchComparer
		{
			/* the table is sorted by srch_tag, ordinal */
			public int Compare(object x, object y)
			{
				return string.CompareOrdinal(((SYNTAG)x).srch_tag, ((SYNTAG)y).srch_tag);
			}
		}

		/* the search form of a display name: lower case, letters and digits only ("Precursor_m/z" gives "precursormz") */
		public static string normalize_str_tag(string str_tag)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			if (str_tag != null)
				foreach (char c in str_tag)
					if (char.IsLetterOrDigit(c))
						sb.Append(char.ToLowerInvariant(c));
			return sb.ToString();
		}
	}
}

/* the image's own native helpers (stubs/NativeRuntime stands in for them) */
internal static class Module1
{
	[DllImport("NativeRuntime")]
	internal static extern double NISTMS_F32_TO_DBL(uint f32);

	[DllImport("NativeRuntime")]
	internal static extern uint NISTMS_DBL_TO_F32(double d);

	[DllImport("NativeRuntime")]
	internal static extern int NISTMS_F32_DEC_PLACES(uint f32);
}
