using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using BrimerelFisher.Foundation.NetCDF;

/// <summary>
/// The image's own native side of the wrappers: the netCDF C library's functions, called with the
/// managed arguments the wrappers hand over. A single start index addresses the first dimension;
/// size_t arguments are pointer-sized.
/// </summary>
internal static unsafe class Module1
{
    private const string NetCdf = "netcdf";
    private const int NC_MAX_NAME = 256;
    private const int NC_MAX_VAR_DIMS = 1024;

    [DllImport(NetCdf)]
    internal static extern int nc_create(string path, int cmode, ref int ncid);

    [DllImport(NetCdf)]
    internal static extern int nc_open(string path, int mode, ref int ncid);

    [DllImport(NetCdf, EntryPoint = "nc_def_dim")]
    private static extern int def_dim(int ncid, string name, nuint len, ref int dimid);

    internal static int nc_def_dim(int ncid, string name, int len, ref int dimid) => def_dim(ncid, name, (nuint)len, ref dimid);

    [DllImport(NetCdf)]
    internal static extern int nc_redef(int ncid);

    [DllImport(NetCdf)]
    internal static extern int nc_enddef(int ncid);

    [DllImport(NetCdf)]
    internal static extern int ncsetfill(int ncid, int fillmode);

    [DllImport(NetCdf)]
    internal static extern int ncclose(int ncid);

    [DllImport(NetCdf)]
    internal static extern sbyte* nc_inq_libvers();

    [DllImport(NetCdf)]
    internal static extern int nc_get_att_text(int ncid, int varid, sbyte* name, sbyte* ip);

    [DllImport(NetCdf)]
    internal static extern int nc_inq_attlen(int ncid, int varid, sbyte* name, out nuint lenp);

    [DllImport(NetCdf, EntryPoint = "nc_put_att_text")]
    private static extern int put_att_text(int ncid, int varid, string name, nuint len, string op);

    internal static int nc_put_att_text(int ncid, int varid, string name, int len, string op) => put_att_text(ncid, varid, name, (nuint)len, op);

    [DllImport(NetCdf, EntryPoint = "nc_inq_var")]
    private static extern int inq_var(int ncid, int varid, byte[] name, out NcType xtype, out int ndims, int[] dimids, out int natts);

    internal static int nc_inq_var(int ncid, int varid, ref string name, ref NcType xtype, ref int ndims, ref int[] dimids, ref int natts)
    {
        byte[] nameBuffer = new byte[NC_MAX_NAME + 1];
        int[] dims = new int[NC_MAX_VAR_DIMS];
        int ret = inq_var(ncid, varid, nameBuffer, out xtype, out ndims, dims, out natts);
        if (ret == 0)
        {
            name = Text(nameBuffer);
            dimids = dims.Take(ndims).ToArray();
        }
        return ret;
    }

    [DllImport(NetCdf)]
    internal static extern int nc_def_var(int ncid, string name, NcType xtype, int ndims, int[] dimids, ref int varid);

    [DllImport(NetCdf, EntryPoint = "nc_put_var1_int")]
    private static extern int put_var1_int(int ncid, int varid, nuint[] index, int[] op);

    [DllImport(NetCdf, EntryPoint = "nc_get_var1_int")]
    private static extern int get_var1_int(int ncid, int varid, nuint[] index, int[] ip);

    [DllImport(NetCdf, EntryPoint = "nc_put_var1_short")]
    private static extern int put_var1_short(int ncid, int varid, nuint[] index, short[] op);

    [DllImport(NetCdf, EntryPoint = "nc_get_var1_short")]
    private static extern int get_var1_short(int ncid, int varid, nuint[] index, short[] ip);

    [DllImport(NetCdf, EntryPoint = "nc_get_var1_text")]
    private static extern int get_var1_text(int ncid, int varid, nuint[] index, byte[] ip);

    internal static int nc_put_var1_int(int ncid, int varid, int index, int[] op) => put_var1_int(ncid, varid, Start(index, 1), op);

    internal static int nc_get_var1_int(int ncid, int varid, int index, int[] ip) => get_var1_int(ncid, varid, Start(index, 1), ip);

    internal static int nc_put_var1_short(int ncid, int varid, int index, short[] op) => put_var1_short(ncid, varid, Start(index, 1), op);

    internal static int nc_get_var1_short(int ncid, int varid, int index, ref short[] ip)
    {
        ip = Room(ip, 1);
        return get_var1_short(ncid, varid, Start(index, 1), ip);
    }

    internal static int nc_get_var1_text(int ncid, int varid, int[] index, ref string ip)
    {
        byte[] buffer = new byte[2];
        int ret = get_var1_text(ncid, varid, Sizes(index), buffer);
        ip = Text(buffer);
        return ret;
    }

    [DllImport(NetCdf, EntryPoint = "nc_put_vara_double")]
    private static extern int put_vara_double(int ncid, int varid, nuint[] start, nuint[] count, double[] op);

    [DllImport(NetCdf, EntryPoint = "nc_get_vara_double")]
    private static extern int get_vara_double(int ncid, int varid, nuint[] start, nuint[] count, double[] ip);

    [DllImport(NetCdf, EntryPoint = "nc_put_vara_float")]
    private static extern int put_vara_float(int ncid, int varid, nuint[] start, nuint[] count, float[] op);

    [DllImport(NetCdf, EntryPoint = "nc_get_vara_float")]
    private static extern int get_vara_float(int ncid, int varid, nuint[] start, nuint[] count, float[] ip);

