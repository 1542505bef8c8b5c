/*
 * Wraps two native records that are reached through raw pointers, and exposes each field as a
 * property that reads or writes at a fixed byte offset from that pointer. LibEntryStruct maps a
 * library-entry record: numeric header fields at offsets 0 to 28, two 50-int arrays, a flag,
 * fixed-size ANSI text buffers, and eight flag bytes ending at offset 621. MassListStruct maps a
 * 12-byte record holding two floats and an int. Neither class allocates its pointer, so the
 * internal field must be assigned before any property is used. Dispose frees the block through
 * Module1.delete and nulls the field.
 */
namespace BrimerelFisher.Foundation.Mlap
{
    public class LibEntryStruct : System.IDisposable
    {
        /// <summary>
        /// Every accessor dereferences this pointer without a null check, so it must address at
        /// least 622 bytes: the flag bytes start at 614 and run for 8.
        /// </summary>
        internal unsafe _LibEntry* entry;
        /// <summary>
        /// Frees the record when entry is non-null, but unlike Dispose it leaves entry holding the
        /// old address.
        /// </summary>
        private unsafe void DeleteEntry()
        {
            _LibEntry* current = entry;
            if (current != null)
            {
                Module1.delete(current);
            }
        }

        /// <summary>
        /// Float at byte offset 0 of the record.
        /// </summary>
        public unsafe float User1
        {
            get
            {
                return *(float*)entry;
            }
            set
            {
                *(float*)entry = value;
            }
        }

        /// <summary>
        /// Float at byte offset 4, directly after User1.
        /// </summary>
        public unsafe float User2
        {
            get
            {
                return *(float*)((byte*)entry + 4);
            }
            set
            {
                *(float*)((byte*)entry + 4) = value;
            }
        }

        /// <summary>
        /// Address, EntryNumber, EntrySize, Weight, CasNumber and NumberPeaks are consecutive
        /// 4-byte ints at offsets 8, 12, 16, 20, 24 and 28, each read and written as-is.
        /// </summary>
        public unsafe int Address
        {
            get
            {
                return *(int*)((byte*)entry + 8);
            }
            set
            {
                *(int*)((byte*)entry + 8) = value;
            }
        }

        public unsafe int EntryNumber
        {
            get
            {
                return *(int*)((byte*)entry + 12);
            }
            set
            {
                *(int*)((byte*)entry + 12) = value;
            }
        }

        public unsafe int EntrySize
        {
            get
            {
                return *(int*)((byte*)entry + 16);
            }
            set
            {
                *(int*)((byte*)entry + 16) = value;
            }
        }

        public unsafe int Weight
        {
            get
            {
                return *(int*)((byte*)entry + 20);
            }
            set
            {
                *(int*)((byte*)entry + 20) = value;
            }
        }

        public unsafe int CasNumber
        {
            get
            {
                return *(int*)((byte*)entry + 24);
            }
            set
            {
                *(int*)((byte*)entry + 24) = value;
            }
        }

        /// <summary>
        /// Setting NumberPeaks does not resize or clear the Mass and Intensity arrays, which always
        /// hold 50 slots.
        /// </summary>
        public unsafe int NumberPeaks
        {
            get
            {
                return *(int*)((byte*)entry + 28);
            }
            set
            {
                *(int*)((byte*)entry + 28) = value;
            }
        }

        public unsafe int[] Mass
        {
            get
            {
                int offset;
                int index = 0;
                int[] values = new int[50];

                index = 0;
                // Copies all 50 slots whatever NumberPeaks holds: the loop stops when offset
                // reaches 232, and (232 - 32) / 4 = 50.
                offset = 32;
                do
                {
                    values[index] = *(int*)((byte*)entry + offset);
                    index++;
                    offset += 4;
                }
                while (offset < 232);
                return values;
            }
            // Writes only min(value.Length, 50) slots from the start, and the rest keep their old
            // contents. For example, a 3-element array overwrites offsets 32, 36 and 40 and leaves
            // the other 47 slots unchanged; a null array throws at value.Length.
            set
            {
                int count;
                int length = value.Length;
                if (length > 50)
                {
                    count = 50;
                }
                else
                {
                    count = length;
                }
                int index = 0;
                if (0 < count)
                {
                    int offset = 32;
                    do
                    {
                        *(int*)((byte*)entry + offset) = System.Convert.ToInt32(value[index]);
                        index++;
                        offset += 4;
                    }
                    while (index < count);
                }
            }
        }

