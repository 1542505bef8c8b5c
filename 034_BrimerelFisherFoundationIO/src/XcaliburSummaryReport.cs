/*
 * Read-only managed record of one summary report setting built from a native CSummaryReport
 * pointer: an enabled flag, a save-as type and a template name. It is copied with a memberwise
 * clone.
 */
using System;
using System.Runtime.InteropServices;

namespace BrimerelFisher.Foundation.IO
{
	public partial class XcaliburSummaryReport : ICloneable
	{
		internal bool m_Enabled;

		internal XcaliburReportSaveAsType m_SaveAs;

		internal string m_Name;

		public bool Enabled
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return m_Enabled;
			}
		}

		public XcaliburReportSaveAsType SaveAs
		{
			get
			{
				return m_SaveAs;
			}
		}

		public string TemplateName
		{
			get
			{
				return m_Name;
			}
		}

		/// <summary>
		/// The memberwise copy is the whole clone; the name string is shared, and no field is
		/// cloned on its own.
		/// </summary>
		public virtual Object Clone()
		{
			return (XcaliburSummaryReport)(XcaliburSummaryReport)MemberwiseClone();
		}

		internal static unsafe XcaliburSummaryReport FromXcaliburSummaryReport(CSummaryReport* report)
		{
			return new XcaliburSummaryReport(report);
		}
	}
}
