using System;
using System.Collections.Generic;


namespace BrimerelFisher.Foundation.Auditing.CFRDBResources
{
	/// <summary>
	/// A IList collection for the DBInstErrorRecord class objects.
	/// </summary>
	[Serializable]
	public class DBInstErrorCollection : IList<DBInstErrorRecord>
	{
		/// <summary>
		/// Gets a NewEnum for the orginal list.
		/// </summary>
		/// <returns>A NewEnum for the orginal list.</returns>
		new public IEnumerator<DBInstErrorRecord> GetEnumerator()
		{
			// Yields the records lazily in list order; changing the list while this is being
			// iterated makes the underlying ArrayList enumerator throw.
			foreach (DBInstErrorRecord entry in instError)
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
		public int IndexOf(DBInstErrorRecord item)
		{
			// Matches by Equals on the record, returning -1 when the item is absent.
			return instError.IndexOf(item);
		}

		/// <summary>
		/// Inserts the specified index.
		/// </summary>
		/// <param name="index">The index.</param>
		/// <param name="item">The item.</param>
		public void Insert(int index, DBInstErrorRecord item)
		{
			instError.Insert(index, item);
		}


		/// <summary>
		/// Removes at index.
		/// </summary>
		/// <param name="index">The index.</param>
		public void RemoveAt(int index)
		{
			instError.RemoveAt(index);
		}


		/// <summary>
		/// Gets or sets the <see cref="DBInstErrorRecord"/> at the specified index.
		/// </summary>
		public DBInstErrorRecord this[int index]
		{
			// The cast throws if the untyped store ever holds a different type, which only the
			// typed members here normally prevent.
			get { return (DBInstErrorRecord)instError[index]; }
			set { instError[index] = value; }
		}

		#endregion Overrides for IList()

		#region ICollection<DBInstErrorRecord> Members

		/// <summary>
		/// Adds the specified item.
		/// </summary>
		/// <param name="item">The item.</param>
		public void Add(DBInstErrorRecord item)
		{
			instError.Add(item);
		}

		/// <summary>
		/// Adds the range given the item array.
		/// </summary>
		/// <param name="itemArray">The item array.</param>
    public void AddRange(DBInstErrorRecord[] itemArray)
    {
      // A null array throws from ArrayList.AddRange; null entries inside the array are stored as
      // they are.
      instError.AddRange(itemArray);
    }

		/// <summary>
		/// Clears this instance.
		/// </summary>
		public void Clear()
		{
			instError.Clear();
		}

		/// <summary>
		/// Determines whether the specified item contains.
		/// </summary>
		/// <param name="item">The item.</param>
		/// <returns>
		/// 	<c>true</c> if the specified item contains the item; otherwise, <c>false</c>.
		/// </returns>
		public bool Contains(DBInstErrorRecord item)
		{
			return instError.Contains(item);
		}

		/// <summary>
		/// Copies the array.
		/// </summary>
		/// <param name="array">The array.</param>
		/// <param name="arrayIndex">Index of the array.</param>
		public void CopyTo(DBInstErrorRecord[] array, int arrayIndex)
		{
			instError.CopyTo(array, arrayIndex);
		}

		/// <summary>
		/// Gets the count.
		/// </summary>
		/// <value>The count.</value>
		public int Count
		{
			get { return instError.Count; }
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
		public bool Remove(DBInstErrorRecord item)
		{
			// The Contains check lets this report false for an absent item; only the first equal
			// match is removed.
			if (instError.Contains(item))
			{
				instError.Remove(item);
				return true;
			}
			return false;
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return instError.GetEnumerator();
		}

		#endregion

		/// <summary>
		/// Untyped storage; type safety rests on the typed members that wrap it.
		/// </summary>
		private System.Collections.ArrayList instError = new System.Collections.ArrayList();

		/// <summary>
		/// To the array.
		/// </summary>
		/// <returns></returns>
		public DBInstErrorRecord[] ToArray()
		{
			// Builds a fresh array sized to the current count, so an empty collection yields a
			// zero-length array, never null.
			DBInstErrorRecord[] output = new DBInstErrorRecord[instError.Count];
			int idx = 0;
			foreach (DBInstErrorRecord entry in instError)
			{
				output[idx++] = entry;
			}

			return output;
		}
	}
}
