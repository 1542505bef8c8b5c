/*
 * Ordered list of XcaliburElementConstraint objects, created empty through the internal factory
 * because the constructor is private. Public callers can insert, remove, read by index and
 * enumerate. Replacing an element in place is limited to this assembly through the internal SetAt.
 * Clone returns a collection whose list and elements are both copies.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace BrimerelFisher.Foundation.IO
{
	public class XcaliburElementConstraintCollection : ICloneable, IEnumerable<XcaliburElementConstraint>
	{
		private List<XcaliburElementConstraint> m_ElementConstraint;

		private XcaliburElementConstraintCollection()
		{
			m_ElementConstraint = new List<XcaliburElementConstraint>();
		}

		/// <summary>
		/// A negative index becomes 0, so the constraint goes first, and an index larger than Count
		/// throws ArgumentOutOfRangeException from List.Insert. Returns the inserted constraint,
		/// read back from the slot it now fills.
		/// </summary>
		public XcaliburElementConstraint Add(int index, XcaliburElementConstraint objXcaliburElementConstraint)
		{
			if (index < 0)
			{
				index = 0;
			}

			m_ElementConstraint.Insert(index, objXcaliburElementConstraint);
			return m_ElementConstraint[index];
		}

		/// <summary>
		/// Item and GetAt return the same element, and both throw ArgumentOutOfRangeException when
		/// index is negative or not below Count.
		/// </summary>
		public XcaliburElementConstraint Item(int index)
		{
			return m_ElementConstraint[index];
		}

		public void Remove(int index)
		{
			m_ElementConstraint.RemoveAt(index);
		}

		public XcaliburElementConstraint GetAt(int index)
		{
			return m_ElementConstraint[index];
		}

		internal void SetAt(int index, XcaliburElementConstraint objXcaliburElementConstraint)
		{
			m_ElementConstraint[index] = objXcaliburElementConstraint;
		}

		public int Count
		{
			get
			{
				return m_ElementConstraint.Count;
			}
		}

		public virtual IEnumerator<XcaliburElementConstraint> GetEnumerator()
		{
			return m_ElementConstraint.GetEnumerator();
		}

		/// <summary>
		/// This method is public and virtual so a subclass can change non-generic enumeration; the
		/// explicit IEnumerable.GetEnumerator below forwards to it.
		/// </summary>
		public virtual IEnumerator IEnumerable_GetEnumerator()
		{
			return m_ElementConstraint.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return IEnumerable_GetEnumerator();
		}

		/// <summary>
		/// Each element is cloned into a new list, so a later Add, Remove or SetAt on one
		/// collection leaves the other unchanged.
		/// </summary>
		public virtual Object Clone()
		{
			XcaliburElementConstraintCollection xcaliburElementConstraintCollection = (XcaliburElementConstraintCollection)(XcaliburElementConstraintCollection)MemberwiseClone();
			if (this.m_ElementConstraint != null)
			{
				xcaliburElementConstraintCollection.m_ElementConstraint = new List<XcaliburElementConstraint>();
				foreach (XcaliburElementConstraint all in m_ElementConstraint)
					xcaliburElementConstraintCollection.m_ElementConstraint.Add((XcaliburElementConstraint)all.Clone());
			}

			return xcaliburElementConstraintCollection;
		}

		internal static XcaliburElementConstraintCollection FromXcaliburElementConstraintCollection()
		{
			return new XcaliburElementConstraintCollection();
		}
	}
}
