/*
 * Keeps an ordered list of available-library entries, built only through the internal factory.
 * Entries can be inserted, read by position and removed, and the internal SetAt can replace one.
 * Clone duplicates every entry, so the copy and the original share no list or items.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace BrimerelFisher.Foundation.IO
{
	public class XcaliburAvailableLibraryCollection : ICloneable, IEnumerable<XcaliburAvailableLibrary>, IEnumerable
	{
		private List<XcaliburAvailableLibrary> m_AvailableLibrary;

		private XcaliburAvailableLibraryCollection()
		{
			m_AvailableLibrary = new List<XcaliburAvailableLibrary>();
		}

		public XcaliburAvailableLibrary Add(int index, XcaliburAvailableLibrary objXAvailableLibrary)
		{
			// A negative index is clamped, so Add(-3, x) inserts x at the front; an index above
			// Count still makes List.Insert throw.
			if (index < 0)
			{
				index = 0;
			}
			m_AvailableLibrary.Insert(index, objXAvailableLibrary);
			// Returns the item just inserted, read back at its new position.
			return m_AvailableLibrary[index];
		}

		/// <summary>
		/// Behaves the same as GetAt.
		/// </summary>
		public XcaliburAvailableLibrary Item(int index)
		{
			return m_AvailableLibrary[index];
		}

		public void Remove(int index)
		{
			m_AvailableLibrary.RemoveAt(index);
		}

		public XcaliburAvailableLibrary GetAt(int index)
		{
			return m_AvailableLibrary[index];
		}

		internal void SetAt(int index, XcaliburAvailableLibrary objXAvailableLibrary)
		{
			m_AvailableLibrary[index] = objXAvailableLibrary;
		}

		public int Count => m_AvailableLibrary.Count;

		public virtual IEnumerator<XcaliburAvailableLibrary> GetEnumerator()
		{
			return m_AvailableLibrary.GetEnumerator();
		}

		public virtual IEnumerator IEnumerable_GetEnumerator()
		{
			return m_AvailableLibrary.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return IEnumerable_GetEnumerator();
		}

		/// <summary>
		/// The memberwise copy still points at the original list, so the list is swapped for a new
		/// one filled with clones of each entry.
		/// </summary>
		public virtual object Clone()
		{
			XcaliburAvailableLibraryCollection xcaliburAvailableLibraryCollection = (XcaliburAvailableLibraryCollection)MemberwiseClone();
			if (m_AvailableLibrary != null)
			{
				xcaliburAvailableLibraryCollection.m_AvailableLibrary = new List<XcaliburAvailableLibrary>();
				foreach (XcaliburAvailableLibrary item in m_AvailableLibrary)
				{
					xcaliburAvailableLibraryCollection.m_AvailableLibrary.Add((XcaliburAvailableLibrary)item.Clone());
				}
			}
			return xcaliburAvailableLibraryCollection;
		}

		internal static XcaliburAvailableLibraryCollection FromXcaliburAvailableLibraryCollection()
		{
			return new XcaliburAvailableLibraryCollection();
		}
	}
}
