/*
 * Holds a processing method's quantitation settings. These are the calibration mode (XInternal or
 * XExternal), the chromatography mode (Xgc or Xlc), the UseAltPercentRSDCalc flag, and the
 * component and standard dilution collections. Instances come from a native CProcMethod pointer
 * through FromXcaliburQuan, and the private Get helpers turn native enum values into the managed
 * enums. Clone deep-copies both collections.
 */
using System;
using System.Runtime.InteropServices;

namespace BrimerelFisher.Foundation.IO
{
	public partial class XcaliburQuan : ICloneable
	{
		private XcaliburCalibrationBy m_CalibrationBy;

		private XcaliburChromatographyBy m_ChromatographyBy;

		private XcaliburComponentCollection m_Components;

		private XcaliburStandardDilutionCollection m_StandardDilutions;

		private bool m_bUseAltPercentRSDCalc;

		/// <summary>
		/// Leaves every field at its default, so on an instance built this way Components and
		/// StandardDilutions return null.
		/// </summary>
		internal XcaliburQuan()
		{
		}

		/// <summary>
		/// Only cal_standards.external gives XExternal. Both 0 and any other value give XInternal.
		/// Example: a value that is neither 0 nor external skips both assignments and returns the
		/// XInternal default.
		/// </summary>
		private XcaliburCalibrationBy GetCalibrationBy(cal_standards standard)
		{
			XcaliburCalibrationBy result = XcaliburCalibrationBy.XInternal;
			if (standard != 0)
			{
				if (standard == cal_standards.external)
				{
					result = XcaliburCalibrationBy.XExternal;
				}
			}
			else
			{
				result = XcaliburCalibrationBy.XInternal;
			}

			return result;
		}

		/// <summary>
		/// Follows the same pattern: only chroma_method_type_LC gives Xlc, and 0 or any other value
		/// gives Xgc.
		/// </summary>
		private XcaliburChromatographyBy GetChromatographyBy(chromatography_type chromatography)
		{
			XcaliburChromatographyBy result = XcaliburChromatographyBy.Xgc;
			if (chromatography != 0)
			{
				if (chromatography == chromatography_type.chroma_method_type_LC)
				{
					result = XcaliburChromatographyBy.Xlc;
				}
			}
			else
			{
				result = XcaliburChromatographyBy.Xgc;
			}

			return result;
		}

		public XcaliburCalibrationBy CalibrationBy
		{
			get
			{
				return m_CalibrationBy;
			}
		}

		public XcaliburChromatographyBy ChromatographyBy
		{
			get
			{
				return m_ChromatographyBy;
			}
		}

		public bool UseAltPercentRSDCalc
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return m_bUseAltPercentRSDCalc;
			}
		}

		public XcaliburComponentCollection Components
		{
			get
			{
				return m_Components;
			}
		}

		public XcaliburStandardDilutionCollection StandardDilutions
		{
			get
			{
				return m_StandardDilutions;
			}
		}

		/// <summary>
		/// The memberwise copy carries the enums and the flag. Each non-null collection is then
		/// replaced by its own deep clone, and a null collection stays null.
		/// </summary>
		public virtual Object Clone()
		{
			XcaliburQuan xcaliburQuan = (XcaliburQuan)(XcaliburQuan)MemberwiseClone();
			XcaliburComponentCollection xcaliburComponentCollection = m_Components;
			if (xcaliburComponentCollection != null)
			{
				xcaliburQuan.m_Components = (XcaliburComponentCollection)xcaliburComponentCollection.Clone();
			}

			XcaliburStandardDilutionCollection xcaliburStandardDilutionCollection = m_StandardDilutions;
			if (xcaliburStandardDilutionCollection != null)
			{
				xcaliburQuan.m_StandardDilutions = (XcaliburStandardDilutionCollection)xcaliburStandardDilutionCollection.Clone();
			}

			return xcaliburQuan;
		}

		internal static unsafe XcaliburQuan FromXcaliburQuan(CProcMethod* pProcMethod)
		{
			return new XcaliburQuan(pProcMethod);
		}
	}
}
