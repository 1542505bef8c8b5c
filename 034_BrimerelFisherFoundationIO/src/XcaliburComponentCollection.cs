/*
 * Keeps an ordered, index-addressed list of XcaliburComponent objects that callers read,
 * enumerate, insert into, replace and remove from. The constructor is private, so instances come
 * only from the internal FromXcaliburComponentCollection factory, and every collection starts
 * empty. Clone copies both the list and each component in it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace BrimerelFisher.Foundation.IO
{
	public class XcaliburComponentCollection : ICloneable, IEnumerable<XcaliburComponent>
	{
		private List<XcaliburComponent> m_Component;

		private XcaliburComponentCollection()
		{
			m_Component = new List<XcaliburComponent>();
		}

		/// <summary>
		/// Gives the indexer the metadata name Items, because the default name Item would clash
		/// with the Item(int) method below.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Items")]
		public XcaliburComponent this[int index]
		{
			get
			{
				return m_Component[index];
			}
			set
			{
				m_Component[index] = value;
			}
		}

		public int Count
		{
			get
			{
				return m_Component.Count;
			}
		}

		public virtual IEnumerator<XcaliburComponent> GetEnumerator()
		{
			return m_Component.GetEnumerator();
		}

		public virtual IEnumerator IEnumerable_GetEnumerator()
		{
			return m_Component.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return IEnumerable_GetEnumerator();
		}

		/// <summary>
		/// Inserts at the given position, shifts later items up, and returns the item now in that
		/// slot. A negative index is clamped to 0, which prepends, while an index above Count makes
		/// List.Insert throw ArgumentOutOfRangeException. Example: with 3 items, Add(-2, c) puts c
		/// first and Add(3, c) appends it.
		/// </summary>
		public XcaliburComponent Add(int index, XcaliburComponent component)
		{
			if (index < 0)
			{
				index = 0;
			}

			m_Component.Insert(index, component);
			return m_Component[index];
		}

		public XcaliburComponent Item(int index)
		{
			return m_Component[index];
		}

		public void Remove(int index)
		{
			m_Component.RemoveAt(index);
		}

		/// <summary>
		/// Builds a fresh list of cloned components, so later inserts or removals on either
		/// collection do not reach the other. Every element must be non-null, since each one is
		/// cloned.
		/// </summary>
		public virtual Object Clone()
		{
			XcaliburComponentCollection xcaliburComponentCollection = (XcaliburComponentCollection)(XcaliburComponentCollection)MemberwiseClone();
			if (this.m_Component != null)
			{
				xcaliburComponentCollection.m_Component = new List<XcaliburComponent>();
				foreach (XcaliburComponent all in m_Component)
					xcaliburComponentCollection.m_Component.Add((XcaliburComponent)all.Clone());
			}

			return xcaliburComponentCollection;
		}

		internal static XcaliburComponentCollection FromXcaliburComponentCollection()
		{
			return new XcaliburComponentCollection();
		}
	}
}
