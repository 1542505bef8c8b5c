using System;
using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.Foundation.InstConfig
{
    /// <summary>
    /// Has the acquisition service unload its device drivers and load them again, from the
    /// configuration just written.
    /// </summary>
    internal class DeviceLoader
    {
        /// <summary>
        /// False when the acquisition service cannot be asked; the service itself reloads once
        /// its instruments are idle.
        /// </summary>
        public bool LoadDevices()
        {
            try
            {
                IAcquisition acquisition = AcquisitionService.GetServer();
                acquisition.ReloadInstruments();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
