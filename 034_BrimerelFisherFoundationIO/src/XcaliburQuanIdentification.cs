using System;
using System.Runtime.InteropServices;

namespace BrimerelFisher.Foundation.IO
{
  public partial class XcaliburQuanIdentification : ICloneable
  {
    #region Member fields

    /// <summary>
    /// Fields are internal so the constructor in the other part of this partial class can fill them
    /// from native component data.
    /// </summary>
    internal bool m_Adjust;
    internal string m_AdjustedUsing;
    internal XcaliburDetectorType m_DetectorType;
    internal double m_ExpectedRT;
    internal ScanFilter m_XcaliburFilter;
    internal string m_Keys;
    /// <summary>
    /// Two separate range selectors hold the masses for the first and second traces, which
    /// TraceOperator combines.
    /// </summary>
    internal XcaliburRangeSelector m_MassRange1;
    internal XcaliburRangeSelector m_MassRange2;
    internal bool m_RTReference;
    internal double m_RTViewWidth;
    internal double m_RTWindow;
    internal XcaliburTraceType m_Trace1Type;
    internal XcaliburTraceType m_Trace2Type;
    internal XcaliburTraceOperator m_TraceOperator;

    #endregion

    #region Public API

    /// <summary>
    /// Gets a value indicating whether to adjust the expected retention time using the peaks maximum within the RT Window.
    /// </summary>
    /// <returns>
    ///     <para>
    /// [TRUE] if the expected retention time has to be adjust; otherwise, [FALSE].
    /// </para>
    /// </returns>
    public bool Adjust
    {
      // Boolean getters are marshalled as one byte for native and COM interop.
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        return m_Adjust;
      }
    }

    /// <summary>
    /// Gets a value indicating whether to adjust the expected retention time using internal standard or calibration.
    /// </summary>
    /// <returns>
    ///     <para>
    /// Specify internal standard or calibration used to adjust the expected retention time.
    /// </para>
    /// </returns>
    public string AdjustedUsing
    {
      get { return m_AdjustedUsing; }
    }

    /// <summary>
    /// Gets one of the <see cref="T:BrimerelFisher.Foundation.IO.XcaliburDetectorType">XcaliburDetectorType</see> values.
    /// </summary>
    /// <returns>
    ///     <para>
    /// Returns the <see cref="T:BrimerelFisher.Foundation.IO.XcaliburDetectorType">XcaliburDetectorType</see> value.
    /// </para>
    /// </returns>
    public XcaliburDetectorType DetectorType
    {
      get { return m_DetectorType; }
    }

    /// <summary>
    /// Gets the expected retention time (in minutes). The default value is 0.0.
    /// </summary>
    /// <returns>
    ///     <para>
    /// The expected retention time.
    /// </para>
    /// </returns>
    public double ExpectedRT
    {
      get { return m_ExpectedRT; }
    }

    /// <summary>
    /// Gets a valid <see cref="T:BrimerelFisher.Foundation.IO.ScanFilter">ScanFilter</see> object.
    /// </summary>
    /// <returns>
    ///     <para>
    /// Returns a valid <see cref="T:BrimerelFisher.Foundation.IO.ScanFilter">ScanFilter</see> object.
    /// </para>
    /// </returns>
    public ScanFilter Filter
    {
      get { return m_XcaliburFilter; }
    }

    /// <summary>
    /// Gets the string that represents the library references of the peak name.
    /// </summary>
    /// <returns>
    ///     <para>
    /// Returns the string that represents the key set.
    /// </para>
    /// </returns>
    public string Keys
    {
      get { return m_Keys; }
    }

    /// <summary>
    /// Gets a valid <see cref="T:BrimerelFisher.Foundation.IO.XcaliburRangeSelector">XcaliburMassRange</see> object.
    /// </summary>
    /// <returns>
    ///     <para>
    /// Returns a valid <see cref="T:BrimerelFisher.Foundation.IO.XcaliburRangeSelector">XcaliburMassRange</see> object.
    /// </para>
    /// </returns>
    public XcaliburRangeSelector MassRange1
    {
      get { return m_MassRange1; }
    }

    /// <summary>
    /// Gets a valid <see cref="T:BrimerelFisher.Foundation.IO.XcaliburRangeSelector">XcaliburMassRange</see> object.
    /// </summary>
    /// <returns>
    ///     <para>
    /// Returns a valid <see cref="T:BrimerelFisher.Foundation.IO.XcaliburRangeSelector">XcaliburMassRange</see> object.
    /// </para>
    /// </returns>
    public XcaliburRangeSelector MassRange2
    {
      get { return m_MassRange2; }
    }

