using System;
using System.Runtime.InteropServices;

namespace BrimerelFisher.Foundation.NetCDF
{
    public class NetCDF
    {
        /// <summary>
        /// Create a new netCDF dataset; it is left in define mode.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="createMode">netCDF creation mode flags, e.g. 0 (NC_CLOBBER).</param>
        /// <param name="ncId"></param>
        /// <returns>netCDF error code. NC_NOERR if success.</returns>
        public static int NcCreate(string path, int createMode, ref int ncId)
        {
            return Module1.nc_create(path, createMode, ref ncId);
        }

        /// <summary>
        /// Open an existing netCDF dataset.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="mode">0 (NC_NOWRITE) or 1 (NC_WRITE).</param>
        /// <param name="ncId"></param>
        /// <returns>netCDF error code. NC_NOERR if success.</returns>
        public static int NcOpen(string path, int mode, ref int ncId)
        {
            return Module1.nc_open(path, mode, ref ncId);
        }

        /// <summary>
        /// Define a new dimension.
        /// </summary>
        /// <param name="ncId"></param>
        /// <param name="name"></param>
        /// <param name="length"></param>
        /// <param name="dimensionIdentifier"></param>
        /// <returns>netCDF error code. NC_NOERR if success.</returns>
        public static int NcDefDim(int ncId, string name, int length, ref int dimensionIdentifier)
        {
            return Module1.nc_def_dim(ncId, name, length, ref dimensionIdentifier);
        }

        /// <summary>
        /// Put the netcdf back into define mode.
        /// </summary>
        /// <param name="netCDFIdentifier"></param>
        /// <returns>netCDF error code. NC_NOERR if success.</returns>
        public static int NcRedef(int netCDFIdentifier)
        {
            return Module1.nc_redef(netCDFIdentifier);
        }

        /// <summary>
        /// Retrieve the version string of the netCDF library.
        /// </summary>
        /// <returns>The library version string.</returns>
        public static unsafe string NcInqLibvers()
        {
            return new string(Module1.nc_inq_libvers());
        }

        /// <summary>
        /// Retieve an attribute's value by variable id.
        /// </summary>
        /// <param name="netCDFIdentifier"></param>
        /// <param name="variableIdentifier"></param>
        /// <param name="name"></param>
        /// <param name="ip"></param>
        /// <returns>netCDF error code. NC_NOERR if success.</returns>
        public static unsafe int NcGetAttText(int netCDFIdentifier, int variableIdentifier, string name, ref string ip)
        {
            sbyte* _name;
            IntPtr name_prt = Marshal.StringToHGlobalAnsi(name);
            _name = (sbyte*)name_prt.ToPointer();

            // The buffer holds the attribute's text and its terminator, whatever the length of ip.
            nuint length;
            Module1.nc_inq_attlen(netCDFIdentifier, variableIdentifier, _name, out length);
            sbyte* valueBuffer;
            IntPtr valueBufferPtr = Marshal.AllocHGlobal((int)length + 1);
            valueBuffer = (sbyte *)valueBufferPtr.ToPointer();
            for (sbyte* p = valueBuffer; p <= valueBuffer + (int)length; p++) *p = 0;

            int _ret = Module1.nc_get_att_text(netCDFIdentifier, variableIdentifier, _name, valueBuffer);
            ip = new string(valueBuffer);
            Marshal.FreeHGlobal(name_prt);
            Marshal.FreeHGlobal(valueBufferPtr);
            return _ret;
        }

        /// <summary>
        /// Write an attribute.
        /// </summary>
        /// <param name="netCDFIdentifier"></param>
        /// <param name="variableIdentifier"></param>
        /// <param name="name"></param>
        /// <param name="length"></param>
        /// <param name="op"></param>
        /// <returns>netCDF error code. NC_NOERR if success.</returns>
        public static int NcPutAttText(int netCDFIdentifier, int variableIdentifier, string name, int length, string op)
        {
            return Module1.nc_put_att_text(netCDFIdentifier, variableIdentifier, name, length, op);
        }

        /// <summary>
        /// Retieve information about a variable by id.
        /// </summary>
        /// <param name="netCDFIdentifier"></param>
        /// <param name="variableIdentifier"></param>
        /// <param name="name"></param>
        /// <param name="typeValue"></param>
        /// <param name="dimensionCount"></param>
        /// <param name="dimensionIdentifiers"></param>
        /// <param name="attributeCount"></param>
        /// <returns>netCDF error code. NC_NOERR if success.</returns>
        public static int NcInqVar(int netCDFIdentifier, int variableIdentifier, ref string name, ref NcType typeValue, ref int dimensionCount, ref int[] dimensionIdentifiers, ref int attributeCount)
        {
            return Module1.nc_inq_var(netCDFIdentifier, variableIdentifier, ref name, ref typeValue, ref dimensionCount, ref dimensionIdentifiers, ref attributeCount);
        }

