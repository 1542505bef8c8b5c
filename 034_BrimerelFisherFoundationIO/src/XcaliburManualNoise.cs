/*
 * Reads a native component's manual noise settings into managed fields once, at construction, and
 * exposes them read-only. The settings are the manual region detection flag, the RMS detection
 * flag, and the low and high ends of the noise range.
 */
using System;
using System.Runtime.InteropServices;

namespace BrimerelFisher.Foundation.IO
{
	public class XcaliburManualNoise : ICloneable
	{
		internal bool m_ManualRegionDetection;

		internal double m_NoiseLoRange;

		internal double m_NoiseHiRange;

		internal bool m_RMSDetection;

		/// <summary>
		/// A native flag counts as true only when its getter returns exactly 1. Any other result,
		/// for example 2 or -1, gives false.
		/// </summary>
		private unsafe XcaliburManualNoise(CComponentIO* component)
		{
			int manualRegionDetection = 0;
			if (Module1.ComponentGetManualRegionDetection(component) == 1)
			{
				manualRegionDetection = 1;
			}

			m_ManualRegionDetection = manualRegionDetection != 0;
			m_NoiseLoRange = Module1.ComponentGetNoiseLowRange(component);
			m_NoiseHiRange = Module1.ComponentGetNoiseHighRange(component);
			int rmsDetection = 0;
			if (Module1.ComponentGetRmsDetection(component) == 1)
			{
				rmsDetection = 1;
			}

			m_RMSDetection = rmsDetection != 0;
		}

		public bool ManualRegionDetection
		{
			// Marshals the bool as a one-byte value for native or COM callers; RmsDetection below
			// does the same.
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return m_ManualRegionDetection;
			}
		}

		public double NoiseLowRange
		{
			get
			{
				return m_NoiseLoRange;
			}
		}

		public double NoiseHighRange
		{
			get
			{
				return m_NoiseHiRange;
			}
		}

		public bool RmsDetection
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return m_RMSDetection;
			}
		}

		/// <summary>
		/// Every field is a bool or a double, so the memberwise copy is fully independent of the
		/// source.
		/// </summary>
		public virtual Object Clone()
		{
			return (XcaliburManualNoise)(XcaliburManualNoise)MemberwiseClone();
		}

		internal static unsafe XcaliburManualNoise FromXcaliburManualNoise(CComponentIO* component)
		{
			return new XcaliburManualNoise(component);
		}
	}
}
