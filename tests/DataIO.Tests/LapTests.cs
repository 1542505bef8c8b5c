using System.Linq;
using BrimerelFisher.Foundation.Lap;
using BrimerelFisher.Foundation.Mlap;
using Xunit;

namespace DataIO.Tests
{
    public unsafe class LapTests
    {
        // A zeroed record from the library's own allocator, as the library's native side hands them out.
        private static T* Record<T>(uint size) where T : unmanaged
        {
            byte* p = (byte*)Module1.@new(size);
            for (uint i = 0; i < size; i++)
                p[i] = 0;
            return (T*)p;
        }

        [Fact]
        public void TheAccessorsReadAndWriteALibraryEntryRecord()
        {
            LAPEntryStruct entry = new LAPEntryStruct { entry = Record<_LAPEntry>(1546) };
            entry.CasNumber = 71432;
            entry.Peaks = 3;
            entry.Masses = new short[] { 51, 52, 78 };
            entry.SetIntensities(999, 2);
            entry.Formula = "C6H6";
            entry.FormulaLength = 4;
            entry.Name = "Benzene";
            Assert.Equal((71432, (short)3, (short)78, (short)999), (entry.CasNumber, entry.Peaks, entry.GetMasses(2), entry.Intensities[2]));
            Assert.Equal(new short[] { 51, 52, 78, 0 }, entry.Masses.Take(4));
            Assert.Equal(("C6H6", "Benzene", 'H'), (entry.Formula, entry.Name, entry.GetFormula(2)));
            Module1.delete(entry.entry);

            using (LibIDStruct id = new LibIDStruct { libId = Record<_LibID>(1044) })
            {
                id.TotalEntries = 2;
                id.DatabaseName = "mainlib";
                id.PointerIndexName = "mainlib.ptr";
                Assert.Equal((2, "mainlib", "mainlib.ptr"), (id.TotalEntries, id.DatabaseName, id.PointerIndexName));
            }
        }

        [Fact]
        public void LengthsAndIndexesOutsideTheRecordAreKeptInside()
        {
            LAPEntryStruct entry = new LAPEntryStruct { entry = Record<_LAPEntry>(1546) };
            entry.FormulaLength = 300;
            entry.SetMasses(7, 255);
            entry.Name = new string('x', 300);
            Assert.Equal((short)253, entry.FormulaLength);
            Assert.Equal((short)0, entry.GetMasses(255));
            Assert.Equal(' ', entry.GetFormula(-1));
            Assert.Equal(253, entry.Name.Length);
            Module1.delete(entry.entry);

            using (LibEntryStruct lib = new LibEntryStruct { entry = Record<_LibEntry>(622) })
            {
                lib.CasString = "1234567890123456789";
                lib.Formula = "C8H10N4O2";
                Assert.Equal(("123456789012345", "C8H10N4O2"), (lib.CasString, lib.Formula));
            }
        }

        [Fact]
        public void DisposingAFileRecordReleasesItsTextAndAPointerRecordItself()
        {
            _LAPFile* record = Record<_LAPFile>(2110);
            LAPFileStruct file = new LAPFileStruct { lapfile = record };
            file.PFileDesc = "mainlib";
            file.Dispose();
            Assert.True(file.pfPointer == null);
            Module1.delete(record);

            LAPPointerStruct pointer = new LAPPointerStruct { lapPointer = Record<_LAPPointer>(16) };
            pointer.Dispose();
            Assert.True(pointer.lapPointer == null);
        }

        [Fact]
        public void UserFlagsReadBackCanBeWrittenAgain()
        {
            using (LibEntryStruct lib = new LibEntryStruct { entry = Record<_LibEntry>(622) })
            {
                lib.UserFlags = new[] { 'A', '\u0080' };
                char[] flags = lib.UserFlags;
                lib.UserFlags = flags;
                Assert.Equal(flags, lib.UserFlags);
            }
        }
    }
}