        /// <summary>
        /// Defines a new variable.
        /// </summary>
        /// <param name="netCDFIdentifier"></param>
        /// <param name="name"></param>
        /// <param name="type"></param>
        /// <param name="dimensionCount"></param>
        /// <param name="dimensionIdentifiers"></param>
        /// <param name="variableIdentifier"></param>
        /// <returns>netCDF error code. NC_NOERR if success.</returns>
        public static int NcDefVar(int netCDFIdentifier, string name, NcType type, int dimensionCount, int[] dimensionIdentifiers, ref int variableIdentifier)
        {
            return Module1.nc_def_var(netCDFIdentifier, name, type, dimensionCount, dimensionIdentifiers, ref variableIdentifier);
        }

        /// <summary>
        /// Write a single integer value.
        /// </summary>
        /// <param name="netCDFIdentifier"></param>
        /// <param name="variableIdentifier"></param>
        /// <param name="index"></param>
        /// <param name="op"></param>
        /// <returns>netCDF error code. NC_NOERR if success.</returns>
        public static int NcPutVar1Int(int netCDFIdentifier, int variableIdentifier, int index, int[] op)
        {
            return Module1.nc_put_var1_int(netCDFIdentifier, variableIdentifier, index, op);
        }

        /// <summary>
        /// Read a single integer value.
        /// </summary>
        /// <param name="netCDFIdentifier"></param>
        /// <param name="variableIdentifier"></param>
        /// <param name="index"></param>
        /// <param name="ip"></param>
        /// <returns>netCDF error code. NC_NOERR if success.</returns>
        public static int NcGetVar1Int(int netCDFIdentifier, int variableIdentifier, int index, int[] ip)
        {
            return Module1.nc_get_var1_int(netCDFIdentifier, variableIdentifier, index, ip);
        }

        /// <summary>
        /// Read a single text value.
        /// </summary>
        /// <param name="netCDFIdentifier"></param>
        /// <param name="variableIdentifier"></param>
        /// <param name="index"></param>
        /// <param name="ip"></param>
        /// <returns>netCDF error code. NC_NOERR if success.</returns>
        public static int NcGetVar1Text(int netCDFIdentifier, int variableIdentifier, int[] index, ref string ip)
        {
            return Module1.nc_get_var1_text(netCDFIdentifier, variableIdentifier, index, ref ip);
        }

        /// <summary>
        /// Write a single short value.
        /// </summary>
        /// <param name="netCDFIdentifier"></param>
        /// <param name="variableIdentifier"></param>
        /// <param name="index"></param>
        /// <param name="op"></param>
        /// <returns>netCDF error code. NC_NOERR if success.</returns>
        public static int NcPutVar1Short(int netCDFIdentifier, int variableIdentifier, int index, short[] op)
        {
            return Module1.nc_put_var1_short(netCDFIdentifier, variableIdentifier, index, op);
        }

        /// <summary>
        /// Read a single short value.
        /// </summary>
        /// <param name="netCDFIdentifier"></param>
        /// <param name="variableIdentifier"></param>
        /// <param name="index"></param>
        /// <param name="ip"></param>
        /// <returns>netCDF error code. NC_NOERR if success.</returns>
        public static int NcGetVar1Short(int netCDFIdentifier, int variableIdentifier, int index, ref short[] ip)
        {
            return Module1.nc_get_var1_short(netCDFIdentifier, variableIdentifier, index, ref ip);
        }

        /// <summary>
        /// Write an array of doubles.
        /// </summary>
        /// <param name="netCDFIdentifier"></param>
        /// <param name="variableIdentifier"></param>
        /// <param name="startingPlace"></param>
        /// <param name="countValue"></param>
        /// <param name="op"></param>
        /// <returns>netCDF error code. NC_NOERR if success.</returns>
        public static int NcPutVaraDouble(int netCDFIdentifier, int variableIdentifier, int startingPlace, int[] countValue, double op)
        {
            return Module1.nc_put_vara_double(netCDFIdentifier, variableIdentifier, startingPlace, countValue, op);
        }

        /// <summary>
        /// Read an array of doubles.
        /// </summary>
        /// <param name="netCDFIdentifier"></param>
        /// <param name="variableIdentifier"></param>
        /// <param name="startingPlace"></param>
        /// <param name="countValue"></param>
        /// <param name="ip"></param>
        /// <returns>netCDF error code. NC_NOERR if success.</returns>
        public static int NcGetVaraDouble(int netCDFIdentifier, int variableIdentifier, int startingPlace, int countValue, ref double[] ip)
        {
            return Module1.nc_get_vara_double(netCDFIdentifier, variableIdentifier, startingPlace, countValue, ref ip);
        }

