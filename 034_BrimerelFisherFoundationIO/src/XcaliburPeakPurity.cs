/*
 * Holds read-only peak purity settings as internal fields behind getters, and
 * FromXcaliburPeakPurity creates an instance from a native component pointer. Every field is a
 * number or a Boolean, so the memberwise Clone gives a copy that shares nothing with the original.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;
namespace BrimerelFisher.Foundation.IO
{
    public partial class XcaliburPeakPurity : ICloneable
    {
        internal Double m_DesiredPeakCoverage;
        internal Boolean m_EnableDetection;
        internal Boolean m_LimitWaveRange;
        internal Double m_MaximumWave;
        internal Double m_MinimumWave;
        internal Int32 m_ScanThreshold;
        public Double DesiredPeakCoverage
        {
            get { return m_DesiredPeakCoverage; }
        }
        public Boolean EnableDetection
        {
            // U1 marshals the Boolean as one byte when the getter is used across interop, as
            // LimitWaveRange below also does.
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_EnableDetection; }
        }
        public Boolean LimitWaveRange
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_LimitWaveRange; }
        }
        public Double MaximumWave
        {
            get { return m_MaximumWave; }
        }
        public Double MinimumWave
        {
            get { return m_MinimumWave; }
        }
        public Int32 ScanThreshold
        {
            get { return m_ScanThreshold; }
        }

        public virtual Object Clone()
        {
            return ((XcaliburPeakPurity)MemberwiseClone());
        }
        unsafe public static XcaliburPeakPurity FromXcaliburPeakPurity(CComponentIO* componentIO)
        {
            return new XcaliburPeakPurity(componentIO);
        }
    }
}
