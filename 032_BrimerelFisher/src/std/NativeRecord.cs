/*
 * Declares an opaque native record whose copy operation has an empty body, so copying through it
 * changes nothing.
 */
using System.Runtime.CompilerServices;
using Microsoft.VisualC;

namespace std
{
    [NativeCppClass, DebugInfoInPDB, MiscellaneousBits(0x40)]
    internal struct NativeRecord
    {
        [SpecialName]
        public unsafe static void CopyFrom(NativeRecord* destination, NativeRecord* source)
        {
        }
    }
}
