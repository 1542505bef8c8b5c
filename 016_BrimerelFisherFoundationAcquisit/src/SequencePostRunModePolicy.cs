using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.AcquisitionService;

namespace BrimerelFisher.Foundation.AcquisitionUtilities.Configuration
{
    /// <summary>
    /// The operating mode a sequence leaves its devices in: scheduled when the last queued
    /// sequence completes, put into effect by the next Ready pass of the instrument manager.
    /// </summary>
    internal class SequencePostRunModePolicy
    {
        private readonly InstrumentManager _instrumentManager;

        private DeviceOperatingMode _postRunMode;

        private string[] _deviceNames;

        public SequencePostRunModePolicy(InstrumentManager instrumentManager)
        {
            _instrumentManager = instrumentManager;
        }

        public void Schedule(DeviceOperatingMode postRunMode, string[] deviceNames)
        {
            lock (this)
            {
                _postRunMode = postRunMode;
                _deviceNames = deviceNames;
            }
        }

        /// <summary>
        /// Puts a scheduled mode into effect; true when it did.
        /// </summary>
        public bool Execute()
        {
            string[] deviceNames;
            lock (this)
            {
                deviceNames = _deviceNames;
                _deviceNames = null;
            }
            if (deviceNames == null)
            {
                return false;
            }
            _instrumentManager.ExecutePostSequenceRunMode(_postRunMode, deviceNames);
            return true;
        }
    }
}
