using System;
using System.Runtime.InteropServices;

/// <summary>
/// The image's own native functions that the managed classes call: the accessors of the maker's
/// method, sequence, quan, result and calibration file classes, the file readers themselves, and the
/// C runtime. Only the C runtime is there (stubs/NativeRuntime); the maker's code is gone, so a call
/// into it ends in EntryPointNotFoundException. Native objects are passed as untyped pointers.
/// </summary>
internal static unsafe class Module1
{
    private const string Native = "NativeRuntime";

    internal static Exception NativeObjectUnreadable(string type)
    {
        return new NotSupportedException("A native " + type + " can only be read by the maker's native file library, which is not available.");
    }

    [DllImport(Native)] internal static extern void delete(void* p);
    [DllImport(Native)] internal static extern int AfxFreeLibrary(HINSTANCE__* module);

    // The file readers: open a file into its native object, null when it cannot be read.
    [DllImport(Native, CharSet = CharSet.Unicode)] internal static extern CXQNFile* OpenQuanSequenceFile(string fileName, [MarshalAs(UnmanagedType.U1)] bool readOnly);
    [DllImport(Native, CharSet = CharSet.Unicode)] internal static extern CProcMethod* OpenProcessingMethod(string fileName, [MarshalAs(UnmanagedType.U1)] bool readOnly);
    [DllImport(Native, CharSet = CharSet.Unicode)] internal static extern CRsltFile* OpenResultFile(string fileName, [MarshalAs(UnmanagedType.U1)] bool readOnly);
    [DllImport(Native, CharSet = CharSet.Unicode)] internal static extern CCalibrationFile* OpenCalibrationFile(string fileName, [MarshalAs(UnmanagedType.U1)] bool readOnly);
    [DllImport(Native)] internal static extern void DestroyQuanSequenceFile(CXQNFile* file);
    [DllImport(Native)] internal static extern void CCalibrationFile_CloseCalibration(void* file);
    [DllImport(Native)] internal static extern void XcaliburCalibrationCollection_delete(IntPtr file);

