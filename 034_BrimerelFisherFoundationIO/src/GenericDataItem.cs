/*
 * Defines a base data item that carries a type tag, a length or precision, and a
 * scientific-notation flag, plus one subclass per kind of value that adds a typed ItemValue. The
 * tag and the subclass are set separately, so callers must keep them consistent for code that
 * casts on DataType. Double and float items format through StringFormat.DoubleToString with the
 * base settings. Boolean items map their value to resource strings chosen by the tag.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using BrimerelFisher.Foundation.StringUtilities ;



namespace BrimerelFisher.Foundation.IO
{
	public class BaseGenericDataItem
	{
		private GenericDataTypes m_DataType;	// data type of data item
		/// <summary>
		/// Passed as the precision argument by the Double and Float ToString methods.
		/// </summary>
		private int m_StringLengthOrPrecision;	// string length/precision of data item
		
		private bool m_ScientificNotation;		// Set to true if you want scientific notation which only applies to Floats and Doubles

		
		public GenericDataTypes DataType
		{
			get { return m_DataType; }
			set { m_DataType = value; }
		}
		
		public int StringLengthOrPrecision
		{
			get { return m_StringLengthOrPrecision; }
			set { m_StringLengthOrPrecision = value; }
		}
		
		public bool IsScientificNotation
		{
			// The U1 marshalling attributes make this bool cross native interop as a single byte.
			[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			get { return m_ScientificNotation; }
			[param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			set { m_ScientificNotation = value; }
		}
		
		
	}
	
	public class DoubleDataItem : BaseGenericDataItem
	{
		private Double m_ItemValue;
		
		public double ItemValue
		{
			get { return m_ItemValue; }
			set { m_ItemValue = value; }
		}
		
		/// <summary>
		/// Declared without override, so it hides object.ToString and runs only when the static
		/// type is DoubleDataItem. Through a BaseGenericDataItem or object reference, the default
		/// ToString runs instead.
		/// </summary>
		public string ToString()
		{
			// The second argument is fixed at 0 and alignment at AlignNone, so only precision and
			// the scientific flag vary per item.
			return StringUtilities.StringFormat.DoubleToString(m_ItemValue, 
				0, 
				StringLengthOrPrecision, 
				StringFormat.FormatFlags.AlignNone, 
				this.IsScientificNotation);
		}
		
	}
	
	public class IntDataItem : BaseGenericDataItem
	{
		private Int32 m_ItemValue;
		
		public int ItemValue
		{
			get { return m_ItemValue; }
			set { m_ItemValue = value; }
		}
		
	}

	public class UIntDataItem : BaseGenericDataItem
	{
		private UInt32 m_ItemValue;
		
		public uint ItemValue
		{
			get { return m_ItemValue; }
			set { m_ItemValue = value; }
		}
		
	}
	
	public class ShortDataItem : BaseGenericDataItem
	{
		private Int16 m_ItemValue;
		
		public short ItemValue
		{
			get { return m_ItemValue; }
			set { m_ItemValue = value; }
		}
		
	}
	
	
	public class UShortDataItem : BaseGenericDataItem
	{
		private UInt16 m_ItemValue;
		
		public ushort ItemValue
		{
			get { return m_ItemValue; }
			set { m_ItemValue = value; }
		}
		
	}
	
	
	public class FloatDataItem : BaseGenericDataItem
	{
		private Single m_ItemValue;
		
		public float ItemValue
		{
			get { return m_ItemValue; }
			set { m_ItemValue = value; }
		}
		
		public string ToString()
		{
			// The float widens to double before formatting, so the same formatter and settings as
			// DoubleDataItem apply.
			return StringFormat.DoubleToString(m_ItemValue, 
				0, 
				StringLengthOrPrecision, 
				StringFormat.FormatFlags.AlignNone, 
				this.IsScientificNotation);
		}
	}
	
	public class BooleanDataItem : BaseGenericDataItem
	{
		private Boolean m_ItemValue;
		private static BrimerelFisher.Foundation.StringUtilities.Resources ResLoader;
		
		public bool ItemValue
		{
			[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			get { return m_ItemValue; }
			[param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			set { m_ItemValue = value; }
		}
		
		
		public string ToString()
		{
			return BoolToString(DataType, m_ItemValue);
		}
		
		/// <summary>
		/// Picks a resource id from the tag and the value; for example, a YESNO item holding true
		/// loads id 107 and holding false loads 108. Any tag other than TRUEFALSE, YESNO or ONOFF
		/// returns null.
		/// </summary>
		private static string BoolToString(GenericDataTypes type, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool data)
		{
			string strTemp = null;
			
			switch (type)
			{
				case GenericDataTypes.TRUEFALSE:
					
					strTemp = Resources.LoadStringW(data ? 103u : 104u);
					
					break;
				case GenericDataTypes.YESNO:
					
					strTemp = Resources.LoadStringW(data ? 107u : 108u);
					
					break;
				case GenericDataTypes.ONOFF:
					
					strTemp = Resources.LoadStringW(data ? 105u : 106u);
					
					break;
				default:
					
					break;
			}
			
			return strTemp;
		}
		
	}
	
	public class StringDataItem : BaseGenericDataItem
	{
		private string m_ItemValue;
		
		public string ItemValue
		{
			get { return m_ItemValue; }
			set { m_ItemValue = value; }
		}
	}
	
	/// <summary>
	/// Holds its value as a string, not a char; the converter returns it unchanged for both CHAR
	/// and UCHAR.
	/// </summary>
	public class CharDataItem : BaseGenericDataItem
	{
		private string m_ItemValue;
		
		public string ItemValue
		{
			get { return m_ItemValue; }
			set { m_ItemValue = value; }
		}
	}
}
