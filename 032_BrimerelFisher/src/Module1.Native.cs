using System;
using System.Runtime.InteropServices;
using ATL;
using std;

/// <summary>
/// The image's native functions that the managed code calls and Module1.cs does not declare.
/// Their native code is gone (stubs/NativeRuntime stands in for the C runtime only), so a call
/// into one of them ends in EntryPointNotFoundException.
/// </summary>
internal partial class Module1
{
    internal static int ats;

    // The managed C runtime's exit list: the function runs when the process exits.
    internal static unsafe void _atexit_m(delegate*<void> function)
    {
        IntPtr f = (IntPtr)function;
        AppDomain.CurrentDomain.ProcessExit += (sender, e) => ((delegate*<void>)f)();
    }

    [DllImport("NativeRuntime")]
    internal static extern void ExitCleanupA();
    [DllImport("NativeRuntime")]
    internal static extern void ExitCleanupB();
    [DllImport("NativeRuntime")]
    internal static extern void ExitCleanupC();
    [DllImport("NativeRuntime")]
    internal static extern unsafe void AssignString(NativeBuffer* destination, NativeBuffer* source);
    [DllImport("NativeRuntime")]
    internal static extern unsafe void ResetStringState(NativeBuffer* buffer, [MarshalAs(UnmanagedType.U1)] bool release, int size);
    [DllImport("NativeRuntime")]
    internal static extern unsafe FCMassLabExpInfo* ConstructMassLabExpInfo(FCMassLabExpInfo* info, char* path);
    [DllImport("NativeRuntime")]
    internal static extern unsafe void DestroyMassLabScanIndexData(FCMassLabScanIndexData* data);
    [DllImport("NativeRuntime")]
    internal static extern unsafe int ReadScanIndexData(FCMassLabScanIndexData* data, FCMassLabScanIndexData.MassLabFuncIndexData* index, CVirtualMS* ms, uint peaks, int scan);
    [DllImport("NativeRuntime")]
    internal static extern unsafe FCMassLabFuncInfo* ConstructMassLabFuncInfo(FCMassLabFuncInfo* info, char* path);
    [DllImport("NativeRuntime")]
    internal static extern void FreeMassLabDataBuffers(int first, int second, int third);
    [DllImport("NativeRuntime")]
    internal static extern unsafe int ParseMassLabDataRecords(FCMassLabData* data);
    [DllImport("NativeRuntime")]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool EndStreamWrite(StdFileStream* stream);
    [DllImport("NativeRuntime")]
    internal static extern unsafe void AssignStringFill(StdString* s, uint count, sbyte ch);
    [DllImport("NativeRuntime")]
    internal static extern unsafe StdCodecvtFacet* GetCodecvtFacet(std.locale* loc);
    [DllImport("NativeRuntime")]
    internal static extern void IncrementLocaleReference(int locale);
}

internal partial class Module1
{
    // The native converter's entry: source file and format to destination file and format.
    [DllImport("NativeRuntime")]
    internal static extern unsafe int ConvertFile(OConvert* converter, char* source, int sourceFormat, char* destination, int destinationFormat);
}
