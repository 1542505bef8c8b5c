using System;

namespace BrimerelFisher.Foundation.IO
{
  /// <summary>
  /// Represents the Quan calibration quality control.
  /// </summary>
  public partial class XcaliburQCLevel : ICloneable
  {
    #region Member fields

    /// <summary>
    /// Internal so the other partial part can fill the fields from the native level.
    /// </summary>
    internal double m_Amount;
    internal string m_QCLevel;
    internal double m_Test;
    #endregion

    #region Public API

    /// <summary>
    /// Gets a double value that represents the amount of a level.
    /// </summary>
    /// <returns>
    /// Returns the amount value.
    /// </returns>
    public double Amount
    {
      get { return m_Amount; }
    }

    /// <summary>
    /// Gets the quality control level name set for this instance of the object.
    /// </summary>
    /// <returns>
    /// Returns the quality control level name.
    /// </returns>
    public string QCLevel
    {
      get { return m_QCLevel; }
    }

    /// <summary>
    /// Gets the double value that represents the test value.
    /// </summary>
    /// <returns>
    ///     <para>
    /// The test value.
    /// </para>
    /// </returns>
    /// <remarks>
    /// The value must be between 1.0 and 100.0
    /// </remarks>
    public double Test
    {
      // No range is enforced here; the stored value is returned as read.
      get { return m_Test; }
    }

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
      // A shallow copy is sufficient: two doubles and one immutable string.
      return (XcaliburQCLevel)this.MemberwiseClone();
    }

    #endregion

    /// <summary>
    /// The CLevel pointer is used only inside the constructor call.
    /// </summary>
    internal static unsafe XcaliburQCLevel FromXcaliburQCLevel(CLevel* oldObject)
    {
      return new XcaliburQCLevel(oldObject);
    }
  }
}
