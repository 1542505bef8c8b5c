using System;
using System.Runtime.InteropServices;

namespace BrimerelFisher.Foundation.IO
{
  /// <summary>
  /// Snapshot of native spectrum-enhancement options, converted to managed enums once, at
  /// construction.
  /// </summary>
  public class XcaliburSpectralEnhancement : ICloneable
  {
    #region Member fields

    private int m_AfterPeakTop;
    private int m_BeforePeakTop;
    private double m_CutoffThreshold;
    private bool m_EnhancementEnabled;
    private XcaliburEnhancementType m_EnhancementType;
    private XcaliburRegionType m_LeftRegionType;
    private int m_LeftRegionWidth;
    private int m_NoiseThreshold;
    private XcaliburRegionType m_RightRegionType;
    private int m_RightRegionWidth;
    private int m_TopRegionWidth;
    private double m_WindowSize;
    #endregion

    #region Construction

    /// <summary>
    /// Each field is read through Module1 accessors. The pointer is not kept after construction.
    /// </summary>
    private unsafe XcaliburSpectralEnhancement(CSpecEnhanceOptions* specEnhanceOptions)
    {
      m_AfterPeakTop = Module1.SpecEnhanceOptionsGetAfterPeakTop(specEnhanceOptions);
      m_BeforePeakTop = Module1.SpecEnhanceOptionsGetBeforePeakTop(specEnhanceOptions);
      m_CutoffThreshold = Module1.SpecEnhanceOptionsGetCutoffThreshold(specEnhanceOptions);
      int enabled = Module1.SpecEnhanceOptionsGetEnabled(specEnhanceOptions);
      // Only the value 1 counts as enabled; any other nonzero value reads as disabled.
      m_EnhancementEnabled = (enabled == 1) ? true : false;
      spectrum_options specOptions = Module1.SpecEnhanceOptionsGetEnhancementType(specEnhanceOptions);
      // Native values with no case here leave the enhancement type at the enum's default (zero)
      // value.
      switch (specOptions)
      {
        case spectrum_options.refine_only:
          m_EnhancementType = XcaliburEnhancementType.XRefine;
          break;

        case spectrum_options.combine_only:
          m_EnhancementType = XcaliburEnhancementType.XCombine;
          break;

        case spectrum_options.threshold_only:
          m_EnhancementType = XcaliburEnhancementType.XThreshold;
          break;
      }
      subtract_method leftMethod = Module1.SpecEnhanceOptionsGetLeftRegionType(specEnhanceOptions);
      // Unmatched subtraction methods leave the left region type at its default value.
      switch (leftMethod)
      {
        case subtract_method.noise_away_from_peak:
          m_LeftRegionType = XcaliburRegionType.XAwayFromPeak;
          break;

        case subtract_method.noise_at_peak:
          m_LeftRegionType = XcaliburRegionType.XAtPeak;
          break;
      }
      m_LeftRegionWidth = Module1.SpecEnhanceOptionsGetLeftRegionWidth(specEnhanceOptions);
      m_NoiseThreshold = Module1.SpecEnhanceOptionsGetNoiseThreshold(specEnhanceOptions);
      subtract_method rightMethod = Module1.SpecEnhanceOptionsGetRightRegionType(specEnhanceOptions);
      // This mapping is the same as the left side; change both together.
      switch (rightMethod)
      {
        case subtract_method.noise_away_from_peak:
          m_RightRegionType = XcaliburRegionType.XAwayFromPeak;
          break;

        case subtract_method.noise_at_peak:
          m_RightRegionType = XcaliburRegionType.XAtPeak;
          break;
      }
      m_RightRegionWidth = Module1.SpecEnhanceOptionsGetRightRegionWidth(specEnhanceOptions);
      m_TopRegionWidth = Module1.SpecEnhanceOptionsGetTopRegionWidth(specEnhanceOptions);
      // The window size stays a double while the other widths are integers, matching the accessor
      // return types.
      m_WindowSize = Module1.SpecEnhanceOptionsGetWindowSize(specEnhanceOptions);
    }

    #endregion

    #region Public API

    /// <summary>
    /// Gets the number of spectral peaks to display above the detector trace.
    /// </summary>
    /// <returns>
    /// The number of spectral peaks to display.
    /// </returns>
    public int AfterPeakTop
    {
      get { return m_AfterPeakTop; }
    }

    /// <summary>
    /// Gets the number of spectral peaks to plot before the click point.
    /// </summary>
    /// <returns>
    /// The number of spectral peaks to plot before the click point.
    /// </returns>
    public int BeforePeakTop
    {
      get { return m_BeforePeakTop; }
    }

