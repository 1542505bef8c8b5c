/*
 * Holds the values of one detected quantitation peak in fields copied out of native result
 * structures, along with nested lists of sub-peaks, find candidates and ion-ratio qualifier ions.
 * Three internal factory methods each forward to a constructor that takes a different native
 * source: a result file plus a peak, a results row plus a peak and a peak type, or a peak info
 * structure. The public properties only read the stored fields. The list getters and the PeakFound
 * indexer take one-based indexes and subtract one before reading. Two private helpers translate
 * native peak method and direction values into the public enums, falling back to XFit and to a
 * positive peak. Clone returns a copy whose three lists are rebuilt element by element.
 */
namespace BrimerelFisher.Foundation.IO
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    public partial class XcaliburDetectedQuanPeak : ICloneable
    {
        /// <summary>
        /// Every field is internal, so code in this assembly can fill it. Apart from Clone
        /// replacing the three lists, no member shown here assigns any field, which makes instances
        /// effectively read-only to outside callers.
        /// </summary>
        internal double m_AmountHigh;
        internal double m_AmountLow;
        internal double m_ApexBase;
        internal double m_ApexHeight;
        internal double m_ApexRT;
        internal double m_Area;
        internal double m_BasePeak;
        internal double m_CalcAmount;
        /// <summary>
        /// The whole calibration flag word. The five bool fields after it hold individual flags as
        /// separate values, and nothing here keeps them in step with this integer.
        /// </summary>
        internal int m_CalibrationFlags;
        internal bool m_CalibrationFlagsCarryOverLimitSet;
        internal bool m_CalibrationFlagsDetectionLimitSet;
        internal bool m_CalibrationFlagsLinearityLimitSet;
        internal bool m_CalibrationFlagsQuantitationLimitSet;
        internal bool m_CalibrationFlagsRSquaredSet;
        internal int m_ChargeState;
        internal string m_ComponentName;
        internal double m_ConfidenceLevel;
        /// <summary>
        /// The same pattern applies here: an integer flag word followed by two bools that are
        /// stored independently of it.
        /// </summary>
        internal int m_DataFlags;
        internal bool m_DataFlagsAreaThresholdSet;
        internal bool m_DataFlagsHeightThresholdSet;
        internal double m_ExpectedRT;
        internal double m_Fit;
        internal double m_ForwardFit;
        internal double m_GenericRT;
        internal bool m_IsAcceptanceOk;
        internal bool m_IsCalcAmount;
        internal bool m_IsPeakValid;
        internal bool m_IsQCFailed;
        internal bool m_IsResponseHigh;
        internal bool m_IsResponseLow;
        internal bool m_IsResponseOK;
        internal bool m_IsRTRefOk;
        internal bool m_IsSaturated;
        internal bool m_IsSurrogateRecovery;
        internal double m_ISTDArea;
        internal double m_ISTDHeight;
        internal double m_ISTDResponse;
        internal bool m_ISTDValid;
        internal bool m_IsValleyDetected;
        internal double m_LeftBase;
        internal int m_LeftEdge;
        internal double m_LeftHeight;
        internal double m_LeftRT;
        internal double m_Match;
        internal double m_Noise;
        /// <summary>
        /// These stored counts are what NumberFindCandidates and NumberIonRatioQualifierIons
        /// return. They are kept apart from the list lengths and are never recomputed from them.
        /// </summary>
        internal int m_NumFindCandidates;
        internal int m_NumIonRatioQualifierIons;
        internal XcaliburPeakDetectionMethod m_PeakDetectionMethod;
        internal XcaliburPeakDirection m_PeakDirection;
        internal double m_Purity;
        internal double m_Response;
        internal double m_ReverseFit;
        internal double m_RightBase;
        internal int m_RightEdge;
        internal double m_RightHeight;
        internal double m_RightRT;
        internal int m_Scans;
        internal double m_SignalToNoise;
        internal bool m_SurrogateRecovery;
        internal int m_SystemSuitabilityFlags;
        internal double m_UV_RT;
        internal int m_nPeakType;
        /// <summary>
        /// Read through the one-based PeakFound indexer, so array slot 0 answers index 1.
        /// </summary>
        internal bool[] m_PeakFound;
        /// <summary>
        /// Nested lists read through one-based getters and rebuilt by Clone. Any of them may be
        /// null, in which case its getter throws NullReferenceException instead of a range error.
        /// </summary>
        internal List<XcaliburDetectedQuanPeak> m_DetectedPeaks;
        internal List<XcaliburFindCandidate> m_FindCandidates;
        internal List<XcaliburIonRatioQualifierIon> m_IonRatioQualifierIons;

        /// <summary>
        /// Protected and empty, so outside code cannot create a blank peak. Instances come from the
        /// factory methods, from Clone, or from a subclass.
        /// </summary>
        protected XcaliburDetectedQuanPeak()
        {
        }

        /// <summary>
        /// Maps each native method to the public value with the same suffix. Any value outside the
        /// six listed cases keeps the XFit initial value, so an unrecognised enum number comes back
        /// as XFit rather than throwing.
        /// </summary>
        private XcaliburPeakDetectionMethod getPeakDetectionMethod(PeakMethod method)
        {
            XcaliburPeakDetectionMethod xFit = XcaliburPeakDetectionMethod.XFit;
            switch (method)
            {
                case PeakMethod.XFit:
                {
                    xFit = XcaliburPeakDetectionMethod.XFit;
                    break;
                }
                case PeakMethod.XHighest:
                {
                    xFit = XcaliburPeakDetectionMethod.XHighest;
                    break;
                }
                case PeakMethod.XNearest:
                {
                    xFit = XcaliburPeakDetectionMethod.XNearest;
                    break;
                }
                case PeakMethod.XPurity:
                {
                    xFit = XcaliburPeakDetectionMethod.XPurity;
                    break;
                }
                case PeakMethod.XGeneric:
                {
                    xFit = XcaliburPeakDetectionMethod.XGeneric;
                    break;
                }
                case PeakMethod.XReworked:
                {
                    xFit = XcaliburPeakDetectionMethod.XReworked;
                    break;
                }
            }
            return xFit;
        }

        /// <summary>
        /// Both ePositive and any unlisted value give XPositivePeak; only eNegative yields
        /// XNegativePeak. The default branch ensures the variable is assigned on every path.
        /// </summary>
        private XcaliburPeakDirection getPeakDirection(ePeakDirection direction)
        {
            XcaliburPeakDirection xPositivePeak;
            switch (direction)
            {
                case ePeakDirection.ePositive:
                {
                    xPositivePeak = XcaliburPeakDirection.XPositivePeak;
                    break;
                }
                case ePeakDirection.eNegative:
                {
                    xPositivePeak = XcaliburPeakDirection.XNegativePeak;
                    break;
                }
                default:
                {
                    xPositivePeak = XcaliburPeakDirection.XPositivePeak;
                    break;
                }
            }
            return xPositivePeak;
        }

        public double AmountHigh
        {
            get
            {
                return this.m_AmountHigh;
            }
        }

        public double AmountLow
        {
            get
            {
                return this.m_AmountLow;
            }
        }

        public double ApexBase
        {
            get
            {
                return this.m_ApexBase;
            }
        }

        public double ApexHeight
        {
            get
            {
                return this.m_ApexHeight;
            }
        }

        public double ApexRT
        {
            get
            {
                return this.m_ApexRT;
            }
        }

        public double Area
        {
            get
            {
                return this.m_Area;
            }
        }

        public double BasePeak
        {
            get
            {
                return this.m_BasePeak;
            }
        }

        public double CalcAmount
        {
            get
            {
                return this.m_CalcAmount;
            }
        }

        public int CalibrationFlags
        {
            get
            {
                return this.m_CalibrationFlags;
            }
        }

        /// <summary>
        /// MarshalAs U1 on a bool return makes interop marshal the value as a single byte instead
        /// of the four-byte default. Every bool getter in this class carries the same attribute.
        /// </summary>
        public bool CalibrationFlagsCarryoverLimitSet
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.m_CalibrationFlagsCarryOverLimitSet;
            }
        }

        public bool CalibrationFlagsDetectionLimitSet
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.m_CalibrationFlagsDetectionLimitSet;
            }
        }

        public bool CalibrationFlagsLinearityLimitSet
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.m_CalibrationFlagsLinearityLimitSet;
            }
        }

        public bool CalibrationFlagsQuantitationLimitSet
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.m_CalibrationFlagsQuantitationLimitSet;
            }
        }

        public bool CalibrationFlagsRSquaredSet
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.m_CalibrationFlagsRSquaredSet;
            }
        }

        public int ChargeState
        {
            get
            {
                return this.m_ChargeState;
            }
        }

        public string ComponentName
        {
            get
            {
                return this.m_ComponentName;
            }
        }

        public double ConfidenceLevel
        {
            get
            {
                return this.m_ConfidenceLevel;
            }
        }

        public int DataFlags
        {
            get
            {
                return this.m_DataFlags;
            }
        }

        public bool DataFlagsAreaThresholdSet
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.m_DataFlagsAreaThresholdSet;
            }
        }

        public bool DataFlagsHeightThresholdSet
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.m_DataFlagsHeightThresholdSet;
            }
        }

        public double ExpectedRT
        {
            get
            {
                return this.m_ExpectedRT;
            }
        }

        /// <summary>
        /// Uses a one-based index: get_FindCandidate(1) reads list element 0, and an index of 0
        /// becomes -1, so List throws ArgumentOutOfRangeException.
        /// </summary>
        [SpecialName]
        public XcaliburFindCandidate get_FindCandidate(int index)
        {
            return this.m_FindCandidates[index - 1];
        }

        public double Fit
        {
            get
            {
                return this.m_Fit;
            }
        }

        public double ForwardFit
        {
            get
            {
                return this.m_ForwardFit;
            }
        }

        public double GenericRT
        {
            get
            {
                return this.m_GenericRT;
            }
        }

        /// <summary>
        /// Also one-based, so index 3 returns the third qualifier ion, stored at list position 2.
        /// </summary>
        [SpecialName]
        public XcaliburIonRatioQualifierIon get_IonRatioQualifierIon(int index)
        {
            return this.m_IonRatioQualifierIons[index - 1];
        }

        /// <summary>
        /// Returns a nested detected peak from m_DetectedPeaks, one-based like the other getters.
        /// An index above the list length throws ArgumentOutOfRangeException.
        /// </summary>
        [SpecialName]
        public XcaliburDetectedQuanPeak get_Peak(int index)
        {
            return this.m_DetectedPeaks[index - 1];
        }

        /// <summary>
        /// Exposed under the name PeakFound to languages that see indexer names. Index 1 reads
        /// m_PeakFound[0]. Index 0 throws IndexOutOfRangeException rather than
        /// ArgumentOutOfRangeException, because the backing store is an array and not a List.
        /// </summary>
        [IndexerName("PeakFound")]
        public bool this[int index]
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.m_PeakFound[index - 1];
            }
        }

        public bool IsAcceptanceOk
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.m_IsAcceptanceOk;
            }
        }

        public bool IsCalcAmount
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.m_IsCalcAmount;
            }
        }

        public bool IsPeakValid
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.m_IsPeakValid;
            }
        }

        public bool IsQCFailed
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.m_IsQCFailed;
            }
        }

        public bool IsResponseHigh
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.m_IsResponseHigh;
            }
        }

        public bool IsResponseLow
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.m_IsResponseLow;
            }
        }

        public bool IsResponseOk
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.m_IsResponseOK;
            }
        }

        public bool IsRTRefOk
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.m_IsRTRefOk;
            }
        }

        public bool IsSaturated
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.m_IsSaturated;
            }
        }

        public bool IsSurrogateRecovery
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.m_IsSurrogateRecovery;
            }
        }

        public double ISTDArea
        {
            get
            {
                return this.m_ISTDArea;
            }
        }

        public double ISTDHeight
        {
            get
            {
                return this.m_ISTDHeight;
            }
        }

        public double ISTDResponse
        {
            get
            {
                return this.m_ISTDResponse;
            }
        }

        public bool ISTDValid
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.m_ISTDValid;
            }
        }

        public bool IsValleyDetected
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.m_IsValleyDetected;
            }
        }

        public double LeftBase
        {
            get
            {
                return this.m_LeftBase;
            }
        }

        public int LeftEdge
        {
            get
            {
                return this.m_LeftEdge;
            }
        }

        public double LeftHeight
        {
            get
            {
                return this.m_LeftHeight;
            }
        }

        public double LeftRT
        {
            get
            {
                return this.m_LeftRT;
            }
        }

        public double Match
        {
            get
            {
                return this.m_Match;
            }
        }

        public double Noise
        {
            get
            {
                return this.m_Noise;
            }
        }

        /// <summary>
        /// Returns the stored count, not m_FindCandidates.Count, so a valid upper bound for
        /// get_FindCandidate relies on the two having been set to match.
        /// </summary>
        public int NumberFindCandidates
        {
            get
            {
                return this.m_NumFindCandidates;
            }
        }

        /// <summary>
        /// Likewise returns the stored field rather than the length of m_IonRatioQualifierIons.
        /// </summary>
        public int NumberIonRatioQualifierIons
        {
            get
            {
                return this.m_NumIonRatioQualifierIons;
            }
        }

        public XcaliburPeakDetectionMethod PeakDetectionMethod
        {
            get
            {
                return this.m_PeakDetectionMethod;
            }
        }

        public XcaliburPeakDirection PeakDirection
        {
            get
            {
                return this.m_PeakDirection;
            }
        }

        public double Purity
        {
            get
            {
                return this.m_Purity;
            }
        }

        public double Response
        {
            get
            {
                return this.m_Response;
            }
        }

        public double ReverseFit
        {
            get
            {
                return this.m_ReverseFit;
            }
        }

        public double RightBase
        {
            get
            {
                return this.m_RightBase;
            }
        }

        public int RightEdge
        {
            get
            {
                return this.m_RightEdge;
            }
        }

        public double RightHeight
        {
            get
            {
                return this.m_RightHeight;
            }
        }

        public double RightRT
        {
            get
            {
                return this.m_RightRT;
            }
        }

        public int Scans
        {
            get
            {
                return this.m_Scans;
            }
        }

        public double SignalToNoise
        {
            get
            {
                return this.m_SignalToNoise;
            }
        }

        /// <summary>
        /// Reads m_SurrogateRecovery, a separate field from the m_IsSurrogateRecovery value behind
        /// IsSurrogateRecovery. The two can differ.
        /// </summary>
        public bool SurrogateRecovery
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.m_SurrogateRecovery;
            }
        }

        public int SystemSuitabilityFlags
        {
            get
            {
                return this.m_SystemSuitabilityFlags;
            }
        }

        public double UVRT
        {
            get
            {
                return this.m_UV_RT;
            }
        }

        /// <summary>
        /// Internal entry point that takes raw native pointers and forwards them unchanged to the
        /// matching constructor. The numeric suffixes on the sibling factories tell apart methods
        /// that would otherwise share a name.
        /// </summary>
        internal static unsafe XcaliburDetectedQuanPeak FromXcaliburDetectedQuanPeak(CRsltFile* pResults, CPeak* pPeak)
        {
            return new XcaliburDetectedQuanPeak(pResults, pPeak);
        }

        /// <summary>
        /// The only factory that passes a peak type along with the peak.
        /// </summary>
        internal static unsafe XcaliburDetectedQuanPeak FromXcaliburDetectedQuanPeak1(CQuanResultsRow* pQuanResultsRow, CPeak* pPeak, int nPeakType)
        {
            return new XcaliburDetectedQuanPeak(pQuanResultsRow, pPeak, nPeakType);
        }

        internal static unsafe XcaliburDetectedQuanPeak FromXcaliburDetectedQuanPeak2(_peak_info* pPeakInfo)
        {
            return new XcaliburDetectedQuanPeak(pPeakInfo);
        }

        /// <summary>
        /// MemberwiseClone copies every scalar, enum and string field. The three lists are then
        /// replaced with new lists holding cloned elements. m_PeakFound is not rebuilt, so the
        /// original and the copy refer to the same array.
        /// </summary>
        public virtual object Clone()
        {
            XcaliburDetectedQuanPeak peak2 = (XcaliburDetectedQuanPeak) base.MemberwiseClone();
            if (this.m_DetectedPeaks != null)
            {
                peak2.m_DetectedPeaks = new List<XcaliburDetectedQuanPeak>();
                foreach (XcaliburDetectedQuanPeak peak3 in this.m_DetectedPeaks)
                {
                    // Cloning recurses, since each nested peak clones its own lists in turn. For
                    // example, a peak with two sub-peaks that each hold one find candidate
                    // produces three new peak objects and two new candidates.
                    peak2.m_DetectedPeaks.Add((XcaliburDetectedQuanPeak)peak3.Clone());
                }
            }
            if (this.m_FindCandidates != null)
            {
                peak2.m_FindCandidates = new List<XcaliburFindCandidate>();
                foreach (XcaliburFindCandidate candidate2 in this.m_FindCandidates)
                {
                    peak2.m_FindCandidates.Add((XcaliburFindCandidate)candidate2.Clone());
                }
            }
            if (this.m_IonRatioQualifierIons != null)
            {
                peak2.m_IonRatioQualifierIons = new List<XcaliburIonRatioQualifierIon>();
                foreach (XcaliburIonRatioQualifierIon ion2 in this.m_IonRatioQualifierIons)
                {
                    peak2.m_IonRatioQualifierIons.Add((XcaliburIonRatioQualifierIon)ion2.Clone());
                }
            }
            return peak2;
        }
    }
}
