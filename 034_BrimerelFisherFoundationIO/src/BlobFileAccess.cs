/*
 * Holds a temporary blob path and size that start as null and zero; both properties are read-only,
 * so nothing outside the class can change them.
 */
using System.Diagnostics.CodeAnalysis;
using BrimerelFisher.Foundation.StringUtilities;


namespace BrimerelFisher.Foundation.IO
{
	public class BlobFileAccess
	{
		private string m_sTempBlobPath;
		private int m_iTempBlobSize;
		
		public BlobFileAccess()
		{
			m_iTempBlobSize = 0;
			m_sTempBlobPath = null;
		}
		
		// Accessor
		
		
		public string TempBlobPath
		{
			get
			{
				return m_sTempBlobPath;
			}
		}
		
		public int TempBlobSize
		{
			get
			{
				return m_iTempBlobSize;
			}
		}
	}
}
