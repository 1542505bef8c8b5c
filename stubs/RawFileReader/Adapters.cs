// Stand-in for the instrument maker's raw file reader and writer assembly: the entry points that
// open a raw file of the data library stand-in's form (stubs/CommonCoreData, RawFileStore.cs) for
// writing, as 011's RawFileWriterFactory loads it, or for reading.
using BrimerelFisher.CommonCore.Data;
using BrimerelFisher.CommonCore.Data.Interfaces;

namespace BrimerelFisher.CommonCore.RawFileReader
{
    public static class RawFileReaderAdapter
    {
        /// <summary>
        /// The raw file opened for reading; IsOpen is false when it is missing or not a raw file.
        /// </summary>
        public static IRawDataPlus FileFactory(string fileName)
        {
            return new Data.RawFileReader(fileName);
        }
    }
}

namespace BrimerelFisher.CommonCore.RawFileReader.Writers
{
    public static class RawFileWriterAdapter
    {
        public static IRawFileWriter GetRawFileWriter(string fileName, bool permitRenaming)
        {
            return new Data.RawFileWriter(fileName, permitRenaming);
        }
    }
}
