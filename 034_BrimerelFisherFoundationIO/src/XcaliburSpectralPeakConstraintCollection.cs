/*
 * Ordered list of XcaliburSpectralPeakConstraint objects. The constructor is private, so instances
 * come only from the internal factory and always start empty. Callers insert, remove, read by
 * index and enumerate; overwriting a slot is internal through SetAt. Clone returns a collection
 * whose list and constraints are copies, so the two can diverge freely.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace BrimerelFisher.Foundation.IO
{
	public class XcaliburSpectralPeakConstraintCollection : ICloneable, IEnumerable<XcaliburSpectralPeakConstraint>
	{
		private List<XcaliburSpectralPeakConstraint> m_SpectralPeakConstraints;

		private XcaliburSpectralPeakConstraintCollection()
		{
			m_SpectralPeakConstraints = new List<XcaliburSpectralPeakConstraint>();
		}

		/// <summary>
		/// Clamps a negative index to 0, inserts there and returns the constraint from that slot.
		/// Example: with 4 constraints, Add(-3, s) makes s the first one and Add(4, s) makes it the
		/// last; Add(5, s) throws ArgumentOutOfRangeException.
		/// </summary>
		public XcaliburSpectralPeakConstraint Add(int index, XcaliburSpectralPeakConstraint objSpectralConstraint)
		{
			if (index < 0)
			{
				index = 0;
			}

			m_SpectralPeakConstraints.Insert(index, objSpectralConstraint);
			return m_SpectralPeakConstraints[index];
		}

		public XcaliburSpectralPeakConstraint Item(int index)
		{
			return m_SpectralPeakConstraints[index];
		}

		/// <summary>
		/// Removing shifts every later constraint down one place, so callers looping by index while
		/// removing must adjust their index.
		/// </summary>
		public void Remove(int index)
		{
			m_SpectralPeakConstraints.RemoveAt(index);
		}

		public XcaliburSpectralPeakConstraint GetAt(int index)
		{
			return m_SpectralPeakConstraints[index];
		}

		/// <summary>
		/// Only replaces an existing constraint; List's indexer throws for an index outside 0 to
		/// Count - 1 instead of growing the list.
		/// </summary>
		internal void SetAt(int index, XcaliburSpectralPeakConstraint objSpectralConstraint)
		{
			m_SpectralPeakConstraints[index] = objSpectralConstraint;
		}

		public int Count
		{
			get
			{
				return m_SpectralPeakConstraints.Count;
			}
		}

		public virtual IEnumerator<XcaliburSpectralPeakConstraint> GetEnumerator()
		{
			return m_SpectralPeakConstraints.GetEnumerator();
		}

		public virtual IEnumerator IEnumerable_GetEnumerator()
		{
			return m_SpectralPeakConstraints.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return IEnumerable_GetEnumerator();
		}

		/// <summary>
		/// A memberwise copy would share the list, so a new list is built and filled with cloned
		/// constraints, which keeps later changes on either side local. A null element would fail
		/// at its Clone call.
		/// </summary>
		public virtual Object Clone()
		{
			XcaliburSpectralPeakConstraintCollection xcaliburSpectralPeakConstraintCollection = (XcaliburSpectralPeakConstraintCollection)(XcaliburSpectralPeakConstraintCollection)MemberwiseClone();
			if (this.m_SpectralPeakConstraints != null)
			{
				xcaliburSpectralPeakConstraintCollection.m_SpectralPeakConstraints = new List<XcaliburSpectralPeakConstraint>();
				foreach (XcaliburSpectralPeakConstraint all in m_SpectralPeakConstraints)
					xcaliburSpectralPeakConstraintCollection.m_SpectralPeakConstraints.Add((XcaliburSpectralPeakConstraint)all.Clone());
			}

			return xcaliburSpectralPeakConstraintCollection;
		}

		internal static XcaliburSpectralPeakConstraintCollection FromXcaliburSpectralPeakConstraintCollection()
		{
			return new XcaliburSpectralPeakConstraintCollection();
		}
	}
}
