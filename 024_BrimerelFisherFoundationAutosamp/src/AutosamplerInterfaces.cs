using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.Data;

namespace BrimerelFisher.Foundation.Autosampler {
  /// <summary>
  /// An autosampler driver's tray configuration.
  /// </summary>
  public interface IAutoSamplerConfigInterface {
    bool HasTrayDialog { get; }
    /// <summary>
    /// The configured trays and the index of the tray in use.
    /// </summary>
    bool GetTrays(ref Tray[] trays, ref int currentTray);
  }

  /// <summary>
  /// An autosampler driver's trays, vials and injection volumes. A vial is "[tray:]position";
  /// without a tray the named or current tray is meant.
  /// </summary>
  public interface IAutoSamplerInfoInterface2 {
    /// <summary>
    /// The tray that holds the vial (trayName is set to it) and its layout; false when there is
    /// no such tray.
    /// </summary>
    bool GetTrayInformation(string vial, ref string trayName, ref int vialsPerTrayX, ref int vialsPerTrayY, ref TrayShape trayShape);
    /// <summary>
    /// From the tray and vial names to their zero-based indexes (toIndexes), or back.
    /// </summary>
    bool ConvertVialPosition(bool toIndexes, ref string trayName, ref string vial, ref int trayIndex, ref int vialIndex);
    /// <summary>
    /// The vial after currentVial on the tray, the first one for an empty currentVial; false
    /// (and nextVial empty) after the last one.
    /// </summary>
    bool GetNextVial(ref string nextVial, string currentVial, string trayName);
    ValidationResult ValidateVial(string vial, string trayName, bool isAcquisition);
    double InjectionVolumeDefault { get; }
    bool GetInjectionVolumeLimits(ref double lowerLimit, ref double upperLimit);
  }

  /// <summary>
  /// An autosampler driver's check of an injection volume for an instrument method.
  /// </summary>
  public interface IASInjectionValidation {
    bool ValidateInjectionVolume(double injectionVolume, string instrumentMethodFileName, ref string refusalReasonText);
  }
}
