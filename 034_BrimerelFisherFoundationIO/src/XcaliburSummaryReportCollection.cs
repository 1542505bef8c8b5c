/*
 * Ordered list of XcaliburSummaryReport objects created empty by the internal factory, because the
 * constructor is private. Reports can be read or replaced through the Items indexer, read through
 * Item, inserted, removed and enumerated. Clone gives a copy with its own list of cloned reports.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace BrimerelFisher.Foundation.IO
{
	public class XcaliburSummaryReportCollection : ICloneable, IEnumerable<XcaliburSummaryReport>
	{
		private List<XcaliburSummaryReport> m_SummaryReport;

		private XcaliburSummaryReportCollection()
		{
			m_SummaryReport = new List<XcaliburSummaryReport>();
		}

		/// <summary>
		/// Named Items in metadata so it does not clash with the Item(int) method further down. Its
		/// setter, unlike the other collections' SetAt, is public.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Items")]
		public XcaliburSummaryReport this[int index]
		{
			get
			{
				return m_SummaryReport[index];
			}
			set
			{
				m_SummaryReport[index] = value;
			}
		}

		public int Count
		{
			get
			{
				return m_SummaryReport.Count;
			}
		}

		public virtual IEnumerator<XcaliburSummaryReport> GetEnumerator()
		{
			return m_SummaryReport.GetEnumerator();
		}

		public virtual IEnumerator IEnumerable_GetEnumerator()
		{
			return m_SummaryReport.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return IEnumerable_GetEnumerator();
		}

		/// <summary>
		/// A negative index becomes 0, so the report is prepended; an index above Count throws
		/// ArgumentOutOfRangeException. Returns the inserted report from its new slot.
		/// </summary>
		public XcaliburSummaryReport Add(int index, XcaliburSummaryReport objXcaliburSummaryReport)
		{
			if (index < 0)
			{
				index = 0;
			}

			m_SummaryReport.Insert(index, objXcaliburSummaryReport);
			return m_SummaryReport[index];
		}

		public XcaliburSummaryReport Item(int index)
		{
			return m_SummaryReport[index];
		}

		/// <summary>
		/// Throws ArgumentOutOfRangeException for an index outside the list, and shifts later
		/// reports down by one.
		/// </summary>
		public void Remove(int index)
		{
			m_SummaryReport.RemoveAt(index);
		}

		/// <summary>
		/// Fills a new list with a clone of each report, so changes to one collection's contents do
		/// not show in the other.
		/// </summary>
		public virtual Object Clone()
		{
			XcaliburSummaryReportCollection xcaliburSummaryReportCollection = (XcaliburSummaryReportCollection)(XcaliburSummaryReportCollection)MemberwiseClone();
			if (this.m_SummaryReport != null)
			{
				xcaliburSummaryReportCollection.m_SummaryReport = new List<XcaliburSummaryReport>();
				foreach (XcaliburSummaryReport all in m_SummaryReport)
					xcaliburSummaryReportCollection.m_SummaryReport.Add((XcaliburSummaryReport)all.Clone());
			}

			return xcaliburSummaryReportCollection;
		}

		internal static XcaliburSummaryReportCollection FromXcaliburSummaryReportCollection()
		{
			return new XcaliburSummaryReportCollection();
		}
	}
}
