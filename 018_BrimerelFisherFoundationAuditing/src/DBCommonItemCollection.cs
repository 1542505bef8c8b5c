using System;
using System.Collections.Generic;

namespace BrimerelFisher.Foundation.Auditing.CFRDBResources
{
	/// <summary>
	/// A IList collection for the CDBCommonItems class objects.
	/// </summary>
	[Serializable]
	public class DBCommonItemCollection:IList<CDBCommonItems>
	{
		/// <summary>
		/// Gets a NewEnum for the orginal list.
		/// </summary>
		/// <returns>A NewEnum for the orginal list.</returns>
		public new IEnumerator<CDBCommonItems> GetEnumerator()
		{
			// Yields the items lazily in list order; changing the list while this is being
			// iterated makes the underlying ArrayList enumerator throw.
			foreach (CDBCommonItems entry in commonItemArray)
			{
				yield return entry;
			}
		}

		#region Overrides for IList

		/// <summary>
		/// Gets the index of the given item in the list.
		/// </summary>
		/// <param name="item">The given item in the list.</param>
		/// <returns>The index of the given item in the list.</returns>
		public int IndexOf(CDBCommonItems item)
		{
			// Matches by Equals on the item, returning -1 when it is absent.
			return commonItemArray.IndexOf(item);
		}

		/// <summary>
		/// Inserts the specified index.
		/// </summary>
		/// <param name="index">The index.</param>
		/// <param name="item">The item.</param>
		public void Insert(int index, CDBCommonItems item)
		{
			commonItemArray.Insert(index, item);
		}


		/// <summary>
		/// Removes at index.
		/// </summary>
		/// <param name="index">The index.</param>
		public void RemoveAt(int index)
		{
			commonItemArray.RemoveAt(index);
		}


		/// <summary>
		/// Gets or sets the <see cref="CDBCommonItems"/> at the specified index.
		/// </summary>
		public CDBCommonItems this[int index]
		{
			// The cast throws if the untyped store ever holds a different type, which only the
			// typed members here normally prevent.
			get { return (CDBCommonItems)commonItemArray[index]; }
			set { commonItemArray[index] = value; }
		}

		#endregion Overrides for IList()

		#region ICollection<CDBCommonItems> Members

		/// <summary>
		/// Adds the specified item.
		/// </summary>
		/// <param name="item">The item.</param>
		public void Add(CDBCommonItems item)
		{
			commonItemArray.Add(item);
		}

		/// <summary>
		/// Adds the range given the item array.
		/// </summary>
		/// <param name="itemArray">The item array.</param>
    public void AddRange(CDBCommonItems[] itemArray)
    {
      // A null array throws from ArrayList.AddRange; null entries inside the array are stored as
      // they are.
      commonItemArray.AddRange(itemArray);
    }

		/// <summary>
		/// Clears this instance.
		/// </summary>
		public void Clear()
		{
			commonItemArray.Clear();
		}

		/// <summary>
		/// Determines whether the specified item contains.
		/// </summary>
		/// <param name="item">The item.</param>
		/// <returns>
		/// 	<c>true</c> if the specified item contains the item; otherwise, <c>false</c>.
		/// </returns>
		public bool Contains(CDBCommonItems item)
		{
			return commonItemArray.Contains(item);
		}

		/// <summary>
		/// Copies the array.
		/// </summary>
		/// <param name="array">The array.</param>
		/// <param name="arrayIndex">Index of the array.</param>
		public void CopyTo(CDBCommonItems[] array, int arrayIndex)
		{
			commonItemArray.CopyTo(array, arrayIndex);
		}

		/// <summary>
		/// Gets the count.
		/// </summary>
		/// <value>The count.</value>
		public int Count
		{
			get { return commonItemArray.Count; }
		}

		/// <summary>
		/// Gets a value indicating whether this instance is read only.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance is read only; otherwise, <c>false</c>.
		/// </value>
		public bool IsReadOnly
		{
			get { return false; }
		}

		/// <summary>
		/// Removes the specified item.
		/// </summary>
		/// <param name="item">The item.</param>
		/// <returns></returns>
		public bool Remove(CDBCommonItems item)
		{
			// The Contains check lets this report false for an absent item; only the first equal
			// match is removed.
			if (commonItemArray.Contains(item))
			{
				commonItemArray.Remove(item);
				return true;
			}
			return false;
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return commonItemArray.GetEnumerator();
		}

		#endregion

		/// <summary>
		/// Untyped storage; type safety rests on the typed members that wrap it.
		/// </summary>
		private System.Collections.ArrayList commonItemArray = new System.Collections.ArrayList();

		/// <summary>
		/// To the array.
		/// </summary>
		/// <returns></returns>
		public CDBCommonItems[] ToArray()
		{
			// Builds a fresh array sized to the current count, so an empty collection yields a
			// zero-length array, never null.
			CDBCommonItems[] output = new CDBCommonItems[commonItemArray.Count];
			int idx = 0;
			foreach (CDBCommonItems entry in commonItemArray)
			{
				output[idx++] = entry;
			}

			return output;
		}
	}
}
