/*
 * Turns a generic data item into display text by switching on its DataType tag and casting the
 * item to the subclass that tag maps to.
 */
using System.Diagnostics.CodeAnalysis;
using BrimerelFisher.Foundation.StringUtilities ;



namespace BrimerelFisher.Foundation.IO
{
	public class DataItemTypeConverters
	{
		
		public static string ToFormattedStringValue(BaseGenericDataItem di)
		{
			// Each cast must match the item's runtime class; for example, a LONG item has to be an
			// IntDataItem or the cast throws InvalidCastException. The boolean tags use fixed
			// English words here, not the resource strings that BooleanDataItem.ToString loads.
			switch (di.DataType)
			{
				case GenericDataTypes.NONE:
					return ((StringDataItem) di).ItemValue;

				case GenericDataTypes.CHAR:		// normal string
					return ((CharDataItem) di).ItemValue;

				case GenericDataTypes.TRUEFALSE:
					return ((BooleanDataItem) di).ItemValue ?	"True" : "False";

				case GenericDataTypes.YESNO:
					return ((BooleanDataItem) di).ItemValue ? "Yes" : "No";

				case GenericDataTypes.ONOFF:
					return ((BooleanDataItem) di).ItemValue ? "On" : "Off";

				case GenericDataTypes.UCHAR:		// normal string
					return ((CharDataItem) di).ItemValue;

				case GenericDataTypes.SHORT:
					return ((ShortDataItem)di).ItemValue.ToString();
				
				case GenericDataTypes.USHORT:
					return ((UShortDataItem) di).ItemValue.ToString();
				
				case GenericDataTypes.LONG:
					return ((IntDataItem) di).ItemValue.ToString();
				
				case GenericDataTypes.ULONG:
					return (((UIntDataItem) di).ItemValue).ToString();
				
				case GenericDataTypes.FLOAT:
					// FLOAT and DOUBLE call the item's own ToString, which applies
					// StringLengthOrPrecision and IsScientificNotation, while the integer tags use
					// plain ToString with no formatting.
					return ((FloatDataItem) di).ToString();

				case GenericDataTypes.DOUBLE:
                    return ((DoubleDataItem)di).ToString();

				case GenericDataTypes.STRING:		// normal Win32 string
					return ((StringDataItem) di).ItemValue;

				case GenericDataTypes.WSTRING:
					return ((StringDataItem) di).ItemValue;

				// Any tag not listed gives an empty string rather than null.
				default:
					return "";
			}
		}
		
	}
}