        /// <summary>
        /// Write an array of floats.
        /// </summary>
        /// <param name="netCDFIdentifier"></param>
        /// <param name="variableIdentifier"></param>
        /// <param name="startingPlace"></param>
        /// <param name="countValue"></param>
        /// <param name="op"></param>
        /// <returns>netCDF error code. NC_NOERR if success.</returns>
        public static int NcPutVaraFloat(int netCDFIdentifier, int variableIdentifier, int startingPlace, int[] countValue, float op)
        {
            return Module1.nc_put_vara_float(netCDFIdentifier, variableIdentifier, startingPlace, countValue, op);
        }

        /// <summary>
        /// Read an array of floats.
        /// </summary>
        /// <param name="netCDFIdentifier"></param>
        /// <param name="variableIdentifier"></param>
        /// <param name="startingPlace"></param>
        /// <param name="countValue"></param>
        /// <param name="ip"></param>
        /// <returns>netCDF error code. NC_NOERR if success.</returns>
        public static int NcGetVaraFloat(int netCDFIdentifier, int variableIdentifier, int startingPlace, int countValue, ref float[] ip)
        {
            return Module1.nc_get_vara_float(netCDFIdentifier, variableIdentifier, startingPlace, countValue, ref ip);
        }

        /// <summary>
        /// Write an array of ints.
        /// </summary>
        /// <param name="netCDFIdentifier"></param>
        /// <param name="variableIdentifier"></param>
        /// <param name="startingPlace"></param>
        /// <param name="countValue"></param>
        /// <param name="op"></param>
        /// <returns>netCDF error code. NC_NOERR if success.</returns>
        public static int NcPutVaraInt(int netCDFIdentifier, int variableIdentifier, int startingPlace, int[] countValue, int op)
        {
            return Module1.nc_put_vara_int(netCDFIdentifier, variableIdentifier, startingPlace, countValue, op);
        }

        /// <summary>
        /// Write an array of ints.
        /// </summary>
        /// <param name="netCDFIdentifier"></param>
        /// <param name="variableIdentifier"></param>
        /// <param name="startingPlace"></param>
        /// <param name="countValue"></param>
        /// <param name="op"></param>
        /// <returns>netCDF error code. NC_NOERR if success.</returns>
        public static int NcPutVaraInt(int netCDFIdentifier, int variableIdentifier, int startingPlace, int countValue, int[] op)
        {
            return Module1.nc_put_vara_int(netCDFIdentifier, variableIdentifier, startingPlace, countValue, op);
        }

        /// <summary>
        /// Read an array of ints.
        /// </summary>
        /// <param name="netCDFIdentifier"></param>
        /// <param name="variableIdentifier"></param>
        /// <param name="startingPlace"></param>
        /// <param name="countValue"></param>
        /// <param name="ip"></param>
        /// <returns>netCDF error code. NC_NOERR if success.</returns>
        public static int NcGetVaraInt(int netCDFIdentifier, int variableIdentifier, int startingPlace, int countValue, ref int[] ip)
        {
            return Module1.nc_get_vara_int(netCDFIdentifier, variableIdentifier, startingPlace, countValue, ref ip);
        }

        /// <summary>
        /// Write an array of longs.
        /// </summary>
        /// <param name="netCDFIdentifier"></param>
        /// <param name="variableIdentifier"></param>
        /// <param name="startingPlace"></param>
        /// <param name="countValue"></param>
        /// <param name="op"></param>
        /// <returns>netCDF error code. NC_NOERR if success.</returns>
        public static int NcPutVaraLong(int netCDFIdentifier, int variableIdentifier, int startingPlace, int[] countValue, int op)
        {
            return Module1.nc_put_vara_long(netCDFIdentifier, variableIdentifier, startingPlace, countValue, op);
        }

        /// <summary>
        /// Read an array of longs.
        /// </summary>
        /// <param name="netCDFIdentifier"></param>
        /// <param name="variableIdentifier"></param>
        /// <param name="startingPlace"></param>
        /// <param name="countValue"></param>
        /// <param name="ip"></param>
        /// <returns>netCDF error code. NC_NOERR if success.</returns>
        public static int NcGetVaraLong(int netCDFIdentifier, int variableIdentifier, int startingPlace, int countValue, ref int[] ip)
        {
            return Module1.nc_get_vara_long(netCDFIdentifier, variableIdentifier, startingPlace, countValue, ref ip);
        }