    /// <summary>
    /// Gets a value indicating whether to use a reference RT.
    /// </summary>
    /// <returns>
    ///     <para>
    /// [TRUE] if the running the Quan method is using a reference RT; otherwise, [FALSE].
    /// </para>
    /// </returns>
    public bool RTReference
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        return m_RTReference;
      }
    }

    /// <summary>
    /// Gets the RT view width (in minutes). The default value is 0.01.
    /// </summary>
    /// <returns>
    ///     <para>
    /// The RT view width.
    /// </para>
    /// </returns>
    public double RTViewWidth
    {
      get { return m_RTViewWidth; }
    }

    /// <summary>
    /// Gets the RT window (in minutes). This is a plus or minus value. The default value is 0.5.
    /// </summary>
    /// <returns>
    ///     <para>
    /// The RT window value.
    /// </para>
    /// </returns>
    public double RTWindow
    {
      get { return m_RTWindow; }
    }

    /// <summary>
    /// Gets one of the <see cref="T:BrimerelFisher.Foundation.IO.XcaliburTraceType">XcaliburTraceType</see> values.
    /// </summary>
    /// <returns>
    /// Returns the <see cref="T:BrimerelFisher.Foundation.IO.XcaliburTraceType">XcaliburTraceType</see> value.
    /// </returns>
    public XcaliburTraceType Trace1Type
    {
      get { return m_Trace1Type; }
    }

    /// <summary>
    /// Gets one of the <see cref="T:BrimerelFisher.Foundation.IO.XcaliburTraceType">XcaliburTraceType</see> values.
    /// </summary>
    /// <returns>
    ///     <para>
    /// The <see cref="T:BrimerelFisher.Foundation.IO.XcaliburTraceType">XcaliburTraceType</see> value.
    /// </para>
    /// </returns>
    public XcaliburTraceType Trace2Type
    {
      get { return m_Trace2Type; }
    }

    /// <summary>
    /// Gets one of the <see cref="T:BrimerelFisher.Foundation.IO.XcaliburTraceOperator">XcaliburTraceOperator</see> values.
    /// </summary>
    /// <returns>
    ///     <para>
    /// Value of <see cref="T:BrimerelFisher.Foundation.IO.XcaliburTraceOperator">XcaliburTraceOperator</see> type.
    /// </para>
    /// </returns>
    public XcaliburTraceOperator TraceOperator
    {
      get { return m_TraceOperator; }
    }

    #endregion

    #region ICloneable Members

    /// <summary>
    /// Clones the XcaliburQuanIdentification object.
    /// </summary>
    /// <returns>
    ///     <para>
    /// A copy of the object.
    /// </para>
    /// </returns>
    public virtual object Clone()
    {
      // The shallow copy shares the filter and the range selectors. They are replaced below so
      // changes to a clone's filter or ranges don't leak back.
      XcaliburQuanIdentification cloned = (XcaliburQuanIdentification)this.MemberwiseClone();

      // copy the filter
      ScanFilter filter = this.m_XcaliburFilter;
      // A null filter stays null in the clone; only existing objects are copied.
      if (null != filter)
      {
        cloned.m_XcaliburFilter = (ScanFilter)filter.Clone();
      }

      // copy the range selectors
      XcaliburRangeSelector range = this.m_MassRange1;
      // Each selector is deep-cloned independently. A null selector stays null rather than being
      // created empty.
      if (null != range)
        cloned.m_MassRange1 = (XcaliburRangeSelector)range.Clone();

      // The same local is reused for the second selector; it must be reassigned before the null
      // test.
      range = this.m_MassRange2;
      if (null != range)
        cloned.m_MassRange2 = (XcaliburRangeSelector)range.Clone();

      // Strings, enums and doubles need no copying; strings are immutable.
      return cloned;
    }

    #endregion

    /// <summary>
    /// Native entry point. The component pointer must be valid for the duration of the constructor
    /// call.
    /// </summary>
    internal static unsafe XcaliburQuanIdentification FromXcaliburQuanIdentification(CComponentIO* component)
    {
      return new XcaliburQuanIdentification(component);
    }
  }
}
