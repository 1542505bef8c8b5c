using System;
using System.Runtime.InteropServices;

namespace RALNELIO
{
    /// <summary>
    /// Result blocks of the search library that the managed side only hands on.
    /// </summary>
    public class RI_DATA
    {
    }

    public class STDATA
    {
    }

    public class INC_NAME_INFO
    {
    }

    public class PEAK_INFO
    {
    }

    /// <summary>
    /// The search library's progress record that NISTMS_callback points at.
    /// </summary>
    internal struct tagIQ
    {
    }

    internal unsafe delegate void NISTMS_callback(tagIQ* pIQ);

    public enum IQ_VERB_CLI
    {
        TEST_CANCEL_ = 1,
        SET_CURSOR_BUSY_ = 2,
        SET_CURSOR_NORMAL_ = 3,
        DISPLAY_PROGRESS_ = 4,
        WRITE_MSGLINE_ = 0
    }

    public delegate Int32 SearchCallBack(IQ_VERB_CLI iqVerb, Int32 iqLong, Int32 iqProgress, char[] iqMsg);

    public struct MSP_ONE_SPEC_INFO
    {
        public string SpecName;
        public Int32 SpecOffset;
    }
}

/// <summary>
/// The image's own native helpers (stubs/NativeRuntime stands in for them).
/// </summary>
internal static class Module1
{
    [DllImport("NativeRuntime")]
    internal static extern double NISTMS_F32_TO_DBL(uint f32);

    [DllImport("NativeRuntime")]
    internal static extern uint NISTMS_DBL_TO_F32(double d);

    [DllImport("NativeRuntime")]
    internal static extern Int32 NISTMS_F32_DEC_PLACES(uint f32);
}
