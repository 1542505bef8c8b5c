using System;
using System.Globalization;

namespace BrimerelFisher.Foundation.Utilities
{
    /// <summary>
    /// Argument checks for property setters: each throws the matching argument exception.
    /// </summary>
    public static class Validation
    {
        /// <summary>
        /// Throws ArgumentNullException when the value is null.
        /// </summary>
        public static void CheckNull(object value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException when the value is not a defined member of the enum
        /// type (flags enums accept any combination of their members).
        /// </summary>
        public static void CheckEnum(object value, Type enumType)
        {
            CheckNull(value);
            if (Enum.IsDefined(enumType, value))
            {
                return;
            }
            if (enumType.IsDefined(typeof(FlagsAttribute), false))
            {
                ulong bits = Convert.ToUInt64(value, CultureInfo.InvariantCulture);
                foreach (object member in Enum.GetValues(enumType))
                {
                    bits &= ~Convert.ToUInt64(member, CultureInfo.InvariantCulture);
                }
                if (bits == 0)
                {
                    return;
                }
            }
            throw new ArgumentOutOfRangeException("value", value, string.Format(CultureInfo.InvariantCulture, "Not a {0} value.", enumType.Name));
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException when the value is outside lower..upper, both included.
        /// </summary>
        public static void CheckBounds(int value, int lower, int upper)
        {
            if (value < lower || value > upper)
            {
                throw new ArgumentOutOfRangeException("value", value, string.Format(CultureInfo.InvariantCulture, "Expected {0} to {1}.", lower, upper));
            }
        }
    }
}
