/*
 * Declares pinned static state and the unmanaged entry points the rest of the program calls to
 * drive native file objects (raw files, netCDF and ANDI files, scan events, run headers, sequence
 * rows), native strings, C++ streams and locales, and the C runtime, Win32 and MFC. Every method
 * is extern, so each call crosses into unmanaged code with raw pointers, and the caller owns all
 * storage, lifetimes and error checks. Object entry points use thiscall: p0 is the native object,
 * and each Create call initializes storage passed as p0 and returns a pointer of that type for
 * later calls. The pointer-taking Destroy calls tear such objects down. FixedAddressValueType pins
 * each static field so native code can keep its address.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.ConstrainedExecution;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using ATL;
using std;

internal partial class Module1
{
    /// <summary>
    /// FixedAddressValueType keeps this static at one address for the lifetime of its application
    /// domain, so a pointer to it handed once to unmanaged code stays valid across later calls. As
    /// a static int it starts at zero.
    /// </summary>
    [FixedAddressValueType]
    internal static int ThreadFlagCounter;

    /// <summary>
    /// First of four separate static fields of type d.Progress.State. Each has its own fixed
    /// address, so code that passes one of them by pointer changes only that field and not its
    /// siblings.
    /// </summary>
    [FixedAddressValueType]
    internal static d.Progress.State ProgressStateA;

    /// <summary>
    /// Starts as false. A managed bool field takes one byte, so native code given its fixed address
    /// must read and write it as a single byte and not as a four-byte BOOL.
    /// </summary>
    [FixedAddressValueType]
    internal static bool IsProgressActive;

    /// <summary>
    /// Second d.Progress.State field. It is independent of ProgressStateA even though both have the
    /// same type.
    /// </summary>
    [FixedAddressValueType]
    internal static d.Progress.State ProgressStateB;

    /// <summary>
    /// Zero until something writes it. Its fixed address lets native code update it in place
    /// instead of going through a managed accessor.
    /// </summary>
    [FixedAddressValueType]
    internal static int ProgressCounter;

    /// <summary>
    /// Third d.Progress.State field. It is pinned like the others so its location stays stable for
    /// native callers.
    /// </summary>
    [FixedAddressValueType]
    internal static d.Progress.State ProgressStateC;

    /// <summary>
    /// Fourth d.Progress.State field, distinct from A, B and C.
    /// </summary>
    [FixedAddressValueType]
    internal static d.Progress.State ProgressStateD;

    /// <summary>
    /// Unsigned 32-bit count kept beside the two function-pointer-slot pointers below. Because it
    /// is a uint, decrementing it past zero wraps to 4294967295 and does not go negative, so code
    /// that counts it down must test for zero first.
    /// </summary>
    [FixedAddressValueType]
    internal static uint __exit_list_size_app_domain;

    /// <summary>
    /// Points at a slot holding a parameterless, void-returning function pointer.
    /// delegate*&lt;void&gt; carries no unmanaged qualifier, so the pointed-to function uses the
    /// managed calling convention. It is null until assigned.
    /// </summary>
    [FixedAddressValueType]
    internal unsafe static delegate*<void>* __onexitbegin_app_domain;

    /// <summary>
    /// Same type as __onexitbegin_app_domain. Together the two pointers can bound a run of slots,
    /// and end minus begin gives the slot count: with end three slots past begin the difference is
    /// 3, not the byte distance.
    /// </summary>
    [FixedAddressValueType]
    internal unsafe static delegate*<void>* __onexitend_app_domain;

    /// <summary>
    /// Untyped pointer pinned for native access and null until assigned. The type records no
    /// length, element type or owner, so whoever sets it decides what it addresses and when that
    /// memory may be released.
    /// </summary>
    [FixedAddressValueType]
    internal unsafe static void* FiberDataPointer;

    /// <summary>
    /// Int counter at a fixed address. Like every static int it starts at zero.
    /// </summary>
    [FixedAddressValueType]
    internal static int FiberCounter;

    /// <summary>
    /// Pinned static of type std._Fac_tidy_reg_t. Its address does not change for the application
    /// domain's lifetime, which native code that keeps a pointer to it relies on.
    /// </summary>
    [FixedAddressValueType]
    internal static std._Fac_tidy_reg_t FacTidyRegistry;

    /// <summary>
    /// Win32 call that reverses EncodePointer: within one process, DecodePointer(EncodePointer(p))
    /// yields p again. A pointer stored in encoded form must pass through here before it is
    /// dereferenced or called. The reliability contract says the call succeeds without corrupting
    /// state, which lets it run inside constrained execution regions, and SecurityCritical marks it
    /// as callable only from critical code.
    /// </summary>
    [DllImport("KERNEL32.dll")]
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void* DecodePointer(void* Ptr);

    /// <summary>
    /// C runtime export, bound by its explicit EntryPoint with cdecl, that returns the encoded form
    /// of a null pointer. A stored encoded pointer can be compared with this value to test for null
    /// without decoding. Comparing the stored value with plain null does not work, because an
    /// encoded null need not be zero.
    /// </summary>
    [DllImport("MSVCR100.dll", EntryPoint = "_encoded_null", CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    public unsafe static extern void* _encoded_null();

    /// <summary>
    /// Win32 call that transforms a pointer with a per-process secret. The result is meaningful
    /// only to DecodePointer in the same process, so it must not be written to disk or handed to
    /// another process. Unlike the NativeRuntime imports below, these three KERNEL32/C-runtime
    /// imports do not set SetLastError.
    /// </summary>
    [DllImport("KERNEL32.dll")]
    [SuppressUnmanagedCodeSecurity]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    public unsafe static extern void* EncodePointer(void* Ptr);

    /// <summary>
    /// Thiscall binds p0 as the native object, the way a C++ member function receives this.
    /// SetLastError = true saves the thread's Win32 error after the call for
    /// Marshal.GetLastWin32Error. SuppressUnmanagedCodeSecurity skips the per-call permission stack
    /// walk. The returned UTF-16 pointer carries no length, so reads must stop at a terminating
    /// zero or at a length obtained separately.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern char* BaseIOGetBuffer(CBaseIO* p0);

    /// <summary>
    /// Takes only the object and returns nothing. Any effect is a change inside the object at p0,
    /// which later calls on the same pointer will see.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern void BaseIOResetA(CBaseIO* p0);

    /// <summary>
    /// Same parameter list as BaseIOResetA, so the compiler cannot catch a call to the wrong one of
    /// the two. Each name must be picked deliberately.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void BaseIOResetB(CBaseIO* p0);

    /// <summary>
    /// Setter overload. A getter overload of the same name, taking only p0 and returning double, is
    /// declared further down, and C# chooses between them by argument list.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern void ReactionValueA(CMSReaction* p0, double p1);

    /// <summary>
    /// The double goes by value, so no managed memory is exposed. A getter overload
    /// ReactionValueB(CMSReaction*) is declared further down.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern void ReactionValueB(CMSReaction* p0, double p1);

    /// <summary>
    /// Third reaction setter. Its getter overload ReactionValueC(CMSReaction*) also appears below.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern void ReactionValueC(CMSReaction* p0, double p1);

    /// <summary>
    /// Writes a double into the CMassRange at p0. ScanEventGetMassRange is the only declaration
    /// here that yields a CMassRange*, so p0 normally comes from it.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern void SetMassRangeLow(CMassRange* p0, double p1);

    /// <summary>
    /// Same shape as SetMassRangeLow: a CMassRange* and a double passed by value.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void SetMassRangeHigh(CMassRange* p0, double p1);

    /// <summary>
    /// Acts on a CInstID. CreateInstId is the declaration here that initializes caller-supplied
    /// CInstID storage.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern void InstIdReset(CInstID* p0);

    /// <summary>
    /// Passes a UTF-16 string by raw pointer. If the text lives in a managed string or array, it
    /// must be pinned with fixed for the whole call, or the garbage collector may move it while
    /// native code reads it.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern void InstIdSetTextA(CInstID* p0, char* p1);

    /// <summary>
    /// Same pinning rule as InstIdSetTextA: the char* must stay valid and unmoved until the call
    /// returns.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void InstIdSetTextB(CInstID* p0, char* p1);

    /// <summary>
    /// Another UTF-16 text setter on the same CInstID. Each of A to D takes its own pointer, so one
    /// buffer can be passed to several of them if it stays pinned throughout.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void InstIdSetTextC(CInstID* p0, char* p1);

    /// <summary>
    /// Last of the four CInstID text setters. The managed side does no null check on p1.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern void InstIdSetTextD(CInstID* p0, char* p1);

    /// <summary>
    /// The flag travels as a signed 16-bit short. A bit pattern such as 0x8000 has to be written
    /// unchecked((short)0x8000), which is -32768, because the literal 32768 does not fit in a
    /// short.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void InstIdSetFlags(CInstID* p0, short p1);

    /// <summary>
    /// Returns a CRunHeader* for the CVirtualData at p0. The managed side does no null check, so a
    /// null result passed on to RunHeaderQueryInt or RunHeaderGetData reaches native code
    /// unchanged.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern CRunHeader* GetVirtualRunHeader(CVirtualData* p0);

    /// <summary>
    /// Takes only the scan event, so whatever setup it performs happens in place on the object at
    /// p0. CreateScanEvent is the declaration here that initializes CScanEvent storage.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void ScanEventInit(CScanEvent* p0);

    /// <summary>
    /// Int setter on a scan event. ScanEventSetIntA, C, D and E share this shape, so only the name
    /// tells them apart.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern void ScanEventSetIntA(CScanEvent* p0, int p1);

    /// <summary>
    /// Enum setter. The SFPolarity value is marshalled as its underlying integer, and a getter
    /// overload returning SFPolarity is declared below.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern void ScanEventPolarity(CScanEvent* p0, SFPolarity p1);

    /// <summary>
    /// Sets the SFScanData value. A getter overload taking only p0 is declared below.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern void ScanEventScanData(CScanEvent* p0, SFScanData p1);

    /// <summary>
    /// Sets the SFMSOrder value. The matching getter ScanEventMSOrder(CScanEvent*) appears further
    /// down.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern void ScanEventMSOrder(CScanEvent* p0, SFMSOrder p1);

    /// <summary>
    /// Sets the SFScanType value. Its getter overload is declared below.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void ScanEventScanType(CScanEvent* p0, SFScanType p1);

    /// <summary>
    /// Sets the SFSourceCID value. The SFSourceCIDType declared later is a separate type with its
    /// own getter and no setter here.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void ScanEventSourceCID(CScanEvent* p0, SFSourceCID p1);

    /// <summary>
    /// Sets the SFTurboScan value, passed as its underlying integer.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void ScanEventTurboScan(CScanEvent* p0, SFTurboScan p1);

    /// <summary>
    /// Takes a DependentScanFlag and is the only setter of that type. No getter for it appears in
    /// this class.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void ScanEventSetDependent(CScanEvent* p0, DependentScanFlag p1);

    /// <summary>
    /// Sets the SFIonizationMode value. Its getter overload is declared below.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void ScanEventIonizationMode(CScanEvent* p0, SFIonizationMode p1);

    /// <summary>
    /// Setter overload of ScanEventIntB. The getter overload taking only p0 and returning int is
    /// declared below.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void ScanEventIntB(CScanEvent* p0, int p1);

    /// <summary>
    /// Int setter alongside SetIntA, D and E. All four have the same parameters, so picking the
    /// right name matters.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern void ScanEventSetIntC(CScanEvent* p0, int p1);

    /// <summary>
    /// Returns a CSeqRow* belonging to the raw file at p0. That pointer is the p0 for the SeqRow
    /// text and value calls below.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern CSeqRow* RawfileGetSeqRow(CRawfile* p0);

    /// <summary>
    /// Queries an int from the raw file using the int selector p1. RawfileQueryIntB and C take no
    /// selector.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int RawfileQueryInt(CRawfile* p0, int p1);

    /// <summary>
    /// Thiscall on a std.locale.facet, with no result returned.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern void FacetRelease(std.locale.facet* p0);

    /// <summary>
    /// Returns a section pointer from the ChromNetCDFFile. The four ChromFileGet calls each return
    /// a different section type, so a mix-up is caught at compile time.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern ChromAdminSection* ChromFileGetAdminSection(ChromNetCDFFile* p0);

    /// <summary>
    /// Returns the ChromSampleSection* for the file at p0.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern ChromSampleSection* ChromFileGetSampleSection(ChromNetCDFFile* p0);

    /// <summary>
    /// Returns the DetectionMethodSection* for the file at p0.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern DetectionMethodSection* ChromFileGetDetectionSection(ChromNetCDFFile* p0);

    /// <summary>
    /// Returns the RawDataSection* for the file at p0.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern RawDataSection* ChromFileGetRawDataSection(ChromNetCDFFile* p0);

    /// <summary>
    /// Returns a double from the CChromAndiDataFile. Value A, B and C have the same signature, so
    /// only the name selects which value is read.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern double ChromAndiValueA(CChromAndiDataFile* p0);

    /// <summary>
    /// Count query returning int. Nothing on the managed side limits it to non-negative values.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int ChromAndiCountA(CChromAndiDataFile* p0);

    /// <summary>
    /// Indexed double read. The managed side does no range check on p1, so an index outside what
    /// the file holds goes straight to native code. ChromAndiCountA to C are the int queries
    /// available for finding a bound.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern double ChromAndiValueAt(CChromAndiDataFile* p0, int p1);

    /// <summary>
    /// Same signature as ChromAndiValueA and ValueC.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern double ChromAndiValueB(CChromAndiDataFile* p0);

    /// <summary>
    /// Third scalar double read from the CChromAndiDataFile.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern double ChromAndiValueC(CChromAndiDataFile* p0);

    /// <summary>
    /// Returns the AdminSection* for the MSNetCDFFile. The six MSFileGet calls each return a
    /// distinct section type.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern AdminSection* MSFileGetAdminSection(MSNetCDFFile* p0);

    /// <summary>
    /// Returns the ComponentSection* for the file at p0.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern ComponentSection* MSFileGetComponentSection(MSNetCDFFile* p0);

    /// <summary>
    /// Returns the SampleSection* for the file at p0. It is a different type from
    /// ChromSampleSection.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern SampleSection* MSFileGetSampleSection(MSNetCDFFile* p0);

    /// <summary>
    /// Returns the ExperimentalSection* for the file at p0.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern ExperimentalSection* MSFileGetExperimentalSection(MSNetCDFFile* p0);

    /// <summary>
    /// Returns the GlobalDataSection* for the file at p0.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern GlobalDataSection* MSFileGetGlobalDataSection(MSNetCDFFile* p0);

    /// <summary>
    /// Returns the ScanDataSection* for the file at p0.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern ScanDataSection* MSFileGetScanDataSection(MSNetCDFFile* p0);

    /// <summary>
    /// Returns a UTF-16 pointer from the string source at p0. StringSourceGetLength gives the
    /// matching character count.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern char* StringSourceGetBuffer(AtlWideStringSource* p0);

    /// <summary>
    /// Constructor shape: p0 is caller-supplied storage and the same pointer type comes back. This
    /// overload takes nothing else. The other five CreateValueHandle overloads add a wide string, a
    /// narrow string, another handle, a wide string with an int, or a string manager.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern CppValueHandle* CreateValueHandle(CppValueHandle* p0);

    /// <summary>
    /// Wide overload. Passing a char* selects this one, passing an sbyte* selects the narrow
    /// overload below, so the pointer type chosen decides the text encoding native code assumes.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern CppValueHandle* CreateValueHandle(CppValueHandle* p0, char* p1);

    /// <summary>
    /// Narrow overload taking sbyte*, for 8-bit text ended by a zero byte. A managed string must
    /// first be converted into such a buffer, for example with WideCharToMultiByte.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern CppValueHandle* CreateValueHandle(CppValueHandle* p0, sbyte* p1);

    /// <summary>
    /// Teardown shape for CppValueHandle storage set up by CreateValueHandle. The storage itself is
    /// not freed by a call that only receives its address.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern void DestroyValueHandle(CppValueHandle* p0);

    /// <summary>
    /// Wide assignment into an existing handle. It returns the handle pointer, so calls can be
    /// chained.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern CppValueHandle* AssignValueHandle(CppValueHandle* p0, char* p1);

    /// <summary>
    /// Narrow assignment overload. As with the Create overloads, C# picks it by the sbyte* argument
    /// type.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern CppValueHandle* AssignValueHandle(CppValueHandle* p0, sbyte* p1);

    /// <summary>
    /// Compares the handle at p0 with a wide string and returns an int.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern int CompareValueHandle(CppValueHandle* p0, char* p1);

    /// <summary>
    /// Takes a second CppValueHandle* p1 and an int and returns a CppValueHandle*.
    /// ValueHandleSubstringB has the identical signature.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern CppValueHandle* ValueHandleSubstringA(CppValueHandle* p0, CppValueHandle* p1, int p2);

    /// <summary>
    /// Constructor shape for AtlWideStringSource. p1 is a string manager, and AfxGetStringManager
    /// is the call here that produces one.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern AtlWideStringSource* CreateStringSource(AtlWideStringSource* p0, IAtlStringMgr* p1);

    /// <summary>
    /// Teardown for storage initialized by CreateStringSource.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern void DestroyStringSource(AtlWideStringSource* p0);

    /// <summary>
    /// Stdcall free function with no object argument. It returns the IAtlStringMgr* that
    /// CreateStringSource and CreateValueHandle(p0, IAtlStringMgr*) accept.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    internal unsafe static extern IAtlStringMgr* AfxGetStringManager();

    /// <summary>
    /// Teardown shape for a CANDIDataFile set up by CreateAndiFile.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void AndiFileDestroy(CANDIDataFile* p0);

    /// <summary>
    /// Three-argument overload: writes into caller-owned _fi_scan_index and CScanEvent storage and
    /// returns an int. The two-argument overload further down omits the scan event.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int VirtualMSReadScanIndex(CVirtualMS* p0, _fi_scan_index* p1, CScanEvent* p2);

    /// <summary>
    /// Typed overload that takes a _fi_data_peak* buffer and an int. The byte* overload below takes
    /// two ints, so the argument types decide which is called.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern int VirtualMSReadPeaks(CVirtualMS* p0, _fi_data_peak* p1, int p2);

    /// <summary>
    /// First of seven same-shaped int queries on CANDIDataFile (CountA to G). Only the name
    /// distinguishes them.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int AndiFileCountA(CANDIDataFile* p0);

    /// <summary>
    /// C runtime toupper. The argument must be EOF or a value representable as unsigned char, e.g.
    /// 97 ('a') gives 65 ('A'), and a value with no uppercase form comes back unchanged.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int toupper(int p0);

    /// <summary>
    /// C runtime atol. It skips leading whitespace, reads an optional sign and digits, and stops at
    /// the first non-digit, so "42abc" gives 42 and "abc" gives 0. On Windows long is 32 bits,
    /// hence the int return.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int atol(sbyte* p0);

    /// <summary>
    /// C runtime atoi, with the same parsing as atol. A result of 0 cannot tell "0" apart from text
    /// with no digits.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal unsafe static extern int atoi(sbyte* p0);

    /// <summary>
    /// Returns a _fi_data_peak* and writes an int through p1, so the caller passes the address of a
    /// local.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern _fi_data_peak* AndiFileGetPeaks(CANDIDataFile* p0, int* p1);

    /// <summary>
    /// Index-based form that takes the int by value and returns a _fi_data_peak*. It has no output
    /// parameter.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern _fi_data_peak* AndiFileGetPeaksAt(CANDIDataFile* p0, int p1);

    /// <summary>
    /// Returns a CppValueHandle* from the CBaseIO. BaseIOGetPathB has the same signature.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern CppValueHandle* BaseIOGetPathA(CBaseIO* p0);

    /// <summary>
    /// Int query on the MSNetCDFFile with no selector argument.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern int MSFileCountA(MSNetCDFFile* p0);

    /// <summary>
    /// Same shape as MSFileCountA.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int MSFileCountB(MSNetCDFFile* p0);

    /// <summary>
    /// Writes through the int* p1. How many ints are written is not stated in the signature, so the
    /// buffer size must match what native code expects.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern void MSFileReadCounts(MSNetCDFFile* p0, int* p1);

    /// <summary>
    /// Int query on the CANDIDataFile, same shape as CountA.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int AndiFileCountB(CANDIDataFile* p0);

    /// <summary>
    /// Four int* out-parameters, each written through its pointer, plus an int result. Passing the
    /// addresses of four distinct locals avoids one output overwriting another.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern int NetCDFFileInquire(NetCDFFile* p0, int* p1, int* p2, int* p3, int* p4);

    /// <summary>
    /// Int query on the CANDIDataFile, same shape as CountA.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int AndiFileCountC(CANDIDataFile* p0);

    /// <summary>
    /// Int query on the CANDIDataFile, same shape as CountA.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern int AndiFileCountD(CANDIDataFile* p0);

    /// <summary>
    /// Int query on the CChromAndiDataFile, same shape as ChromAndiCountA.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern int ChromAndiCountB(CChromAndiDataFile* p0);

    /// <summary>
    /// Third int query on the CChromAndiDataFile.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int ChromAndiCountC(CChromAndiDataFile* p0);

    /// <summary>
    /// Teardown for a CChromAndiDataFile initialized by CreateChromAndiFile.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern void ChromAndiDestroy(CChromAndiDataFile* p0);

    /// <summary>
    /// Constructor shape: p0 is the storage, p1 a narrow zero-terminated string, then three ints. A
    /// managed path must be converted to 8-bit text first, because this overload has no wide form.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern CChromAndiDataFile* CreateChromAndiFile(CChromAndiDataFile* p0, sbyte* p1, int p2, int p3, int p4);

    /// <summary>
    /// Fills the CInstID at p1 from the virtual data at p0 and returns an int. p1 needs valid
    /// storage, such as one set up by CreateInstId.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int VirtualDataGetInstId(CVirtualData* p0, CInstID* p1);

    /// <summary>
    /// Constructor shape that initializes CInstID storage at p0 and returns that type.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern CInstID* CreateInstId(CInstID* p0);

    /// <summary>
    /// Int query on the CANDIDataFile, same shape as CountA.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern int AndiFileCountE(CANDIDataFile* p0);

    /// <summary>
    /// Same constructor layout as CreateChromAndiFile: storage, narrow string, three ints. It
    /// targets CANDIDataFile storage.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern CANDIDataFile* CreateAndiFile(CANDIDataFile* p0, sbyte* p1, int p2, int p3, int p4);

    /// <summary>
    /// Win32 GetVersionExW. The caller must set the structure's dwOSVersionInfoSize to its size
    /// before the call, or it fails and returns zero.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    internal unsafe static extern int GetVersionExW(_OSVERSIONINFOW* p0);

    /// <summary>
    /// Int query on the CRunHeader, for example one returned by GetVirtualRunHeader.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern int RunHeaderQueryInt(CRunHeader* p0);

    /// <summary>
    /// Win32 WriteFile. p3 receives the bytes written and p4 may be null for a synchronous write. A
    /// nonzero result with fewer bytes written than p2 is a partial write, and a zero result means
    /// failure, readable through SetLastError.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    internal unsafe static extern int WriteFile(void* p0, void* p1, uint p2, uint* p3, _OVERLAPPED* p4);

    /// <summary>
    /// Win32 SetCursor. It returns the previous cursor, which can be kept and passed back in to
    /// restore it.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern HICON__* SetCursor(HICON__* p0);

    /// <summary>
    /// Matches the shape of MFC CWinApp::DoPromptFileName: p1 receives the chosen name, p2 is a
    /// title resource ID, p3 dialog flags, p4 nonzero for an Open dialog, p5 a template or null. A
    /// nonzero result means the user confirmed a name.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern int AppDoPromptFileName(CWinApp* p0, CppValueHandle* p1, uint p2, uint p3, int p4, CDocTemplate* p5);

    /// <summary>
    /// Teardown for a CRawfile initialized by one of the two CreateRawfile overloads.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern void RawfileDestroy(CRawfile* p0);

    /// <summary>
    /// Wide text setter overload. The getter overload SeqRowTextA(CSeqRow*) returning a
    /// CppValueHandle* is declared further down.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void SeqRowTextA(CSeqRow* p0, char* p1);

    /// <summary>
    /// Constructor shape: storage, a wide string, then two ints.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern CVirtualMS* CreateVirtualMS(CVirtualMS* p0, char* p1, int p2, int p3);

    /// <summary>
    /// Storage, wide string, then int. The other overload takes (int, char*), so swapping the
    /// argument order changes which native entry point is called.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern CRawfile* CreateRawfile(CRawfile* p0, char* p1, int p2);

    /// <summary>
    /// Returns the CMassRange* selected by p1, which the SetMassRange calls then take as p0. The
    /// managed side does no range check on p1.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern CMassRange* ScanEventGetMassRange(CScanEvent* p0, int p1);

    /// <summary>
    /// Returns the CMSReaction* selected by p1, for use with the ReactionValue calls.
    /// ScanEventGetReactionB has the same signature.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern CMSReaction* ScanEventGetReaction(CScanEvent* p0, int p1);

    /// <summary>
    /// Constructor shape that initializes the CScanEvent storage at p0.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern CScanEvent* CreateScanEvent(CScanEvent* p0);

    /// <summary>
    /// Teardown for a CVirtualUV initialized by CreateVirtualUV.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern void VirtualUVDestroy(CVirtualUV* p0);

    /// <summary>
    /// Fills the caller's _fi_uv_scan_index and returns an int.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern int VirtualUVReadScanIndex(CVirtualUV* p0, _fi_uv_scan_index* p1);

    /// <summary>
    /// Writes into a raw byte buffer p1, steered by four ints. The buffer must be at least as large
    /// as native code will write, because no length travels with the pointer.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern int VirtualUVReadData(CVirtualUV* p0, byte* p1, int p2, int p3, int p4, int p5);

    /// <summary>
    /// Untyped byte* overload with two ints. The typed _fi_data_peak* overload takes a single int.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int VirtualMSReadPeaks(CVirtualMS* p0, byte* p1, int p2, int p3);

    /// <summary>
    /// Sets two ints on the CVirtualMS. VirtualUVSetRange has the same shape for CVirtualUV.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern void VirtualMSSetRange(CVirtualMS* p0, int p1, int p2);

    /// <summary>
    /// Int query on the CRawfile with no selector argument.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern int RawfileQueryIntB(CRawfile* p0);

    /// <summary>
    /// Constructor shape: storage, wide string, a VirtualDeviceType passed as its underlying
    /// integer, and two ints.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern CVirtualUV* CreateVirtualUV(CVirtualUV* p0, char* p1, VirtualDeviceType p2, int p3, int p4);

    /// <summary>
    /// Copy-constructor shape: initializes the std.exception at p0 from the one at p1. Another
    /// overload further down takes an sbyte** instead.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern std.exception* CreateStdException(std.exception* p0, std.exception* p1);

    /// <summary>
    /// Cdecl function taking two untyped pointers. The first is the one written to, following
    /// copy-function argument order.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void __ExceptionPtrCopy(void* p0, void* p1);

    /// <summary>
    /// Teardown for a std.exception initialized by CreateStdException.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern void DestroyStdException(std.exception* p0);

    /// <summary>
    /// Returns a runheader*, a different type from CRunHeader, read from the CRunHeader at p0.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern runheader* RunHeaderGetData(CRunHeader* p0);

    /// <summary>
    /// Win32 LoadCursorW. With a null module, p1 must be one of the predefined cursor IDs passed as
    /// an integer cast to a pointer and not real text, and a null return means failure.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern HICON__* LoadCursorW(HINSTANCE__* p0, char* p1);

    /// <summary>
    /// Cdecl allocator taking an unsigned 32-bit byte count. The returned memory is unmanaged and
    /// is never collected, so it has to be released explicitly, and ReleaseRaw is the declared
    /// counterpart.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void* AllocateRaw(uint p0);

    /// <summary>
    /// Stdcall MFC call returning the current module's state.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern AFX_MODULE_STATE* AfxGetModuleState();

    /// <summary>
    /// The @ prefix lets the C# keyword new serve as the method name. It takes a byte count as uint
    /// and returns raw memory, the counterpart of delete below.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal unsafe static extern void* @new(uint p0);

    /// <summary>
    /// Win32 CreateFileW. On failure it returns INVALID_HANDLE_VALUE, which is -1 cast to a pointer
    /// and not null, so a null check alone misses errors. A valid handle must later go to
    /// CloseHandle.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    internal unsafe static extern void* CreateFileW(char* p0, uint p1, uint p2, _SECURITY_ATTRIBUTES* p3, uint p4, uint p5, void* p6);

    /// <summary>
    /// Win32 CloseHandle. It returns nonzero on success, and each handle must be closed exactly
    /// once.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int CloseHandle(void* p0);

    /// <summary>
    /// OLE VariantCopy. It clears the destination p0 before copying, so p0 must hold an initialized
    /// VARIANT, even an empty one. It returns an HRESULT.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern int VariantCopy(tagVARIANT* p0, tagVARIANT* p1);

    /// <summary>
    /// OLE SysAllocStringByteLen. It allocates p1 bytes plus a terminator and copies p1 bytes from
    /// p0 if p0 is non-null. Passing 6 bytes yields a string whose SysStringByteLen is 6, that is 3
    /// UTF-16 characters.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern char* SysAllocStringByteLen(sbyte* p0, uint p1);

    /// <summary>
    /// OLE SysStringByteLen. It returns bytes, not characters, so a 4-character string reports 8.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern uint SysStringByteLen(char* p0);

    /// <summary>
    /// Win32 DeleteCriticalSection. The section must not be owned or entered by any thread when it
    /// is deleted, and must not be used afterwards.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    internal unsafe static extern void DeleteCriticalSection(_RTL_CRITICAL_SECTION* p0);

    /// <summary>
    /// C runtime strncpy_s: destination, its size in bytes including the terminator, source, and a
    /// maximum count. With count _TRUNCATE ((uint)-1) it copies what fits and returns STRUNCATE,
    /// otherwise an overflow clears the destination and triggers the invalid-parameter handler.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal unsafe static extern int strncpy_s(sbyte* p0, uint p1, sbyte* p2, uint p3);

    /// <summary>
    /// C runtime strcpy_s. p1 is the destination size including the terminator, so copying "abc"
    /// needs at least 4. It returns 0 on success and an errno value on failure.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int strcpy_s(sbyte* p0, uint p1, sbyte* p2);

    /// <summary>
    /// MFC AfxThrowOleException with an HRESULT. It throws a C++ exception and does not return
    /// normally.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void AfxThrowOleException(int p0);

    /// <summary>
    /// Win32 WideCharToMultiByte. With p3 = -1 the input is zero-terminated and the count includes
    /// the terminator, and with p5 = 0 it returns the byte size needed without writing, so a
    /// two-call pattern sizes then fills. Zero means failure.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int WideCharToMultiByte(uint p0, uint p1, char* p2, int p3, sbyte* p4, int p5, sbyte* p6, int* p7);

    /// <summary>
    /// MFC call that throws a memory exception and does not return normally.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern void AfxThrowMemoryException();

    /// <summary>
    /// Cdecl release for memory from AllocateRaw. Passing memory from a different allocator can
    /// corrupt the heap.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal unsafe static extern void ReleaseRaw(void* p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal unsafe static extern void delete(void* p0);

    /// <summary>
    /// C runtime _localtime64_s: converts the time at p1 into the tm at p0 (destination first),
    /// returning 0 on success or an errno value.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal unsafe static extern int _localtime64_s(tm* p0, long* p1);

    /// <summary>
    /// C runtime wcsncpy_s. p1 is the destination size in characters including the terminator, and
    /// the _TRUNCATE rule described for strncpy_s applies the same way.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern int wcsncpy_s(char* p0, uint p1, char* p2, uint p3);

    /// <summary>
    /// Win32 DeleteFileW. It returns nonzero on success and zero on failure, with the reason
    /// available through SetLastError.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    internal unsafe static extern int DeleteFileW(char* p0);

    /// <summary>
    /// C runtime ceil: smallest whole number not below p0, so 2.1 gives 3.0 and -2.1 gives -2.0.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern double ceil(double p0);

    /// <summary>
    /// Takes the CHeader and a _SYSTEMTIME by pointer. HeaderSetTimeB has the same signature.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void HeaderSetTimeA(CHeader* p0, _SYSTEMTIME* p1);

    /// <summary>
    /// Wide text setter overload. The other HeaderText overload takes a CppValueHandle* and returns
    /// one.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern void HeaderText(CHeader* p0, char* p1);

    /// <summary>
    /// Returns the CHeader* of the CBaseIO, which is the p0 for the Header calls.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern CHeader* BaseIOGetHeader(CBaseIO* p0);

    /// <summary>
    /// Int query on the CBaseIO. BaseIOQueryIntB and C have the same signature.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern int BaseIOQueryIntA(CBaseIO* p0);

    /// <summary>
    /// Double setter on a sequence row. A, B and C share the signature, so only the name selects
    /// the field.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern void SeqRowSetValueA(CSeqRow* p0, double p1);

    /// <summary>
    /// Same shape as SeqRowSetValueA.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void SeqRowSetValueB(CSeqRow* p0, double p1);

    /// <summary>
    /// Third double setter on the sequence row.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern void SeqRowSetValueC(CSeqRow* p0, double p1);

    /// <summary>
    /// Getter overload of ReactionValueA. Overload resolution picks it when only p0 is passed.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern double ReactionValueA(CMSReaction* p0);

    /// <summary>
    /// Getter overload of ReactionValueC.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern double ReactionValueC(CMSReaction* p0);

    /// <summary>
    /// Getter overload returning the SFPolarity value, converted from the native integer.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern SFPolarity ScanEventPolarity(CScanEvent* p0);

    /// <summary>
    /// Getter overload returning SFScanData.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern SFScanData ScanEventScanData(CScanEvent* p0);

    /// <summary>
    /// Getter overload of ScanEventIntB returning int.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern int ScanEventIntB(CScanEvent* p0);

    /// <summary>
    /// Another int setter, same shape as ScanEventSetIntA.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern void ScanEventSetIntD(CScanEvent* p0, int p1);

    /// <summary>
    /// Another int setter, same shape as ScanEventSetIntA.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern void ScanEventSetIntE(CScanEvent* p0, int p1);

    /// <summary>
    /// Teardown for a CMSScanEvents initialized by CreateScanEvents.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern void ScanEventsDestroy(CMSScanEvents* p0);

    /// <summary>
    /// Returns the CVirtualMS* tied to the raw scan.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern CVirtualMS* RawScanGetVirtualMS(CRawScan* p0);

    /// <summary>
    /// Returns a _fi_scan_index* from the raw scan, with no caller storage required.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern _fi_scan_index* RawScanGetScanIndex(CRawScan* p0);

    /// <summary>
    /// Int query on the raw scan. RawScanCountB and C have the same shape.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int RawScanCountA(CRawScan* p0);

    /// <summary>
    /// Returns the _fi_data_peak* at index p1. The managed side does no range check, and the
    /// RawScanCount queries are the candidates for a bound.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern _fi_data_peak* RawScanGetPeak(CRawScan* p0, int p1);

    /// <summary>
    /// Int query on the raw scan selected by p1.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int RawScanQueryInt(CRawScan* p0, int p1);

    /// <summary>
    /// Returns the CRawfileInfo* used by RawfileInfoGetText and RawfileInfoQueryInt.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern CRawfileInfo* RawfileGetInfo(CRawfile* p0);

    /// <summary>
    /// Maps a std.locale.id to an unsigned index.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern uint LocaleIdToIndex(std.locale.id* p0);

    /// <summary>
    /// Constructor shape initializing facet storage at p0.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern std.locale.facet* CreateFacet(std.locale.facet* p0);

    /// <summary>
    /// MarshalAs U1 reads the result as a one-byte C++ bool. The default four-byte BOOL marshalling
    /// would read three extra bytes and could report true for a false result.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [return: MarshalAs(UnmanagedType.U1)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern bool CodecvtAlwaysNoconv(std.codecvt_base* p0);

    /// <summary>
    /// Also marshalled as a one-byte bool, for the same reason as CodecvtAlwaysNoconv.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [return: MarshalAs(UnmanagedType.U1)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern bool IosBaseGood(std.ios_base* p0);

    /// <summary>
    /// Returns a UTF-16 pointer from the string source. It differs from StringSourceGetBuffer only
    /// by name in the signature.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern char* StringSourceGetString(AtlWideStringSource* p0);

    /// <summary>
    /// Returns the character count as int. For a buffer holding "abc" a consistent object reports
    /// 3, without the terminator.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int StringSourceGetLength(AtlWideStringSource* p0);

    /// <summary>
    /// Sets the length to p1 characters. Setting it larger than the characters actually written
    /// would expose uninitialized text.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern void StringSourceSetLength(AtlWideStringSource* p0, int p1);

    /// <summary>
    /// Copy-constructor overload that initializes p0 from the handle at p1.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern CppValueHandle* CreateValueHandle(CppValueHandle* p0, CppValueHandle* p1);

    /// <summary>
    /// Counted wide overload: p2 gives how many characters of p1 to take, so p1 need not be
    /// zero-terminated at that point.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern CppValueHandle* CreateValueHandle(CppValueHandle* p0, char* p1, int p2);

    /// <summary>
    /// Assigns from another handle and returns p0's type for chaining.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern CppValueHandle* AssignValueHandle(CppValueHandle* p0, CppValueHandle* p1);

    /// <summary>
    /// Appends wide text to the handle and returns it. The other overload appends an
    /// AtlWideStringSource.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern CppValueHandle* AppendValueHandle(CppValueHandle* p0, char* p1);

    /// <summary>
    /// Same signature as ValueHandleSubstringA: p0, another handle and an int.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern CppValueHandle* ValueHandleSubstringB(CppValueHandle* p0, CppValueHandle* p1, int p2);

    /// <summary>
    /// Matches MFC CString::LoadString(HINSTANCE, UINT). It loads string resource p2 from module
    /// p1, which GetModuleHandleW can supply, and the int result is nonzero when found.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int ValueHandleLoadString(CppValueHandle* p0, HINSTANCE__* p1, uint p2);

    /// <summary>
    /// Teardown for a std.StdStreamBuffer initialized by CreateStreamBuffer.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern void DestroyStreamBuffer(std.StdStreamBuffer* p0);

    /// <summary>
    /// Teardown for a std.StdIosState initialized by CreateIosState.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void DestroyIosState(std.StdIosState* p0);

    /// <summary>
    /// Int state bits plus a bool marshalled as one byte. The two-argument shape matches
    /// std::basic_ios::setstate(state, reraise), where the bool is the reraise flag.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern void IosSetState(std.StdIosState* p0, int p1, [MarshalAs(UnmanagedType.U1)] bool p2);

    /// <summary>
    /// Teardown for a std.StdOutputStream initialized by CreateOutputStream.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern void DestroyOutputStream(std.StdOutputStream* p0);

    /// <summary>
    /// Writes p2 narrow characters from p1, with the count as a 64-bit long, and returns the stream
    /// pointer so writes can be chained.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern std.StdOutputStream* OutputStreamWrite(std.StdOutputStream* p0, sbyte* p1, long p2);

    /// <summary>
    /// Cdecl function taking a wide string and returning an int.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern int GetNarrowLength(char* p0);

    /// <summary>
    /// Cdecl function on a string source, taking two wide pointer-and-length pairs, each length
    /// paired with the pointer before it.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern void StringSourceConcatenate(AtlWideStringSource* p0, char* p1, int p2, char* p3, int p4);

    /// <summary>
    /// Initializes an empty handle bound to the given string manager, for example the one from
    /// AfxGetStringManager or ValueHandleGetManager.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern CppValueHandle* CreateValueHandle(CppValueHandle* p0, IAtlStringMgr* p1);

    /// <summary>
    /// Returns the manager of an existing handle, so a new handle can share it through the overload
    /// above.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern IAtlStringMgr* ValueHandleGetManager(CppValueHandle* p0);

    /// <summary>
    /// Parameters follow the std::codecvt conversion layout: p1 state, p2 to p3 the source range,
    /// p4 receives where reading stopped, p5 to p6 the destination, p7 where writing stopped. The
    /// standard result codes are 0 ok, 1 partial, 2 error, 3 noconv.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern int CodecvtConvertA(std.StdCodecvtFacet* p0, int* p1, sbyte* p2, sbyte* p3, sbyte** p4, sbyte* p5, sbyte* p6, sbyte** p7);

    /// <summary>
    /// Same layout and result codes as CodecvtConvertA. With a partial result, the pointers written
    /// to p4 and p7 show how far each side progressed, and the next call resumes from there.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int CodecvtConvertB(std.StdCodecvtFacet* p0, int* p1, sbyte* p2, sbyte* p3, sbyte** p4, sbyte* p5, sbyte* p6, sbyte** p7);

    /// <summary>
    /// Returns an sbyte* into the stream buffer. StreamBufferPointerA to H are eight same-shaped
    /// getters told apart only by name.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern sbyte* StreamBufferPointerA(std.StdStreamBuffer* p0);

    /// <summary>
    /// Same shape as StreamBufferPointerA.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern sbyte* StreamBufferPointerB(std.StdStreamBuffer* p0);

    /// <summary>
    /// Same shape as StreamBufferPointerA.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern sbyte* StreamBufferPointerC(std.StdStreamBuffer* p0);

    /// <summary>
    /// Same shape as StreamBufferPointerA.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern sbyte* StreamBufferPointerD(std.StdStreamBuffer* p0);

    /// <summary>
    /// Same shape as StreamBufferPointerA.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern sbyte* StreamBufferPointerE(std.StdStreamBuffer* p0);

    /// <summary>
    /// Same shape as StreamBufferPointerA.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern sbyte* StreamBufferPointerF(std.StdStreamBuffer* p0);

    /// <summary>
    /// Same shape as StreamBufferPointerA.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern sbyte* StreamBufferPointerG(std.StdStreamBuffer* p0);

    /// <summary>
    /// Last of the eight stream-buffer pointer getters.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern sbyte* StreamBufferPointerH(std.StdStreamBuffer* p0);

    /// <summary>
    /// Constructor shape initializing std.StdIosState storage.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern std.StdIosState* CreateIosState(std.StdIosState* p0);

    /// <summary>
    /// Builds an output stream at p0 over the buffer p1, with a one-byte bool and an int. The
    /// buffer is passed by pointer, so it has to outlive the stream.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern std.StdOutputStream* CreateOutputStream(std.StdOutputStream* p0, std.StdStreamBuffer* p1, [MarshalAs(UnmanagedType.U1)] bool p2, int p3);

    /// <summary>
    /// Matches std::codecvt::unshift: p1 state, p2 to p3 destination, p4 where writing stopped. It
    /// uses the same result codes as CodecvtConvertA.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int CodecvtUnshift(std.StdCodecvtFacet* p0, int* p1, sbyte* p2, sbyte* p3, sbyte** p4);

    /// <summary>
    /// Constructor shape initializing std.StdStreamBuffer storage.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern std.StdStreamBuffer* CreateStreamBuffer(std.StdStreamBuffer* p0);

    /// <summary>
    /// Takes the buffer and a std.locale* p1 and returns a std.locale*. That is the shape in which
    /// a C++ member returning an object by value writes into caller storage p1 and hands it back.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern std.locale* StreamBufferGetLocale(std.StdStreamBuffer* p0, std.locale* p1);

    /// <summary>
    /// Takes three narrow pointers into one buffer besides the stream buffer itself.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void StreamBufferSetGet(std.StdStreamBuffer* p0, sbyte* p1, sbyte* p2, sbyte* p3);

    /// <summary>
    /// Initializer overload taking only the buffer.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern void StreamBufferInit(std.StdStreamBuffer* p0);

    /// <summary>
    /// Overload taking six pointers: two pairs of sbyte** with an int* after each trio, all written
    /// or read through by native code. Each must point to storage that outlives the buffer.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern void StreamBufferInit(std.StdStreamBuffer* p0, sbyte** p1, sbyte** p2, int* p3, sbyte** p4, sbyte** p5, int* p6);

    /// <summary>
    /// Cdecl call taking a facet** and a locale. It writes through p0 and returns an unsigned int.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal unsafe static extern uint GetCodecvtFacet(std.locale.facet** p0, std.locale* p1);

    /// <summary>
    /// Constructor shape for std.bad_cast taking a narrow message.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern std.bad_cast* CreateBadCast(std.bad_cast* p0, sbyte* p1);

    /// <summary>
    /// Cdecl call that takes a narrow zero-terminated string.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern void PrintNarrowString(sbyte* p0);

    /// <summary>
    /// Same shape as PrintNarrowString.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal unsafe static extern void PrintNarrowLine(sbyte* p0);

    /// <summary>
    /// Returns a C runtime FILE* for a narrow path and two ints. Any stream it returns is handled
    /// by the stdio calls below and closed with fclose.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern _iobuf* OpenNarrowFile(sbyte* p0, int p1, int p2);

    /// <summary>
    /// C runtime fflush. It returns 0 on success and EOF on error.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int fflush(_iobuf* p0);

    /// <summary>
    /// C runtime setvbuf. It must be called after opening and before any other operation on the
    /// stream. p1 may be null to let the runtime allocate the buffer, and it returns 0 on success.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int setvbuf(_iobuf* p0, sbyte* p1, int p2, uint p3);

    /// <summary>
    /// C runtime fsetpos: restores a position saved by fgetpos. fpos_t is 64-bit here, hence long*.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int fsetpos(_iobuf* p0, long* p1);

    /// <summary>
    /// C runtime fgetpos: stores the position into *p1 and returns 0 on success.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern int fgetpos(_iobuf* p0, long* p1);

    /// <summary>
    /// C runtime _fseeki64 with a 64-bit offset, so positions beyond 2 GB work. p2 is the origin: 0
    /// start, 1 current, 2 end.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern int _fseeki64(_iobuf* p0, long p1, int p2);

    /// <summary>
    /// C runtime _unlock_file. Every call must match an earlier _lock_file on the same stream, or
    /// the stream stays locked for other threads.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal unsafe static extern void _unlock_file(_iobuf* p0);

    /// <summary>
    /// C runtime _lock_file. It blocks other threads' stdio calls on this stream until
    /// _unlock_file.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern void _lock_file(_iobuf* p0);

    /// <summary>
    /// Int query on the CANDIDataFile, same shape as CountA.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern int AndiFileCountF(CANDIDataFile* p0);

    /// <summary>
    /// Int query on the CANDIDataFile, same shape as CountA.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int AndiFileCountG(CANDIDataFile* p0);

    /// <summary>
    /// Selects by the int p1. Later MSFile queries may depend on this selection.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void MSFileSelectScan(MSNetCDFFile* p0, int p1);

    /// <summary>
    /// Int query with two int arguments. MSFileQueryIntB has the same signature.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int MSFileQueryIntA(MSNetCDFFile* p0, int p1, int p2);

    /// <summary>
    /// C runtime _heapmin. It returns unused heap memory to the system, giving 0 on success and -1
    /// on failure.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern int _heapmin();

    /// <summary>
    /// Same signature as BaseIOGetPathA.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern CppValueHandle* BaseIOGetPathB(CBaseIO* p0);

    /// <summary>
    /// Int query on the CBaseIO.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int BaseIOQueryIntB(CBaseIO* p0);

    /// <summary>
    /// C runtime _unlink with a narrow path. It returns 0 on success and -1 on failure with errno
    /// set. _wunlink is the wide form.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int _unlink(sbyte* p0);

    /// <summary>
    /// Other CreateRawfile overload, with the int before the wide string. Passing arguments in the
    /// wrong order selects the wrong overload only if the types allow it, so they are checked at
    /// compile time.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern CRawfile* CreateRawfile(CRawfile* p0, int p1, char* p2);

    /// <summary>
    /// C runtime fgetws. It reads at most p1 - 1 characters, stops after a newline, and always
    /// zero-terminates. A null return means end of file or error, and ferror and feof tell which.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern char* fgetws(char* p0, int p1, _iobuf* p2);

    /// <summary>
    /// C runtime _close for a descriptor from _wsopen_s. It returns 0 or -1.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern int _close(int p0);

    /// <summary>
    /// C runtime _lseek with 32-bit offsets, so positions over 2,147,483,647 cannot be reached. p2
    /// is 0, 1 or 2 for start, current or end, and -1 means failure.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern int _lseek(int p0, int p1, int p2);

    /// <summary>
    /// C runtime _wsopen_s. It writes the descriptor to *p0 (-1 on failure) and returns 0 or an
    /// errno value. The descriptor must later go to _close.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal unsafe static extern int _wsopen_s(int* p0, char* p1, int p2, int p3, int p4);

    /// <summary>
    /// C runtime wcstombs_s. *p0 receives the converted byte count including the terminator, and p2
    /// is the destination size. Passing _TRUNCATE as p4 truncates without failing.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int wcstombs_s(uint* p0, sbyte* p1, uint p2, char* p3, uint p4);

    /// <summary>
    /// Win32 SHGetSpecialFolderPathW. The p1 buffer must hold at least MAX_PATH (260) characters,
    /// and p3 nonzero creates the folder if absent. It returns nonzero on success.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int SHGetSpecialFolderPathW(HWND__* p0, char* p1, int p2, int p3);

    /// <summary>
    /// Cdecl call that takes a CppValueHandle* for its output and returns an int. The handle must
    /// already be constructed.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int GetXcaliburDataPath(CppValueHandle* p0);

    /// <summary>
    /// Returns a CRawScan* and takes an int* and a CFilter*, so the int passes by address and may
    /// be updated by native code.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern CRawScan* RawfileGetFilteredScan(CRawfile* p0, int* p1, CFilter* p2);

    /// <summary>
    /// Returns the CRawScan* selected by p1, with no range check on the managed side.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern CRawScan* RawfileGetScan(CRawfile* p0, int p1);

    /// <summary>
    /// Returns a runheader* directly from the raw file.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern runheader* RawfileGetRunHeader(CRawfile* p0);

    /// <summary>
    /// Returns a CVirtualData* selected by device type and an int. RawfileCountDevices gives a
    /// count for the same device type.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern CVirtualData* RawfileGetVirtualData(CRawfile* p0, VirtualDeviceType p1, int p2);

    /// <summary>
    /// Int count for a given VirtualDeviceType.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int RawfileCountDevices(CRawfile* p0, VirtualDeviceType p1);

    /// <summary>
    /// Int query on the CBaseIO.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern int BaseIOQueryIntC(CBaseIO* p0);

    /// <summary>
    /// Int query on the CANDIDataFile selected by p1.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int AndiFileQueryInt(CANDIDataFile* p0, int p1);

    /// <summary>
    /// Same signature as MSFileQueryIntA.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern int MSFileQueryIntB(MSNetCDFFile* p0, int p1, int p2);

    /// <summary>
    /// Same signature as ScanEventGetReaction.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern CMSReaction* ScanEventGetReactionB(CScanEvent* p0, int p1);

    /// <summary>
    /// Returns the CVirtualMS* of the raw file, with no caller storage required.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern CVirtualMS* RawfileGetVirtualMS(CRawfile* p0);

    /// <summary>
    /// p1 is caller CScanEvent storage and p2 a scan index, and a CScanEvent* is returned. This
    /// matches the shape of a member that returns an object by value into storage p1.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern CScanEvent* VirtualMSGetScanEvent(CVirtualMS* p0, CScanEvent* p1, _fi_scan_index* p2);

    /// <summary>
    /// Win32 GetDateFormatW. p4 null uses the locale's format, and with p5 = 0 it returns the
    /// needed buffer size in characters including the terminator. Zero means failure.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int GetDateFormatW(uint p0, uint p1, _SYSTEMTIME* p2, char* p3, char* p4, int p5);

    /// <summary>
    /// Writes text into the caller's wide buffer p1 of p2 characters. p1 must have at least that
    /// capacity.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern void RawfileInfoGetText(CRawfileInfo* p0, char* p1, int p2);

    /// <summary>
    /// Wide text setter on a sequence row.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern void SeqRowSetTextB(CSeqRow* p0, char* p1);

    /// <summary>
    /// C runtime fwrite. It returns how many whole items of size p1 were written, and a result
    /// below p2 means an error that ferror confirms.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern uint fwrite(void* p0, uint p1, uint p2, _iobuf* p3);

    /// <summary>
    /// C runtime ferror. It is nonzero once an error has occurred on the stream, until the error is
    /// cleared.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern int ferror(_iobuf* p0);

    /// <summary>
    /// C runtime feof. It becomes nonzero only after a read has tried to go past the end, not when
    /// the position merely reaches it.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal unsafe static extern int feof(_iobuf* p0);

    /// <summary>
    /// C runtime fclose. It flushes and closes, returning 0 or EOF, and the FILE* must not be used
    /// again afterwards.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal unsafe static extern int fclose(_iobuf* p0);

    /// <summary>
    /// C runtime _wfopen_s. It writes the stream to *p0 and returns 0 on success. On failure *p0 is
    /// null, so the return value is what must be checked.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int _wfopen_s(_iobuf** p0, char* p1, char* p2);

    /// <summary>
    /// Wide text setter on a sequence row.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern void SeqRowSetTextC(CSeqRow* p0, char* p1);

    /// <summary>
    /// Wide text setter that also takes an int index.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void SeqRowSetTextWithIndex(CSeqRow* p0, char* p1, int p2);

    /// <summary>
    /// Setter overload of SeqRowTextD. The getter overload returning a CppValueHandle* is declared
    /// below.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void SeqRowTextD(CSeqRow* p0, char* p1);

    /// <summary>
    /// Selects by the int p1 on the CVirtualMS.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void VirtualMSSelect(CVirtualMS* p0, int p1);

    /// <summary>
    /// C runtime _wunlink, the wide form of _unlink. It returns 0 or -1.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int _wunlink(char* p0);

    /// <summary>
    /// C runtime wcsncmp. It compares at most p2 characters and returns negative, zero or positive,
    /// so comparing "abcd" and "abce" with count 3 gives zero.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int wcsncmp(char* p0, char* p1, uint p2);

    /// <summary>
    /// C runtime isspace. It is nonzero for space, tab, newline, vertical tab, form feed and
    /// carriage return, and the argument must be EOF or fit an unsigned char.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern int isspace(int p0);

    /// <summary>
    /// Cdecl function that takes an int and returns an int.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern int IsProfileScan(int p0);

    /// <summary>
    /// Same shape as IsProfileScan.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern int IsCentroidScan(int p0);

    /// <summary>
    /// Fills the CMSScanEvents at p1 from the CVirtualMS and returns an int. p1 needs storage set
    /// up by CreateScanEvents.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern int VirtualMSGetScanEvents(CVirtualMS* p0, CMSScanEvents* p1);

    /// <summary>
    /// Adds the CScanEvent p1 to the collection with two int arguments.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern void ScanEventsAdd(CMSScanEvents* p0, CScanEvent* p1, int p2, int p3);

    /// <summary>
    /// Returns a double* selected by p1. No length travels with it, so reads beyond what native
    /// code provides are unchecked.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern double* ScanEventGetValues(CScanEvent* p0, int p1);

    /// <summary>
    /// Constructor shape initializing CMSScanEvents storage.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern CMSScanEvents* CreateScanEvents(CMSScanEvents* p0);

    /// <summary>
    /// Same two-int shape as VirtualMSSetRange.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void VirtualUVSetRange(CVirtualUV* p0, int p1, int p2);

    /// <summary>
    /// Two-argument overload that fills only the _fi_scan_index.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern int VirtualMSReadScanIndex(CVirtualMS* p0, _fi_scan_index* p1);

    /// <summary>
    /// Matches MFC CFile::Read. It reads up to p2 bytes into p1 and returns the count actually
    /// read, which falls below p2 near the end and is 0 at end of file.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern uint MfcFileRead(CFile* p0, void* p1, uint p2);

    /// <summary>
    /// Teardown for a CFile initialized by OpenMfcFile.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void MfcFileDestroy(CFile* p0);

    /// <summary>
    /// Matches the shape of the MFC CFile constructor taking a name and open flags. That
    /// constructor throws on failure instead of returning null.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern CFile* OpenMfcFile(CFile* p0, char* p1, uint p2);

    /// <summary>
    /// C runtime ungetc. It pushes one character back, and pushing EOF fails and returns EOF.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern int ungetc(int p0, _iobuf* p1);

    /// <summary>
    /// C runtime fputc. It returns the character written, or EOF on error.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern int fputc(int p0, _iobuf* p1);

    /// <summary>
    /// C runtime fgetc. The int result keeps EOF (-1) apart from byte 255, so it must not be
    /// narrowed to a byte before the EOF test.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal unsafe static extern int fgetc(_iobuf* p0);

    /// <summary>
    /// Cdecl call returning a std.locale._Locimp*.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal unsafe static extern std.locale._Locimp* GetGlobalLocale();

    /// <summary>
    /// Cdecl call that takes an int and returns nothing.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void SetExitCode(int p0);

    /// <summary>
    /// Same shape as SetExitCode.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void SetAbortCode(int p0);

    /// <summary>
    /// Raises a C++ exception for the object p0 described by p1. It does not return normally.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

    /// <summary>
    /// Constructor shape for std.exception taking an sbyte** (a pointer to a narrow message
    /// pointer).
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern std.exception* CreateStdException(std.exception* p0, sbyte** p1);

    /// <summary>
    /// MFC AfxMessageBox with wide text, a style in p1 and a help context ID in p2. It returns the
    /// ID of the button pressed, or 0 on failure.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int AfxMessageBox(char* p0, uint p1, uint p2);

    /// <summary>
    /// C runtime wcsftime. It formats the tm using p2 into p0 of p1 characters and returns the
    /// count without the terminator, or 0 if the buffer was too small.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal unsafe static extern uint wcsftime(char* p0, uint p1, char* p2, tm* p3);

    /// <summary>
    /// Win32 GetModuleHandleW. A null p0 gives the handle of the process's executable, and no
    /// reference count is taken, so the handle is not freed.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern HINSTANCE__* GetModuleHandleW(char* p0);

    /// <summary>
    /// Thiscall on a CException. Its name follows the Destroy pattern for MFC exception objects.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern void DeleteMfcException(CException* p0);

    /// <summary>
    /// C++ runtime exception-bookkeeping call, the counterpart to __CxxRegisterExceptionObject,
    /// taking a pointer and an int.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal unsafe static extern void __CxxUnregisterExceptionObject(void* p0, int p1);

    /// <summary>
    /// C++ runtime call returning the size the exception bookkeeping needs, so callers can reserve
    /// that many bytes first.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int __CxxQueryExceptionSize();

    /// <summary>
    /// C++ runtime call that tests the pointer passed and returns an int.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal unsafe static extern int __CxxDetectRethrow(void* p0);

    /// <summary>
    /// C++ runtime call that registers an exception object with the bookkeeping buffer p1.
    /// Registration has to be undone by __CxxUnregisterExceptionObject.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal unsafe static extern int __CxxRegisterExceptionObject(void* p0, void* p1);

    /// <summary>
    /// C++ runtime exception filter taking three pointers and an int and returning an int filter
    /// result.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

    /// <summary>
    /// C runtime _wmakepath_s. It builds a path from drive, directory, name and extension, e.g.
    /// "C:", "\data\", "run1", ".raw" give "C:\data\run1.raw". p1 is the buffer size in characters.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern int _wmakepath_s(char* p0, uint p1, char* p2, char* p3, char* p4, char* p5);

    /// <summary>
    /// C runtime _wsplitpath_s, the reverse of _wmakepath_s: "C:\data\run1.raw" gives "C:",
    /// "\data\", "run1" and ".raw". Each output buffer is followed by its size, and null with size
    /// 0 skips a part.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern int _wsplitpath_s(char* p0, char* p1, uint p2, char* p3, uint p4, char* p5, uint p6, char* p7, uint p8);

    /// <summary>
    /// C runtime wcscpy_s. p1 is the destination size in characters including the terminator, so
    /// copying "abc" needs at least 4. On overflow the destination becomes empty.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int wcscpy_s(char* p0, uint p1, char* p2);

    /// <summary>
    /// C runtime wcscat_s. p1 is the whole destination size, not the space left, so appending "de"
    /// to "abc" needs at least 6.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal unsafe static extern int wcscat_s(char* p0, uint p1, char* p2);

    /// <summary>
    /// C runtime memcpy_s. If p3 exceeds p1 the destination is zeroed and an error is returned
    /// without copying. The ranges must not overlap, which is what memmove is for.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int memcpy_s(void* p0, uint p1, void* p2, uint p3);

    /// <summary>
    /// Win32 MultiByteToWideChar. With p3 = -1 the input is zero-terminated and the terminator is
    /// counted, and with p5 = 0 it returns the characters needed. Zero means failure.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int MultiByteToWideChar(uint p0, uint p1, sbyte* p2, int p3, char* p4, int p5);

    /// <summary>
    /// C runtime malloc. A null return means no memory, and the block must go to free, not to
    /// delete or ReleaseRaw.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void* malloc(uint p0);

    /// <summary>
    /// C runtime free for malloc memory. free(null) does nothing.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void free(void* p0);

    /// <summary>
    /// C runtime _time64. It returns seconds since 1970-01-01 UTC and also stores them at p0 unless
    /// p0 is null.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern long _time64(long* p0);

    /// <summary>
    /// C runtime wcsncat_s. It appends at most p3 characters within total size p1, and _TRUNCATE
    /// works as with wcsncpy_s.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int wcsncat_s(char* p0, uint p1, char* p2, uint p3);

    /// <summary>
    /// C runtime memmove. It copies p2 bytes even when the ranges overlap and returns p0.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void* memmove(void* p0, void* p1, uint p2);

    /// <summary>
    /// Win32 CopyFileW. A nonzero p2 makes the call fail if the destination exists, while zero
    /// overwrites it. Nonzero means success.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int CopyFileW(char* p0, char* p1, int p2);

    /// <summary>
    /// Win32 SetCurrentDirectoryW. The change is process-wide, so relative paths opened by any
    /// thread afterwards resolve against the new directory.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int SetCurrentDirectoryW(char* p0);

    /// <summary>
    /// Cdecl call that takes two wide strings and returns a wide pointer.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal unsafe static extern char* FindWideSubstring(char* p0, char* p1);

    /// <summary>
    /// C runtime _stat64i32 for a narrow path. It fills the struct and returns 0, or -1 with errno
    /// set.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int _stat64i32(sbyte* p0, _stat64i32* p1);

    /// <summary>
    /// Same signature as HeaderSetTimeA.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern void HeaderSetTimeB(CHeader* p0, _SYSTEMTIME* p1);

    /// <summary>
    /// Takes a CppValueHandle* and returns one, the shape of a C++ member that returns a string by
    /// value into caller storage p1. That storage then needs DestroyValueHandle.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern CppValueHandle* HeaderText(CHeader* p0, CppValueHandle* p1);

    /// <summary>
    /// Getter overload of SeqRowTextA, returning a CppValueHandle*.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern CppValueHandle* SeqRowTextA(CSeqRow* p0);

    /// <summary>
    /// Getter overload of SeqRowTextD.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern CppValueHandle* SeqRowTextD(CSeqRow* p0);

    /// <summary>
    /// Getter overload of ReactionValueB.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern double ReactionValueB(CMSReaction* p0);

    /// <summary>
    /// Int query on the CRawfileInfo.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern int RawfileInfoQueryInt(CRawfileInfo* p0);

    /// <summary>
    /// Returns a runheader* directly, while GetVirtualRunHeader returns a CRunHeader* from the same
    /// object type.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern runheader* VirtualDataGetRunHeader(CVirtualData* p0);

    /// <summary>
    /// Getter overload returning SFMSOrder.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern SFMSOrder ScanEventMSOrder(CScanEvent* p0);

    /// <summary>
    /// Getter overload returning SFScanType.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern SFScanType ScanEventScanType(CScanEvent* p0);

    /// <summary>
    /// Getter overload returning SFSourceCID.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern SFSourceCID ScanEventSourceCID(CScanEvent* p0);

    /// <summary>
    /// Returns SFSourceCIDType. This getter has no setter overload here.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern SFSourceCIDType ScanEventSourceCIDType(CScanEvent* p0);

    /// <summary>
    /// Getter overload returning SFTurboScan.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern SFTurboScan ScanEventTurboScan(CScanEvent* p0);

    /// <summary>
    /// Getter overload returning SFIonizationMode.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern SFIonizationMode ScanEventIonizationMode(CScanEvent* p0);

    /// <summary>
    /// Returns SFCorona. No setter for it appears here.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern SFCorona ScanEventCorona(CScanEvent* p0);

    /// <summary>
    /// Returns SFDetector. No setter for it appears here.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern SFDetector ScanEventDetector(CScanEvent* p0);

    /// <summary>
    /// Returns a double from the scan event.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern double ScanEventValueA(CScanEvent* p0);

    /// <summary>
    /// Int query on the scan event. QueryIntB and C share the shape.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int ScanEventQueryIntA(CScanEvent* p0);

    /// <summary>
    /// Same shape as ScanEventQueryIntA.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int ScanEventQueryIntB(CScanEvent* p0);

    /// <summary>
    /// Same shape as ScanEventQueryIntA.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern int ScanEventQueryIntC(CScanEvent* p0);

    /// <summary>
    /// Returns a LabelPeak* with no length. A count must come from another query.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern LabelPeak* RawScanGetLabelPeaks(CRawScan* p0);

    /// <summary>
    /// Int query on the raw scan.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern int RawScanCountB(CRawScan* p0);

    /// <summary>
    /// Returns an untyped pointer, so the caller must know what layout it points to before casting
    /// it.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void* RawScanGetData(CRawScan* p0);

    /// <summary>
    /// Int query on the raw scan.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern int RawScanCountC(CRawScan* p0);

    /// <summary>
    /// Appends the contents of a string source to the handle and returns it.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern CppValueHandle* AppendValueHandle(CppValueHandle* p0, AtlWideStringSource* p1);

    /// <summary>
    /// Passes three unsigned flag words. Bit patterns above 0x7FFFFFFF fit directly because the
    /// parameters are uint.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void BaseIOSetFlags(CBaseIO* p0, uint p1, uint p2, uint p3);

    /// <summary>
    /// Caller storage p1 and an index p2, returning a _fi_scan_index*, the shape of a by-value
    /// return into p1.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern _fi_scan_index* VirtualMSGetScanIndexAt(CVirtualMS* p0, _fi_scan_index* p1, int p2);

    /// <summary>
    /// Same shape as VirtualMSGetScanIndexAt, on a raw file.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern _fi_scan_index* RawfileGetScanIndexAt(CRawfile* p0, _fi_scan_index* p1, int p2);

    /// <summary>
    /// Int query on the raw file.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern int RawfileQueryIntC(CRawfile* p0);

    /// <summary>
    /// Cdecl call returning a CppValueHandle* with no argument.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern CppValueHandle* GetXcaliburVersionString();

    /// <summary>
    /// C runtime _get_timezone. It stores the seconds between UTC and local standard time, positive
    /// west of UTC, e.g. 18000 for UTC-5, and returns 0 on success.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int _get_timezone(int* p0);

    /// <summary>
    /// Teardown for an MSNetCDFFile.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal unsafe static extern void MSFileDestroy(MSNetCDFFile* p0);

    /// <summary>
    /// Win32 lstrlenW. It returns the character count without the terminator, and 0 for a null
    /// pointer.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int lstrlenW(char* p0);

    /// <summary>
    /// C runtime _mktime64. It normalizes out-of-range tm fields, e.g. day 32 of January becomes
    /// February 1, and returns the time or -1 if it cannot be represented.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern long _mktime64(tm* p0);

    /// <summary>
    /// C runtime wcstok_s. The first call passes the string, later calls pass null and the same
    /// context p2. It writes terminators into the string, so p0 must be writable.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern char* wcstok_s(char* p0, char* p1, char** p2);

    /// <summary>
    /// Has no DllImport attribute, so it names no library. Its body must be provided as unmanaged
    /// code within the module itself, and PreserveSig keeps the signature as declared.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void* _getFiberPtrId();

    /// <summary>
    /// C runtime _amsg_exit. It reports the runtime error numbered p0 and ends the process without
    /// returning.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern void _amsg_exit(int p0);

    /// <summary>
    /// Like _getFiberPtrId it has no DllImport. It sets the stack-protection cookie, which must
    /// happen before any function that checks it runs.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    internal static extern void __security_init_cookie();

    /// <summary>
    /// Win32 Sleep for p0 milliseconds. Sleep(0) only gives up the rest of the time slice.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void Sleep(uint p0);

    /// <summary>
    /// C runtime _cexit. It runs exit-time cleanup such as atexit handlers and stream flushing but
    /// leaves the process running.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _cexit();

    /// <summary>
    /// C++ runtime filter used during frame unwinding. It takes the exception pointers and returns
    /// a filter code.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

    /// <summary>
    /// C++ runtime terminate. It calls the terminate handler, which by default aborts the process,
    /// and does not return.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void terminate();

    /// <summary>
    /// C runtime _invalid_parameter_noinfo. It invokes the invalid-parameter handler, which by
    /// default ends the process.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern void _invalid_parameter_noinfo();

    /// <summary>
    /// C runtime _errno. It returns the address of the calling thread's errno, so the value read
    /// through it belongs to this thread only.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int* _errno();

    /// <summary>
    /// C runtime memcpy. It copies p2 bytes and returns p0, and the result is undefined when the
    /// ranges overlap, where memmove must be used.
    /// </summary>
    [DllImport("NativeRuntime", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern void* memcpy(void* p0, void* p1, uint p2);
}
