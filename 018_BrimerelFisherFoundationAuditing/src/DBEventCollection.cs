using System;
using System.Collections.Generic;

namespace BrimerelFisher.Foundation.Auditing.CFRDBResources
{
	/// <summary>
	/// A IList collection for the DBEventRecord class objects.
	/// </summary>
	[Serializable]
	public class DBEventCollection : IList<DBEventRecord>
	{
		/// <summary>
		/// Gets a NewEnum for the orginal list.
		/// </summary>
		/// <returns>A NewEnum for the orginal list.</returns>
		new public IEnumerator<DBEventRecord> GetEnumerator()
		{
			// Yields the records lazily in list order; changing the list while this is being
			// iterated makes the underlying ArrayList enumerator throw.
			foreach (DBEventRecord entry in eventArray)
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
		public int IndexOf(DBEventRecord item)
		{
			// Matches by Equals on the record, returning -1 when the item is absent.
			return eventArray.IndexOf(item);
		}

		/// <summary>
		/// Inserts the specified index.
		/// </summary>
		/// <param name="index">The index.</param>
		/// <param name="item">The item.</param>
		public void Insert(int index, DBEventRecord item)
		{
			eventArray.Insert(index, item);
		}


		/// <summary>
		/// Removes at index.
		/// </summary>
		/// <param name="index">The index.</param>
		public void RemoveAt(int index)
		{
			eventArray.RemoveAt(index);
		}


		/// <summary>
		/// Gets or sets the <see cref="DBEventRecord"/> at the specified index.
		/// </summary>
		public DBEventRecord this[int index]
		{
			// The cast throws if the untyped store ever holds a different type, which only the
			// typed members here normally prevent.
			get { return (DBEventRecord)eventArray[index]; }
			set { eventArray[index] = value; }
		}

		#endregion Overrides for IList()

		#region ICollection<DBEventRecord> Members

		/// <summary>
		/// Adds the specified item.
		/// </summary>
		/// <param name="item">The item.</param>
		public void Add(DBEventRecord item)
		{
			eventArray.Add(item);
		}

		/// <summary>
		/// Adds the range specified an itemArray.
		/// </summary>
		/// <param name="itemArray">The item array.</param>
    public void AddRange(DBEventRecord[] itemArray)
    {
      // A null array throws from ArrayList.AddRange; null entries inside the array are stored as
      // they are.
      eventArray.AddRange(itemArray);
    }

		/// <summary>
		/// Clears this instance.
		/// </summary>
		public void Clear()
		{
			eventArray.Clear();
		}

		/// <summary>
		/// Determines whether the specified item contains the item.
		/// </summary>
		/// <param name="item">The item.</param>
		/// <returns>
		/// 	<c>true</c> if the specified item contains the item; otherwise, <c>false</c>.
		/// </returns>
		public bool Contains(DBEventRecord item)
		{
			return eventArray.Contains(item);
		}

		/// <summary>
		/// Copies the specified array.
		/// </summary>
		/// <param name="array">The array.</param>
		/// <param name="arrayIndex">Index of the array.</param>
		public void CopyTo(DBEventRecord[] array, int arrayIndex)
		{
			eventArray.CopyTo(array, arrayIndex);
		}

		/// <summary>
		/// Gets the count.
		/// </summary>
		/// <value>The count.</value>
		public int Count
		{
			get { return eventArray.Count; }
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
		public bool Remove(DBEventRecord item)
		{
			// The Contains check lets this report false for an absent item; only the first equal
			// match is removed.
			if (eventArray.Contains(item))
			{
				eventArray.Remove(item);
				return true;
			}
			return false;
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return eventArray.GetEnumerator();
		}

		#endregion

		/// <summary>
		/// Untyped storage; type safety rests on the typed members that wrap it.
		/// </summary>
		private System.Collections.ArrayList eventArray = new System.Collections.ArrayList();

		/// <summary>
		/// To the array.
		/// </summary>
		/// <returns></returns>
		public DBEventRecord[] ToArray()
		{
			// Builds a fresh array sized to the current count, so an empty collection yields a
			// zero-length array, never null.
			DBEventRecord[] output = new DBEventRecord[eventArray.Count];
			int idx = 0;
			foreach (DBEventRecord entry in eventArray)
			{
				output[idx++] = entry;
			}

			return output;
		}
	}

}
