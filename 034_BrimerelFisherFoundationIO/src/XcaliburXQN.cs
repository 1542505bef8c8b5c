/*
 * Holds a pointer to a native XQN file and exposes its file name, new-file flag, header, bracket
 * groups and bracketing type through get-only properties backed by internal fields. FromFile
 * passes the file name and the read-only choice straight to a constructor, Clone copies the object
 * without the native pointer, and Dispose calls Dispose(true) before suppressing finalization.
 */
using System;
using System.Collections.Concurrent;
using Microsoft.VisualC;
using System.Resources;
using System.Runtime.InteropServices;
using BrimerelFisher.Foundation.IO;

namespace BrimerelFisher.Foundation.IO
{
    public partial class XcaliburXQN : ICloneable, IDisposable
    {
        // Properties
        public bool NewFile
        {
            // U1 marshals the flag as a single byte for native callers rather than the default
            // four-byte bool.
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.m_IsNewFile;
            }
        }
        public string FileName
        {
            get
            {
                return this.m_FileName;
            }
        }
        public XcaliburBracketGroupCollection BracketGroups
        {
            get
            {
                return this.m_bracketColl;
            }
        }
        public XcaliburHeader Header
        {
            get
            {
                return this.m_header;
            }
        }
        public XcaliburBracketType BrackettingType
        {
            get
            {
                return this.m_bracketTypes;
            }
        }

        // Methods
        public virtual object Clone()
        {
            // The native file pointer is cleared on the clone, so only the original closes it.
            // Only the bracket group collection and the header are cloned, and only when they are
            // not null.
            XcaliburXQN dst = (XcaliburXQN)this.MemberwiseClone();
            unsafe
            {
                dst.pXcaliburQuanFile = null;
            }
            if (this.m_bracketColl != null)
            {
                dst.m_bracketColl = (XcaliburBracketGroupCollection)this.m_bracketColl.Clone();
            }
            if (this.m_header != null)
            {
                dst.m_header = (XcaliburHeader)this.m_header.Clone();
            }
            return dst;
        }

        // Static Methods
        public static XcaliburXQN FromFile(string fileName, [MarshalAs(UnmanagedType.U1)] bool @readonly)
        {
            // The flag is forwarded as given; the @ prefix is needed because readonly is a C#
            // keyword.
            return new XcaliburXQN(fileName, @readonly);
        }

        // Data members
        private unsafe CXQNFile* pXcaliburQuanFile;
        private static Resources ResLoader;

        internal string m_FileName;
        internal bool m_IsNewFile;
        internal XcaliburBracketGroupCollection m_bracketColl;
        internal XcaliburHeader m_header;
        internal XcaliburBracketType m_bracketTypes;

        #region IDisposable Members

        public void Dispose()
        {
            // Release work is done by the Dispose(bool) overload with disposing set to true;
            // finalization is suppressed afterwards so the runtime does not also finalize this
            // object.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
