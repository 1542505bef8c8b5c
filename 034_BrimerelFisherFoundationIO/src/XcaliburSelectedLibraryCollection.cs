/*
 * Index-addressed list of XcaliburSelectedLibrary entries that starts empty and is created only
 * through the internal factory, because the constructor is private. It supports insert, remove,
 * positional reads and enumeration, with in-place replacement restricted to this assembly. Clone
 * deep-copies the list element by element.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace BrimerelFisher.Foundation.IO
{
	public class XcaliburSelectedLibraryCollection : ICloneable, IEnumerable<XcaliburSelectedLibrary>
	{
		private List<XcaliburSelectedLibrary> m_SelectedLibrary;

		private XcaliburSelectedLibraryCollection()
		{
			m_SelectedLibrary = new List<XcaliburSelectedLibrary>();
		}

		/// <summary>
		/// A negative index is treated as 0, so the library is prepended. The returned value is the
		/// entry just inserted, read back from its slot. Example: with 1 entry, Add(1, lib) appends
		/// and Add(2, lib) throws ArgumentOutOfRangeException.
		/// </summary>
		public XcaliburSelectedLibrary Add(int index, XcaliburSelectedLibrary objXcaliburSelectedLibrary)
		{
			if (index < 0)
			{
				index = 0;
			}

			m_SelectedLibrary.Insert(index, objXcaliburSelectedLibrary);
			return m_SelectedLibrary[index];
		}

		/// <summary>
		/// Item and GetAt are interchangeable positional reads, and both throw for an index outside
		/// the list.
		/// </summary>
		public XcaliburSelectedLibrary Item(int index)
		{
			return m_SelectedLibrary[index];
		}

		public void Remove(int index)
		{
			m_SelectedLibrary.RemoveAt(index);
		}

		public XcaliburSelectedLibrary GetAt(int index)
		{
			return m_SelectedLibrary[index];
		}

		internal void SetAt(int index, XcaliburSelectedLibrary objXcaliburSelectedLibrary)
		{
			m_SelectedLibrary[index] = objXcaliburSelectedLibrary;
		}

		public int Count
		{
			get
			{
				return m_SelectedLibrary.Count;
			}
		}

		/// <summary>
		/// Returns List's enumerator, so changing the collection during a foreach makes the next
		/// step throw InvalidOperationException.
		/// </summary>
		public virtual IEnumerator<XcaliburSelectedLibrary> GetEnumerator()
		{
			return m_SelectedLibrary.GetEnumerator();
		}

		public virtual IEnumerator IEnumerable_GetEnumerator()
		{
			return m_SelectedLibrary.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return IEnumerable_GetEnumerator();
		}

		/// <summary>
		/// Gives the copy its own list of cloned libraries, so adding to or removing from one
		/// collection leaves the other as it was.
		/// </summary>
		public virtual Object Clone()
		{
			XcaliburSelectedLibraryCollection xcaliburSelectedLibraryCollection = (XcaliburSelectedLibraryCollection)(XcaliburSelectedLibraryCollection)MemberwiseClone();
			if (this.m_SelectedLibrary != null)
			{
				xcaliburSelectedLibraryCollection.m_SelectedLibrary = new List<XcaliburSelectedLibrary>();
				foreach (XcaliburSelectedLibrary all in m_SelectedLibrary)
					xcaliburSelectedLibraryCollection.m_SelectedLibrary.Add((XcaliburSelectedLibrary)all.Clone());
			}

			return xcaliburSelectedLibraryCollection;
		}

		internal static XcaliburSelectedLibraryCollection FromXcaliburSelectedLibraryCollection()
		{
			return new XcaliburSelectedLibraryCollection();
		}
	}
}