    // Accessors of the native objects.
    [DllImport(Native)] internal static extern int CalibrationDataGetIonRatioCount(CCalibrationData* data);
    [DllImport(Native)] internal static extern CIonRatioTable* CalibrationDataGetIonRatio(CCalibrationData* data, int index);
    [DllImport(Native)] internal static extern double IonRatioTableGetAmount(CIonRatioTable* table, int index);
    [DllImport(Native)] internal static extern int RawfileInfoGetInstrumentTypeCount(CRawfileInfo* info);
    [DllImport(Native)] internal static extern void InitializeRawInfo(void* info);
    [DllImport(Native)] internal static extern int XcaliburReplicateCollection_get_Count(void* data);
    [DllImport(Native)] internal static extern CReplicateTable* XcaliburReplicateCollection_get_Item(void* data, int index);
    [DllImport(Native)] internal static extern int GetNumberQuanComponents(void* quanFile, int seqRow);
    [DllImport(Native)] internal static extern int GetNumberQuanComponentsForPeakType(void* quanFile, int peakType, int seqRow);
    [DllImport(Native)] internal static extern double MassRangeGetLow(void* range);
    [DllImport(Native)] internal static extern double MassRangeGetHigh(void* range);
    [DllImport(Native)] internal static extern void CopyNativeHandle(void* destination, void* source);
    [DllImport(Native)] internal static extern void DestroyNativeHandle(void* handle);
    [DllImport(Native)] internal static extern void DestroyFilter(void* filter);
    [DllImport(Native)] internal static extern int ComponentGetManualRegionDetection(void* component);
    [DllImport(Native)] internal static extern double ComponentGetNoiseLowRange(void* component);
    [DllImport(Native)] internal static extern double ComponentGetNoiseHighRange(void* component);
    [DllImport(Native)] internal static extern int ComponentGetRmsDetection(void* component);
    [DllImport(Native)] internal static extern ion_constraint_types IonConstraintGetType(void* constraint);
    [DllImport(Native)] internal static extern int IonConstraintGetMassRange(void* constraint);
    [DllImport(Native)] internal static extern int IonConstraintGetFrom(void* constraint);
    [DllImport(Native)] internal static extern int IonConstraintGetTo(void* constraint);
    [DllImport(Native)] [return: MarshalAs(UnmanagedType.U1)] internal static extern bool QualifierIonGetPeakFound(void* ion);
    [DllImport(Native)] [return: MarshalAs(UnmanagedType.U1)] internal static extern bool QualifierIonGetPassedIonRatioTest(void* ion);
    [DllImport(Native)] [return: MarshalAs(UnmanagedType.U1)] internal static extern bool QualifierIonGetPassedIonCoelutionTest(void* ion);
    [DllImport(Native)] internal static extern double QualifierIonGetTargetRatioPercent(void* ion);
    [DllImport(Native)] internal static extern double QualifierIonGetAbsoluteWindow(void* ion);
    [DllImport(Native)] internal static extern double FindCandidateGetForwardFit(void* candidate);
    [DllImport(Native)] internal static extern double FindCandidateGetReverseFit(void* candidate);
    [DllImport(Native)] internal static extern double FindCandidateGetMatch(void* candidate);
    [DllImport(Native)] internal static extern double FindCandidateGetFoundRT(void* candidate);
    [DllImport(Native)] internal static extern double FindCandidateGetStartRT(void* candidate);
    [DllImport(Native)] internal static extern double FindCandidateGetEndRT(void* candidate);
    [DllImport(Native)] internal static extern double FindCandidateGetArea(void* candidate);
    [DllImport(Native)] internal static extern double FindCandidateGetHeight(void* candidate);
    [DllImport(Native)] internal static extern int SpecEnhanceOptionsGetEnabled(void* options);
    [DllImport(Native)] internal static extern spectrum_options SpecEnhanceOptionsGetEnhancementType(void* options);
    [DllImport(Native)] internal static extern double SpecEnhanceOptionsGetWindowSize(void* options);
    [DllImport(Native)] internal static extern int SpecEnhanceOptionsGetNoiseThreshold(void* options);
    [DllImport(Native)] internal static extern int SpecEnhanceOptionsGetTopRegionWidth(void* options);
    [DllImport(Native)] internal static extern subtract_method SpecEnhanceOptionsGetLeftRegionType(void* options);
    [DllImport(Native)] internal static extern int SpecEnhanceOptionsGetBeforePeakTop(void* options);
    [DllImport(Native)] internal static extern int SpecEnhanceOptionsGetLeftRegionWidth(void* options);
    [DllImport(Native)] internal static extern subtract_method SpecEnhanceOptionsGetRightRegionType(void* options);
    [DllImport(Native)] internal static extern int SpecEnhanceOptionsGetAfterPeakTop(void* options);
    [DllImport(Native)] internal static extern int SpecEnhanceOptionsGetRightRegionWidth(void* options);
    [DllImport(Native)] internal static extern double SpecEnhanceOptionsGetCutoffThreshold(void* options);
    [DllImport(Native)] internal static extern void DestroyProcessingMethod(void* method);
}

/// <summary>
/// The native component accessors (DLLIO) that the managed classes read a component through.
/// </summary>
internal static unsafe class DLLIOComponent
{
    private const string Native = "NativeRuntime";

