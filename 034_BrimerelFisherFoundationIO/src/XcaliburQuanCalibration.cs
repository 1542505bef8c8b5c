#define CODE_ANALYSIS
using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using ePeakList = System.Collections.Generic.List<BrimerelFisher.Foundation.IO.PeakData>;

namespace BrimerelFisher.Foundation.IO
{
  public partial class XcaliburQuanCalibration : ICloneable
  {
    #region Member fields

    /// <summary>
    /// Internal fields are filled by the constructor in the other part of this class from native
    /// component data.
    /// </summary>
    internal double m_CarryoverLimitThreshold;
    internal XcaliburComponentType m_ComponentType;
    /// <summary>
    /// CurveData is not deep-copied by Clone, so a clone and its source share this list and its
    /// peaks.
    /// </summary>
    internal ePeakList m_CurveData;
    internal XcaliburCurveType m_CurveType;
    internal double m_DetectionLimitThreshold;
    internal string m_FullEquation;
    internal double m_IsotopeContIstdToTargetCompound;
    internal double m_IsotopeContTargetCompoundToIstd;
    internal string m_Istd;
    internal double m_IstdAmount;
    internal string m_IstdUnits;
    internal double m_LinearityLimitThreshold;
    internal XcaliburOriginType m_OriginType;
    internal double m_QuantitationLimitThreshold;
    internal XcaliburResponseType m_ResponseType;
    internal double m_RSquaredThreshold;
    internal string m_Units;
    internal XcaliburQCLevelCollection m_QCLevels;
    internal XcaliburCalibrationLevelCollection m_CalibrationLevels;
    internal XcaliburWeightingType m_WeightingType;

    #endregion

    #region Public API

    /// <summary>
    /// Gets a valid XcaliburCalibrationLevelCollection object.
    /// </summary>
    /// <returns>
    ///     <para>
    /// Returns a XcaliburCalibrationLevelCollection object.
    /// </para>
    /// </returns>
    public XcaliburCalibrationLevelCollection CalibrationLevels
    {
      get { return m_CalibrationLevels; }
    }

    /// <summary>
    /// Gets a valid XcaliburQCLevelCollection object.
    /// </summary>
    /// <returns>
    ///     <para>
    /// Returns a XcaliburQCLevelCollection object.
    /// </para>
    /// </returns>
    public XcaliburQCLevelCollection QCLevels
    {
      get { return m_QCLevels; }
    }

    /// <summary>
    /// Gets a carryover limit threshold percent for calibration curve. This value is expressed as a percentage, with a range of 1.0 to 100.0.
    /// </summary>
    /// <returns>
    ///     <para>
    /// Returns the a carryover limit threshold percent value.
    /// </para>
    /// </returns>
    public double CarryoverLimitThreshold
    {
      get { return m_CarryoverLimitThreshold; }
    }

    /// <summary>
    /// Gets one XcaliburComponentType enumeration values.
    /// </summary>
    /// <returns>
    ///     <para>
    /// Returns a XcaliburComponentType value.
    /// 
    ///     </para>
    /// </returns>
    public XcaliburComponentType ComponentType
    {
      get { return m_ComponentType; }
    }

