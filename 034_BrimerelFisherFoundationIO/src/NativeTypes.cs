// Range comes from BrimerelFisher.Foundation.Generic in every file, as ChromatogramSettings imports it.
global using BrimerelFisher.Foundation.Generic;
// The image's native functions are called by their bare names in some classes, as members of <Module>.
global using static Module1;

// The native types of the image that the managed classes point at: the maker's method, sequence,
// quan, result and calibration file classes and their parts. Their code is gone, so each is an empty struct.

public struct CBracket { }
public unsafe struct CCalibrationData
{
    public int getIonRatioCount() { fixed (CCalibrationData* p = &this) return Module1.CalibrationDataGetIonRatioCount(p); }
    public CIonRatioTable* getIonRatio(int index) { fixed (CCalibrationData* p = &this) return Module1.CalibrationDataGetIonRatio(p, index); }
}
public struct CCalibrationFile { }
public struct CComponentIO { }
public struct CConstraints { }
public struct CFalconEvent { }
public struct CFilter { }
public struct CFindCandidate { }
public struct CHeader { }
public struct CHitData { }
public unsafe struct CHitData__CHwHit { public int cABundle; public CHwSpectrum cSpectrum; }
public unsafe struct CHwSpectrum { public double** Intensity; public double** Mass; }
public unsafe struct CHitData__CHwHit_ { public int lSynonyms; public CHwSynonym** pSynonym; }
public struct CHwSynonym { public int switch_; }
public unsafe struct CHitData__CHwHit__ID__chwSynonym { public char* uName; }
public struct CIndividualConstraint { }
public struct CIonConstraint { }
public unsafe struct CIonRatioTable
{
    public double getAmount(int index) { fixed (CIonRatioTable* p = &this) return Module1.IonRatioTableGetAmount(p, index); }
}
public struct CIonRatioTest { }
public struct CLevel { }
public struct CLibrarySearchOptions { }
public struct CMassRange { }
public unsafe struct CPeak { public CPeakExt peakExt; public CHitData** pHitData; }
public struct CPeakExt { public int cHitData; }
public struct CPeakDetection { }
public struct CProcMethod { }
public struct CProgram { }
public struct CQualifierIon { }
public struct CQuanComponent { }
public struct CQuanFile { }
public struct CQuanResultsRow { }
public unsafe struct CRawfileInfo
{
    public int GetInstrumentTypeCount() { fixed (CRawfileInfo* p = &this) return Module1.RawfileInfoGetInstrumentTypeCount(p); }
}
public struct CReplicate { }
public struct CReplicateTable { }
public struct CReport { }
public struct CRsltFile { }
public struct CScanEvent { }
public struct CSeqRow { }
public struct CSpecEnhanceOptions { }
public struct CSummaryReport { }
public struct CXQNFile { }
public struct HINSTANCE__ { }
public struct _fi_scan_index { }
public struct _peak_info { }

// The native enums the managed classes translate from. Member names are known from their use; the
// values are not, so the members are numbered in the order the code first names them.
public enum BarcodeStatusType { }
public enum ChroTraceTypes { ctMasses, ctTIC, ctBasePeak, ctAnalog1, ctAnalog2, ctAnalog3, ctAnalog4, ctWavelength, ctAbsorbance, ctMaxPlot, ctChannelA, ctChannelB, ctChannelC, ctChannelD, ctChannel1, ctChannel2, ctChannel3, ctChannel4 }
public enum GenericDataTypes { NONE, CHAR, TRUEFALSE, YESNO, ONOFF, UCHAR, SHORT, USHORT, LONG, ULONG, FLOAT, DOUBLE, STRING, WSTRING }
public enum PeakMethod { XFit, XHighest, XNearest, XPurity, XGeneric, XReworked }
public enum PeakOptions { }
public enum SampleType { }
public enum ToleranceUnit { AMU, MMU, PPM }
public enum ion_constraint_types { normal, loss, rank, maxmass }
public enum spectrum_options { refine_only, combine_only, threshold_only }
public enum subtract_method { noise_at_peak, noise_away_from_peak }
public enum ion_ratio_method { IRT_WgtMethod, IRT_NormMethod, IRT_StdRatio, IRT_CustomRatio }
public enum ion_ratio_window { QJT_None, QJT_Absolute }
public enum VirtualDeviceType
{
    KVirtualDeviceUnknown = -1, NoDevice = KVirtualDeviceUnknown, KVirtualDeviceMS = 0, Ms = KVirtualDeviceMS, KVirtualDeviceMSAnalog = 1, MsAnalog = KVirtualDeviceMSAnalog,
    KVirtualDeviceAnalog = 2, Analog = KVirtualDeviceAnalog, KVirtualDevicePDA = 3, Pda = KVirtualDevicePDA, KVirtualDeviceUV = 4, Uv = KVirtualDeviceUV, Status = 5, End = 6
}
public enum cal_standards { external }
public enum chromatography_type { chroma_method_type_LC }
public enum eGenericDataTypes { gdtvt_None, gdtvt_Char, gdtvt_TrueFalse, gdtvt_YesNo, gdtvt_OnOff, gdtvt_UChar, gdtvt_Short, gdtvt_UShort, gdtvt_Long, gdtvt_ULong, gdtvt_Float, gdtvt_Double, gdtvt_String, gdtvt_WString }
public enum ePeakDirection { ePositive, eNegative }