    /// <summary>
    /// Gets the threshold of the noise peaks to subtract when noise is subtracted by filtering.
    /// </summary>
    /// <returns>
    /// The threshold of the noise peaks to subtract when noise is subtracted by filtering
    /// </returns>
    public double CutoffThreshold
    {
      get { return m_CutoffThreshold; }
    }

    /// <summary>
    /// Gets a value indicating whether the spectrum enhancement is enabled for the selected spectrum.
    /// </summary>
    /// <returns>
    /// true when the spectrum enhancement is enabled; otherwise false.
    /// </returns>
    public bool EnhancementEnabled
    {
      // Marshalled as a one-byte boolean for interop callers.
      [return: MarshalAs(UnmanagedType.U1)]
      get { return m_EnhancementEnabled; }
    }

    /// <summary>
    /// Gets the type of spectrum enhancement applied to the spectrum before it is added to Xcalibur.
    /// </summary>
    /// <returns>
    ///     <para>
    /// The type of spectrum enhancement that is applied to the spectrum.
    /// </para>
    /// </returns>
    public XcaliburEnhancementType EnhancementType
    {
      get { return m_EnhancementType; }
    }

    /// <summary>
    /// Gets the type of noise subtraction to perform for noise windows to the left of the spectral peak.
    /// (Filtering is the only type of noise subtraction that can be performed in Xcalibur.)
    /// </summary>
    /// <returns>
    /// The type of noise subtraction defined for noise windows left of the peak.
    /// </returns>
    public XcaliburRegionType LeftRegionType
    {
      get { return m_LeftRegionType; }
    }

    /// <summary>
    /// Gets the spectral width of the noise window (at either side of click points) to use to calculate average noise when
    /// performing noise subtraction by filtering.
    /// </summary>
    /// <returns>
    /// The spectral width of the noise window to left of the peak that is used to calculate average noise.
    /// </returns>
    public int LeftRegionWidth
    {
      get { return m_LeftRegionWidth; }
    }

    /// <summary>
    /// Gets a value, expressed as a percentage of the maximum intensity value, above which a mass peak must
    /// rise to be registered as a real peak.
    /// </summary>
    /// <returns>
    /// The noise threshold value.
    /// </returns>
    public int NoiseThreshold
    {
      get { return m_NoiseThreshold; }
    }

    /// <summary>
    /// Gets the type of noise subtraction to perform for noise windows to the right of the spectral peak.
    /// </summary>
    /// <returns>
    /// The type of noise subtraction defined for noise windows to the right of the peak.
    /// </returns>
    public XcaliburRegionType RightRegionType
    {
      get { return m_RightRegionType; }
    }

    /// <summary>
    /// Gets the spectral width of the noise window to right of the spectral peak that is used to calculate average noise.
    /// </summary>
    /// <returns>
    /// The spectral width of the noise window to right of the peak that is used to calculate average noise.
    /// </returns>
    public int RightRegionWidth
    {
      get { return m_RightRegionWidth; }
    }

    /// <summary>
    /// Gets the width (expressed in the number of mass units) of the top of the top peak in the spectrum.
    /// </summary>
    /// <returns>
    /// The number of mass unit above the top peak in the spectrum.
    /// </returns>
    public int TopRegionWidth
    {
      get { return m_TopRegionWidth; }
    }

    /// <summary>
    /// Gets the maximum number of mass units in which a scan measurement takes place.
    /// </summary>
    /// <returns>
    /// The maximum number of mass units in which a scan measurement takes place.
    /// </returns>
    public double WindowSize
    {
      get { return m_WindowSize; }
    }

    #endregion

    /// <summary>
    /// The only creator. The native options pointer must be valid for this call.
    /// </summary>
    internal static unsafe XcaliburSpectralEnhancement FromXcaliburSpectralEnhancement(CSpecEnhanceOptions* specEnhanceOptions)
    {
      return new XcaliburSpectralEnhancement(specEnhanceOptions);
    }

    #region ICloneable Members

    /// <summary>
    /// Clones the SpectralEnhancement object.
    /// </summary>
    /// <returns>
    ///     <para>
    /// A copy of the object.
    /// </para>
    /// </returns>
    public virtual object Clone()
    {
      // A shallow copy is complete because all fields are value types.
      return (XcaliburSpectralEnhancement)this.MemberwiseClone();
    }

    #endregion
  }
}