        /// <summary>
        /// Write an array of shorts.
        /// </summary>
        /// <param name="netCDFIdentifier"></param>
        /// <param name="variableIdentifier"></param>
        /// <param name="startingPlace"></param>
        /// <param name="countValue"></param>
        /// <param name="op"></param>
        /// <returns>netCDF error code. NC_NOERR if success.</returns>
        public static int NcPutVaraShort(int netCDFIdentifier, int variableIdentifier, int startingPlace, int[] countValue, short op)
        {
            return Module1.nc_put_vara_short(netCDFIdentifier, variableIdentifier, startingPlace, countValue, op);
        }

        /// <summary>
        /// Write an array of shorts.
        /// </summary>
        /// <param name="netCDFIdentifier"></param>
        /// <param name="variableIdentifier"></param>
        /// <param name="startingPlace"></param>
        /// <param name="countValue"></param>
        /// <param name="op"></param>
        /// <returns>netCDF error code. NC_NOERR if success.</returns>
        public static int NcPutVaraShort(int netCDFIdentifier, int variableIdentifier, int startingPlace, int countValue, short[] op)
        {
            return Module1.nc_put_vara_short(netCDFIdentifier, variableIdentifier, startingPlace, countValue, op);
        }

        /// <summary>
        /// Read an array of shorts.
        /// </summary>
        /// <param name="netCDFIdentifier"></param>
        /// <param name="variableIdentifier"></param>
        /// <param name="startingPlace"></param>
        /// <param name="countValue"></param>
        /// <param name="ip"></param>
        /// <returns>netCDF error code. NC_NOERR if success.</returns>
        public static int NcGetVaraShort(int netCDFIdentifier, int variableIdentifier, int startingPlace, int countValue, ref short[] ip)
        {
            return Module1.nc_get_vara_short(netCDFIdentifier, variableIdentifier, startingPlace, countValue, ref ip);
        }

        /// <summary>
        /// Write an array of characters.
        /// </summary>
        /// <param name="netCDFIdentifier"></param>
        /// <param name="variableIdentifier"></param>
        /// <param name="origin"></param>
        /// <param name="countValue"></param>
        /// <param name="op"></param>
        /// <returns>netCDF error code. NC_NOERR if success.</returns>
        public static int NcPutVaraText(int netCDFIdentifier, int variableIdentifier, int[] origin, int[] countValue, string op)
        {
            return Module1.nc_put_vara_text(netCDFIdentifier, variableIdentifier, origin, countValue, op);
        }

        /// <summary>
        /// Write an array of characters.
        /// </summary>
        /// <param name="netCDFIdentifier"></param>
        /// <param name="variableIdentifier"></param>
        /// <param name="startingPlace"></param>
        /// <param name="countValue"></param>
        /// <param name="op"></param>
        /// <returns>netCDF error code. NC_NOERR if success.</returns>
        public static int NcPutVaraText(int netCDFIdentifier, int variableIdentifier, int startingPlace, int[] countValue, string op)
        {
            return Module1.nc_put_vara_text(netCDFIdentifier, variableIdentifier, startingPlace, countValue, op);
        }

        /// <summary>
        /// Read an array of characters.
        /// </summary>
        /// <param name="netCDFIdentifier"></param>
        /// <param name="variableIdentifier"></param>
        /// <param name="startingPlace"></param>
        /// <param name="countValue"></param>
        /// <param name="ip"></param>
        /// <returns>netCDF error code. NC_NOERR if success.</returns>
        public static int NcGetVaraText(int netCDFIdentifier, int variableIdentifier, int[] startingPlace, int[] countValue, ref string ip)
        {
            return Module1.nc_get_vara_text(netCDFIdentifier, variableIdentifier, startingPlace, countValue, ref ip);
        }

        /// <summary>
        /// End define mode. This function leaves define mode and enables write and read operations.
        /// </summary>
        /// <param name="ncId"></param>
        /// <returns>netCDF error code. NC_NOERR if success.</returns>
        public static int NcEnddef(int ncId)
        {
            return Module1.nc_enddef(ncId);
        }

        /// <summary>
        /// Set fill mode for the netcdf.
        /// </summary>
        /// <param name="ncId"></param>
        /// <param name="fillMode"></param>
        /// <returns>netCDF error code. NC_NOERR if success.</returns>
        public static int NcSetFill(int ncId, int fillMode)
        {
            return Module1.ncsetfill(ncId, fillMode);
        }

        /// <summary>
        /// Close netCDF dataset, ncclose() should be called when netCDF access is complete.
        /// </summary>
        /// <param name="ncId"></param>
        /// <returns>netCDF error code. NC_NOERR if success.</returns>
        public static int NcClose(int ncId)
        {
            return Module1.ncclose(ncId);
        }
    }
}
