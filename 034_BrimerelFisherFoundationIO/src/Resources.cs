/*
 * Holds native module handles in static fields shared by every instance, and frees the file-IO
 * resource library through AfxFreeLibrary.
 */
using System;
using System.Runtime.InteropServices;

namespace BrimerelFisher.Foundation.IO
{
	internal partial class Resources : IDisposable
	{
		private static bool ResourcesLoaded;

		private static unsafe HINSTANCE__* hResFileIO;

		private static unsafe HINSTANCE__* hResThis;

		static unsafe Resources()
		{
			hResFileIO = null;
			hResThis = null;
		}

		private unsafe void FreeResourceLibrary()
		{
			if (hResFileIO != null)
			{
				Module1.AfxFreeLibrary(hResFileIO);
				// Clearing the static handle after freeing makes any later free or Dispose call
				// skip it.
				hResFileIO = null;
			}
		}

		public unsafe void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool bool_0)
		{
			// Only an explicit Dispose, passing true, frees the library; with false nothing is
			// released.
			if (bool_0)
			{
				if (hResFileIO != null)
				{
					Module1.AfxFreeLibrary(hResFileIO);
					hResFileIO = null;
				}
			}
		}
	}
}
