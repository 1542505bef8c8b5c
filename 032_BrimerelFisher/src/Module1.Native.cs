using System;
using System.Runtime.InteropServices;
using ATL;
using std;

/// <summary>
/// The short names under which the managed code calls the image's native functions. Most are the
/// declarations in Module1.cs under their descriptive names; the rest had no declaration and are
/// declared here. Their native code is gone (stubs/NativeRuntime stands in for the C runtime only),
/// so a call into one of them ends in EntryPointNotFoundException.
/// </summary>
internal partial class Module1
{
    internal static int ats;

    internal static unsafe void bsi(CMSReaction* r, double v) => ReactionValueA(r, v);
    internal static unsafe void bsj(CMSReaction* r, double v) => ReactionValueB(r, v);
    internal static unsafe void bsk(CMSReaction* r, double v) => ReactionValueC(r, v);
    internal static unsafe void bsl(CMassRange* r, double v) => SetMassRangeLow(r, v);
    internal static unsafe void bsm(CMassRange* r, double v) => SetMassRangeHigh(r, v);
    internal static unsafe CRunHeader* bst(CVirtualData* d) => GetVirtualRunHeader(d);
    internal static unsafe int bvd(CRunHeader* h) => RunHeaderQueryInt(h);
    internal static unsafe void bsv(CScanEvent* e, int v) => ScanEventSetIntA(e, v);
    internal static unsafe void bsw(CScanEvent* e, SFPolarity v) => ScanEventPolarity(e, v);
    internal static unsafe SFPolarity bsw(CScanEvent* e) => ScanEventPolarity(e);
    internal static unsafe void bsx(CScanEvent* e, SFScanData v) => ScanEventScanData(e, v);
    internal static unsafe SFScanData bsx(CScanEvent* e) => ScanEventScanData(e);
    internal static unsafe void bsy(CScanEvent* e, SFMSOrder v) => ScanEventMSOrder(e, v);
    internal static unsafe SFMSOrder bsy(CScanEvent* e) => ScanEventMSOrder(e);
    internal static unsafe void bsz(CScanEvent* e, SFScanType v) => ScanEventScanType(e, v);
    internal static unsafe SFScanType bsz(CScanEvent* e) => ScanEventScanType(e);
    internal static unsafe void bta(CScanEvent* e, SFSourceCID v) => ScanEventSourceCID(e, v);
    internal static unsafe SFSourceCID bta(CScanEvent* e) => ScanEventSourceCID(e);
    internal static unsafe void btb(CScanEvent* e, SFTurboScan v) => ScanEventTurboScan(e, v);
    internal static unsafe void btc(CScanEvent* e, DependentScanFlag v) => ScanEventSetDependent(e, v);
    internal static unsafe void btd(CScanEvent* e, SFIonizationMode v) => ScanEventIonizationMode(e, v);
    internal static unsafe SFIonizationMode btd(CScanEvent* e) => ScanEventIonizationMode(e);
    internal static unsafe void bte(CScanEvent* e, int v) => ScanEventIntB(e, v);
    internal static unsafe void btf(CScanEvent* e, int v) => ScanEventSetIntC(e, v);
    internal static unsafe SFSourceCIDType bzm(CScanEvent* e) => ScanEventSourceCIDType(e);
    internal static unsafe CMassRange* bvj(CScanEvent* e, int i) => ScanEventGetMassRange(e, i);
    internal static unsafe CMSReaction* bvk(CScanEvent* e, int i) => ScanEventGetReaction(e, i);
    internal static unsafe CppValueHandle* btz(CppValueHandle* h) => CreateValueHandle(h);
    internal static unsafe CppValueHandle* btz(CppValueHandle* h, CppValueHandle* source) => CreateValueHandle(h, source);
    internal static unsafe void bua(CppValueHandle* h) => DestroyValueHandle(h);
    internal static unsafe char* bty(AtlWideStringSource* s) => StringSourceGetBuffer(s);
    internal static unsafe void bvt(std.exception* e) => DestroyStdException(e);
    internal static unsafe void bvf(CRawfile* f) => RawfileDestroy(f);
    internal static unsafe void bug(CANDIDataFile* f) => AndiFileDestroy(f);
    internal static unsafe void bwg(CMSScanEvents* e) => ScanEventsDestroy(e);
    internal static unsafe bool bwp(codecvt_base* c) => CodecvtAlwaysNoconv(c);
    internal static unsafe void RegisterFacet(std.locale.facet* f) => FacetRelease(f);
    internal static unsafe char* caj(char* s, char* sub) => FindWideSubstring(s, sub);
    internal static unsafe sbyte* bxh(StdStreamBuffer* b) => StreamBufferPointerA(b);
    internal static unsafe sbyte* bxi(StdStreamBuffer* b) => StreamBufferPointerB(b);
    internal static unsafe sbyte* bxk(StdStreamBuffer* b) => StreamBufferPointerD(b);
    internal static unsafe sbyte* bxm(StdStreamBuffer* b) => StreamBufferPointerF(b);
    internal static unsafe void bxu(StdStreamBuffer* b, sbyte* first, sbyte* next, sbyte* end) => StreamBufferSetGet(b, first, next, end);
    internal static unsafe void bxv(StdStreamBuffer* b) => StreamBufferInit(b);
    internal static unsafe void bxv(StdStreamBuffer* b, sbyte** gfirst, sbyte** gnext, int* gcount, sbyte** pfirst, sbyte** pnext, int* pcount) => StreamBufferInit(b, gfirst, gnext, gcount, pfirst, pnext, pcount);

