using System;

namespace BrimerelFisher.Foundation.IO
{
  /// <summary>
  /// Represents the Xcalibur Quan calibration level.
  /// </summary>
  public partial class XcaliburCalibrationLevel : ICloneable
  {
    #region Member fields

    /// <summary>
    /// Filled by the constructor in the other part of this class from a native CLevel.
    /// </summary>
    private double m_Amount;
    private string m_CallLevel;
    #endregion

    #region Public API

    /// <summary>
    /// Gets a double value that represents the amount of a level.
    /// </summary>
    /// <returns>
    ///     <para>
    /// Returns the amount value.
    /// </para>
    /// </returns>
    public double Amount
    {
      get { return m_Amount; }
    }

    /// <summary>
    /// Gets the amount-type level name set for this instance of the object.
    /// </summary>
    /// <returns>
    ///     <para>
    /// Returns the amount-type level name.
    /// </para>
    /// </returns>
    public string CalLevel
    {
      // The field spelling differs from the property name; the property is the public contract.
      get { return m_CallLevel; }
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
      // A shallow copy is enough because the fields are a double and an immutable string.
      return (XcaliburCalibrationLevel)this.MemberwiseClone();
    }

    #endregion

    /// <summary>
    /// The CLevel pointer is read only during construction; the object keeps no reference to it.
    /// </summary>
    internal static unsafe XcaliburCalibrationLevel FromXcaliburCalibrationLevel(CLevel* oldObject)
    {
      return new XcaliburCalibrationLevel(oldObject);
    }
  }
}
