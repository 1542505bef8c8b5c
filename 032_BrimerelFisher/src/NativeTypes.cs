// The native types of the image, which the managed code only points at or passes on: the
// converters' raw-file, ANDI/netCDF and MassLab classes, MFC/ATL, the C++ library and Win32. Their
// code is gone, so each is an empty struct.
global using SFPolarityType = SFPolarity;

/// <summary>
/// The scan-event settings of the raw-file library. Where 034's ScanEventBase names the same
/// setting, the values follow it; the values of the others are not known and are only distinct.
/// </summary>
internal enum SFScanData { Centroid = 0, Profile = 1, SFCSD_ProfileData = Profile }
internal enum SFPolarity { Negative = 0, Positive = 1, SFCPT_Positive = Positive }
internal enum SFScanType { Full = 0, Zoom = 1, SIM = 2, SRM = 3, CRM = 4, SFCST_MSChrom = 8 }
internal enum SFMSOrder { NeutralGain = -3, NeutralLoss = -2, Parent = -1, SFCMO_MS2 = 2, SFCMO_PDA = 11, SFCMO_UVPDA = 12, SFCMO_NotValid = 13 }
internal enum SFIonizationMode
{
    ElectronImpact = 0, SFCIM_EI = ElectronImpact, SFCIM_CI = 1, FastAtomBombardment = 2, SFCIM_FAB = FastAtomBombardment,
    Electrospray = 3, SFCIM_ESI = Electrospray, AtmosphericPressureChemicalIonization = 4, SFCIM_APCI = AtmosphericPressureChemicalIonization,
    SFCIM_NSI = 5, Thermospray = 6, SFCIM_TSP = Thermospray, FieldDesorption = 7, SFCIM_FD = FieldDesorption, Any = 10
}
internal enum SFSourceCID { On = 0, Off = 1 }
internal enum SFTurboScan { On = 0, Off = 1 }
internal enum DependentScanFlag { Off = 0, On = 1 }
internal enum SFSourceCIDType { }
internal enum SFCorona { }
internal enum SFDetector { }
internal enum VirtualDeviceType { }

internal struct _Container_base0 { }
internal struct _Container_base12 { }
internal struct _Exception_ptr { }
public struct _fi_data_peak { }
public struct _fi_scan_index { }
public struct _fi_trailer { }
internal struct _fi_uv_scan_index { }
internal struct _iobuf { }
internal struct _Iterator_base0 { }
internal struct _Iterator_base12 { }
public struct _oap_data_peak { }
public struct _oap_scan_header { }
internal struct _OSVERSIONINFOW { }
internal struct _OVERLAPPED { }
internal struct _RTL_CRITICAL_SECTION { }
internal struct _s__ThrowInfo { }
internal struct _SECURITY_ATTRIBUTES { }
internal struct _stat64i32 { }
internal struct _SYSTEMTIME { }
internal struct AdminSection { }
internal struct AFX_MODULE_STATE { }
internal struct AtlWideStringSource { }
internal struct CANDIDataFile { }
internal struct CArchive { }
internal struct CAtlReleaseManagedClassFactories { }
internal struct CBaseIO { }
internal struct CChromAndiDataFile { }
internal struct CComBSTR { }
internal struct CComCriticalSection { }
internal struct CComVariant { }
internal struct CDocTemplate { }
internal struct CDumpContext { }
internal struct CException { }
internal struct CFile { }
internal struct CFileTimeSpan { }
internal struct CFilter { }
internal struct CHandle { }
internal struct CHeader { }
internal struct ChromAdminSection { }
internal struct ChromNetCDFFile { }
internal struct ChromSampleSection { }
internal struct CInstID { }
internal struct CMassRange { }
internal struct CMSReaction { }
internal struct CMSScanEvents { }
internal struct ComponentSection { }
internal struct CRawfile { }
internal struct CRawfileInfo { }
internal struct CRawScan { }
internal struct CRegKey { }
internal struct CRunHeader { }
public struct CScanEvent { }
internal struct CSeqRow { }
internal struct CTime { }
internal struct CVirtualData { }
public struct CVirtualMS { }
internal struct CVirtualUV { }
internal struct CWinApp { }
internal struct DetectionMethodSection { }
internal struct ExperimentalSection { }
internal struct FCMassLabAnalogDataInfo { }
internal struct FCMassLabData { }
internal struct FCMassLabFuncInfo { }
internal struct FCMassLabScanIndexData { internal struct MassLabFuncIndexData { } }
internal struct GlobalDataSection { }
internal struct HICON__ { }
internal struct HINSTANCE__ { }
internal struct HKEY__ { }
internal struct HWND__ { }
internal struct IAtlStringMgr { }
internal struct LabelPeak { }
internal struct MSNetCDFFile { }
internal struct NetCDFFile { }
internal struct OConvert { }
internal struct OConvevw { }
internal struct RawDataSection { }
internal struct runheader { }
internal struct runtime_error { }
internal struct SampleSection { }
internal struct ScanDataSection { }
internal struct StdAllocatorHolder { }
internal struct StdCStringRef { }
internal struct StdCStringView { }
internal struct StdFileStream { internal enum _Initfl { _Newfl, _Openfl, _Closefl } }
internal struct StdFormatState { }
internal struct StdString { }
internal struct system_error { }
internal struct tagVARIANT { }
internal struct tm { }

internal struct _EXCEPTION_POINTERS { }
internal struct FCMassLabExpInfo { }

// The two nested native types that fields and buffers are declared with.
internal static class c { internal struct WideCharBuffer { } }
internal static class d { internal static class Progress { internal struct State { } } }

namespace std
{
    internal struct _Fac_tidy_reg_t { }
    internal struct bad_cast { }
    internal struct codecvt_base { }
    internal struct exception { }
    internal struct ios_base { internal struct failure { } }
    internal struct locale { internal struct facet { } internal struct _Locimp { } internal struct id { } }
    internal struct StdCodecvtFacet { }
    internal struct StdIosState { }
    internal struct StdOutputStream { }
    internal struct StdStreamBuffer { }
}