namespace BrimerelFisher.Foundation.IO
{
    // The managed enums of the library's surface, with the members the code names, in that order.
    public enum XcaliburActionType { }
    public enum XcaliburAvalonEventKind { XInitialEvent, XTimedEvent }
    public enum XcaliburAvalonEventOpcode { XTimedStartThreshold, XTimedEndThreshold, XTimedAreaThreshold, XTimedPPThreshold, XTimedNegativePeaks, XTimedBunchFactor, XTimedTension, XTimedTangentSkim, XTimedShouldersOn, XTimedShouldersOff, XTimedForceClusterOn, XTimedForceClusterOff, XDisableClusterOn, XDisableClusterOff, XInitialStartThreshold, XInitialEndThreshold, XInitialAreaThreshold, XInitialPPThreshold, XInitialNegativePeaks, XInitialBunchFactor, XInitialTension }
    public enum XcaliburBarcodeStatus { XBarcodeNoRead, XBarcodeRead, XBarcodeUnreadable, XBarcodeError }
    public enum XcaliburBracketType { }
    public enum XcaliburCalibrationBy { XInternal, XExternal }
    public enum XcaliburChromatographyBy { Xgc, Xlc }
    public enum XcaliburComponentType { }
    public enum XcaliburCondition { }
    public enum XcaliburConstraintType { XRelative, XAbsolute }
    public enum XcaliburCurveType { }
    public enum XcaliburDetectionMethod { }
    public enum XcaliburDetectorType { XNoDevice, XmsDevice, XmsAnalogDevice, XAnalogDevice, XpdaDevice, XuvDevice, XStatusDevice, XEndDevice }
    public enum XcaliburElementType { }
    public enum XcaliburEnhancementType { XRefine, XCombine, XThreshold }
    public enum XcaliburIcisNoiseType { }
    public enum XcaliburIdentityType { }
    public enum XcaliburIntegrationType { }
    public enum XcaliburLimitPeakTopType { }
    public enum XcaliburMethodType { XWeightedAverage, XNormalAverage, XUseStandard, XManual }
    public enum XcaliburOriginType { }
    public enum XcaliburPeakDetectionAlgorithm { }
    public enum XcaliburPeakDetectionMethod { XFit, XHighest, XNearest, XPurity, XGeneric, XReworked }
    public enum XcaliburPeakDirection { XPositivePeak, XNegativePeak }
    public enum XcaliburRangeType { Low, High }
    public enum XcaliburRegionType { XAwayFromPeak, XAtPeak }
    public enum XcaliburReportSaveAsType { }
    public enum XcaliburResponseType { }
    public enum XcaliburSIScanData { }
    public enum XcaliburSampleType { XSampleUnknown, XSampleBlank, XSampleQC, XSampleStdClear, XSampleStdUpdate, XSampleStdBracket, XSampleStdBracketStart, XSampleStdBracketEnd, XSampleProgram, XSampleNumbersOfDifferentTypes }
    public enum XcaliburSearchType { }
    public enum XcaliburSimilarityType { }
    public enum XcaliburSpecPeakType { XConstNormal, XConstLoss, XConstRank, XConstMaxmass }
    public enum XcaliburSpectrumPacketType { XProfSpType, XLrSpType, XHRSpType, XProfIndexType, XCompAccSpType, XStdAccSpType, XStdUncalSpType, XAccMassProfSpType, XDgXAqrType, XDgXAqrIndexType, XDgXAsrType, XDgXAsrIndexType, XChannelUVType, XMsAnalogType, XProfSpType2, XLrSpType2, XProfSpType3, XLrSpType3, XLtCentType, XLtProfType, XFtCentType, XFtProfType, XHrCompProf, XLrCompProf, XLrSpType4, XInvalidSpectrumType }
    public enum XcaliburToleranceUnit { XUnitsAmu, XUnitsMmu, XUnitsPpm }
    public enum XcaliburTraceOperator { }
    public enum XcaliburTraceType { XMassRange, Xtic, XBasePeak, XAnalog1, XAnalog2, XAnalog3, XAnalog4, XWavelengthRange, XTotalScan, XSpectrumMaxim, XChannelA, XChannelB, XChannelC, XChannelD, XadCardCh1, XadCardCh2, XadCardCh3, XadCardCh4 }
    public enum XcaliburVoidTimeType { }
    public enum XcaliburWeightingType { }
}
// ScanEventBase imports this namespace; nothing in it is used.
namespace BrimerelFisher.Foundation.IO.Utilities
{
}
