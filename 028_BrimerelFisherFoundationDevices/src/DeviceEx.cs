using System;
using BrimerelFisher.Foundation.Configuration;
using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.Autosampler;
using BrimerelFisher.Foundation.Data;

namespace BrimerelFisher.Foundation.Devices
{
    /// <summary>
    /// Helper class for devices.
    /// </summary>
    public class DeviceEx : Device
    {
        /// <summary>
        /// Stays null when the device is not an autosampler or its setup failed; every autosampler
        /// method checks for null and returns false.
        /// </summary>
        private AutosamplerInfo _autoSampler;

        /// <summary>
        /// Contructor for the DeviceEx class
        /// </summary>
        /// <param name="deviceName"></param>
        /// <param name="instrumentName"></param>
        public DeviceEx(string deviceName, string instrumentName)
            : base(deviceName, instrumentName)
        {
            // Any failure while building the autosampler info is swallowed so the device can still
            // be constructed; the autosampler queries then report failure instead.
            try
            {
                // DeviceType is read after the base constructor has run, so it reflects the device
                // just named.
                if (DeviceType == DeviceType.Autosampler)
                    _autoSampler = new AutosamplerInfo(Name);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// True if the device is an auto sampler, false otherwise.
        /// </summary>
        public bool IsAutoSampler
        {
            // This only checks the device type, so it can be true while _autoSampler is null after
            // a failed setup.
            get { return DeviceType == DeviceType.Autosampler; }
        }

        /// <summary>
        /// True if the status is asynchronous, false other wise.
        /// </summary>
        public bool IsStatusReportedAsynchronously { get; set; }

        /// <summary>
        /// Gets the information of an auto sampler
        /// </summary>
        /// <param name="vial"></param>
        /// <param name="trayName"></param>
        /// <param name="info"></param>
        /// <returns></returns>
        public bool GetAutoSamplerInfo(string vial, ref string trayName, out AutoSamplerInfo info)
        {
            // All outputs are set to -1 or Unknown first because an out parameter must be assigned
            // before any early return.
            info.TrayIndex = -1;
            info.VialIndex = -1;
            info.VialsPerTrayX = -1;
            info.VialsPerTrayY = -1;
            info.TrayShape = TrayShape.Unknown;
            if (_autoSampler == null)
                return false;
            // Tray layout is read first; the position conversion below runs only if that succeeds,
            // and may update trayName again.
            if (_autoSampler.GetTrayInformation(vial, ref trayName, ref info.VialsPerTrayX, ref info.VialsPerTrayY, ref info.TrayShape) == false)
                return false;
            // On a failed conversion, the layout fields may already be filled while the indexes
            // keep their -1 defaults.
            if (_autoSampler.ConvertVialPosition(true, ref trayName, ref vial, ref info.TrayIndex, ref info.VialIndex) == false)
                return false;
            return true;
        }

        /// <summary>
        /// Validates the vial
        /// </summary>
        /// <param name="vial"></param>
        /// <param name="trayName"></param>
        /// <param name="isAcquisition"></param>
        /// <returns></returns>
        public bool ValidateVial(string vial, string trayName, bool isAcquisition)
        {
            if (_autoSampler == null)
            {
                // Unlike the other helpers, this failure is traced so a missing autosampler shows
                // up in the log.
                Tracing.WriteLine(Tracing.Severity.Error, "DeviceEx.ValidateVial", 
                    string.Concat("Vial validation failed: _autoSampler = NULL, vial:", vial, ", tray:", trayName));
                return false;
            }
            // Any validation result other than Ok counts as failure; the specific reason is not
            // passed back.
            return _autoSampler.ValidateVial(vial, trayName, isAcquisition) == ValidationResult.Valid;
        }

        /// <summary>
        /// Checks an injection volume against the autosampler for an instrument method; the reason
        /// text is empty unless the autosampler fills it.
        /// </summary>
        public bool ValidateInjectionVolume(double injectionVolume, string instrumentMethod, out string refusalReasonText)
        {
            // Set to empty first so callers get a non-null string even when there is no
            // autosampler.
            refusalReasonText = string.Empty;
            if (_autoSampler == null)
                return false;
            return _autoSampler.ValidateInjectionVolume(injectionVolume, instrumentMethod, ref refusalReasonText);
        }
        /// <summary>
        /// Dispose of the object
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            try
            {
                // Setting the field to null after disposing makes a second Dispose call do nothing
                // here.
                if (_autoSampler != null)
                {
                    _autoSampler.Dispose();
                    _autoSampler = null;
                }
            }
            finally
            {
                // The base class is disposed even if the autosampler's Dispose throws.
                base.Dispose(disposing);
            }
        }
    }
}
