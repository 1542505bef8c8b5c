/*
 * Holds a read-only set of peak identification settings: timing values, two mass range selectors,
 * a scan filter, trace type and operator choices, and peak detection limits. The fields are
 * private and exposed only through getters, and FromXcaliburQuanIdentification creates an instance
 * from a native peak detection pointer. Four fields are reference types: the event collection, the
 * filter and the two mass ranges. Clone replaces each of them that is not null with the result of
 * its own Clone call, and every other field is copied as a value.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;
namespace BrimerelFisher.Foundation.IO
{
    public partial class XcaliburIdentification : ICloneable
    {
        /// <summary>
        /// The fields are private and have no setters in the shown code, so the values come from
        /// the constructor that FromXcaliburQuanIdentification calls.
        /// </summary>
        private Int32 m_ApexFilterWidth;
        private Int32 m_ApexWindowSize;
        private Double m_BackgroundRecompInterval;
        private Double m_DetectorDelay;
        private XcaliburDetectorType m_DetectorType;
        private Boolean m_EnableConstraintPeakWidth;
        private Boolean m_EnableLimitTopPeak;
        private Boolean m_EnableRelPeakHeightThreshold;
        private Boolean m_EnableValleyDetection;
        private Double m_ExpectedWidth;
        private Int32 m_ICISAreaNoiseFactor;
        private Int32 m_ICISAreaScanWindow;
        private Int32 m_ICISAreaTailExtension;
        private Int32 m_ICISBaselineWindow;
        private Boolean m_ICISConstrainPeak;
        private Int32 m_ICISMinPeakWidth;
        private Int32 m_ICISMultipletResolution;
        private XcaliburIcisNoiseType m_ICISNoiseType;
        /// <summary>
        /// Stored as a Boolean although its public property returns a Double; see
        /// IcisPeakHeightPercentage for how it is converted.
        /// </summary>
        private Boolean m_ICISPeakHeightPercentage;
        private Int32 m_ICISPeakNoiseFactor;
        private Double m_ICISTailingFactor;
        /// <summary>
        /// A Double, while MinMassRequired below is an Int32.
        /// </summary>
        private Double m_MinMassesFound;
        private Int32 m_MinMassRequired;
        private Int32 m_NoScansInBackground;
        private XcaliburPeakDetectionAlgorithm m_PeakDetectionAlgorithm;
        private Double m_PeakHeight;
        private Double m_PeakSNCutOff;
        private Double m_PercentOfHighestPeak;
        private Double m_RTEnd;
        private Double m_RTStart;
        private XcaliburLimitPeakTopType m_SelectTopPeakBy;
        private Int32 m_SmoothingPoints;
        private Double m_SNThreshold;
        private Double m_TailingFactor;
        /// <summary>
        /// A Double, though SelectTopPeakBy and the other count-like settings nearby are integers
        /// or enums.
        /// </summary>
        private Double m_TopPeakSelectCount;
        private XcaliburTraceType m_Trace1Type;
        private XcaliburTraceType m_Trace2Type;
        private XcaliburTraceOperator m_TraceOperator;
        private Double m_ValleyRise;
        private Double m_ValleySN;
        /// <summary>
        /// Reference type: Clone gives the copy the result of MassRange1's own Clone, or null when
        /// this is null.
        /// </summary>
        private XcaliburRangeSelector m_MassRange1;
        private XcaliburRangeSelector m_MassRange2;
        /// <summary>
        /// Reference type: Clone replaces it in the copy with the result of ScanFilter.Clone when
        /// it is not null.
        /// </summary>
        private ScanFilter m_Filter;
        /// <summary>
        /// Reference type: Clone gives the copy its own event collection with a new list of cloned
        /// events.
        /// </summary>
        private XcaliburAvalonEventCollection m_AvalonEvents;

        public Int32 ApexFilterWidth
        {
            get { return m_ApexFilterWidth; }
        }
        public Int32 ApexWindowSize
        {
            get { return m_ApexWindowSize; }
        }
        public XcaliburAvalonEventCollection AvalonEvents
        {
            get { return m_AvalonEvents; }
        }
        public Double BackgroundRecompInterval
        {
            get { return m_BackgroundRecompInterval; }
        }
        public Double DetectorDelay
        {
            get { return m_DetectorDelay; }
        }
        public XcaliburDetectorType DetectorType
        {
            get { return m_DetectorType; }
        }
        public Boolean EnableConstraintPeakWidth
        {
            // U1 marshals the Boolean as one byte when the getter is used across interop; the
            // other Boolean getters in this class do the same.
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_EnableConstraintPeakWidth; }
        }
        public Boolean EnableLimitTopPeak
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_EnableLimitTopPeak; }
        }
        /// <summary>
        /// Reads m_EnableRelPeakHeightThreshold; the property uses the longer name.
        /// </summary>
        public Boolean EnableRelativePeakHeightThreshold
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_EnableRelPeakHeightThreshold; }
        }
        public Boolean EnableValleyDetection
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_EnableValleyDetection; }
        }
        public Double ExpectedWidth
        {
            get { return m_ExpectedWidth; }
        }
        public ScanFilter Filter
        {
            get { return m_Filter; }
        }
        public Int32 IcisAreaNoiseFactor
        {
            get { return m_ICISAreaNoiseFactor; }
        }
        public Int32 IcisAreaScanWindow
        {
            get { return m_ICISAreaScanWindow; }
        }
        public Int32 IcisAreaTailExtension
        {
            get { return m_ICISAreaTailExtension; }
        }
        public Int32 IcisBaselineWindow
        {
            get { return m_ICISBaselineWindow; }
        }
        public Boolean IcisConstrainPeak
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_ICISConstrainPeak; }
        }
        public Int32 IcisMinPeakWidth
        {
            get { return m_ICISMinPeakWidth; }
        }
        /// <summary>
        /// The property is named IcisMultipleResolution but reads m_ICISMultipletResolution; search
        /// for both spellings when tracing this value.
        /// </summary>
        public Int32 IcisMultipleResolution
        {
            get { return m_ICISMultipletResolution; }
        }
        public XcaliburIcisNoiseType IcisNoiseType
        {
            get { return m_ICISNoiseType; }
        }
        public Double IcisPeakHeightPercentage
        {
            // Convert.ToUInt32 turns the Boolean into 1 when true and 0 when false, and that
            // integer widens to Double, so callers only ever get 1.0 or 0.0.
            get { return Convert.ToUInt32(m_ICISPeakHeightPercentage); }
        }
        public Int32 IcisPeakNoiseFactor
        {
            get { return m_ICISPeakNoiseFactor; }
        }
        public Double IcisTailingFactor
        {
            get { return m_ICISTailingFactor; }
        }
        public XcaliburRangeSelector MassRange1
        {
            get { return m_MassRange1; }
        }
        public XcaliburRangeSelector MassRange2
        {
            get { return m_MassRange2; }
        }
        public Double MinMassesFound
        {
            get { return m_MinMassesFound; }
        }
        public Int32 MinMassRequired
        {
            get { return m_MinMassRequired; }
        }
        public Int32 NoScansInBackground
        {
            get { return m_NoScansInBackground; }
        }
        public XcaliburPeakDetectionAlgorithm PeakDetectionAlgorithm
        {
            get { return m_PeakDetectionAlgorithm; }
        }
        public Double PeakHeight
        {
            get { return m_PeakHeight; }
        }
        public Double PeakSNCutoff
        {
            get { return m_PeakSNCutOff; }
        }
        public Double PercentOfHighestPeak
        {
            get { return m_PercentOfHighestPeak; }
        }
        public Double RTEnd
        {
            get { return m_RTEnd; }
        }
        public Double RTStart
        {
            get { return m_RTStart; }
        }
        public XcaliburLimitPeakTopType SelectTopPeakBy
        {
            get { return m_SelectTopPeakBy; }
        }
        public Int32 SmoothingPoints
        {
            get { return m_SmoothingPoints; }
        }
        public Double SNThreshold
        {
            get { return m_SNThreshold; }
        }
        public Double TailingFactor
        {
            get { return m_TailingFactor; }
        }
        public Double TopPeakSelectCount
        {
            get { return m_TopPeakSelectCount; }
        }
        public XcaliburTraceType Trace1Type
        {
            get { return m_Trace1Type; }
        }
        public XcaliburTraceType Trace2Type
        {
            get { return m_Trace2Type; }
        }
        public XcaliburTraceOperator TraceOperator
        {
            get { return m_TraceOperator; }
        }
        public Double ValleyRise
        {
            get { return m_ValleyRise; }
        }
        public Double ValleySN
        {
            get { return m_ValleySN; }
        }


        //this is used to create a new copy of the existing object
        //calls .NET Framework shallow MemberwiseClone method, 
        //then clones the contained events, filter and mass ranges
        public virtual Object Clone()
        {
            // MemberwiseClone first copies every field, references included; the four reference
            // fields are then replaced one by one below.
            XcaliburIdentification copiedIdentification = (XcaliburIdentification)MemberwiseClone();
            XcaliburRangeSelector range2, range1;
            ScanFilter filter;
            // Each reference is copied to a local and null-checked before its Clone is called; a
            // null field stays null in the copy.
            XcaliburAvalonEventCollection copiedAvalonEventsCollection = m_AvalonEvents;
            if ((copiedAvalonEventsCollection != null))
            {
                // The event collection's Clone builds a new list of cloned events, so the copy's
                // events are separate from these.
                copiedIdentification.m_AvalonEvents = ((XcaliburAvalonEventCollection)(copiedAvalonEventsCollection.Clone()));
            }

            filter = m_Filter;
            if ((filter != null))
            {
                // The copy holds whatever ScanFilter.Clone returns in place of the shared
                // reference.
                copiedIdentification.m_Filter = ((ScanFilter)(filter.Clone()));
            }
            range1 = m_MassRange1;
            if ((range1 != null))
            {
                // Each mass range is replaced by the result of its own Clone call, and a null
                // range is left as null.
                copiedIdentification.m_MassRange1 = ((XcaliburRangeSelector)(range1.Clone()));
            }

            range2 = m_MassRange2;
            if ((range2 != null))
            {
                copiedIdentification.m_MassRange2 = ((XcaliburRangeSelector)(range2.Clone()));
            }
            return copiedIdentification;
        }//end clone	

        /// <summary>
        /// Unlike the sibling settings classes, which take a CComponentIO pointer, this factory
        /// takes a CPeakDetection pointer.
        /// </summary>
        unsafe static internal XcaliburIdentification FromXcaliburQuanIdentification(CPeakDetection* peakDetection)
        {
            return new XcaliburIdentification(peakDetection);
        }
    }//XcaliburIdentification

}
