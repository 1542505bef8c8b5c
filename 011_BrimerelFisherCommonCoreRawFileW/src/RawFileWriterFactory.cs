using BrimerelFisher.CommonCore.Data;
using BrimerelFisher.CommonCore.Data.ExceptionClasses;
using BrimerelFisher.CommonCore.Data.Interfaces;

namespace BrimerelFisher.CommonCore.RawFileWriter
{
    public static class RawFileWriterFactory
    {
        /// <summary>
        /// The writer implementation is loaded by reflection from the RawFileReader assembly when
        /// this type is first used. Its GetRawFileWriter is called with a (string, bool) signature.
        /// </summary>
        static readonly ObjectFactory<IRawFileWriter> Writer = CreateWriter();

        static ObjectFactory<IRawFileWriter> CreateWriter()
        {
            return new ObjectFactory<IRawFileWriter>(
                "BrimerelFisher.CommonCore.RawFileReader.Writers.RawFileWriterAdapter",
                "BrimerelFisher.CommonCore.RawFileReader.dll",
                "GetRawFileWriter",
                new[] { typeof(string), typeof(bool) },
                true
                );
        }

        /// <summary>
        /// Returns an open instance of RawFileWriter for given raw file
        /// </summary>
        /// <param name="fileName">The raw file name that must not exist prior to this writer</param>
        /// <param name="permitRenaming">if true (by default) the raw file writer is allowed to change the file name 
        /// Otherwise, if false, the file name will not be changed and the file will be overwritten if it already exists.</param>
        /// <returns>The instance of RawFileWriter for given raw file</returns>
        /// <remarks>
        /// It is impossible to validate every permutation of raw file
        /// operations.  Based on your access requirements, the user must:
        ///
        /// 1.call CreateRawFile
        /// 2. call the PrepareForRun appropriate for the MSDevice
        /// 4. call the RefreshViewOfRawFile if possible
        /// 5. write data to the MS Device
        /// 6. commit the changes
        /// </remarks>
        public static IRawFileWriter GetRawFileWriter(string fileName, bool permitRenaming = true) => Writer.SpecifiedMethod(new object[] { fileName, permitRenaming });

    }
}