        /// <summary>
        /// Same layout as Mass, starting right after it at 232 and ending before 432, so
        /// Intensity[i] sits 200 bytes after Mass[i].
        /// </summary>
        public unsafe int[] Intensity
        {
            get
            {
                int offset;
                int index = 0;
                int[] values = new int[50];

                index = 0;
                offset = 232;
                do
                {
                    values[index] = *(int*)((byte*)entry + offset);
                    index++;
                    offset += 4;
                }
                while (offset < 432);
                return values;
            }
            set
            {
                int count;
                int length = value.Length;
                if (length > 50)
                {
                    count = 50;
                }
                else
                {
                    count = length;
                }
                int index = 0;
                if (0 < count)
                {
                    int offset = 232;
                    do
                    {
                        *(int*)((byte*)entry + offset) = System.Convert.ToInt32(value[index]);
                        index++;
                        offset += 4;
                    }
                    while (index < count);
                }
            }
        }

        /// <summary>
        /// Int at offset 432, just past the Intensity array.
        /// </summary>
        public unsafe int Deleted
        {
            get
            {
                return *(int*)((byte*)entry + 432);
            }
            set
            {
                *(int*)((byte*)entry + 432) = value;
            }
        }

        /// <summary>
        /// Text fields are zero-terminated byte buffers embedded in the record, and reading one
        /// yields the bytes up to the first zero byte.
        /// </summary>
        public unsafe string CasString
        {
            get
            {
                _LibEntry* text = (_LibEntry*)((byte*)entry + 436);
                if (text != null)
                {
                    return new string((sbyte*)text);
                }
                return "";
            }
            set
            {
                // A null or empty value leaves the buffer untouched, so this setter cannot clear a
                // field.
                if (!string.IsNullOrEmpty(value))
                {
                    sbyte* pSrc;
                    // Makes a zero-terminated ANSI copy in unmanaged memory, which is released as
                    // soon as strncpy_s has copied it.
                    System.IntPtr hglobal = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(value);
                    pSrc = (sbyte*)hglobal.ToPointer();
                    // Destination size 16 and count 15 keep at most 15 characters plus the
                    // terminator, so a 20-character value is stored as its first 15. The buffer
                    // spans 436 to 451, which is why Formula starts at 452.
                    Module1.strncpy_s((sbyte*)((byte*)entry + 436), (uint)0x10, pSrc, (uint)15);
                    System.IntPtr ptr = new System.IntPtr(pSrc);
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);
                }
            }
        }

