using System;
using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.Configuration;
using BrimerelFisher.Foundation.Data;

namespace BrimerelFisher.Foundation.Autosampler {
  /// <summary>
  /// The members the fragment lacks: each one asks the autosampler's driver, the class named by
  /// the device's VirtualDeviceProgId, through the interface that serves it.
  /// </summary>
  public partial class AutosamplerInfo {
    /// <summary>
    /// Throws when the device is not installed, its driver cannot be created or is not an
    /// autosampler.
    /// </summary>
    public AutosamplerInfo(string deviceName) {
      initiate();
      m_deviceConfiguration = new DeviceConfigInfo(deviceName);
      object driver = Activator.CreateInstance(ComActivation.ProgIds.GetTypeFromProgID(m_deviceConfiguration.VirtualDeviceProgId, true));
      m_autoSamplerConfiguration = driver as IAutoSamplerConfigInterface;
      m_autoSamplerInformation = driver as IAutoSamplerInfoInterface2;
      m_autoSamplerInjectionValidation = driver as IASInjectionValidation;
      if (m_autoSamplerInformation == null) {
        initiate();
        throw new ArgumentException("The device's driver is not an autosampler: " + deviceName, "deviceName");
      }
    }

    ~AutosamplerInfo() {
      Dispose(false);
    }

    public bool HasTrayDialog {
      get { return m_autoSamplerConfiguration != null && m_autoSamplerConfiguration.HasTrayDialog; }
    }

    public double InjectionVolumeDefault {
      get { return Information.InjectionVolumeDefault; }
    }

    public bool GetTrays(ref Tray[] trays, ref int currentTray) {
      return m_autoSamplerConfiguration != null && m_autoSamplerConfiguration.GetTrays(ref trays, ref currentTray);
    }

    public bool GetTrayInformation(string vial, ref string trayName, ref int vialsPerTrayX, ref int vialsPerTrayY, ref TrayShape trayShape) {
      return Information.GetTrayInformation(vial, ref trayName, ref vialsPerTrayX, ref vialsPerTrayY, ref trayShape);
    }

    public bool ConvertVialPosition(bool toIndexes, ref string trayName, ref string vial, ref int trayIndex, ref int vialIndex) {
      return Information.ConvertVialPosition(toIndexes, ref trayName, ref vial, ref trayIndex, ref vialIndex);
    }

    public bool GetNextVial(ref string nextVial, string currentVial, string trayName) {
      return Information.GetNextVial(ref nextVial, currentVial, trayName);
    }

    public bool GetInjectionVolumeLimits(ref double lowerLimit, ref double upperLimit) {
      return Information.GetInjectionVolumeLimits(ref lowerLimit, ref upperLimit);
    }

    public ValidationResult ValidateVial(string vial, string trayName, bool isAcquisition) {
      return Information.ValidateVial(vial, trayName, isAcquisition);
    }

    /// <summary>
    /// A driver without injection validation accepts every volume.
    /// </summary>
    public bool ValidateInjectionVolume(double injectionVolume, string instrumentMethodFileName, ref string refusalReasonText) {
      return m_autoSamplerInjectionValidation == null ||
             m_autoSamplerInjectionValidation.ValidateInjectionVolume(injectionVolume, instrumentMethodFileName, ref refusalReasonText);
    }

    private IAutoSamplerInfoInterface2 Information {
      get {
        if (m_autoSamplerInformation == null) {
          throw new ObjectDisposedException("AutosamplerInfo");
        }
        return m_autoSamplerInformation;
      }
    }

    /// <summary>
    /// Lets go of the driver's interfaces.
    /// </summary>
    private void m_InternalDispose() {
      m_autoSamplerConfiguration = null;
      m_autoSamplerInformation = null;
      m_autoSamplerInjectionValidation = null;
    }
  }
}
