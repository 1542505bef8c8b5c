/*
 * Declares an opaque native token whose copy operation is empty and writes nothing to the
 * destination.
 */
using System.Runtime.CompilerServices;
using Microsoft.VisualC;

namespace std
{
    [NativeCppClass, MiscellaneousBits(0x40), DebugInfoInPDB]
    internal struct NativeToken
    {
        [SpecialName]
        public unsafe static void CopyFrom(NativeToken* destination, NativeToken* source)
        {
        }
    }
}
