using System;

namespace BrimerelFisher.Foundation.Acquisition.Entities
{
    /// <summary>
    /// Follows the run of the current sample through its devices' statuses: entered when the
    /// devices are prepared, it notes when the first device reaches the contact closure and when
    /// the run starts (its time goes into the raw file), and what the sample's own steps decided.
    /// </summary>
    internal class SampleRunTracking
    {
        private bool _isTracking;

        public DateTime StartRunTime { get; private set; }

        public bool HasAnyDeviceReachedWaitForContactClosure { get; private set; }

        public bool HasSavedHeaderChangesMadeByDeviceControllers { get; set; }

        public bool DoesSampleRequireAcquisition { get; set; }

        /// <summary>
        /// Set once a sample has gone into acquisition.
        /// </summary>
        public bool WasInAcquiring { get; set; }

        /// <summary>
        /// Starts following a sample.
        /// </summary>
        public void Enter()
        {
            _isTracking = true;
            StartRunTime = DateTime.MinValue;
            HasAnyDeviceReachedWaitForContactClosure = false;
            HasSavedHeaderChangesMadeByDeviceControllers = false;
            DoesSampleRequireAcquisition = false;
        }

        /// <summary>
        /// Stops following the sample.
        /// </summary>
        public void Exit()
        {
            _isTracking = false;
        }

        /// <summary>
        /// Takes a device's changed status; true when it starts the run of the sample.
        /// </summary>
        public bool Track(DeviceStatusInfo status)
        {
            if (!_isTracking)
            {
                return false;
            }
            if (status.Status == DeviceStatus.WaitingForContactClosure || status.Status == DeviceStatus.ReadyForContactClosure ||
                status.Status == DeviceStatus.Running)
            {
                HasAnyDeviceReachedWaitForContactClosure = true;
            }
            if (status.Status != DeviceStatus.Running || StartRunTime != DateTime.MinValue)
            {
                return false;
            }
            StartRunTime = DateTime.Now;
            return true;
        }
    }
}
