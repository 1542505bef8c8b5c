/*
 * Wraps a native library-identification record: five 32-bit integers at bytes 0 to 19, followed by
 * four 256-byte inline ANSI name buffers at offsets 20, 276, 532 and 788. Properties read and
 * write these fields directly through the internal libId pointer, which must be bound before any
 * property is used. The isclosecalled flag decides whether disposal frees the record. Dispose()
 * frees the record with Module1.free and nulls the pointer only while the flag is false, and the
 * finalizer path releases nothing.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.CompilerServices;
using System.Resources;
namespace BrimerelFisher.Foundation.Mlap
{
    public class LibIDStruct : IDisposable
    {
        internal unsafe _LibID* libId;
        /// <summary>
        /// When true, Dispose leaves libId allocated and in place.
        /// </summary>
        internal Boolean isclosecalled;

        internal Boolean IsCloseCalled
        {
            [return: MarshalAsAttribute(UnmanagedType.U1)]
            get { return this.isclosecalled; }
            [param: MarshalAsAttribute(UnmanagedType.U1)]
            set { this.isclosecalled = value; }
        }

        /// <summary>
        /// Frees the record with Module1.free and nulls the pointer, unless isclosecalled is set.
        /// </summary>
        private unsafe void __DeleteCore()
        {
            if (!this.isclosecalled)
            {
                void* _pv = (void*)(this.libId);
                Module1.free(_pv);
                this.libId = null;
            }
        }
        public unsafe int DatabaseFile
        {
            get
            {
                _LibID* libId = this.libId;
                // The ints fill bytes 0 to 19 in this order: DatabaseFile, DatabaseIndexFile,
                // PointerFile, PointerIndexFile and TotalEntries.
                return *((int*)libId);
            }
            set
            {
                _LibID* libId = this.libId;
                *((int*)libId) = value;
            }
        }
        public unsafe int DatabaseIndexFile
        {
            get
            {
                _LibID* libId = this.libId;
                return *(int*)((int*)libId + 1);
            }
            set
            {
                _LibID* libId = this.libId;
                *(int*)((int*)libId + 1) = value;
            }
        }
        public unsafe int PointerFile
        {
            get
            {
                _LibID* libId = this.libId;
                return *(int*)((int*)libId + 2);
            }
            set
            {
                _LibID* libId = this.libId;
                *(int*)((int*)libId + 2) = value;
            }
        }
        public unsafe int PointerIndexFile
        {
            get
            {
                _LibID* libId = this.libId;
                return *(int*)((int*)libId + 3);
            }
            set
            {
                _LibID* libId = this.libId;
                *(int*)((int*)libId + 3) = value;
            }
        }
        public unsafe int TotalEntries
        {
            get
            {
                _LibID* libId = this.libId;
                return *(int*)((int*)libId + 4);
            }
            set
            {
                _LibID* libId = this.libId;
                *(int*)((int*)libId + 4) = value;
            }
        }
        public unsafe String DatabaseName
        {
            get
            {
                // Each name is an inline buffer 256 bytes long, which is why the offsets step by
                // 256: 20, 276, 532 and 788.
                _LibID* _this1 = (_LibID*)((sbyte*)this.libId + 20);
                if (_this1 != null)
                    return new String((sbyte*)_this1);
                else
                    return "";
            }
            set
            {
                if (!String.IsNullOrEmpty(value))
                {
                    IntPtr val = Marshal.StringToHGlobalAnsi(value);
                    sbyte* iPtr = (sbyte*)val.ToPointer();
                    // The copy is bounded at 256 bytes, including the terminator. A null or empty
                    // value leaves the buffer untouched.
                    Module1.strcpy_s((sbyte*)this.libId + 20, 256, iPtr);
                    IntPtr ptr1 = new IntPtr(iPtr);
                    Marshal.FreeHGlobal(ptr1);
                }
            }
        }
        public unsafe String DatabaseIndexName
        {
            get
            {
                _LibID* _this1 = (_LibID*)((sbyte*)this.libId + 276);
                if (_this1 != null)
                    return new String((sbyte*)_this1);
                else
                    return "";
            }
            set
            {
                if (!String.IsNullOrEmpty(value))
                {
                    IntPtr val = Marshal.StringToHGlobalAnsi(value);
                    sbyte* iPtr = (sbyte*)val.ToPointer();
                    Module1.strcpy_s((sbyte*)this.libId + 276, 256, iPtr);
                    IntPtr ptr1 = new IntPtr(iPtr);
                    Marshal.FreeHGlobal(ptr1);
                }
            }
        }
        public unsafe String PointerName
        {
            get
            {
                _LibID* _this1 = (_LibID*)((sbyte*)this.libId + 532);
                if (_this1 != null)
                    return new String((sbyte*)_this1);
                else
                    return "";
            }
            set
            {
                if (!String.IsNullOrEmpty(value))
                {
                    IntPtr val = Marshal.StringToHGlobalAnsi(value);
                    sbyte* iPtr = (sbyte*)val.ToPointer();
                    Module1.strcpy_s((sbyte*)this.libId + 532, 256, iPtr);
                    IntPtr ptr1 = new IntPtr(iPtr);
                    Marshal.FreeHGlobal(ptr1);
                }
            }
        }
        public unsafe String PointerIndexName
        {
            get
            {
                _LibID* _this1 = (_LibID*)((sbyte*)this.libId + 788);
                if (_this1 != null)
                    return new String((sbyte*)_this1);
                else
                    return "";
            }
            set
            {
                if (!String.IsNullOrEmpty(value))
                {
                    IntPtr val = Marshal.StringToHGlobalAnsi(value);
                    sbyte* iPtr = (sbyte*)val.ToPointer();
                    Module1.strcpy_s((sbyte*)this.libId + 788, 256, iPtr);
                    IntPtr ptr1 = new IntPtr(iPtr);
                    Marshal.FreeHGlobal(ptr1);
                }
            }
        }

        /// <summary>
        /// Only a call with disposing set to true frees anything. The finalizer passes false and so
        /// releases nothing.
        /// </summary>
        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                if (!this.isclosecalled)
                {
                    {
                        void* _pv = (void*)(this.libId);
                        Module1.free(_pv);
                    }
                    // After this line every property dereferences null, so the wrapper must not be
                    // used after Dispose.
                    this.libId = null;
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~LibIDStruct()
        {
            Dispose(false);
        }
    }
}
