/*
 * Exposes a fixed header ID, signature string and current version number as read-only static
 * properties.
 */
namespace BrimerelFisher.Foundation.IO
{
	public class HeaderComparable
	{
		public static int ID
		{
			get
			{
				return 41217;
			}
		}

		public static string SIGNATURE
		{
			get
			{
				return "Daltelix";
			}
		}

		public static ushort CURRENT_VERSION
		{
			get
			{
				return 66;
			}
		}
	}
}
