/*
 * Ordered, index-addressed list of XcaliburProgram entries that starts empty and comes only from
 * the internal factory, because the constructor is private. Callers insert, remove, read and
 * enumerate; only this assembly can overwrite a slot, through SetAt. Clone copies the list and
 * every entry in it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace BrimerelFisher.Foundation.IO
{
	public class XcaliburProgramCollection : ICloneable, IEnumerable<XcaliburProgram>
	{
		private List<XcaliburProgram> m_Program;

		private XcaliburProgramCollection()
		{
			m_Program = new List<XcaliburProgram>();
		}

		/// <summary>
		/// Clamps a negative index to 0, then inserts and returns the entry from its new slot.
		/// Example: with 2 entries, Add(-1, p) makes p the first entry, Add(2, p) appends it, and
		/// Add(3, p) throws ArgumentOutOfRangeException.
		/// </summary>
		public XcaliburProgram Add(int index, XcaliburProgram objPrograms)
		{
			if (index < 0)
			{
				index = 0;
			}

			m_Program.Insert(index, objPrograms);
			return m_Program[index];
		}

		public XcaliburProgram Item(int index)
		{
			return m_Program[index];
		}

		public void Remove(int index)
		{
			m_Program.RemoveAt(index);
		}

		/// <summary>
		/// Same result as Item, and the same exception for an index outside 0 to Count - 1.
		/// </summary>
		public XcaliburProgram GetAt(int index)
		{
			return m_Program[index];
		}

		/// <summary>
		/// The index must already exist, because List's indexer replaces an item but never grows
		/// the list.
		/// </summary>
		internal void SetAt(int index, XcaliburProgram objPrograms)
		{
			m_Program[index] = objPrograms;
		}

		public int Count
		{
			get
			{
				return m_Program.Count;
			}
		}

		public virtual IEnumerator<XcaliburProgram> GetEnumerator()
		{
			return m_Program.GetEnumerator();
		}

		public virtual IEnumerator IEnumerable_GetEnumerator()
		{
			return m_Program.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return IEnumerable_GetEnumerator();
		}

		/// <summary>
		/// Builds a new list of cloned entries, so changes to one collection's membership do not
		/// show in the other; a null entry would fail when cloned.
		/// </summary>
		public virtual Object Clone()
		{
			XcaliburProgramCollection xcaliburProgramCollection = (XcaliburProgramCollection)(XcaliburProgramCollection)MemberwiseClone();
			if (this.m_Program != null)
			{
				xcaliburProgramCollection.m_Program = new List<XcaliburProgram>();
				foreach (XcaliburProgram all in m_Program)
					xcaliburProgramCollection.m_Program.Add((XcaliburProgram)all.Clone());
			}

			return xcaliburProgramCollection;
		}

		internal static XcaliburProgramCollection FromXcaliburProgramCollection()
		{
			return new XcaliburProgramCollection();
		}
	}
}
