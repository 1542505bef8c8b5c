/*
 * Keeps two parallel arrays, labels and data items, which the Length setter creates or resizes
 * together so that one index names the same entry in both.
 */
using System;
using System.Diagnostics.CodeAnalysis ;

namespace BrimerelFisher.Foundation.IO
{
	public class GenericDataItemCollection
	{
		
		private int m_arrayLength;
		private string[] m_labelsArray;
		private BaseGenericDataItem[] m_dataItemsArray;
		
		public GenericDataItemCollection(int length)
		{
			Length = length;
		}
		
		public GenericDataItemCollection()
		{
			Length = 0;
		}
		
		public int Length
		{
			get
			{
				return m_arrayLength;
			}
			set
			{
				// A negative value is ignored without error, leaving both arrays and Length
				// unchanged; zero is accepted and gives empty arrays.
				const int SIZE_1 = 0;
				
				if ((SIZE_1 <= value))
				{
					if ((this.m_labelsArray == null))
					{
						this.m_labelsArray = new String[value];
					}
					else
					{
						// Array.Resize keeps existing entries up to the new length: shrinking
						// drops the tail and growing adds null slots, and the result is a new
						// array.
						global::System.Array.Resize(ref this.m_labelsArray, value);
					}
					
					if ((this.m_dataItemsArray == null))
					{
						this.m_dataItemsArray = new BaseGenericDataItem[value];
					}
					else
					{
						global::System.Array.Resize(ref this.m_dataItemsArray, value);
					}
					
					m_arrayLength = value;
				}
				
			}
		}
		
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
		public string[] LabelsArray
		{
			// Returns the live array, so caller writes change the collection, but a reference held
			// across a Length change points to the replaced array.
			get
			{
				return m_labelsArray;
			}
		}
		
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
		public BaseGenericDataItem[] DataItemArray
		{
			get
			{
				return m_dataItemsArray;
			}
		}
		
	}
}
