using System;

namespace BrimerelFisher.Foundation.Auditing.RemoteObjectLayer
{
    /// <summary>
    /// This enumeration contains valid flags defined for MEMORY_MAPPED_VIEW_ADDRESS. They are used for CreateFileMapping and CreateFileMappingNuma.
    /// </summary>
    [Flags]
    public enum MapProtectionTypes
    {
        /// <summary>
        /// None defined
        /// </summary>
        None = 0,
        
        /// <summary>
        /// Allows views to be mapped for read-only, copy-on-write, or execute access.
        /// </summary>
        PageReadOnly = 0x02,

        /// <summary>
        /// Allows views to be mapped for read-only, read/write, or execute access.
        /// </summary>
        PageReadWrite = 0x04,

        /// <summary>
        /// Allows views to be mapped for read-only or copy-on-write access.
        /// </summary>
        PageWriteCopy = 0x08,
    
        /// <summary>
        /// Mark as a executable image.
        /// </summary>
        SecImage = 0x1000000,

        /// <summary>
        /// Reserves all pages before making them available for use.
        /// </summary>
        SecReserve = 0x4000000,

        /// <summary>
        /// Allocates physical storage in memory or in the paging file on disk for the specified reserved memory pages.
        /// The function initializes the memory to zero.
        /// </summary>
        SecCommit = 0x8000000,

        /// <summary>
        /// Pages written to the region are not cached with cache settings defined for that page's protection, but use WriteCombine behaviour.
        /// This should be used for uncached memory or non temporal writes.
        /// </summary>
        SecNoCache = 0x10000000
    }
}
