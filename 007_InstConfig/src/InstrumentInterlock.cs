/*
 * Exposes two parameterless native functions from fregistry.dll as static methods, each returning
 * a bool.
 */
using System.Runtime.InteropServices;

internal class InstrumentInterlock
{
	[DllImport("fregistry.dll", CharSet = CharSet.Auto)]
	public static extern bool EnterInstrumentUser();

	[DllImport("fregistry.dll", CharSet = CharSet.Auto)]
	public static extern bool EnterInstrumentEditor();
}
