/*
 * Holds the settings of one component as a managed object built from a native CComponentIO pointer
 * through FromXcaliburComponent. The settings are a name plus six setting groups: calibration,
 * detection, identification, peak purity, system suitability and manual noise. The fields are
 * internal, so code in this assembly fills them, while outside callers only read them through the
 * getters. Clone gives a copy whose groups are separate objects from the source's, so changing a
 * group in one does not reach the other.
 */
using System;

namespace BrimerelFisher.Foundation.IO
{
	public partial class XcaliburComponent : ICloneable
	{
		internal XcaliburQuanCalibration m_Calibration;

		internal string m_Name;

		internal XcaliburDetection m_Detection;

		internal XcaliburQuanIdentification m_Identification;

		internal XcaliburPeakPurity m_PeakPurity;

		internal XcaliburSystemSuitability m_SystemSuitability;

		internal XcaliburManualNoise m_ManualNoise;

		public XcaliburQuanCalibration Calibration
		{
			get
			{
				return m_Calibration;
			}
		}

		public string Name
		{
			get
			{
				return m_Name;
			}
		}

		public XcaliburDetection Detection
		{
			get
			{
				return m_Detection;
			}
		}

		public XcaliburQuanIdentification Identification
		{
			get
			{
				return m_Identification;
			}
		}

		public XcaliburPeakPurity PeakPurity
		{
			get
			{
				return m_PeakPurity;
			}
		}

		public XcaliburSystemSuitability SystemSuitability
		{
			get
			{
				return m_SystemSuitability;
			}
		}

		public XcaliburManualNoise ManualNoise
		{
			get
			{
				return m_ManualNoise;
			}
		}

		/// <summary>
		/// Starts from a memberwise copy, which still shares every group with the source, then
		/// replaces each non-null group with that group's own Clone result. A null group stays null
		/// in the copy. m_Name stays shared, and since strings are immutable it needs no copy.
		/// </summary>
		public virtual Object Clone()
		{
			XcaliburComponent xcaliburComponent = (XcaliburComponent)(XcaliburComponent)MemberwiseClone();
			XcaliburQuanCalibration xcaliburQuanCalibration = m_Calibration;
			if (xcaliburQuanCalibration != null)
			{
				xcaliburComponent.m_Calibration = (XcaliburQuanCalibration)xcaliburQuanCalibration.Clone();
			}

			XcaliburDetection xcaliburDetection = m_Detection;
			if (xcaliburDetection != null)
			{
				xcaliburComponent.m_Detection = (XcaliburDetection)xcaliburDetection.Clone();
			}

			XcaliburQuanIdentification xcaliburQuanIdentification = m_Identification;
			if (xcaliburQuanIdentification != null)
			{
				xcaliburComponent.m_Identification = (XcaliburQuanIdentification)xcaliburQuanIdentification.Clone();
			}

			XcaliburPeakPurity xcaliburPeakPurity = m_PeakPurity;
			if (xcaliburPeakPurity != null)
			{
				xcaliburComponent.m_PeakPurity = (XcaliburPeakPurity)xcaliburPeakPurity.Clone();
			}

			XcaliburSystemSuitability xcaliburSystemSuitability = m_SystemSuitability;
			if (xcaliburSystemSuitability != null)
			{
				xcaliburComponent.m_SystemSuitability = (XcaliburSystemSuitability)xcaliburSystemSuitability.Clone();
			}

			XcaliburManualNoise xcaliburManualNoise = m_ManualNoise;
			if (xcaliburManualNoise != null)
			{
				xcaliburComponent.m_ManualNoise = (XcaliburManualNoise)xcaliburManualNoise.Clone();
			}

			return xcaliburComponent;
		}

		/// <summary>
		/// Lets code in this assembly turn a native component pointer into a managed object by
		/// running the constructor that takes a CComponentIO*.
		/// </summary>
		internal static unsafe XcaliburComponent FromXcaliburComponent(CComponentIO* pComponent)
		{
			return new XcaliburComponent(pComponent);
		}
	}
}
