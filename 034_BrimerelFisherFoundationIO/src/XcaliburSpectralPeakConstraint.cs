using System;

namespace BrimerelFisher.Foundation.IO
{
  /// <summary>
  /// A peak constraint read from native ion-constraint data at construction.
  /// </summary>
  public class XcaliburSpectralPeakConstraint : ICloneable
  {
    #region Member fields

    private int m_From;
    private int m_MassRange;
    private int m_To;
    private XcaliburSpecPeakType m_Type;

    #endregion

    #region Construction

    private unsafe XcaliburSpectralPeakConstraint(CIonConstraint* ionConstraint)
    {
      m_From = Module1.IonConstraintGetFrom(ionConstraint);
      m_MassRange = Module1.IonConstraintGetMassRange(ionConstraint);
      m_To = Module1.IonConstraintGetTo(ionConstraint);
      ion_constraint_types type = Module1.IonConstraintGetType(ionConstraint);
      // Native types without a case leave Type at the enum's default value.
      switch (type)
      {
        case ion_constraint_types.normal:
          m_Type = XcaliburSpecPeakType.XConstNormal;
          break;

        case ion_constraint_types.loss:
          m_Type = XcaliburSpecPeakType.XConstLoss;
          break;

        case ion_constraint_types.rank:
          m_Type = XcaliburSpecPeakType.XConstRank;
          break;

        case ion_constraint_types.maxmass:
          m_Type = XcaliburSpecPeakType.XConstMaxmass;
          break;
      }
    }

    #endregion

    #region Public API

    /// <summary>
    /// Gets the lower limit of peak rank to include in spectral peak constraint.
    /// </summary>
    public int From
    {
      get { return m_From; }
    }

    /// <summary>
    /// Gets the mass that must be the highest existing mass for a peak to be added to the list
    /// (if the constraint type is set to XConstMaxmass).
    /// </summary>
    public int MassRange
    {
      get { return m_MassRange; }
    }

    /// <summary>
    /// Gets the upper limit of the peak range to include in the spectral peak constraint.
    /// </summary>
    public int To
    {
      get { return m_To; }
    }

    /// <summary>
    /// Gets the type of spectral peak constraint.
    /// </summary>
    public XcaliburSpecPeakType Type
    {
      get { return m_Type; }
    }

    #endregion

    internal static unsafe XcaliburSpectralPeakConstraint FromXcaliburSpectralPeakConstraint(CIonConstraint* ionConstraint)
    {
      return new XcaliburSpectralPeakConstraint(ionConstraint);
    }

    #region ICloneable Members

    /// <summary>
    /// Clones the SpectralPeakConstraint object.
    /// </summary>
    /// <returns>
    ///     <para>
    /// A copy of the object.
    /// </para>
    /// </returns>
    public virtual object Clone()
    {
      // All fields are values, so a member-wise copy is complete.
      return (XcaliburSpectralPeakConstraint)this.MemberwiseClone();
    }

    #endregion
  }
}
