using System.IO;
using BrimerelFisher.Foundation.FConvert;
using Xunit;

namespace DataIO.Tests
{
    public unsafe class FConvertTests
    {
        [Fact]
        public void TheFormatMatrixAnswersTheFormatQueries()
        {
            Assert.Equal(9, FConvertClass.FConvertGetNumberOfFormats());
            ConvertFileFormat[] targets = new ConvertFileFormat[5];
            Assert.Equal(1, FConvertClass.FConvertGetDestinationFormat(ConvertFileFormat.enumFormatLCQ, targets, 5));
            Assert.Equal(new[] { ConvertFileFormat.enumFormatICIS, ConvertFileFormat.enumFormatANDI, ConvertFileFormat.enumFormatText, ConvertFileFormat.enumFormatLCQ, ConvertFileFormat.enumFormatLCQ }, targets);
            Assert.Equal(1, FConvertClass.FConvertGetDestinationFormat(ConvertFileFormat.enumFormatMagnum, targets, 1));
            Assert.Equal(ConvertFileFormat.enumFormatLCQ, targets[0]);
            Assert.True(FConvertClass.FConvertIsSourceFormat(ConvertFileFormat.enumFormatMassLab2));
            Assert.False(FConvertClass.FConvertIsSourceFormat(ConvertFileFormat.enumFormatText));
            Assert.True(FConvertClass.FConvertIsValidFormat(ConvertFileFormat.enumFormatText));
            Assert.False(FConvertClass.FConvertIsValidFormat((ConvertFileFormat)9));
            Assert.Equal(-1, FConvertClass.FConvertGetDestinationFormat((ConvertFileFormat)(-1), targets, 5));
        }

        [Fact]
        public void AConversionOutsideTheMatrixOrWithoutItsSourceIsRefused()
        {
            FConvertRecord record = new FConvertRecord { RecordSourceFormat = ConvertFileFormat.enumFormatICIS, RecordDestinationFormat = ConvertFileFormat.enumFormatANDI, RecordSourcePath = Path.GetTempPath(), RecordSourceName = "a.dat" };
            Assert.Equal(1, FConvertClass.FConvertDoConversion(record));
            Assert.Equal(ConversionStatus.enumStatusError, record.RecordStatus);
            Assert.Contains("enumFormatANDI", record.RecordError);

            record.RecordDestinationFormat = ConvertFileFormat.enumFormatLCQ;
            record.RecordError = null;
            record.RecordSourceName = "missing-" + Path.GetRandomFileName();
            FConvertClass.FConvertDoConversion(record);
            Assert.Equal(ConversionStatus.enumStatusError, record.RecordStatus);
            Assert.Contains(record.RecordSourceName, record.RecordError);
        }

        [Fact]
        public void PeakRecordsKeepTheirValuesAndSwapFlagBitsThreeAndFive()
        {
            byte[] oap = new byte[48], data = new byte[64];
            fixed (byte* o = oap, d = data)
            {
                *(double*)o = 301.5; *(double*)(o + 8) = 1200; *(int*)(o + 16) = 7; o[20] = 0x08 | 0x01;
                *(double*)(o + 24) = 302.5; o[44] = 0x20 | 0x04;
                d[56] = 0x40;
                CommonCode.OAPPeakToDataPeak((_fi_data_peak*)d, (_oap_data_peak*)o, 2);
                Assert.Equal((301.5, 1200.0, 7, (byte)0x21), (*(double*)d, *(double*)(d + 8), *(int*)(d + 20), d[24]));
                Assert.Equal((302.5, (byte)0x4C), (*(double*)(d + 32), d[56]));
            }
        }
    }
}
