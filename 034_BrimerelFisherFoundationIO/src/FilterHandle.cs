/*
 * Wraps a raw native CFilter pointer in a disposable object, so that Dispose or Reset tear the
 * filter down and free it. Get and the member-selection operator hand out the pointer without
 * giving up ownership.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace BrimerelFisher.Foundation.IO
{
	/// <summary>
	/// Sole owner of one native CFilter; every release path runs DestroyFilter then delete and then nulls the
	/// pointer, so the filter is never freed twice.
	/// </summary>
	internal class FilterHandle : IDisposable
	{
		/// <summary>
		/// Null means no filter is owned, and each teardown path checks for it before calling into
		/// Module1.
		/// </summary>
		private unsafe CFilter* m_ptr;

		public unsafe FilterHandle()
		{
			m_ptr = null;
		}

		private unsafe void DestroyFilter()
		{
			CFilter* ptr = m_ptr;
			if (ptr != null)
			{
				Module1.DestroyFilter(ptr);
				Module1.delete((void*)ptr);
			}
			m_ptr = null;
		}

		private unsafe void FinalizeFilter()
		{
			CFilter* ptr = m_ptr;
			if (ptr != null)
			{
				Module1.DestroyFilter(ptr);
				Module1.delete((void*)ptr);
			}
			m_ptr = null;
		}

		[SpecialName]
		public static unsafe CFilter* op_MemberSelection(FilterHandle p)
		{
			return p.m_ptr;
		}

		public unsafe CFilter* Get()
		{
			return m_ptr;
		}

		public unsafe void Reset(CFilter* ptr)
		{
			// The old filter is destroyed before the new pointer is stored, so the handle takes
			// ownership of ptr; passing null just empties it.
			CFilter* ptr2 = m_ptr;
			if (ptr2 != null)
			{
				Module1.DestroyFilter(ptr2);
				Module1.delete((void*)ptr2);
			}
			m_ptr = ptr;
		}

		public unsafe void Reset()
		{
			CFilter* ptr = m_ptr;
			if (ptr != null)
			{
				Module1.DestroyFilter(ptr);
				Module1.delete((void*)ptr);
			}
			m_ptr = null;
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// Both branches run the same teardown, and the false branch goes through
			// FinalizeFilter.
			if (disposing)
			{
				CFilter* ptr = m_ptr;
				if (ptr != null)
				{
					Module1.DestroyFilter(ptr);
					Module1.delete((void*)ptr);
				}
				m_ptr = null;
			}
			else
			{
				FinalizeFilter();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			// After an explicit dispose the native filter is already gone, so finalization is
			// suppressed.
			GC.SuppressFinalize(this);
		}
	}
}