    // The managed C runtime's exit list: the function runs when the process exits.
    internal static unsafe void _atexit_m(delegate*<void> function)
    {
        IntPtr f = (IntPtr)function;
        AppDomain.CurrentDomain.ProcessExit += (sender, e) => ((delegate*<void>)f)();
    }

    [DllImport("NativeRuntime")]
    internal static extern void bfb();
    [DllImport("NativeRuntime")]
    internal static extern void bic();
    [DllImport("NativeRuntime")]
    internal static extern void boh();
    [DllImport("NativeRuntime")]
    internal static extern unsafe void AssignString(NativeBuffer* destination, NativeBuffer* source);
    [DllImport("NativeRuntime")]
    internal static extern unsafe void ResetStringState(NativeBuffer* buffer, [MarshalAs(UnmanagedType.U1)] bool release, int size);
    [DllImport("NativeRuntime")]
    internal static extern unsafe FCMassLabExpInfo* bim(FCMassLabExpInfo* info, char* path);
    [DllImport("NativeRuntime")]
    internal static extern unsafe void bio(FCMassLabScanIndexData* data);
    [DllImport("NativeRuntime")]
    internal static extern unsafe int bit(FCMassLabScanIndexData* data, FCMassLabScanIndexData.MassLabFuncIndexData* index, CVirtualMS* ms, uint peaks, int scan);
    [DllImport("NativeRuntime")]
    internal static extern unsafe FCMassLabFuncInfo* bjd(FCMassLabFuncInfo* info, char* path);
    [DllImport("NativeRuntime")]
    internal static extern void bjr(int first, int second, int third);
    [DllImport("NativeRuntime")]
    internal static extern unsafe int bka(FCMassLabData* data);
    [DllImport("NativeRuntime")]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool bma(StdFileStream* stream);
    [DllImport("NativeRuntime")]
    internal static extern unsafe void bmf(StdString* s, uint count, sbyte ch);
    [DllImport("NativeRuntime")]
    internal static extern unsafe StdCodecvtFacet* bmw(std.locale* loc);
    [DllImport("NativeRuntime")]
    internal static extern void bti(int locale);
}

internal partial class Module1
{
    // The native converter's entry: source file and format to destination file and format.
    [DllImport("NativeRuntime")]
    internal static extern unsafe int ConvertFile(OConvert* converter, char* source, int sourceFormat, char* destination, int destinationFormat);
}
