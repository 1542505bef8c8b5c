using System;
using System.Collections.Generic;

namespace BrimerelFisher.Foundation.Auditing.CFRDBResources
{
	/// <summary>
	/// A IList collection for the DBHistoryRecord class objects.
	/// </summary>
	[Serializable]
	public class DBHistoryCollection : IList<DBHistoryRecord>
	{
		/// <summary>
		/// Gets a NewEnum for the orginal list.
		/// </summary>
		/// <returns>A NewEnum for the orginal list.</returns>
		public new IEnumerator<DBHistoryRecord> GetEnumerator()
		{
			// Yields the records lazily in list order; changing the list while this is being
			// iterated makes the underlying ArrayList enumerator throw.
			foreach (DBHistoryRecord entry in history)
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
		public int IndexOf(DBHistoryRecord item)
		{
			// Matches by Equals on the record, returning -1 when the item is absent.
			return history.IndexOf(item);
		}

		/// <summary>
		/// Inserts the specified index.
		/// </summary>
		/// <param name="index">The index.</param>
		/// <param name="item">The item.</param>
		public void Insert(int index, DBHistoryRecord item)
		{
			history.Insert(index, item);
		}


		/// <summary>
		/// Removes at index.
		/// </summary>
		/// <param name="index">The index.</param>
		public void RemoveAt(int index)
		{
			history.RemoveAt(index);
		}


		/// <summary>
		/// Gets or sets the <see cref="DBHistoryRecord"/> at the specified index.
		/// </summary>
		public DBHistoryRecord this[int index]
		{
			// The cast throws if the untyped store ever holds a different type, which only the
			// typed members here normally prevent.
			get { return (DBHistoryRecord)history[index]; }
			set { history[index] = value; }
		}

		#endregion Overrides for IList()

		#region ICollection<DBHistoryRecord> Members

		/// <summary>
		/// Adds the specified item.
		/// </summary>
		/// <param name="item">The item.</param>
		public void Add(DBHistoryRecord item)
		{
			history.Add(item);
		}

		/// <summary>
		/// Adds the range specified an item array.
		/// </summary>
		/// <param name="itemArray">The item array.</param>
    public void AddRange(DBHistoryRecord[] itemArray)
    {
      // A null array throws from ArrayList.AddRange; null entries inside the array are stored as
      // they are.
      history.AddRange(itemArray);
    }

		/// <summary>
		/// Clears this instance.
		/// </summary>
		public void Clear()
		{
			history.Clear();
		}

		/// <summary>
		/// Determines whether the specified DBHistoryRecord item is contained.
		/// </summary>
		/// <param name="item">The item.</param>
		/// <returns>
		/// 	<c>true</c> if the specified item contains the item; otherwise, <c>false</c>.
		/// </returns>
		public bool Contains(DBHistoryRecord item)
		{
			return history.Contains(item);
		}

		/// <summary>
		/// Copies the DBHistoryRecord.
		/// </summary>
		/// <param name="array">The array.</param>
		/// <param name="arrayIndex">Index of the array.</param>
		public void CopyTo(DBHistoryRecord[] array, int arrayIndex)
		{
			history.CopyTo(array, arrayIndex);
		}

		/// <summary>
		/// Gets the count.
		/// </summary>
		/// <value>The count.</value>
		public int Count
		{
			get { return history.Count; }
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
		public bool Remove(DBHistoryRecord item)
		{
			// The Contains check lets this report false for an absent item; only the first equal
			// match is removed.
			if (history.Contains(item))
			{
				history.Remove(item);
				return true;
			}
			return false;
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return history.GetEnumerator();
		}

		#endregion

		/// <summary>
		/// Untyped storage; type safety rests on the typed members that wrap it.
		/// </summary>
		private System.Collections.ArrayList history = new System.Collections.ArrayList();

		/// <summary>
		/// To the array.
		/// </summary>
		/// <returns></returns>
		public DBHistoryRecord[] ToArray()
		{
			// Builds a fresh array sized to the current count, so an empty collection yields a
			// zero-length array, never null.
			DBHistoryRecord[] output = new DBHistoryRecord[history.Count];
			int idx = 0;
			foreach (DBHistoryRecord entry in history)
			{
				output[idx++] = entry;
			}

			return output;
		}
	}
}
