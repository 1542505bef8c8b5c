using System;
using System.Collections.Generic;

namespace BrimerelFisher.Foundation.Auditing.CFRDBResources
{
	/// <summary>
	/// A IList collection for the DBFileTrackingRecord class objects.
	/// </summary>
	[Serializable]
	public class DBFileTrackingCollection : IList<DBFileTrackingRecord>
	{
		/// <summary>
		/// Gets a NewEnum for the orginal list.
		/// </summary>
		/// <returns>A NewEnum for the orginal list.</returns>
		new public IEnumerator<DBFileTrackingRecord> GetEnumerator()
		{
			// Yields the records lazily in list order; changing the list while this is being
			// iterated makes the underlying ArrayList enumerator throw.
			foreach (DBFileTrackingRecord entry in fileTracking)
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
		public int IndexOf(DBFileTrackingRecord item)
		{
			// Matches by Equals on the record, returning -1 when the item is absent.
			return fileTracking.IndexOf(item);
		}

		/// <summary>
		/// Inserts the specified index.
		/// </summary>
		/// <param name="index">The index.</param>
		/// <param name="item">The item.</param>
		public void Insert(int index, DBFileTrackingRecord item)
		{
			fileTracking.Insert(index, item);
		}


		/// <summary>
		/// Removes at index.
		/// </summary>
		/// <param name="index">The index.</param>
		public void RemoveAt(int index)
		{
			fileTracking.RemoveAt(index);
		}


		/// <summary>
		/// Gets or sets the <see cref="DBFileTrackingRecord"/> at the specified index.
		/// </summary>
		public DBFileTrackingRecord this[int index]
		{
			// The cast throws if the untyped store ever holds a different type, which only the
			// typed members here normally prevent.
			get { return (DBFileTrackingRecord)fileTracking[index]; }
			set { fileTracking[index] = value; }
		}

		#endregion Overrides for IList()

		#region ICollection<DBFileTrackingRecord> Members

		/// <summary>
		/// Adds the specified item.
		/// </summary>
		/// <param name="item">The item.</param>
		public void Add(DBFileTrackingRecord item)
		{
			fileTracking.Add(item);
		}

		/// <summary>
		/// Adds the range.
		/// </summary>
		/// <param name="itemArray">The item array.</param>
    public void AddRange(DBFileTrackingRecord[] itemArray)
    {
      // A null array throws from ArrayList.AddRange; null entries inside the array are stored as
      // they are.
      fileTracking.AddRange(itemArray);
    }

		/// <summary>
		/// Clears this instance.
		/// </summary>
		public void Clear()
		{
			fileTracking.Clear();
		}

		/// <summary>
		/// Determines whether the specified item contains the item.
		/// </summary>
		/// <param name="item">The item.</param>
		/// <returns>
		/// 	<c>true</c> if the specified item contains the item; otherwise, <c>false</c>.
		/// </returns>
		public bool Contains(DBFileTrackingRecord item)
		{
			return fileTracking.Contains(item);
		}

		/// <summary>
		/// Copies to.
		/// </summary>
		/// <param name="array">The array.</param>
		/// <param name="arrayIndex">Index of the array.</param>
		public void CopyTo(DBFileTrackingRecord[] array, int arrayIndex)
		{
			fileTracking.CopyTo(array, arrayIndex);
		}

		/// <summary>
		/// Gets the count.
		/// </summary>
		/// <value>The count.</value>
		public int Count
		{
			get { return fileTracking.Count; }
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
		public bool Remove(DBFileTrackingRecord item)
		{
			// The Contains check lets this report false for an absent item, since ArrayList.Remove
			// itself gives no result; only the first equal match is removed.
			if (fileTracking.Contains(item))
			{
				fileTracking.Remove(item);
				return true;
			}
			return false;
		}

		#endregion

		#region IEnumerable Members

		/// <summary>
		/// The non-generic enumerator hands out the ArrayList's own enumerator, so it skips the
		/// typed cast used by the generic one.
		/// </summary>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return fileTracking.GetEnumerator();
		}

		#endregion

		/// <summary>
		/// Untyped storage; type safety rests on the typed members that wrap it.
		/// </summary>
		private System.Collections.ArrayList fileTracking = new System.Collections.ArrayList();

		/// <summary>
		/// To the array.
		/// </summary>
		/// <returns></returns>
		public DBFileTrackingRecord[] ToArray()
		{
			// Builds a fresh array sized to the current count, so an empty collection yields a
			// zero-length array, never null.
			DBFileTrackingRecord[] output = new DBFileTrackingRecord[fileTracking.Count];
			int idx = 0;
			foreach (DBFileTrackingRecord entry in fileTracking)
			{
				output[idx++] = entry;
			}

			return output;
		}
	}
}
