/*
 * Wraps one eight-byte native value whose copy and release operations both pass raw pointers
 * straight to Module1 helpers, so callers need unsafe code.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

namespace NativeInterop
{
	[NativeCppClass]
	[DebugInfoInPDB]
	[MiscellaneousBits(64)]
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	internal struct NativeHandle
	{
		/// <summary>
		/// The single long field fills the declared eight-byte size.
		/// </summary>
		private long value;

		[SpecialName]
		unsafe public static void CopyHandle(NativeHandle* destination, NativeHandle* source)
		{
			Module1.CopyNativeHandle(destination, source);
		}

		[SpecialName]
		unsafe public static void ReleaseHandle(NativeHandle* handle)
		{
			Module1.DestroyNativeHandle(handle);
		}
	}
}
