using System.Globalization;

namespace BrimerelFisher.Foundation.StringUtilities
{
    /// <summary>
    /// Number formatting for display.
    /// </summary>
    public static class StringFormat
    {
        public enum FormatFlags
        {
            AlignNone = 0
        }

        /// <summary>
        /// The value with precision decimals, in fixed or scientific notation; at least width
        /// characters wide.
        /// </summary>
        public static string DoubleToString(double value, int width, int precision, FormatFlags flags, bool scientific)
        {
            string text = value.ToString((scientific ? "E" : "F") + precision, CultureInfo.CurrentCulture);
            return text.PadLeft(width);
        }
    }

    /// <summary>
    /// The string resources of the library.
    /// </summary>
    public class Resources
    {
    }
}
