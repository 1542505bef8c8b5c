/*
 * Holds one library name fixed at construction. The constructor is private, so instances come only
 * from the internal factory. Clone makes a shallow copy that shares the name string.
 */
using System;

namespace BrimerelFisher.Foundation.IO
{
	public class XcaliburAvailableLibrary : ICloneable
	{
		private string m_LibraryName;

		private XcaliburAvailableLibrary(string libraryname)
		{
			m_LibraryName = libraryname;
		}

		public string LibraryName => m_LibraryName;

		internal static XcaliburAvailableLibrary FromXcaliburAvailableLibrary(string libraryname)
		{
			return new XcaliburAvailableLibrary(libraryname);
		}

		public virtual object Clone()
		{
			return MemberwiseClone();
		}
	}
}
