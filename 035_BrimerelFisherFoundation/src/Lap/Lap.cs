/*
 * Exposes fixed-layout native records (pointer, file, header, index, entry and type records) as
 * managed classes, each holding one internal pointer and reading or writing fields at fixed byte
 * offsets through unsafe casts. The pointer fields are internal and are assigned elsewhere in the
 * assembly. Every accessor dereferences its pointer without a null check, so a wrapper must be
 * bound to a record before any property is used. String properties convert between .NET strings
 * and ANSI bytes through Marshal.StringToHGlobalAnsi, copying either into buffers inside the
 * record or into buffers allocated with Module1.@new. The wrappers implement IDisposable, with
 * Dispose() and the finalizer both calling the virtual Dispose(bool).
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.CompilerServices;
using System.Text;
using System.Resources;
namespace BrimerelFisher.Foundation.Lap
{
    /// <summary>
    /// Maps a record of three 32-bit integers at byte offsets 0, 4 and 8, followed by one signed
    /// byte at offset 12.
    /// </summary>
    public class LAPPointerStruct : IDisposable
    {
        /// <summary>
        /// This is the native record behind every property here. __DeleteCore releases it and
        /// resets the field to null.
        /// </summary>
        internal unsafe _LAPPointer* lapPointer;

        public unsafe int BaseEntry
        {
            get
            {
                _LAPPointer* lapPointer = this.lapPointer;
                return *((int*)lapPointer);
            }
            set
            {
                _LAPPointer* lapPointer = this.lapPointer;
                *((int*)lapPointer) = value;
            }
        }
        public unsafe int Address
        {
            get
            {
                _LAPPointer* lapPointer = this.lapPointer;
                // Adding 1 to an int pointer advances 4 bytes, so Address is the int at byte 4.
                // Nument uses +2, which is byte 8.
                return *(int*)((int*)lapPointer + 1);
            }
            set
            {
                _LAPPointer* lapPointer = this.lapPointer;
                *(int*)((int*)lapPointer + 1) = value;
            }
        }
        public unsafe int Nument
        {
            get
            {
                _LAPPointer* lapPointer = this.lapPointer;
                return *(int*)((int*)lapPointer + 2);
            }
            set
            {
                _LAPPointer* lapPointer = this.lapPointer;
                *(int*)((int*)lapPointer + 2) = value;
            }
        }
        public unsafe sbyte BlockSize
        {
            get
            {
                _LAPPointer* lapPointer = this.lapPointer;
                // The int pointer is first advanced by 3 ints (byte 12) and then narrowed to
                // sbyte, so only that single byte is read or written. Values therefore range from
                // -128 to 127.
                return *(sbyte*)((int*)lapPointer + 3);
            }
            set
            {
                _LAPPointer* lapPointer = this.lapPointer;
                *(sbyte*)((int*)lapPointer + 3) = value;
            }
        }

        /// <summary>
        /// Releases the record with Module1.delete and nulls the field. A later call then finds
        /// null and does nothing, so calling Dispose more than once releases the record only once.
        /// </summary>
        private unsafe void __DeleteCore()
        {
            _LAPPointer* _this = this.lapPointer;
            if (_this != null)
            {
                Module1.delete((void*)_this);
                this.lapPointer = null;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Dispose and the finalizer both release the native record.
            __DeleteCore();
        }

        public void Dispose()
        {
            Dispose(true);
            // Suppressing finalization after the release keeps the finalizer from running the
            // release a second time.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs only when Dispose() was never called, and routes to the same release through
        /// Dispose(false).
        /// </summary>
        ~LAPPointerStruct()
        {
            Dispose(false);
        }
    }
    /// <summary>
    /// Maps a file record that holds five ints, several shorts and three pointers to separately
    /// allocated strings, followed by an inline ANSI buffer from byte 62. Unlike the simpler
    /// wrappers, it also tracks the string buffers its setters allocate, along with other native
    /// blocks, and releases them in __DeleteCore.
    /// </summary>
    public class LAPFileStruct : IDisposable
    {
        internal unsafe _LAPFile* lapfile;
        /// <summary>
        /// These hold copies of the string pointers stored at record offsets 40, 32 and 24. The
        /// PFileDesc, PSearchDesc and LibType setters record them so that __DeleteCore can delete
        /// those buffers.
        /// </summary>
        internal unsafe sbyte* pfPointer;
        internal unsafe sbyte* psPointer;
        internal unsafe sbyte* plPointer;
        /// <summary>
        /// These blocks are released with Module1.free rather than delete. ps_cur_indx is always
        /// freed when non-null, while ps_toc is freed only while isclosecalled is false.
        /// </summary>
        internal unsafe _LAPPointer* ps_cur_indx;
        internal unsafe _LAPPointer* ps_toc;
        /// <summary>
        /// When true, __DeleteCore leaves ps_toc and backupfile allocated and their fields
        /// unchanged.
        /// </summary>
        internal Boolean isclosecalled;
        internal unsafe _LAPFile* backupfile;

        internal Boolean IsCloseCalled
        {
            [return: MarshalAsAttribute(UnmanagedType.U1)]
            get { return this.isclosecalled; }
            [param: MarshalAsAttribute(UnmanagedType.U1)]
            set { this.isclosecalled = value; }
        }

        /// <summary>
        /// Releases the three string buffers with Module1.delete, matching their Module1.@new
        /// allocation in the setters, and the remaining blocks with Module1.free. Each released
        /// field is set to null, so a repeated call skips it.
        /// </summary>
        private unsafe void __DeleteCore()
        {
            if (pfPointer != null)
            {
                void* _pv = (void*)(this.pfPointer);
                Module1.delete(_pv);
                this.pfPointer = null;
            }
            if (psPointer != null)
            {
                void* _pv = (void*)(this.psPointer);
                Module1.delete(_pv);
                this.psPointer = null;
            }
            if (plPointer != null)
            {
                void* _pv = (void*)(this.plPointer);
                Module1.delete(_pv);
                this.plPointer = null;
            }
            if (ps_toc != null)
            {
                if (!isclosecalled)
                {
                    void* _pv = (void*)(this.ps_toc);
                    Module1.free(_pv);
                    this.ps_toc = null;
                }
            }
            if (ps_cur_indx != null)
            {
                void* _pv = (void*)(this.ps_cur_indx);
                Module1.free(_pv);
                this.ps_cur_indx = null;
            }
            if (backupfile != null)
            {
                if (!isclosecalled)
                {
                    void* _pv = (void*)(backupfile);
                    Module1.free(_pv);
                    this.backupfile = null;
                }
            }
        }
        /// <summary>
        /// Five 32-bit integers fill bytes 0 to 19 in this order: Entries, Index, IndxHdrPtr,
        /// CurIndxSize and LastIsh.
        /// </summary>
        public unsafe int Entries
        {
            get
            {
                _LAPFile* lapfile = this.lapfile;
                return *((int*)lapfile);
            }
            set
            {
                _LAPFile* lapfile = this.lapfile;
                *((int*)lapfile) = value;
            }
        }
        public unsafe int Index
        {
            get
            {
                _LAPFile* lapfile = this.lapfile;
                return *(int*)((int*)lapfile + 1);
            }
            set
            {
                _LAPFile* lapfile = this.lapfile;
                *(int*)((int*)lapfile + 1) = value;
            }
        }
        public unsafe int IndxHdrPtr
        {
            get
            {
                _LAPFile* lapfile = this.lapfile;
                return *(int*)((int*)lapfile + 2);
            }
            set
            {
                _LAPFile* lapfile = this.lapfile;
                *(int*)((int*)lapfile + 2) = value;
            }
        }
        public unsafe int CurIndxSize
        {
            get
            {
                _LAPFile* lapfile = this.lapfile;
                return *(int*)((int*)lapfile + 3);
            }
            set
            {
                _LAPFile* lapfile = this.lapfile;
                *(int*)((int*)lapfile + 3) = value;
            }
        }
        public unsafe int LastIsh
        {
            get
            {
                _LAPFile* lapfile = this.lapfile;
                return *(int*)((int*)lapfile + 4);
            }
            set
            {
                _LAPFile* lapfile = this.lapfile;
                *(int*)((int*)lapfile + 4) = value;
            }
        }
        /// <summary>
        /// From here on, offsets use sbyte pointer arithmetic, so they count bytes rather than
        /// ints. FlagBytes and Mode are shorts at bytes 20 and 22.
        /// </summary>
        public unsafe short FlagBytes
        {
            get
            {
                _LAPFile* lapfile = this.lapfile;
                return *(short*)((sbyte*)lapfile + 20);
            }
            set
            {
                _LAPFile* lapfile = this.lapfile;
                *(short*)((sbyte*)lapfile + 20) = value;
            }
        }
        public unsafe short Mode
        {
            get
            {
                _LAPFile* lapfile = this.lapfile;
                return *(short*)((sbyte*)lapfile + 22);
            }
            set
            {
                _LAPFile* lapfile = this.lapfile;
                *(short*)((sbyte*)lapfile + 22) = value;
            }
        }
        public unsafe String LibType
        {
            get
            {
                _LAPFile* _this1 = this.lapfile;
                // Offset 24 holds a pointer to a separately allocated ANSI string. A zero in that
                // slot yields an empty string instead of reading through it.
                sbyte** strToDestroy = (sbyte**)(((sbyte*)_this1) + 24);
                if (*(int*)(strToDestroy) != 0)
                    return new String(*(sbyte**)strToDestroy);
                else
                    return "";
            }
            set
            {
                // A null or empty value leaves the current string in place, so assigning one
                // cannot clear the field.
                if (!String.IsNullOrEmpty(value))
                {
                    _LAPFile* _this1 = this.lapfile;
                    sbyte** strToDestroy = (sbyte**)(((sbyte*)_this1) + 24);
                    // Any previous buffer is deleted before the new one takes its place in the
                    // slot.
                    if (*(int*)(strToDestroy) != 0)
                        Module1.delete((void*)*strToDestroy);
                    IntPtr val = Marshal.StringToHGlobalAnsi(value);
                    sbyte* iPtr = (sbyte*)val.ToPointer();
                    sbyte* p = iPtr;
                    // Scans the ANSI copy until p rests on the terminator. For "ABC", p stops at
                    // index 3, so bufferLength is 4: three characters plus the terminator.
                    if (*iPtr != 0)
                    {
                        while (*++p != 0) ;
                    }
                    uint bufferLength = (uint)(p - iPtr + 1);
                    *strToDestroy = (sbyte*)Module1.@new(bufferLength);
                    Module1.strcpy_s(*strToDestroy, bufferLength, iPtr);
                    // Recording the new buffer in plPointer hands it to __DeleteCore, which
                    // deletes it on disposal.
                    this.plPointer = *strToDestroy;
                    IntPtr ptr1 = new IntPtr((void*)iPtr);
                    // The temporary HGlobal copy is freed once its bytes have been copied into the
                    // native buffer.
                    Marshal.FreeHGlobal(ptr1);
                }
            }
        }
        /// <summary>
        /// A short at byte 28, sitting between the LibType pointer at 24 and the PSearchDesc
        /// pointer at 32.
        /// </summary>
        public unsafe short SearchDesc
        {
            get
            {
                _LAPFile* lapfile = this.lapfile;
                return *(short*)((sbyte*)lapfile + 28);
            }
            set
            {
                _LAPFile* lapfile = this.lapfile;
                *(short*)((sbyte*)lapfile + 28) = value;
            }
        }
        /// <summary>
        /// Works the same way as LibType, but on the pointer at offset 32, and records the new
        /// buffer in psPointer.
        /// </summary>
        public unsafe String PSearchDesc
        {
            get
            {
                _LAPFile* _this1 = this.lapfile;
                sbyte** strToDestroy = (sbyte**)(((sbyte*)_this1) + 32);
                if (*(int*)(strToDestroy) != 0)
                    return new String(*(sbyte**)strToDestroy);
                else
                    return "";
            }
            set
            {
                if (!String.IsNullOrEmpty(value))
                {
                    _LAPFile* _this1 = this.lapfile;
                    sbyte** strToDestroy = (sbyte**)(((sbyte*)_this1) + 32);
                    if (*(int*)(strToDestroy) != 0)
                        Module1.delete((void*)*strToDestroy);
                    IntPtr val = Marshal.StringToHGlobalAnsi(value);
                    sbyte* iPtr = (sbyte*)val.ToPointer();
                    sbyte* p = iPtr;
                    if (*iPtr != 0)
                    {
                        while (*++p != 0) ;
                    }
                    uint bufferLength = (uint)(p - iPtr + 1);
                    *strToDestroy = (sbyte*)Module1.@new(bufferLength);
                    Module1.strcpy_s(*strToDestroy, bufferLength, iPtr);
                    this.psPointer = *strToDestroy;
                    IntPtr ptr1 = new IntPtr((void*)iPtr);
                    Marshal.FreeHGlobal(ptr1);
                }
            }
        }
        public unsafe short FileDesc
        {
            get
            {
                _LAPFile* lapfile = this.lapfile;
                return *(short*)((sbyte*)lapfile + 36);
            }
            set
            {
                _LAPFile* lapfile = this.lapfile;
                *(short*)((sbyte*)lapfile + 36) = value;
            }
        }
        /// <summary>
        /// Works the same way as LibType, but on the pointer at offset 40, and records the new
        /// buffer in pfPointer.
        /// </summary>
        public unsafe String PFileDesc
        {
            get
            {
                _LAPFile* _this1 = this.lapfile;
                sbyte** strToDestroy = (sbyte**)(((sbyte*)_this1) + 40);
                if (*(int*)(strToDestroy) != 0)
                    return new String(*(sbyte**)strToDestroy);
                else
                    return "";
            }
            set
            {
                if (!String.IsNullOrEmpty(value))
                {
                    _LAPFile* _this1 = this.lapfile;
                    sbyte** strToDestroy = (sbyte**)(((sbyte*)_this1) + 40);
                    if (*(int*)(strToDestroy) != 0)
                        Module1.delete((void*)*strToDestroy);
                    IntPtr val = Marshal.StringToHGlobalAnsi(value);
                    sbyte* iPtr = (sbyte*)val.ToPointer();
                    sbyte* p = iPtr;
                    if (*iPtr != 0)
                    {
                        while (*++p != 0) ;
                    }
                    uint bufferLength = (uint)(p - iPtr + 1);
                    *strToDestroy = (sbyte*)Module1.@new(bufferLength);
                    Module1.strcpy_s(*strToDestroy, bufferLength, iPtr);
                    this.pfPointer = *strToDestroy;
                    IntPtr ptr1 = new IntPtr((void*)iPtr);
                    Marshal.FreeHGlobal(ptr1);
                }
            }
        }
        public unsafe short DataDesc
        {
            get
            {
                _LAPFile* lapfile = this.lapfile;
                return *(short*)((sbyte*)lapfile + 44);
            }
            set
            {
                _LAPFile* lapfile = this.lapfile;
                *(short*)((sbyte*)lapfile + 44) = value;
            }
        }
        /// <summary>
        /// A short at byte 60, just before the inline Ascii buffer at 62.
        /// </summary>
        public unsafe short IndxPtr
        {
            get
            {
                _LAPFile* lapfile = this.lapfile;
                return *(short*)((sbyte*)lapfile + 60);
            }
            set
            {
                _LAPFile* lapfile = this.lapfile;
                *(short*)((sbyte*)lapfile + 60) = value;
            }
        }
        public unsafe String Ascii
        {
            get
            {
                // The text lives inside the record itself from byte 62 and is read up to its first
                // zero byte.
                _LAPFile* _this1 = (_LAPFile*)((sbyte*)this.lapfile + 62);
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
                    // The copy is given a capacity of 2048 bytes, so the string plus its
                    // terminator must fit in that buffer. A null or empty value writes nothing.
                    Module1.strcpy_s((sbyte*)this.lapfile + 62, 2048, iPtr);
                    IntPtr ptr1 = new IntPtr((void*)iPtr);
                    Marshal.FreeHGlobal(ptr1);
                }
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Dispose and the finalizer both release the native record.
            __DeleteCore();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~LAPFileStruct()
        {
            Dispose(false);
        }
    }

    /// <summary>
    /// Maps a header record with an int entry count at byte 0 and five shorts at bytes 4, 6, 8, 10
    /// and 12.
    /// </summary>
    public class LAPHeaderStruct : IDisposable
    {
        internal unsafe _LAPHeader* header;

        /// <summary>
        /// Deletes the header record through Module1.delete when a record is bound.
        /// </summary>
        private unsafe void __DeleteCore()
        {
            if (this.header != null)
            {
                void* _pv = (void*)(this.header);
                Module1.delete(_pv);
            }
        }

        public unsafe int Entries
        {
            get
            {
                _LAPHeader* header = this.header;
                return *((int*)header);
            }
            set
            {
                _LAPHeader* header = this.header;
                *((int*)header) = value;
            }
        }

        public unsafe short SearchDesc
        {
            get
            {
                _LAPHeader* header = this.header;
                return *(short*)((sbyte*)header + 4);
            }
            set
            {
                _LAPHeader* header = this.header;
                *(short*)((sbyte*)header + 4) = value;
            }
        }

        public unsafe short FileDesc
        {
            get
            {
                _LAPHeader* header = this.header;
                return *(short*)((sbyte*)header + 6);
            }
            set
            {
                _LAPHeader* header = this.header;
                *(short*)((sbyte*)header + 6) = value;
            }
        }

        public unsafe short DataDesc
        {
            get
            {
                _LAPHeader* header = this.header;
                return *(short*)((sbyte*)header + 8);
            }
            set
            {
                _LAPHeader* header = this.header;
                *(short*)((sbyte*)header + 8) = value;
            }
        }
        public unsafe short FlagBytes
        {
            get
            {
                _LAPHeader* header = this.header;
                return *(short*)((sbyte*)header + 10);
            }
            set
            {
                _LAPHeader* header = this.header;
                *(short*)((sbyte*)header + 10) = value;
            }
        }
        public unsafe short Type
        {
            get
            {
                _LAPHeader* header = this.header;
                return *(short*)((sbyte*)header + 12);
            }
            set
            {
                _LAPHeader* header = this.header;
                *(short*)((sbyte*)header + 12) = value;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Dispose and the finalizer both release the native record.
            __DeleteCore();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~LAPHeaderStruct()
        {
            Dispose(false);
        }
    }

    /// <summary>
    /// Maps an index record: two ints at bytes 0 and 4, eight 16-bit masses at bytes 8 to 23, and
    /// four flag bytes at 24 to 27.
    /// </summary>
    public class LAPIndexStruct : IDisposable
    {
        /// <summary>
        /// This is the index record every property reads and writes; __DeleteCore deletes it when
        /// it is non-null.
        /// </summary>
        internal unsafe _LAPIndex* index;

        private unsafe void __DeleteCore()
        {
            if (this.index != null)
            {
                void* _pv = (void*)(this.index);
                Module1.delete(_pv);
            }
        }

        public unsafe int Vfa
        {
            get
            {
                _LAPIndex* index = this.index;
                return *((int*)index);
            }
            set
            {
                _LAPIndex* index = this.index;
                *((int*)index) = value;
            }
        }
        public unsafe int MolWeight
        {
            get
            {
                _LAPIndex* index = this.index;
                return *(int*)((int*)index + 1);
            }
            set
            {
                _LAPIndex* index = this.index;
                *(int*)((int*)index + 1) = value;
            }
        }
        public unsafe Int16[] MassList
        {
            get
            {
                Int32 index1;
                Int32 index2;
                Int16[] massList = new Int16[8];
                _LAPIndex* index3 = this.index;
                index1 = 0;
                index2 = 8;
                // index2 walks the byte offset from 8 in steps of 2 and stops at 24, filling
                // exactly eight slots: offset 8 goes to slot 0 and offset 22 to slot 7.
                do
                {
                    massList[index1] = ((Int16)(*(ushort*)((byte*)index3 + index2)));
                    index1 = index1 + 1;
                    index2 = index2 + 2;
                } while (index2 < 24);
                return massList;
            }
            set
            {
                Int32 length = value.Length;
                Int32 count;
                // Only the first eight values are written. A shorter array updates that many slots
                // and leaves the rest of the record unchanged, an empty array writes nothing, and
                // a null array throws on value.Length.
                if (length > 8)
                    count = 8;
                else
                    count = length;
                Int32 index1 = 0;
                if (0 < count)
                {
                    _LAPIndex* index3 = this.index;
                    Int32 index4 = 8;
                    do
                    {
                        *(ushort*)((byte*)index3 + index4) = ((ushort)(Convert.ToInt16(value[index1])));
                        index1 = index1 + 1;
                        index4 = index4 + 2;
                    } while (index1 < count);
                }
            }
        }
        public unsafe Char[] Flags
        {
            get
            {
                Int32 index1;
                Char[] flags = new Char[4];
                index1 = 0;
                do
                {
                    // Each of the four bytes at offsets 24 to 27 becomes one char, so a byte of 65
                    // reads as 'A'.
                    flags[index1] = ((Char)(*((byte*)this.index + index1 + 24)));
                    index1 = index1 + 1;
                } while (index1 < 4);
                return flags;
            }
            set
            {
                Int32 length = value.Length;
                Int32 count;
                if (length > 4)
                    count = 4;
                else
                    count = length;
                Int32 index1 = 0;
                if (0 < count)
                {
                    _LAPIndex* index2 = this.index;
                    do
                    {
                        *((byte*)index2 + index1 + 24) = Convert.ToByte(value[index1]);
                        index1 = index1 + 1;
                    } while (index1 < count);
                }
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Dispose and the finalizer both release the native record.
            __DeleteCore();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~LAPIndexStruct()
        {
            Dispose(false);
        }
    }

    /// <summary>
    /// Maps a spectrum entry of fixed size. It holds an int at byte 0, four shorts at bytes 4 to
    /// 11, 255 masses at 12 to 521, 255 intensities at 522 to 1031, two length shorts at 1032 and
    /// 1034, then inline formula text from 1036 and name text from 1291.
    /// </summary>
    public class LAPEntryStruct : IDisposable
    {
        internal unsafe _LAPEntry* entry;

        public unsafe int CasNumber
        {
            get
            {
                _LAPEntry* entry = this.entry;
                return *((int*)entry);
            }
            set
            {
                _LAPEntry* entry = this.entry;
                *((int*)entry) = value;
            }
        }

        public unsafe Int16 Peaks
        {
            get
            {
                _LAPEntry* entry = this.entry;
                // The value is stored and read through ushort casts, which keep the bit pattern,
                // so writing -1 reads back as -1. NormInts behaves the same way.
                return ((Int16)(*(ushort*)((sbyte*)entry + 4)));
            }
            set
            {
                _LAPEntry* entry = this.entry;
                *(ushort*)((sbyte*)entry + 4) = ((ushort)(value));
            }
        }
        public unsafe Int16 NormInts
        {
            get
            {
                _LAPEntry* entry = this.entry;
                return ((Int16)(*(ushort*)((sbyte*)entry + 6)));
            }
            set
            {
                _LAPEntry* entry = this.entry;
                *(ushort*)((sbyte*)entry + 6) = ((ushort)(value));
            }
        }
        public unsafe Int16 CountedStrings
        {
            get
            {
                _LAPEntry* entry = this.entry;
                return *(short*)((sbyte*)entry + 8);
            }
            set
            {
                _LAPEntry* entry = this.entry;
                *(short*)((sbyte*)entry + 8) = value;
            }
        }
        public unsafe Int16 UserPtr
        {
            get
            {
                _LAPEntry* entry = this.entry;
                return *(short*)((sbyte*)entry + 10);
            }
            set
            {
                _LAPEntry* entry = this.entry;
                *(short*)((sbyte*)entry + 10) = value;
            }
        }
        public unsafe Int16[] Masses
        {
            get
            {
                Int32 index1;
                Int32 index2;
                Int16[] masses = new Int16[255];
                _LAPEntry* entry = this.entry;
                index1 = 0;
                // Offsets 12 through 520 step by 2, giving 255 values. The loop ends when index2
                // reaches 522, where the intensities begin.
                index2 = 12;
                do
                {
                    masses[index1] = ((Int16)(*(ushort*)((sbyte*)entry + index2)));
                    index1 = index1 + 1;
                    index2 = index2 + 2;
                } while (index2 < 522);
                return masses;
            }
            set
            {
                Int32 length = value.Length;
                Int32 count;
                // Arrays longer than 255 are cut to their first 255 values, and slots beyond a
                // shorter array keep their old contents.
                if (length > 255)
                    count = 255;
                else
                    count = length;
                Int32 index1 = 0;
                if (0 < count)
                {
                    _LAPEntry* entry = this.entry;
                    Int32 index3 = 12;
                    do
                    {
                        *(ushort*)((sbyte*)entry + index3) = ((ushort)(Convert.ToInt16(value[index1])));
                        index1 = index1 + 1;
                        index3 = index3 + 2;
                    } while (index1 < count);
                }
            }
        }
        /// <summary>
        /// Reads the mass at byte 12 + 2 * index, so index 3 reads bytes 18 and 19. An index
        /// outside 0 to 254 returns 0 instead of throwing.
        /// </summary>
        public unsafe Int16 GetMasses(Int32 index)
        {
            Int16 _result = 0;
            if (index < 255 & index >= 0)
            {
                _LAPEntry* entry = this.entry;
                _result = ((Int16)(*(ushort*)((sbyte*)entry + (index * 2 + 12))));
            }
            return _result;
        }
        /// <summary>
        /// Writes to the same offset that GetMasses reads. An index outside 0 to 254 is ignored
        /// without error.
        /// </summary>
        public unsafe void SetMasses(Int16 value, Int32 index)
        {
            if (index < 255 & index >= 0)
            {
                _LAPEntry* entry = this.entry;
                *(ushort*)((sbyte*)entry + (index * 2 + 12)) = ((ushort)(value));
            }
        }
        public unsafe Int16[] Intensities
        {
            get
            {
                Int32 index1;
                Int32 index2;
                Int16[] intensities = new Int16[255];
                _LAPEntry* entry = this.entry;
                index1 = 0;
                // Uses the same layout as Masses but starts at byte 522. The last value sits at
                // 1030, and the loop stops at 1032, where FormulaLength begins.
                index2 = 522;
                do
                {
                    intensities[index1] = ((Int16)(*(ushort*)((sbyte*)entry + index2)));
                    index1 = index1 + 1;
                    index2 = index2 + 2;
                } while (index2 < 1032);
                return intensities;
            }
            set
            {
                Int32 length = value.Length;
                Int32 count;
                if (length > 255)
                    count = 255;
                else
                    count = length;
                Int32 index1 = 0;
                if (0 < count)
                {
                    _LAPEntry* entry = this.entry;
                    Int32 index3 = 522;
                    do
                    {
                        *(ushort*)((sbyte*)entry + index3) = ((ushort)(Convert.ToInt16(value[index1])));
                        index1 = index1 + 1;
                        index3 = index3 + 2;
                    } while (index1 < count);
                }
            }
        }
        /// <summary>
        /// Reads the intensity at byte 522 + 2 * index, so index 3 reads byte 528. An out-of-range
        /// index returns 0.
        /// </summary>
        public unsafe Int16 GetIntensities(Int32 index)
        {
            Int16 _result = 0;
            if (index < 255 & index >= 0)
            {
                _LAPEntry* entry = this.entry;
                _result = ((Int16)(*(ushort*)((sbyte*)entry + (index * 2 + 522))));
            }
            return _result;
        }
        public unsafe void SetIntensities(Int16 value, Int32 index)
        {
            if (index < 255 & index >= 0)
            {
                _LAPEntry* entry = this.entry;
                *(ushort*)((sbyte*)entry + (index * 2 + 522)) = ((ushort)(value));
            }
        }
        public unsafe Int16 FormulaLength
        {
            get
            {
                _LAPEntry* entry = this.entry;
                return *(short*)((sbyte*)entry + 1032);
            }
            set
            {
                _LAPEntry* entry = this.entry;
                *(short*)((sbyte*)entry + 1032) = value;
                // After the value is stored, any length above 255 is replaced by 253. Setting 300
                // leaves 253, while 255 itself is kept.
                if (*(short*)((sbyte*)entry + 1032) > 255)
                {
                    *(short*)((sbyte*)entry + 1032) = 253;
                }
            }
        }
        public unsafe Int16 NameLength
        {
            get
            {
                _LAPEntry* entry = this.entry;
                return *(short*)((sbyte*)entry + 1034);
            }
            set
            {
                _LAPEntry* entry = this.entry;
                *(short*)((sbyte*)entry + 1034) = value;
                // Applies the same rule as FormulaLength, so any value of 256 or more is stored as
                // 253.
                if (*(short*)((sbyte*)entry + 1034) > 255)
                {
                    *(short*)((sbyte*)entry + 1034) = 253;
                }
            }
        }
        public unsafe String Formula
        {
            get
            {
                // The formula text starts at byte 1036 and is read up to its first zero byte.
                _LAPEntry* entry = (_LAPEntry*)((sbyte*)this.entry + 1036);
                if (entry != null)
                    return new String((sbyte*)entry);
                else
                    return "";
            }
            set
            {
                // A null or empty formula leaves the stored text unchanged.
                if (!String.IsNullOrEmpty(value))
                {
                    IntPtr val = Marshal.StringToHGlobalAnsi(value);
                    sbyte* iPtr = (sbyte*)val.ToPointer();
                    Module1.strncpy_s((sbyte*)this.entry + 1036, ((uint)(value.Length + 1)), iPtr, 0xFFFFFFFF);
                    IntPtr ptr1 = new IntPtr(iPtr);
                    Marshal.FreeHGlobal(ptr1);
                }
            }
        }

        [return: MarshalAs(UnmanagedType.U2)]
        public unsafe Char GetFormula(Int32 index)
        {
            // An index outside 0 to 254 returns a space; otherwise the byte at 1036 + index is
            // returned as a char, so index 0 is the first formula character.
            Char _result = Convert.ToChar(32);
            if (index < 255 & index >= 0)
            {
                _LAPEntry* entry = this.entry;
                _result = Convert.ToChar((int)(*((sbyte*)entry + 1036 + index)));
            }
            return _result;
        }

        public unsafe String Name
        {
            get
            {
                // The name text starts at byte 1291, directly after the 255 bytes that begin at
                // 1036 for the formula.
                _LAPEntry* entry = (_LAPEntry*)((sbyte*)this.entry + 1291);
                if (entry != null)
                    return new String((sbyte*)entry);
                else
                    return "";
            }
            set
            {
                if (!String.IsNullOrEmpty(value))
                {
                    IntPtr val = Marshal.StringToHGlobalAnsi(value);
                    sbyte* iPtr = (sbyte*)val.ToPointer();
                    Int32 length = value.Length;
                    // Names of 255 characters or more keep 253 of them, the same value NameLength
                    // stores for oversize lengths.
                    if (value.Length >= 255)
                        length = 253;
                    Module1.strncpy_s((sbyte*)this.entry + 1291, ((uint)(length + 1)), iPtr, 0xFFFFFFFF);
                    IntPtr ptr1 = new IntPtr(iPtr);
                    Marshal.FreeHGlobal(ptr1);
                }
            }
        }

        /// <summary>
        /// Releases nothing, so disposing leaves the entry record and the entry pointer as they
        /// were.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~LAPEntryStruct()
        {
            Dispose(false);
        }
    }

    /// <summary>
    /// Maps a type record with an int at byte 0 and a 16-bit index type at byte 4.
    /// </summary>
    public class LAPTypeStruct : IDisposable
    {
        internal unsafe _LAPType* type;

        private unsafe void __DeleteCore()
        {
            if (this.type != null)
            {
                void* _pv = (void*)(this.type);
                Module1.delete(_pv);
            }
        }

        public unsafe int IndexEntry
        {
            get
            {
                _LAPType* type = this.type;
                return *((int*)type);
            }
            set
            {
                _LAPType* type = this.type;
                *((int*)type) = value;
            }
        }

        public unsafe Int16 IndexType
        {
            get
            {
                _LAPType* type = this.type;
                // The value goes through a ushort cast, which keeps the bit pattern, so negative
                // values round-trip unchanged.
                return ((Int16)(*(ushort*)((sbyte*)type + 4)));
            }
            set
            {
                _LAPType* type = this.type;
                *(ushort*)((sbyte*)type + 4) = ((ushort)(value));
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Dispose and the finalizer both release the native record.
            __DeleteCore();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~LAPTypeStruct()
        {
            Dispose(false);
        }
    }

    /// <summary>
    /// Holds no state, and its constructor does nothing.
    /// </summary>
    public class Lap
    {
        public Lap()
        {
        }
    }
}
