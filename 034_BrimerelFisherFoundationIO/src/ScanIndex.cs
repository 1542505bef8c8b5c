/*
 * Wraps a native scan index pointer, hands it to code in this assembly through op_Implicit, and
 * deletes it on disposal.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace BrimerelFisher.Foundation.IO
{
	public partial class ScanIndex : ICloneable, IDisposable
	{
		private unsafe _fi_scan_index* m_pScanIndex;

		private unsafe void Destroy()
		{
			Module1.delete((void*)this.m_pScanIndex);
		}

		private unsafe void FinalizeNative()
		{
			Module1.delete((void*)this.m_pScanIndex);
		}

		[SpecialName]
		internal unsafe _fi_scan_index* op_Implicit()
		{
			return this.m_pScanIndex;
		}

		public unsafe void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool bool_0)
		{
			// A null pointer means already disposed, so repeated Dispose calls return without
			// deleting twice.
			if (this.m_pScanIndex == null)
				return;
			if (bool_0)
				Module1.delete((void*)this.m_pScanIndex);
			else
				this.FinalizeNative();
			// Nulling the pointer after deletion makes any later Dispose call return at the null
			// check.
			this.m_pScanIndex = null;
		}

		public virtual unsafe object Clone()
		{
			// The clone is built from this object's own native pointer through the pointer
			// constructor.
			return new ScanIndex(this.m_pScanIndex);
		}
	}
}