    /// <summary>
    /// Gets the ePeakList object for this instance of the object in question.
    /// </summary>
    /// <returns>
    /// The ePeakList object for this instance of the object in question.
    /// </returns>
    [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
    public List<PeakData> CurveData
    {
      // Returns the live list; callers can modify the calibration curve data through it.
      get { return m_CurveData; }
    }

    /// <summary>
    /// Gets one of the XcaliburCurveType enumeration values.
    /// </summary>
    /// <returns>
    ///     <para>
    /// Returns the XcaliburCurveType value.
    /// 
    ///     </para>
    /// </returns>
    public XcaliburCurveType CurveType
    {
      get { return m_CurveType; }
    }

    /// <summary>
    /// Gets a detection limit threshold percent for calibration curve. The value is expressed between the values of 1.0 to 100.0.
    /// </summary>
    /// <returns>
    ///     <para>
    /// Returns the detection limit threshold percent value.
    /// </para>
    /// </returns>
    public double DetectionLimitThreshold
    {
      get { return m_DetectionLimitThreshold; }
    }

    /// <summary>
    /// Gets a string value representing the full equation for calibration curve. This string is used only when <see cref="T:BrimerelFisher.Foundation.IO.XcaliburCurveType">XcaliburCurveType</see> is set to XFull.
    /// </summary>
    /// <returns>
    ///     <para>
    /// Returns the string value representing the full equation.
    /// </para>
    /// </returns>
    public string FullEquation
    {
      // Meaningful only for the full-equation curve type; no check ties it to CurveType here.
      get { return m_FullEquation; }
    }

    /// <summary>
    /// Gets the internal standard (ISTD) isotope contribution percentage to target compound. The value is defined between values 1.0 to 100.0.
    /// </summary>
    /// <returns>
    ///     <para>
    /// Returns the internal standard (ISTD) isotope contribution percentage.
    /// 
    ///     </para>
    /// </returns>
    public double IsotopeContIstdToTargetCompound
    {
      get { return m_IsotopeContIstdToTargetCompound; }
    }

    /// <summary>
    /// Gets the target compound isotope contribution percentage to internal standard (ISTD). The value is defined between values 1.0 to 100.0.
    /// </summary>
    /// <returns>
    ///     <para>
    /// Returns the target compound isotope contribution percentage to internal standard (ISTD) value.
    /// 
    ///     </para>
    /// </returns>
    public double IsotopeContTargetCompoundToIstd
    {
      get { return m_IsotopeContTargetCompoundToIstd; }
    }

    /// <summary>
    /// Gets a string value representing the name of the internal standard (ISTD) for calibration curve.
    /// </summary>
    /// <returns>
    ///     <para>
    /// Returns the string value representing the name of the internal standard.
    /// 
    ///     </para>
    /// </returns>
    public string Istd
    {
      get { return m_Istd; }
    }

    /// <summary>
    /// Gets the amount of the internal standard.
    /// </summary>
    /// <returns>
    ///     <para>
    /// Returns the internal standard amount value.
    /// 
    ///     </para>
    /// </returns>
    public double IstdAmount
    {
      get { return m_IstdAmount; }
    }

    /// <summary>
    /// Gets the units of measurement internal standard, for calibration curve.
    /// </summary>
    /// <returns>
    ///     <para>
    /// Returns the units of measurement internal standard value.
    /// 
    ///     </para>
    /// </returns>
    public string IstdUnits
    {
      get { return m_IstdUnits; }
    }

    /// <summary>
    /// Gets a linearity limit threshold percent for calibration curve. This value is between values 1.0 to 100.0.
    /// </summary>
    /// <returns>
    ///     <para>
    /// Returns the linearity limit threshold percent value.
    /// 
    ///     </para>
    /// </returns>
    public double LinearityLimitThreshold
    {
      get { return m_LinearityLimitThreshold; }
    }

    /// <summary>
    /// Gets one of the XcaliburOriginType enumeration values.
    /// </summary>
    /// <returns>
    ///     <para>
    /// Returns the XcaliburOriginType value.
    /// 
    ///     </para>
    /// </returns>
    public XcaliburOriginType OriginType
    {
      get { return m_OriginType; }
    }

    /// <summary>
    /// Gets a quantitation limit threshold percent for calibration curve. This value is defined between 1.0 to 100.0.
    /// </summary>
    /// <returns>
    ///     <para>
    /// Returns the quantitation limit threshold percent value.
    /// 
    ///     </para>
    /// </returns>
    public double QuantitationLimitThreshold
    {
      get { return m_QuantitationLimitThreshold; }
    }

    /// <summary>
    /// Gets one of the XcaliburResponseTypeenumeration values.
    /// </summary>
    /// <returns>
    ///     <para>
    /// Returns the XcaliburResponseType value.
    /// 
    ///     </para>
    /// </returns>
    public XcaliburResponseType ResponseType
    {
      get { return m_ResponseType; }
    }

    /// <summary>
    /// Gets a RSquare threshold percent for calibration curve. This value is expressed as a percentage, with a range of 1.0 to 100.0.
    /// </summary>
    /// <returns>
    ///     <para>
    /// Returns the RSquare threshold percent value.
    /// 
    ///     </para>
    /// </returns>
    public double RSquaredThreshold
    {
      get { return m_RSquaredThreshold; }
    }

    /// <summary>
    /// Gets the units of measurement for calibration curve.
    /// </summary>
    /// <returns>
    ///     <para>
    /// Returns a units of measurement value.
    /// 
    ///     </para>
    /// </returns>
    public string Units
    {
      get { return m_Units; }
    }

    /// <summary>
    /// Gets one of XcaliburWeightingType enumeration values of the current instance.
    /// </summary>
    /// <returns>
    ///     <para>
    /// One of the XcaliburWeightingType values.
    /// 
    ///     </para>
    /// </returns>
    public XcaliburWeightingType WeightingType
    {
      get { return m_WeightingType; }
    }

    #endregion

    #region ICloneable Members

    /// <summary>
    /// Clones the XcaliburQuanCalibration object.
    /// </summary>
    /// <returns>
    ///     <para>
    /// A copy of the object.
    /// </para>
    /// </returns>
    public virtual object Clone()
    {
      // Only the QC and calibration level collections are deep-copied below; CurveData stays
      // shared.
      XcaliburQuanCalibration cloned = (XcaliburQuanCalibration)this.MemberwiseClone();

      XcaliburQCLevelCollection qcLevelCollection = this.m_QCLevels;
      // Null collections remain null in the clone.
      if (null != qcLevelCollection)
      {
        cloned.m_QCLevels = (XcaliburQCLevelCollection)qcLevelCollection.Clone();
      }

      XcaliburCalibrationLevelCollection calibrationLevelCollection = this.m_CalibrationLevels;
      if (null != calibrationLevelCollection)
      {
        // Level collections clone their items, so the copy's levels are independent.
        cloned.m_CalibrationLevels = (XcaliburCalibrationLevelCollection)calibrationLevelCollection.Clone();
      }

      return cloned;
    }

    #endregion

    /// <summary>
    /// The component pointer must be valid during construction only.
    /// </summary>
    internal static unsafe XcaliburQuanCalibration FromXcaliburQuanCalibration(CComponentIO* component)
    {
      return new XcaliburQuanCalibration(component);
    }
  }
}
