using System;

namespace BrimerelFisher.Foundation.IO
{
  /// <summary>
  /// Represents the standard sample preparation matrix of calibration and QC levels.
  /// </summary>
  public partial class XcaliburStandardDilution : ICloneable
  {
    #region Member fields

    /// <summary>
    /// Internal so the partial constructor can set the fields from the native level pointer.
    /// </summary>
    internal string m_CallLevel;
    internal double m_Dilution;

    #endregion

    #region Public API

    /// <summary>
    /// Gets the amount-type level name set for this instance of the object.
    /// </summary>
    /// <returns>
    ///     <para>
    /// Returns the amount-type level name.
    /// 
    /// </para>
    /// </returns>
    public string CallLevel
    {
      get { return m_CallLevel; }
    }

    /// <summary>
    /// Gets a double value that represents the amount of a level.
    /// </summary>
    /// <returns>
    ///     <para>
    /// Returns the amount value.
    /// 
    /// </para>
    /// </returns>
    public double Dilution
    {
      get { return m_Dilution; }
    }

    #endregion

    #region ICloneable Members

    /// <summary>
    /// Clones the object.
    /// </summary>
    /// <returns>
    ///     <para>
    /// A copy of the object.
    /// 
    /// </para>
    /// </returns>
    public virtual object Clone()
    {
      // A shallow copy suffices: one string and one double.
      return (XcaliburStandardDilution)this.MemberwiseClone();
    }

    #endregion

    /// <summary>
    /// The level pointer must be valid only for the construction call.
    /// </summary>
    internal static unsafe XcaliburStandardDilution FromXcaliburStandardDilution(CLevel* levelPointer)
    {
      return new XcaliburStandardDilution(levelPointer);
    }
  }
}
