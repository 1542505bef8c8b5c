using System.Runtime.InteropServices;

/// <summary>
/// The image's own native code that the record classes call: the C runtime's new, delete, free and
/// bounded string copies (stubs/NativeRuntime stands in for the runtime).
/// </summary>
internal static unsafe class Module1
{
    [DllImport("NativeRuntime", EntryPoint = "new")]
    internal static extern void* @new(uint size);

    [DllImport("NativeRuntime")]
    internal static extern void delete(void* p);

    [DllImport("libc")]
    internal static extern void free(void* p);

    [DllImport("NativeRuntime")]
    internal static extern int strcpy_s(sbyte* dest, uint size, sbyte* src);

    [DllImport("NativeRuntime")]
    internal static extern int strncpy_s(sbyte* dest, uint size, sbyte* src, uint count);
}

// The native records the classes point at; their layout is only known through the byte offsets
// that the accessors use.
internal struct _LAPFile { }
internal struct _LAPHeader { }
internal struct _LAPIndex { }
internal struct _LAPEntry { }
internal struct _LAPPointer { }
internal struct _LAPType { }
internal struct _LibEntry { }
internal struct _LibID { }
internal struct _MassList { }