    [DllImport(Native)] internal static extern int AvalonEventOpcode(void* e);
    [DllImport(Native)] internal static extern double AvalonEventTime(void* e);
    [DllImport(Native)] internal static extern int AvalonEventType(void* e);
    [DllImport(Native)] internal static extern double AvalonEventValue(void* e);
    [DllImport(Native)] internal static extern void* FindParamMatchedInstanterFilteredMasses(void* c, int index);
    [DllImport(Native)] internal static extern int FindParamNumInstanterFilteredMasses(void* c);
    [DllImport(Native)] internal static extern int FindParamforwardThreshold(void* c);
    [DllImport(Native)] internal static extern int FindParammatchThreshold(void* c);
    [DllImport(Native)] internal static extern int FindParamreverseThreshold(void* c);
    [DllImport(Native)] internal static extern double MatchedInstanterFilteredMassesIntensity(void* pair);
    [DllImport(Native)] internal static extern double MatchedInstanterFilteredMassesMass(void* pair);
    [DllImport(Native)] internal static extern double SystemSuitabilityBaselineClipping(void* c);
    [DllImport(Native)] internal static extern double SystemSuitabilityColumnFailureThreshold(void* c);
    [DllImport(Native)] internal static extern int SystemSuitabilityColumnPeakHeight(void* c);
    [DllImport(Native)] internal static extern double SystemSuitabilityDetectMaxPeakWidth(void* c);
    [DllImport(Native)] internal static extern double SystemSuitabilityDetectMinPeakWidth(void* c);
    [DllImport(Native)] internal static extern int SystemSuitabilityDetectpPeakHeight(void* c);
    [DllImport(Native)] internal static extern int SystemSuitabilityEnablePeakClassification(void* c);
    [DllImport(Native)] internal static extern int SystemSuitabilityEnableResolution(void* c);
    [DllImport(Native)] internal static extern int SystemSuitabilityEnableSymmetry(void* c);
    [DllImport(Native)] internal static extern int SystemSuitabilityResolutionThreshold(void* c);
    [DllImport(Native)] internal static extern int SystemSuitabilitySignalToNoiseThreshold(void* c);
    [DllImport(Native)] internal static extern int SystemSuitabilitySymmetryPeakHeight(void* c);
    [DllImport(Native)] internal static extern int SystemSuitabilitySymmetryThreshold(void* c);
    [DllImport(Native)] internal static extern double SystemSuitabilityTailingFailureThreshold(void* c);
    [DllImport(Native)] internal static extern int SystemSuitabilityTailingPeakHeight(void* c);
    [DllImport(Native)] internal static extern int ircParamsIRC(void* c);
    [DllImport(Native)] internal static extern ion_ratio_method ircParamsMethodType(void* c);
    [DllImport(Native)] internal static extern int ircParamsNumQualifierIons(void* c);
    [DllImport(Native)] internal static extern double ircParamsQualIonCoelution(void* c);
    [DllImport(Native)] internal static extern int ircParamsStandard(void* c);
    [DllImport(Native)] internal static extern ion_ratio_window ircParamsWindowType(void* c);
    [DllImport(Native)] internal static extern double qualifierMass(void* test);
    [DllImport(Native)] internal static extern double qualifierTargetRatio(void* test);
    [DllImport(Native)] internal static extern double qualifierWindow(void* test);
}

/// <summary>
/// The native sequence-row accessors; text comes back as a native string that ToChars opens.
/// </summary>
internal static unsafe class Functions
{
    private const string Native = "NativeRuntime";

    [DllImport(Native)] internal static extern char* ToChars(void* text);
    [DllImport(Native)] internal static extern void* GetBarcode(void* row);
    [DllImport(Native)] internal static extern int GetBarcodeStatus(void* row);
    [DllImport(Native)] internal static extern void* GetCalibrationFile(void* row);
    [DllImport(Native)] internal static extern void* GetCalibrationLevel(void* row);
    [DllImport(Native)] internal static extern void* GetComment(void* row);
    [DllImport(Native)] internal static extern double GetDilutionFactor(void* row);
    [DllImport(Native)] internal static extern void* GetExtendedUserTextLine(void* row, int line);
    [DllImport(Native)] internal static extern double GetInjectionVolume(void* row);
    [DllImport(Native)] internal static extern void* GetInstrumentMethod(void* row);
    [DllImport(Native)] internal static extern double GetIstdAmount(void* row);
    [DllImport(Native)] internal static extern void* GetPath(void* row);
    [DllImport(Native)] internal static extern void* GetProcessingMethod(void* row);
    [DllImport(Native)] internal static extern void* GetRawFile(void* row);
    [DllImport(Native)] internal static extern int GetRevision(void* row);
    [DllImport(Native)] internal static extern int GetRowNumber(void* row);
    [DllImport(Native)] internal static extern void* GetSampleId(void* row);
    [DllImport(Native)] internal static extern void* GetSampleName(void* row);
    [DllImport(Native)] internal static extern int GetSampleType(void* row);
    [DllImport(Native)] internal static extern double GetSampleVolume(void* row);
    [DllImport(Native)] internal static extern double GetSampleWeight(void* row);
    [DllImport(Native)] internal static extern void* GetUserTextLine(void* row, int line);
    [DllImport(Native)] internal static extern void* GetVial(void* row);
    [DllImport(Native)] internal static extern int IsCentroidScan(int packetType);
}

/// <summary>
/// The native sequence-file helpers.
/// </summary>
internal static unsafe class HelpTitanRunTimeMethods
{
    [DllImport("NativeRuntime")] internal static extern CBracket* getBracket(void* quanFile, int index);
    [DllImport("NativeRuntime")] internal static extern int getNumberOfBrackets(void* quanFile);
    [DllImport("NativeRuntime")] internal static extern CSeqRow* getSample(void* quanFile, int seqRow);
}

namespace BrimerelFisher.Foundation.IO
{
    internal static unsafe class NativeMethods
    {
        internal static void Delete(void* p) => Module1.delete(p);

        [DllImport("NativeRuntime")]
        internal static extern void DestroyResultFile(CRsltFile* file);
    }
}
