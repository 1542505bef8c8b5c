using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace BrimerelFisher.Foundation.IO
{
  /// <summary>
  /// Ordered list of mass ranges read from native method data. The constructor is private, so
  /// instances come only from the internal factory and start empty.
  /// </summary>
  public class XcaliburRangeSelector : System.ICloneable
  {
#region Member fields
    private int m_nSize;
    private int m_nPrecision;

    // the list of ranges we use here
    private List<XcaliburRange> m_Ranges;

#endregion

#region Construction

    /// <summary>
    /// The list is pre-sized to 50, matching the value reported by MaxRangeSize. Add never checks
    /// this limit, so the count can grow past 50.
    /// </summary>
    private XcaliburRangeSelector()
    {
      // initialize the ranges collection
      m_Ranges = new List<XcaliburRange>(50);

      // initialize
      m_nSize = 50;
      // Precision starts at 2 and no shown member changes it.
      m_nPrecision = 2;
    }

#endregion

#region Public API

    /// <summary>
    /// Gets the number of ranges.
    /// </summary>
    /// <returns>
    ///     <para>
    /// The number of ranges in this instance.
    /// </para>
    /// </returns>
    public int Count
    {
      get { return m_Ranges.Count; }
    }

    /// <summary>
    /// Gets the maximum range size that can be started in this instance of the class.
    /// </summary>
    /// <returns>
    /// Returns the size of ranges available.
    /// </returns>
    public int MaxRangeSize
    {
      get { return m_nSize; }
    }

    /// <summary>
    /// Gets the <see cref="T:BrimerelFisher.Foundation.IO.XcaliburRangeSelector"></see> Precision.
    /// </summary>
    /// <returns>
    ///     <para>
    /// The store the <see cref="T:BrimerelFisher.Foundation.IO.XcaliburRangeSelector"></see> Precision.
    /// </para>
    /// </returns>
    public int Precision
    {
      get { return m_nPrecision; }
    }

    /// <summary>
    /// Gets a value indicating whether the range is valid.
    /// </summary>
    /// <returns>
    ///     <para>
    /// [TRUE] if the range is valid; otherwise, [FALSE].
    /// </para>
    /// </returns>
    public bool IsRangeValid
    {
      // Marshalled as a one-byte boolean for native and COM callers.
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        // An empty selector reports invalid, so callers can tell "no ranges" apart from a real
        // range.
        return m_Ranges.Count > 0 ? true : false;
      }
    }

    /// <summary>
    /// Adds a mass range to the Export Spectrum Options dialog box.
    /// </summary>
    /// <param name="minValue">The minimum mass limit for the mass range.</param>
    /// <param name="maxValue">The maximum mass limit for the mass range.</param>
    /// <returns>
    ///     <para>
    /// [TRUE] if the method was successful; otherwise, [FALSE].
    /// </para>
    /// </returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool Add(double minValue, double maxValue)
    {
      // The limits are stored as given. Neither order (min below max) nor duplicates are checked,
      // and the method always reports success.
      XcaliburRange obj = new XcaliburRange(minValue, maxValue);
      m_Ranges.Add(obj);

      return true;
    }

    /// <summary>
    /// Native path used while loading a method. The two limits are read through Module1 and
    /// appended in the order the native data supplies them.
    /// </summary>
    internal unsafe void Add(CMassRange* range)
    {
      double v1 = Module1.MassRangeGetLow(range);
      double v2 = Module1.MassRangeGetHigh(range);
      XcaliburRange obj = new XcaliburRange(v1, v2);
      m_Ranges.Add(obj);
    }

#region Mass Range Indexer

    /// <summary>
    /// Gets the mass limits for the selected mass range.
    /// </summary>
    /// <param name="index">Index of the mass range in the <see cref="T:BrimerelFisher.Foundation.IO.XcaliburRangeSelector">XcaliburRangeSelector</see> collection.</param>
    /// <param name="type">Minimum (<see cref="T:BrimerelFisher.Foundation.IO.XcaliburRangeType">Low</see>) or maximum limit of the mass range.</param>
    /// <returns>
    ///     <para>
    /// Returns the double value of mass range limit.
    /// </para>
    /// </returns>
    public double Item(int index, XcaliburRangeType type)
    {
      // Out-of-range or negative indexes return 0.0 instead of throwing, so 0.0 is ambiguous for a
      // real zero limit.
      double retval = 0.0;
      // Both bounds are checked. With 3 ranges, index 3 or -1 falls through to the default.
      if (m_Ranges.Count > index && index >= 0)
      {
        XcaliburRange objRange = m_Ranges[index];
        // Any type other than Low returns the upper limit.
        if (type == XcaliburRangeType.Low)
          retval = objRange.MinValue;
        else
          retval = objRange.MaxValue;
      }

      return retval;
    }

#endregion

    #endregion

#region ICloneable Members

    /// <summary>
    /// Clones the object.
    /// </summary>
    /// <returns>
    ///     <para>
    /// A copy of the object.
    /// </para>
    /// </returns>
    public virtual object Clone()
    {
      // MemberwiseClone shares the list reference, so the list is replaced below. Without this,
      // the clone and the original would mutate one list.
      XcaliburRangeSelector cloned = (XcaliburRangeSelector)this.MemberwiseClone();

      // take care of the collection. 
      if (null != this.m_Ranges)
      {
        // Each range is cloned individually so a clone never shares range objects with its source.
        cloned.m_Ranges = new List<XcaliburRange>();

        foreach (XcaliburRange current in this.m_Ranges)
          cloned.m_Ranges.Add((XcaliburRange)current.Clone());
      }

      return cloned;
    }

#endregion

    /// <summary>
    /// The only way to create an instance; it starts with zero ranges.
    /// </summary>
    internal static XcaliburRangeSelector FromXcaliburRangeSelector()
    {
      return new XcaliburRangeSelector();
    }
  }
}
