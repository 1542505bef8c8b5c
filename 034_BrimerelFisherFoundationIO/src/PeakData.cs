namespace BrimerelFisher.Foundation.IO
{
  /// <summary>
  /// Represents the position and intensity of a peak on the spectrum.
  /// </summary>
  public class PeakData
  {
    #region Member fields

    /// <summary>
    /// Mutable plain data. It has no Clone, so the owners' Clone methods share PeakData instances.
    /// </summary>
    private double m_position;
    private double m_intensity;

    #endregion

    #region Public properties

    /// <summary>
    /// Gets or sets the m/z of the peak.
    /// </summary>
    /// <value>The m/z of the peak.</value>
    /// <returns>
    /// The m/z of the peak.
    /// </returns>
    public double Position
    {
      // No validation; any double, including a negative value or NaN, is accepted.
      get { return m_position; }
      set { m_position = value; }
    }

    /// <summary>
    /// Gets or sets the intensity of the peak.
    /// </summary>
    /// <value>The intensity of the peak.</value>
    /// <returns>
    /// The intensity of the peak.
    /// </returns>
    public double Intensity
    {
      get { return m_intensity; }
      set { m_intensity = value; }
    }

    #endregion
  }
}
