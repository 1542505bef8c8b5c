using System;
using System.IO;
using System.Runtime.InteropServices;

namespace BrimerelFisher.Foundation.FConvert
{
    /// <summary>
    /// The conversion itself: the record names the files and formats; the reading and writing of
    /// the formats were the image's native converter classes (OConvert, OConvevw), which are gone.
    /// </summary>
    public partial class FConvertClass
    {
        public FConvertClass(FConvertRecord convertRecordObject)
        {
            objectConvertRecord = convertRecordObject;
            originalSourceFile = convertRecordObject.RecordSourceName;
            fullSourceFileName = Path.Combine(convertRecordObject.RecordSourcePath ?? string.Empty, convertRecordObject.RecordSourceName ?? string.Empty);
            fullDestinationFileName = Path.Combine(convertRecordObject.RecordDestinationPath ?? string.Empty, convertRecordObject.RecordDestinationName ?? string.Empty);
        }

        /// <summary>
        /// Checks the pair of formats against the conversion matrix and the source file, then runs the
        /// native converter. A refused conversion leaves the record in enumStatusError with its reason.
        /// </summary>
        private unsafe void DoConversion()
        {
            FConvertRecord record = objectConvertRecord;
            ConvertFileFormat[] targets = new ConvertFileFormat[9];
            if (FConvertGetDestinationFormat(record.RecordSourceFormat, targets, 9) != 1
                || record.RecordDestinationFormat == record.RecordSourceFormat
                || Array.IndexOf(targets, record.RecordDestinationFormat) < 0)
            {
                m_sError = "No conversion from " + record.RecordSourceFormat + " to " + record.RecordDestinationFormat + ".";
            }
            else if (!File.Exists(fullSourceFileName))
            {
                m_sError = "Source file " + fullSourceFileName + " not found.";
            }
            if (m_sError != null)
            {
                record.RecordError = m_sError;
                record.RecordStatus = ConversionStatus.enumStatusError;
                return;
            }
            record.RecordStatus = ConversionStatus.enumStatusRunning;
            fixed (char* source = fullSourceFileName, destination = fullDestinationFileName)
            {
                int result = Module1.ConvertFile(objConvert, source, (int)record.RecordSourceFormat, destination, (int)record.RecordDestinationFormat);
                record.RecordStatus = result == 0 ? ConversionStatus.enumStatusDone : ConversionStatus.enumStatusError;
            }
        }
    }
}
