/*
 * Wraps a native calibration file handle and exposes its calibration entries as a managed list
 * that can be indexed, enumerated and cloned. The two native pointers are the shared state. The
 * three private close helpers and Dispose(true) all run the same steps: close the file, free it
 * through XcaliburCalibrationCollection_delete, then null both pointers. A second call therefore
 * finds null and does nothing. Clone copies the managed data deeply but detaches the copy from the
 * native handle, so ownership stays with the original. Callers should Dispose the instance once
 * they are done with the file.
 */
namespace BrimerelFisher.Foundation.IO
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    public partial class XcaliburCalibrationCollection : ICloneable, IEnumerable<XcaliburCalibrationData>, IDisposable
    {
        private static Resources ResLoader;
        /// <summary>
        /// The native handle this instance owns. It is non-null only while the file is open, and it
        /// is the only pointer the close paths free.
        /// </summary>
        private unsafe CCalibrationFile* pCalibrationFile;
        /// <summary>
        /// Cleared together with pCalibrationFile on close, but none of the close paths here free
        /// it on its own.
        /// </summary>
        private unsafe CCalibrationData* pCalibrationData;
        private List<XcaliburCalibrationData> m_CalibrationData;
        /// <summary>
        /// Count reports this stored value, not m_CalibrationData.Count, so the two agree only if
        /// whatever fills the list also sets this field.
        /// </summary>
        private int m_Count;
        private string m_FileName;
        private XcaliburHeader m_Header;
        private bool m_NewFile;
        private bool m_ReadOnly;

        /// <summary>
        /// The pointer is copied to a local first, so the close and free calls use the saved
        /// address and the fields can be nulled afterwards.
        /// </summary>
        private unsafe void DisposeCalibration()
        {
            CCalibrationFile* pCalibrationFile = this.pCalibrationFile;
            if (pCalibrationFile != null)
            {
                CCalibrationFile* pCalibrationFileRef = pCalibrationFile;
                CCalibrationFile_CloseCalibration(pCalibrationFileRef);
                XcaliburCalibrationCollection_delete((IntPtr) ((void*) pCalibrationFileRef));
                this.pCalibrationFile = null;
                this.pCalibrationData = null;
            }
        }

        /// <summary>
        /// Runs the same close-then-free sequence as DisposeCalibration and is the path taken by
        /// Dispose(false).
        /// </summary>
        private unsafe void FinalizeCalibration()
        {
            CCalibrationFile* pCalibrationFile = this.pCalibrationFile;
            if (pCalibrationFile != null)
            {
                CCalibrationFile* pCalibrationFileRef = pCalibrationFile;
                CCalibrationFile_CloseCalibration(pCalibrationFileRef);
                XcaliburCalibrationCollection_delete((IntPtr) ((void*) pCalibrationFileRef));
                this.pCalibrationFile = null;
                this.pCalibrationData = null;
            }
        }

        private unsafe void CloseCalibration()
        {
            CCalibrationFile* pCalibrationFile = this.pCalibrationFile;
            if (pCalibrationFile != null)
            {
                CCalibrationFile* pCalibrationFileRef = pCalibrationFile;
                CCalibrationFile_CloseCalibration(pCalibrationFileRef);
                XcaliburCalibrationCollection_delete((IntPtr) ((void*) pCalibrationFileRef));
                this.pCalibrationFile = null;
                this.pCalibrationData = null;
            }
        }

        /// <summary>
        /// Builds a collection for the named file by passing true as the constructor's second
        /// argument.
        /// </summary>
        public static XcaliburCalibrationCollection FromFile(string fileName)
        {
            return new XcaliburCalibrationCollection(fileName, true);
        }

        public virtual object Clone()
        {
            XcaliburCalibrationCollection collection = (XcaliburCalibrationCollection) base.MemberwiseClone();
            unsafe
            {
                // MemberwiseClone copied the native pointers. Nulling them stops the clone from
                // closing or freeing a file that the original still owns and will free itself.
                collection.pCalibrationFile = null;
                collection.pCalibrationData = null;
            }
            XcaliburHeader header = this.m_Header;
            if (header != null)
            {
                // The header and each entry are cloned, so changes made through the copy do not
                // reach the original. A null list stays null in the copy.
                collection.m_Header = (XcaliburHeader) header.Clone();
            }
            if (this.m_CalibrationData != null)
            {
                collection.m_CalibrationData = new List<XcaliburCalibrationData>();
                foreach (XcaliburCalibrationData data in this.m_CalibrationData)
                {
                    collection.m_CalibrationData.Add((XcaliburCalibrationData)data.Clone());
                }
            }
            return collection;
        }

        /// <summary>
        /// This indexer is zero-based, unlike the one-based getters on XcaliburDetectedQuanPeak. An
        /// out-of-range index throws ArgumentOutOfRangeException from List.
        /// </summary>
        [IndexerName("Items")]
        public XcaliburCalibrationData this[int index]
        {
            get
            {
                return this.m_CalibrationData[index];
            }
            set
            {
                this.m_CalibrationData[index] = value;
            }
        }

        public virtual IEnumerator<XcaliburCalibrationData> GetEnumerator()
        {
            return this.m_CalibrationData.GetEnumerator();
        }

        public virtual IEnumerator IEnumerable_GetEnumerator()
        {
            return this.m_CalibrationData.GetEnumerator();
        }

        /// <summary>
        /// The explicit non-generic implementation forwards to the public virtual method, so a
        /// subclass override also changes enumeration through IEnumerable.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.IEnumerable_GetEnumerator();
        }

        public XcaliburCalibrationData Item(int index)
        {
            return this.m_CalibrationData[index];
        }

        public int Count
        {
            get
            {
                return this.m_Count;
            }
        }

        public XcaliburHeader Header
        {
            get
            {
                return this.m_Header;
            }
        }

        public string FileName
        {
            get
            {
                return this.m_FileName;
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

        /// <summary>
        /// With disposing true, the file is closed and freed inline. With false, the same steps run
        /// through FinalizeCalibration.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                CCalibrationFile* pCalibrationFile = this.pCalibrationFile;
                if (pCalibrationFile != null)
                {
                    CCalibrationFile* pCalibrationFileRef = pCalibrationFile;
                    CCalibrationFile_CloseCalibration(pCalibrationFileRef);
                    XcaliburCalibrationCollection_delete((IntPtr) ((void*) pCalibrationFileRef));
                    this.pCalibrationFile = null;
                    this.pCalibrationData = null;
                }
            }
            else
            {
                this.FinalizeCalibration();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            // Called after the native file is released, so the runtime does not run finalization
            // cleanup again for this object.
            GC.SuppressFinalize(this);
        }

        static XcaliburCalibrationCollection()
        {
        }
    }
}
