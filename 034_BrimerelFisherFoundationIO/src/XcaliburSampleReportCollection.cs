/*
 * Ordered list of XcaliburSampleReport objects, created empty by the internal factory because the
 * constructor is private. Public callers insert, remove, read by position and enumerate, while
 * replacing a slot stays internal. Clone produces an independent list of cloned reports.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace BrimerelFisher.Foundation.IO
{
	public class XcaliburSampleReportCollection : ICloneable, IEnumerable<XcaliburSampleReport>
	{
		private List<XcaliburSampleReport> m_SampleReport;

		private XcaliburSampleReportCollection()
		{
			m_SampleReport = new List<XcaliburSampleReport>();
		}

		/// <summary>
		/// Clamps a negative position to 0 and returns the report now stored there. A position past
		/// Count throws ArgumentOutOfRangeException, and a position equal to Count appends.
		/// </summary>
		public XcaliburSampleReport Add(int index, XcaliburSampleReport objXcaliburSampleReport)
		{
			if (index < 0)
			{
				index = 0;
			}

			m_SampleReport.Insert(index, objXcaliburSampleReport);
			return m_SampleReport[index];
		}

		public XcaliburSampleReport Item(int index)
		{
			return m_SampleReport[index];
		}

		/// <summary>
		/// Later reports shift down by one, so indexes held from before the call may point at
		/// different reports afterward.
		/// </summary>
		public void Remove(int index)
		{
			m_SampleReport.RemoveAt(index);
		}

		public XcaliburSampleReport GetAt(int index)
		{
			return m_SampleReport[index];
		}

		/// <summary>
		/// Overwrites an existing slot only; an index outside 0 to Count - 1 throws rather than
		/// growing the list.
		/// </summary>
		internal void SetAt(int index, XcaliburSampleReport objXcaliburSampleReport)
		{
			m_SampleReport[index] = objXcaliburSampleReport;
		}

		public int Count
		{
			get
			{
				return m_SampleReport.Count;
			}
		}

		public virtual IEnumerator<XcaliburSampleReport> GetEnumerator()
		{
			return m_SampleReport.GetEnumerator();
		}

		public virtual IEnumerator IEnumerable_GetEnumerator()
		{
			return m_SampleReport.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return IEnumerable_GetEnumerator();
		}

		/// <summary>
		/// Each report is cloned into a new list, so edits to either collection's membership stay
		/// local. Every element must be non-null for its Clone call to succeed.
		/// </summary>
		public virtual Object Clone()
		{
			XcaliburSampleReportCollection xcaliburSampleReportCollection = (XcaliburSampleReportCollection)(XcaliburSampleReportCollection)MemberwiseClone();
			if (this.m_SampleReport != null)
			{
				xcaliburSampleReportCollection.m_SampleReport = new List<XcaliburSampleReport>();
				foreach (XcaliburSampleReport all in m_SampleReport)
					xcaliburSampleReportCollection.m_SampleReport.Add((XcaliburSampleReport)all.Clone());
			}

			return xcaliburSampleReportCollection;
		}

		internal static XcaliburSampleReportCollection FromXcaliburSampleReportCollection()
		{
			return new XcaliburSampleReportCollection();
		}
	}
}
