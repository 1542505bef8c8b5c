/*
 * Imports an IUnknown-based COM interface; method order must match the native vtable, so members
 * cannot be reordered.
 */
using System;
using System.Runtime.InteropServices;

namespace BrimerelFisher.Foundation.Devices.COM
{
	[
		ComImport,
		Guid("5319914a-a6a3-48b7-be25-b80efd8e97fe"),
		InterfaceType(ComInterfaceType.InterfaceIsIUnknown)
	]
	public interface ICFR21Part11_E
	{
		void SetStartPoint();
		void ProduceDifferences([In, Out] string[,] differenceList, bool resetStartPoint);
	}

}
