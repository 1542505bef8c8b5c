/*
 * Holds an autosampler's device configuration and three interface references, and tears down
 * through the dispose pattern. Both initiate and Dispose(true) clear the configuration before
 * calling m_InternalDispose, while Dispose(false) only calls m_InternalDispose.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.Configuration;
using BrimerelFisher.Foundation.Utilities;
using System.Xml.Serialization;

namespace BrimerelFisher.Foundation.Autosampler {
  public partial class AutosamplerInfo : IDisposable {
    private DeviceConfigInfo m_deviceConfiguration = null;
    #region Internal classes
    public enum Validate { Valid, InvalidVial, InvalidTray };
    #endregion
    #region Functions
    #region Interface Functions
    private IAutoSamplerConfigInterface m_autoSamplerConfiguration = null;
    private IAutoSamplerInfoInterface2 m_autoSamplerInformation = null;
    private IASInjectionValidation m_autoSamplerInjectionValidation = null;
    #endregion
    #region Private functions
    /// <summary>
    /// Performs the same teardown as Dispose(true) but leaves finalization registered.
    /// </summary>
    private void initiate() {
      m_deviceConfiguration = null;
      m_InternalDispose();
    }
    [HandleProcessCorruptedStateExceptions()]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
      // Only the managed path nulls the configuration reference.
      if (disposing) {
        m_deviceConfiguration = null;
        m_InternalDispose();
      } else {
        m_InternalDispose();
      }
    }
    public void Dispose() {
      Dispose(true);
      // Runs after Dispose(true) so the garbage collector skips finalizing this object.
      GC.SuppressFinalize(this);
    }
    #endregion
    #endregion
  }
}
