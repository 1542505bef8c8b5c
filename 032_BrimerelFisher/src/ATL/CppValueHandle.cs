/*
 * Declares a 4-byte native value handle that exposes no fields. Copying it is forwarded to
 * Module1.CreateValueHandle and releasing it to Module1.DestroyValueHandle, each given the raw
 * pointers.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

namespace ATL
{
    [StructLayout(LayoutKind.Sequential, Size=4)]
    [NativeCppClass, DebugInfoInPDB, MiscellaneousBits(0x40)]
    public struct CppValueHandle
    {
        [SpecialName]
        public unsafe static void CopyFrom(CppValueHandle* destination, CppValueHandle* source)
        {
            Module1.CreateValueHandle(destination, source);
        }

        [SpecialName]
        public unsafe static void Release(CppValueHandle* handle)
        {
            Module1.DestroyValueHandle(handle);
        }
    }
}
