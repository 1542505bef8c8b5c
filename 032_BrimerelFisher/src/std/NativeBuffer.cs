/*
 * Declares an opaque 28-byte (0x1c) native buffer. Copying it forwards to Module1.AssignString,
 * and resetting it calls Module1.ResetStringState with true and 0.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

namespace std
{
    [StructLayout(LayoutKind.Sequential, Size=0x1c), UnsafeValueType, NativeCppClass, DebugInfoInPDB, MiscellaneousBits(0x40)]
    internal struct NativeBuffer
    {
        [SpecialName]
        public unsafe static void CopyFrom(NativeBuffer* destination, NativeBuffer* source)
        {
            Module1.AssignString(destination, source);
        }

        [SpecialName]
        public unsafe static void Reset(NativeBuffer* buffer)
        {
            Module1.ResetStringState(buffer, true, 0);
        }
    }
}
