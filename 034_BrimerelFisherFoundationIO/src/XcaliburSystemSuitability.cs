/*
 * Copies a fixed set of system suitability thresholds and enable switches out of a native
 * component record and exposes them through read-only properties. The private constructor, reached
 * through the internal FromXcaliburSystemSuitabilty factory, reads every field in one pass, so
 * later changes to the native record do not show in this object. Every field is a number or a
 * Boolean, so Clone's memberwise copy already shares nothing with the original.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;
namespace BrimerelFisher.Foundation.IO
{
    public class XcaliburSystemSuitability : ICloneable
    {
        /// <summary>
        /// Internal, so code in the assembly can overwrite a value after construction; the public
        /// properties only read.
        /// </summary>
        internal Double m_BaselineClipping;
        internal Double m_ColumnFailureThreshold;
        internal Int32 m_ColumnPeakHeight;
        internal Double m_DetectMaxPeakWidth;
        internal Double m_DetectMinPeakWidth;
        internal Int32 m_DetectPeakHeight;
        internal Boolean m_EnablePeakClassification;
        internal Boolean m_EnableResolution;
        internal Boolean m_EnableSymmetry;
        internal Int32 m_ResolutionThreshold;
        internal Int32 m_SignalToNoiseThreshold;
        internal Int32 m_SymmetryPeakHeight;
        internal Int32 m_SymmetryThreshold;
        internal Double m_TailingFailureThreshold;
        internal Int32 m_TailingPeakHeight;
        unsafe private XcaliburSystemSuitability(CComponentIO* pComponent)
        {
            unsafe
            {
                // Numeric values are assigned straight from the native readers with no range
                // checks, so zero or negative native values pass through unchanged.
                m_BaselineClipping = DLLIOComponent.SystemSuitabilityBaselineClipping(pComponent);
                m_ColumnFailureThreshold = DLLIOComponent.SystemSuitabilityColumnFailureThreshold(pComponent);
                m_ColumnPeakHeight = DLLIOComponent.SystemSuitabilityColumnPeakHeight(pComponent);
                m_DetectMaxPeakWidth = DLLIOComponent.SystemSuitabilityDetectMaxPeakWidth(pComponent);
                m_DetectMinPeakWidth = DLLIOComponent.SystemSuitabilityDetectMinPeakWidth(pComponent);
                m_DetectPeakHeight = DLLIOComponent.SystemSuitabilityDetectpPeakHeight(pComponent);
                // Each enable flag is true only when its native reader returns exactly 1; 0 and 2
                // both give false.
                Boolean enablePeakClassification = (1 == DLLIOComponent.SystemSuitabilityEnablePeakClassification(pComponent));
                this.m_EnablePeakClassification = enablePeakClassification;
                Boolean enableResolution = (1 == DLLIOComponent.SystemSuitabilityEnableResolution(pComponent));
                this.m_EnableResolution = enableResolution;
                Boolean enableSymmetry = (1 == DLLIOComponent.SystemSuitabilityEnableSymmetry(pComponent));
                this.m_EnableSymmetry = enableSymmetry;
                m_ResolutionThreshold = DLLIOComponent.SystemSuitabilityResolutionThreshold(pComponent);
                m_SignalToNoiseThreshold = DLLIOComponent.SystemSuitabilitySignalToNoiseThreshold(pComponent);
                m_SymmetryPeakHeight = DLLIOComponent.SystemSuitabilitySymmetryPeakHeight(pComponent);
                m_SymmetryThreshold = DLLIOComponent.SystemSuitabilitySymmetryThreshold(pComponent);
                m_TailingFailureThreshold = DLLIOComponent.SystemSuitabilityTailingFailureThreshold(pComponent);
                m_TailingPeakHeight = DLLIOComponent.SystemSuitabilityTailingPeakHeight(pComponent);
            }
        }


        public virtual Object Clone()
        {
            return ((XcaliburSystemSuitability)MemberwiseClone());
        }
        unsafe static internal XcaliburSystemSuitability FromXcaliburSystemSuitabilty(CComponentIO* oldObject)
        {
            return new XcaliburSystemSuitability(oldObject);
        }
        public Double BaselineClipping
        {
            get { return m_BaselineClipping; }
        }
        public Double ColumnFailureThreshold
        {
            get { return m_ColumnFailureThreshold; }
        }
        public Int32 ColumnPeakHeight
        {
            get { return m_ColumnPeakHeight; }
        }
        public Double DetectMaxPeakWidth
        {
            get { return m_DetectMaxPeakWidth; }
        }
        public Double DetectMinPeakWidth
        {
            get { return m_DetectMinPeakWidth; }
        }
        public Int32 DetectPeakHeight
        {
            get { return m_DetectPeakHeight; }
        }
        public Boolean EnablePeakClassification
        {
            // U1 marshals the Boolean as one byte when the getter is used across interop;
            // EnableResolution and EnableSymmetry do the same.
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_EnablePeakClassification; }
        }
        public Boolean EnableResolution
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_EnableResolution; }
        }
        public Boolean EnableSymmetry
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_EnableSymmetry; }
        }
        public Int32 ResolutionThreshold
        {
            get { return m_ResolutionThreshold; }
        }
        public Int32 SignalToNoiseThreshold
        {
            get { return m_SignalToNoiseThreshold; }
        }
        public Int32 SymmetryPeakHeight
        {
            get { return m_SymmetryPeakHeight; }
        }
        public Int32 SymmetryThreshold
        {
            get { return m_SymmetryThreshold; }
        }
        public Double TailingFailureThreshold
        {
            get { return m_TailingFailureThreshold; }
        }
        public Int32 TailingPeakHeight
        {
            get { return m_TailingPeakHeight; }
        }
    }
}