        public unsafe string Formula
        {
            get
            {
                _LibEntry* text = (_LibEntry*)((byte*)entry + 452);
                if (text != null)
                {
                    return new string((sbyte*)text);
                }
                return "";
            }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    sbyte* pSrc;
                    System.IntPtr hglobal = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(value);
                    pSrc = (sbyte*)hglobal.ToPointer();
                    // Formula buffer is 32 bytes (452 to 483) holding at most 31 characters, and
                    // Name follows at 484.
                    Module1.strncpy_s((sbyte*)((byte*)entry + 452), (uint)0x20, pSrc, (uint)0x1f);
                    System.IntPtr ptr = new System.IntPtr(pSrc);
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);
                }
            }
        }

        /// <summary>
        /// The unsigned cast turns a negative index into a large value that fails the test, so only
        /// 0 to 31 are written. Only the low byte of the char is stored, and no terminator is
        /// added, so reading back stops at whatever zero byte already follows.
        /// </summary>
        public unsafe void SetFormula([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U2)] char value, int index)
        {
            if ((uint)index <= 0x1fu)
            {
                *((sbyte*)entry + 452 + index) = (sbyte)value;
            }
        }

        public unsafe string Name
        {
            get
            {
                _LibEntry* text = (_LibEntry*)((byte*)entry + 484);
                if (text != null)
                {
                    return new string((sbyte*)text);
                }
                return "";
            }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    sbyte* pSrc;
                    System.IntPtr hglobal = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(value);
                    pSrc = (sbyte*)hglobal.ToPointer();
                    // Name buffer is 100 bytes (484 to 583) holding at most 99 characters, and
                    // UserText follows at 584.
                    Module1.strncpy_s((sbyte*)((byte*)entry + 484), (uint)0x64, pSrc, (uint)99);
                    System.IntPtr ptr = new System.IntPtr(pSrc);
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);
                }
            }

        }

        /// <summary>
        /// Same single-byte write as SetFormula, limited to indexes 0 to 99 of the Name buffer.
        /// </summary>
        public unsafe void SetName([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U2)] char value, int index)
        {
            if ((uint)index <= 99u)
            {
                *((sbyte*)entry + 484 + index) = (sbyte)value;
            }
        }

        public unsafe string UserText
        {
            get
            {
                _LibEntry* text = (_LibEntry*)((byte*)entry + 584);
                if (text != null)
                {
                    return new string((sbyte*)text);
                }
                return "";
            }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    sbyte* pSrc;
                    System.IntPtr hglobal = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(value);
                    pSrc = (sbyte*)hglobal.ToPointer();
                    // UserText buffer is 30 bytes (584 to 613) holding at most 29 characters, and
                    // the flag bytes follow at 614.
                    Module1.strncpy_s((sbyte*)((byte*)entry + 584), (uint)30, pSrc, (uint)29);
                    System.IntPtr ptr = new System.IntPtr(pSrc);
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);
                }
            }
        }

        /// <summary>
        /// Eight raw bytes with no terminator. The getter sign-extends each signed byte, so a
        /// stored 0xE9 comes back as U+FFE9 rather than U+00E9.
        /// </summary>
        public unsafe char[] UserFlags
        {
            get
            {
                int index;
                
                char[] flags = new char[8];

                index = 0;
                do
                {
                    flags[index] = (char)*((sbyte*)entry + 614 + index);
                    index++;
                }
                while (index < 8);
                return flags;
            }
            set
            {
                int count;
                int index;
                int length = value.Length;
                if (length > 8)
                {
                    count = 8;
                }
                else
                {
                    count = length;
                }
                index = 0;
                if (0 < count)
                {
                    do
                    {
                        *((sbyte*)entry + 614 + index) = unchecked((sbyte)value[index]);
                        index++;
                    }
                    while (index < count);
                }
            }
        }

        /// <summary>
        /// Frees only when flag is true. Nulling entry afterwards makes a second Dispose skip the
        /// delete.
        /// </summary>
        protected virtual unsafe void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool flag)
        {
            if (flag)
            {
                _LibEntry* current = entry;
                if (current != null)
                {
                    Module1.delete(current);
                    entry = null;
                }
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            // Tells the runtime not to finalize this object, since the native block has already
            // been released.
            System.GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Wraps a 12-byte native record: a float at offset 0, a float at offset 4 and an int at offset
    /// 8.
    /// </summary>
    public class MassListStruct : System.IDisposable
    {
        internal unsafe _MassList* ptrMassList;
        private unsafe void DeleteMassList()
        {
            _MassList* current = ptrMassList;
            if (current != null)
            {
                Module1.delete(current);
            }
        }

        public unsafe float Mass
        {
            get
            {
                return *(float*)ptrMassList;
            }
            set
            {
                *(float*)ptrMassList = value;
            }
        }

        public unsafe float MassWeighted
        {
            get
            {
                // Casting to int* and adding 1 advances 4 bytes, so this is the float at byte
                // offset 4, the same spot that (byte*)ptrMassList + 4 would reach.
                return *(float*)(((int*)ptrMassList) + 1);
            }
            set
            {
                *(float*)(((int*)ptrMassList) + 1) = value;
            }
        }

        public unsafe int Intensity
        {
            get
            {
                // Int at byte offset 8, the last field of the record.
                return *(int*)((byte*)ptrMassList + 8);
            }
            set
            {
                *(int*)((byte*)ptrMassList + 8) = value;
            }
        }

        /// <summary>
        /// Same pattern as LibEntryStruct: delete only when flag is true, then null the pointer so
        /// repeated disposal does nothing.
        /// </summary>
        protected virtual unsafe void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool flag)
        {
            if (flag)
            {
                _MassList* current = ptrMassList;
                if (current != null)
                {
                    Module1.delete(current);
                    ptrMassList = null;
                }
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
