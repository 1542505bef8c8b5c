using System.IO;
using BrimerelFisher.Foundation.NetCDF;
using Xunit;

namespace DataIO.Tests
{
    public class NetCDFTests
    {
        private const int NcGlobal = -1;

        [Fact]
        public void AFileWrittenThroughTheWrappersReadsBack()
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".cdf");
            int nc = 0, dim = 0, scans = 0, levels = 0;
            Assert.Equal(0, NetCDF.NcCreate(path, 0, ref nc));
            Assert.Equal(0, NetCDF.NcDefDim(nc, "scan_number", 3, ref dim));
            Assert.Equal(0, NetCDF.NcDefVar(nc, "scan_index", NcType.NcInt, 1, new[] { dim }, ref scans));
            Assert.Equal(0, NetCDF.NcDefVar(nc, "levels", NcType.NcShort, 1, new[] { dim }, ref levels));
            Assert.Equal(0, NetCDF.NcPutAttText(nc, scans, "units", 6, "counts"));
            Assert.Equal(0, NetCDF.NcPutAttText(nc, NcGlobal, "dataset_origin", 4, "test"));
            Assert.Equal(0, NetCDF.NcEnddef(nc));
            Assert.Equal(0, NetCDF.NcPutVaraInt(nc, scans, 0, 3, new[] { 10, 20, 30 }));
            Assert.Equal(0, NetCDF.NcPutVar1Int(nc, scans, 2, new[] { 31 }));
            Assert.Equal(0, NetCDF.NcPutVaraShort(nc, levels, 0, new[] { 3 }, (short)7));
            Assert.Equal(0, NetCDF.NcClose(nc));

            Assert.Equal(0, NetCDF.NcOpen(path, 0, ref nc));
            string name = null, units = new string('\0', 32);
            NcType type = NcType.None;
            int ndims = 0, natts = 0;
            int[] dims = null, values = null;
            short[] level = null;
            Assert.Equal(0, NetCDF.NcInqVar(nc, scans, ref name, ref type, ref ndims, ref dims, ref natts));
            Assert.Equal(("scan_index", NcType.NcInt, 1, 1), (name, type, ndims, natts));
            Assert.Equal(new[] { dim }, dims);
            Assert.Equal(0, NetCDF.NcGetAttText(nc, scans, "units", ref units));
            Assert.Equal("counts", units);
            string unsized = null;
            Assert.Equal(0, NetCDF.NcGetAttText(nc, scans, "units", ref unsized));
            Assert.Equal("counts", unsized);
            Assert.Equal(0, NetCDF.NcGetVaraInt(nc, scans, 0, 3, ref values));
            Assert.Equal(new[] { 10, 20, 31 }, values);
            Assert.Equal(0, NetCDF.NcGetVar1Short(nc, levels, 1, ref level));
            Assert.Equal(7, level[0]);
            Assert.Equal(0, NetCDF.NcClose(nc));
            File.Delete(path);
        }

        [Fact]
        public void ErrorsComeBackAsNetCDFCodes()
        {
            int nc = 0;
            Assert.NotEqual(0, NetCDF.NcOpen(Path.Combine(Path.GetTempPath(), "missing-" + Path.GetRandomFileName()), 0, ref nc));
            Assert.StartsWith("4.", NetCDF.NcInqLibvers());
        }
    }
}
