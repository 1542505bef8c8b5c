/*
 * Declares three native-marked structs with no fields, each having a static pointer-based copy
 * method.
 */
using System.Runtime.CompilerServices;
using Microsoft.VisualC;

namespace NativeTypes
{
	[MiscellaneousBits(64)]
	[NativeCppClass]
	[DebugInfoInPDB]
	internal struct NativeStructA
	{
		[SpecialName]
		unsafe public static void CopyStructA(NativeStructA* destination, NativeStructA* source)
		{
		}
	}

	[MiscellaneousBits(64)]
	[NativeCppClass]
	[DebugInfoInPDB]
	internal struct NativeStructB
	{
		[SpecialName]
		unsafe public static void CopyStructB(NativeStructB* destination, NativeStructB* source)
		{
		}
	}

	[NativeCppClass]
	[DebugInfoInPDB]
	[MiscellaneousBits(64)]
	internal struct NativeStructC
	{
		[SpecialName]
		unsafe public static void CopyStructC(NativeStructC* destination, NativeStructC* source)
		{
		}
	}
}