    // The wrappers' "long" is the 32-bit long of the Windows library, so it goes through the int calls.
    [DllImport(NetCdf, EntryPoint = "nc_put_vara_int")]
    private static extern int put_vara_int(int ncid, int varid, nuint[] start, nuint[] count, int[] op);

    [DllImport(NetCdf, EntryPoint = "nc_get_vara_int")]
    private static extern int get_vara_int(int ncid, int varid, nuint[] start, nuint[] count, int[] ip);

    [DllImport(NetCdf, EntryPoint = "nc_put_vara_short")]
    private static extern int put_vara_short(int ncid, int varid, nuint[] start, nuint[] count, short[] op);

    [DllImport(NetCdf, EntryPoint = "nc_get_vara_short")]
    private static extern int get_vara_short(int ncid, int varid, nuint[] start, nuint[] count, short[] ip);

    [DllImport(NetCdf, EntryPoint = "nc_put_vara_text")]
    private static extern int put_vara_text(int ncid, int varid, nuint[] start, nuint[] count, byte[] op);

    [DllImport(NetCdf, EntryPoint = "nc_get_vara_text")]
    private static extern int get_vara_text(int ncid, int varid, nuint[] start, nuint[] count, byte[] ip);

    // A single value with a count array fills every counted place with that value.
    internal static int nc_put_vara_double(int ncid, int varid, int start, int[] count, double op) => put_vara_double(ncid, varid, Start(start, count.Length), Sizes(count), Fill(op, count));

    internal static int nc_get_vara_double(int ncid, int varid, int start, int count, ref double[] ip)
    {
        ip = Room(ip, count);
        return get_vara_double(ncid, varid, Start(start, 1), Sizes(count), ip);
    }

    internal static int nc_put_vara_float(int ncid, int varid, int start, int[] count, float op) => put_vara_float(ncid, varid, Start(start, count.Length), Sizes(count), Fill(op, count));

    internal static int nc_get_vara_float(int ncid, int varid, int start, int count, ref float[] ip)
    {
        ip = Room(ip, count);
        return get_vara_float(ncid, varid, Start(start, 1), Sizes(count), ip);
    }

    internal static int nc_put_vara_int(int ncid, int varid, int start, int[] count, int op) => put_vara_int(ncid, varid, Start(start, count.Length), Sizes(count), Fill(op, count));

    internal static int nc_put_vara_int(int ncid, int varid, int start, int count, int[] op) => put_vara_int(ncid, varid, Start(start, 1), Sizes(count), op);

    internal static int nc_get_vara_int(int ncid, int varid, int start, int count, ref int[] ip)
    {
        ip = Room(ip, count);
        return get_vara_int(ncid, varid, Start(start, 1), Sizes(count), ip);
    }

    internal static int nc_put_vara_long(int ncid, int varid, int start, int[] count, int op) => nc_put_vara_int(ncid, varid, start, count, op);

    internal static int nc_get_vara_long(int ncid, int varid, int start, int count, ref int[] ip) => nc_get_vara_int(ncid, varid, start, count, ref ip);

    internal static int nc_put_vara_short(int ncid, int varid, int start, int[] count, short op) => put_vara_short(ncid, varid, Start(start, count.Length), Sizes(count), Fill(op, count));

    internal static int nc_put_vara_short(int ncid, int varid, int start, int count, short[] op) => put_vara_short(ncid, varid, Start(start, 1), Sizes(count), op);

    internal static int nc_get_vara_short(int ncid, int varid, int start, int count, ref short[] ip)
    {
        ip = Room(ip, count);
        return get_vara_short(ncid, varid, Start(start, 1), Sizes(count), ip);
    }

    internal static int nc_put_vara_text(int ncid, int varid, int[] start, int[] count, string op) => put_vara_text(ncid, varid, Sizes(start), Sizes(count), Bytes(op, count));

    internal static int nc_put_vara_text(int ncid, int varid, int start, int[] count, string op) => put_vara_text(ncid, varid, Start(start, count.Length), Sizes(count), Bytes(op, count));

    internal static int nc_get_vara_text(int ncid, int varid, int[] start, int[] count, ref string ip)
    {
        byte[] buffer = new byte[Places(count) + 1];
        int ret = get_vara_text(ncid, varid, Sizes(start), Sizes(count), buffer);
        ip = Text(buffer);
        return ret;
    }

    private static nuint[] Sizes(params int[] values) => values.Select(v => (nuint)v).ToArray();

    private static nuint[] Start(int first, int dimensions)
    {
        nuint[] start = new nuint[Math.Max(dimensions, 1)];
        start[0] = (nuint)first;
        return start;
    }

    private static int Places(int[] count) => count.Aggregate(1, (a, b) => a * b);

    private static T[] Fill<T>(T value, int[] count) => Enumerable.Repeat(value, Places(count)).ToArray();

    private static T[] Room<T>(T[] array, int length) => array != null && array.Length >= length ? array : new T[length];

    private static byte[] Bytes(string text, int[] count)
    {
        byte[] buffer = Encoding.Default.GetBytes(text);
        Array.Resize(ref buffer, Math.Max(Places(count), buffer.Length));
        return buffer;
    }

    private static string Text(byte[] buffer)
    {
        int length = Array.IndexOf(buffer, (byte)0);
        return Encoding.Default.GetString(buffer, 0, length < 0 ? buffer.Length : length);
    }
}
