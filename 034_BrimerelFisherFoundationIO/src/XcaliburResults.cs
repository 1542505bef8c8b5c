/*
 * Holds a pointer to a native result-file object and exposes the peaks, header, processing method,
 * raw-file info, sample, file name and status flags kept in internal fields as get-only
 * properties. The teardown methods and the disposing branch of Dispose(bool) release the native
 * object the same way: call DestroyResultFile, free the memory with Delete, then null the pointer
 * so a later teardown skips it. Dispose() runs the disposing path and then suppresses
 * finalization, while Dispose(false) goes through FinalizeResults. Clone deep-copies the child
 * objects and gives the copy no native pointer, so disposing a clone releases nothing native.
 */
using System;
using System.Collections.Concurrent;
using Microsoft.VisualC;
using System.Resources;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using BrimerelFisher.Foundation.IO;

namespace BrimerelFisher.Foundation.IO
{
    public partial class XcaliburResults : ICloneable, IDisposable
    {
        // Methods
        private unsafe void DestroyResults()
        {
            // The pointer is read once; null means no native object is held any more, so the block
            // is skipped and a second call does nothing.
            CRsltFile* pRsltFile = this.pRsltFile;
            if (pRsltFile != null)
            {
                CRsltFile* cPtr2 = pRsltFile;
                // The native result file is torn down before Delete frees its memory; doing the
                // two in the other order would hand DestroyResultFile memory that was already
                // freed.
                NativeMethods.DestroyResultFile(cPtr2);
                NativeMethods.Delete((void*)cPtr2);
                // Clearing the field is what turns any later call of this or the other teardown
                // methods into a no-op.
                this.pRsltFile = null;
            }
        }
        /// <summary>
        /// Same three release steps as DestroyResults; this is the method Dispose(bool) calls when
        /// disposing is false.
        /// </summary>
        private unsafe void FinalizeResults()
        {
            CRsltFile* pRsltFile = this.pRsltFile;
            if (pRsltFile != null)
            {
                CRsltFile* cPtr2 = pRsltFile;
                NativeMethods.DestroyResultFile(cPtr2);
                NativeMethods.Delete((void*)cPtr2);
                this.pRsltFile = null;
            }
        }
        /// <summary>
        /// Another copy of the same release steps on the same field, so whichever teardown method
        /// runs first does the work and the rest find a null pointer.
        /// </summary>
        private unsafe void CloseResults()
        {
            CRsltFile* pRsltFile = this.pRsltFile;
            if (pRsltFile != null)
            {
                CRsltFile* cPtr2 = pRsltFile;
                NativeMethods.DestroyResultFile(cPtr2);
                NativeMethods.Delete((void*)cPtr2);
                this.pRsltFile = null;
            }
        }

        // Properties
        public XcaliburDetectedQualPeakCollection DetectedQualPeaks
        {
            get
            {
                return this.m_DetectedQualPeaks;
            }
        }
        public XcaliburDetectedQuanPeakCollection DetectedQuanPeaks
        {
            get
            {
                return this.m_DetectedQuanPeaks;
            }
        }
        public string FileName
        {
            get
            {
                return this.m_FileName;
            }
        }
        public XcaliburHeader Header
        {
            get
            {
                return this.m_Header;
            }
        }
        public bool LibrarySearchPerformed
        {
            // U1 marshals the bool as a single byte for native callers instead of the default
            // four-byte value; each flag property below carries the same attribute.
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.m_LibrarySearchPerformed;
            }
        }
        public bool NewFile
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.m_NewFile;
            }
        }
        public bool QualPeakDetectionPerformed
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.m_QualPeakDetectionPerformed;
            }
        }
        public bool QualPerformed
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.m_QualPerformed;
            }
        }
        public bool QuanPerformed
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.m_QuanPerformed;
            }
        }
        public bool SpecEnhancementPerformed
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.m_SpecEnhancementPerformed;
            }
        }
        public XcaliburProcessingMethod ProcessingMethod
        {
            get
            {
                return this.m_ProcessingMethod;
            }
        }
        public XcaliburRawInfo RawInfo
        {
            get
            {
                return this.m_RawInfo;
            }
        }
        public XcaliburSample Sample
        {
            get
            {
                return this.m_Sample;
            }
        }

        // Static Methods
        public static XcaliburResults FromFile(string fileName)
        {
            // Always passes true as the constructor's second argument, whereas
            // XcaliburXQN.FromFile lets the caller pick that value.
            return new XcaliburResults(fileName, true);
        }

        // Data members
        private unsafe CRsltFile* pRsltFile;
        private static Resources ResLoader;

        /// <summary>
        /// These fields are internal, so other code in this assembly can set them, while the public
        /// properties above only read them.
        /// </summary>
        internal XcaliburDetectedQualPeakCollection m_DetectedQualPeaks;
        internal XcaliburDetectedQuanPeakCollection m_DetectedQuanPeaks;
        internal string m_FileName;
        internal XcaliburHeader m_Header;
        internal bool m_LibrarySearchPerformed;
        internal bool m_NewFile;
        internal XcaliburProcessingMethod m_ProcessingMethod;
        internal bool m_QualPeakDetectionPerformed;
        internal bool m_QualPerformed;
        internal bool m_QuanPerformed;
        internal XcaliburRawInfo m_RawInfo;
        internal XcaliburSample m_Sample;
        internal bool m_SpecEnhancementPerformed;
        internal bool m_ReadOnly;

        #region ICloneable Members

        public virtual object Clone()
        {
            // MemberwiseClone copies the native reader pointer, which is then cleared on the
            // clone so that only the original owns and frees the native reader. Flags and the file name are copied
            // directly. Each non-null child object below is cloned, so edits to one copy's
            // children do not reach the other, and null children stay null.
            XcaliburResults dst = (XcaliburResults)this.MemberwiseClone();
            unsafe
            {
                dst.pRsltFile = null;
            }
            if (this.m_DetectedQualPeaks != null)
            {
                dst.m_DetectedQualPeaks = (XcaliburDetectedQualPeakCollection)this.m_DetectedQualPeaks.Clone();
            }
            if (this.m_DetectedQuanPeaks != null)
            {
                dst.m_DetectedQuanPeaks = (XcaliburDetectedQuanPeakCollection)this.m_DetectedQuanPeaks.Clone();
            }
            if (this.m_Header != null)
            {
                dst.m_Header = (XcaliburHeader)this.m_Header.Clone();
            }
            if (this.m_ProcessingMethod != null)
            {
                dst.m_ProcessingMethod = (XcaliburProcessingMethod)this.m_ProcessingMethod.Clone();
            }
            if (this.m_RawInfo != null)
            {
                dst.m_RawInfo = (XcaliburRawInfo)this.m_RawInfo.Clone();
            }
            if (this.m_Sample != null)
            {
                dst.m_Sample = (XcaliburSample)this.m_Sample.Clone();
            }
            return dst;
        }
        #endregion
        #region IDisposable Members

        [HandleProcessCorruptedStateExceptions]
        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Both branches release the native object the same way; only the native pointer is
            // dealt with here, and the managed child objects are left for the garbage collector.
            if (disposing)
            {
                CRsltFile* pRsltFile = this.pRsltFile;
                if (pRsltFile != null)
                {
                    CRsltFile* cPtr2 = pRsltFile;
                    NativeMethods.DestroyResultFile(cPtr2);
                    NativeMethods.Delete((void*)cPtr2);
                    this.pRsltFile = null;
                }
            }
            else
            {
                this.FinalizeResults();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            // Called after the native object has been freed, so the runtime does not also run
            // finalization for this object.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
