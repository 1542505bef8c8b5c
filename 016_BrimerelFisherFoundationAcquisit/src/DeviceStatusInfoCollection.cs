/*
 * Keeps a status snapshot for each device of a DeviceExCollection, at the same index as in that
 * collection, and answers readiness, error and detach questions from it. Both Update overloads
 * refresh the snapshot under _updateLock. They replace an entry only when its status differs, then
 * raise that position's flag in IsChanged. SetDevicesInUse narrows the readiness and error checks
 * to the named devices, and an empty set means every device counts. The detach and error lists
 * cover every device regardless of that set.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.Configuration;
using BrimerelFisher.Foundation.Devices;


namespace BrimerelFisher.Foundation.AcquisitionService
{
    class DeviceStatusInfoCollection : ReadOnlyCollectionBase
    {
        readonly DeviceExCollection _devices;

        /// <remarks>
        /// Initializes a new instance of the <see cref="DeviceStatusInfoCollection"/> class.
        /// </remarks>
        /// <param name="devices">Indicates the instrument devices from which to show status.</param>
        public DeviceStatusInfoCollection(DeviceExCollection devices)
        {
            _devices = devices;

            // Every flag starts true, so the first reader treats each device as changed even
            // though no status has moved yet.
            _isChanged = new bool[_devices.Count];

            for (int index = 0; index < _devices.Count; index++)
            {
                _isChanged[index] = true;
            }

            // Entry i and the map value for device i both equal i, which lets Update() compare
            // _devices[index] with this[index]; a repeated device name makes Dictionary.Add throw
            // here.
            for (int index = 0; index < _devices.Count; index++)
            {
                DeviceEx device = _devices[index];
                DeviceStatus deviceStatus = device.Status;
                Tracing.WriteLine(Tracing.Severity.Informational, "DeviceStatusInfoCollection.DeviceStatusInfoCollection", $"VI status pull from: {device.Name} = {deviceStatus}");
                InnerList.Add(new DeviceStatusInfo(device.DeviceInfo, deviceStatus));
                _mapDeviceNameToCollectionPosition.Add(device.Name, index);
            }
        }

        public DeviceStatusInfo this[int index]
        {
            get
            {
                return (DeviceStatusInfo)InnerList[index];
            }
        }

        public DeviceStatusInfo this[string deviceName]
        {
            get
            {
                // Linear scan by name; returns null when no entry matches, which Update checks.
                return InnerList.Cast<DeviceStatusInfo>().FirstOrDefault(deviceStatusInfo => deviceStatusInfo.Name == deviceName);
            }
        }

        readonly bool[] _isChanged;
        /// <summary>
        /// Returns the live array, not a copy, so a caller that reads a flag can clear it in place;
        /// nothing in this class resets flags.
        /// </summary>
        public bool[] IsChanged
        {
            get
            {
                return _isChanged;
            }
        }

        /// <summary>
        /// An empty list means no filter: IsReady, AreAllDevicesInReadyToDownloadState and IsError
        /// then look at every device.
        /// </summary>
        readonly ArrayList _inuseDeviceNames = ArrayList.Synchronized(new ArrayList());

        /// <summary>
        /// True when each device passing the in-use filter is Ready or ReadyForNewFile. It is also
        /// true when there are no entries, or when no in-use name matches an entry.
        /// </summary>
        public bool IsReady
        {
            get
            {
                lock (_updateLock)
                {
                    foreach (DeviceStatusInfo deviceStatusInfo in InnerList)
                    {
                        if (_inuseDeviceNames.Count <= 0 || _inuseDeviceNames.Contains(deviceStatusInfo.Name))
                        {
                            if (deviceStatusInfo.Status != DeviceStatus.Ready && deviceStatusInfo.Status != DeviceStatus.ReadyForNewFile)
                            {
                                return false;
                            }
                        }
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Stricter than IsReady: only Ready counts, and ReadyForNewFile makes this false.
        /// </summary>
        public bool AreAllDevicesInReadyToDownloadState
        {
            get
            {
                lock (_updateLock)
                {
                    foreach (DeviceStatusInfo deviceStatusInfo in InnerList)
                    {
                        if (_inuseDeviceNames.Count <= 0 || _inuseDeviceNames.Contains(deviceStatusInfo.Name))
                        {
                            if (deviceStatusInfo.Status != DeviceStatus.Ready)
                            {
                                return false;
                            }
                        }
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Returns true on the first device in error that passes the same in-use filter.
        /// </summary>
        public bool IsError
        {
            get
            {
                lock (_updateLock)
                {
                    foreach (DeviceStatusInfo deviceStatusInfo in InnerList)
                    {
                        if (_inuseDeviceNames.Count <= 0 || _inuseDeviceNames.Contains(deviceStatusInfo.Name))
                        {
                            if (deviceStatusInfo.IsError)
                            {
                                return true;
                            }
                        }
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Ignores the in-use filter and checks every device.
        /// </summary>
        public bool HasDetachedDevices
        {
            get
            {
                lock (_updateLock)
                {
                    return InnerList.Cast<DeviceStatusInfo>().Any(deviceStatusInfo => deviceStatusInfo.IsDetached);
                }
            }
        }

        /// <summary>
        /// Returns null rather than an empty list when no device is in error, so callers must check
        /// for null; the in-use filter is not applied.
        /// </summary>
        public List<string> DevicesWithError
        {
            get
            {
                List<string> result = null;
                lock (_updateLock)
                {
                    foreach (DeviceStatusInfo deviceStatusInfo in InnerList)
                    {
                        if (deviceStatusInfo.IsError)
                        {
                            if (result == null)
                            {
                                result = new List<string>();
                            }

                            result.Add(deviceStatusInfo.Name);
                        }
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Same shape as DevicesWithError: null when nothing is detached.
        /// </summary>
        public List<string> DetachedDevices
        {
            get
            {
                List<string> result = null;
                lock (_updateLock)
                {
                    foreach (DeviceStatusInfo deviceStatusInfo in InnerList)
                    {
                        if (deviceStatusInfo.IsDetached)
                        {
                            if (result == null)
                            {
                                result = new List<string>();
                            }

                            result.Add(deviceStatusInfo.Name);
                        }
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// A null or empty array leaves the list empty, which removes the filter instead of
        /// excluding every device.
        /// </summary>
        public void SetDevicesInUse(string[] deviceNames)
        {
            _inuseDeviceNames.Clear();
            if (deviceNames != null && 0 < deviceNames.Length)
            {
                foreach (string deviceName in deviceNames)
                {
                    _inuseDeviceNames.Add(deviceName);
                }
            }
        }

        private readonly Dictionary<string, int> _mapDeviceNameToCollectionPosition = new Dictionary<string, int>();
        private readonly object _updateLock = new object();

        /// <summary>
        /// Sets one device's status by name, and unknown or empty names are traced and ignored. If
        /// looking the device up in _devices throws, the status recorded is Unknown instead of the
        /// one passed in. A status equal to the stored one changes nothing and leaves the flag
        /// alone.
        /// </summary>
        public void Update(string deviceName, DeviceStatus status)
        {
            lock (_updateLock)
            {
                if (string.IsNullOrEmpty(deviceName) || !_mapDeviceNameToCollectionPosition.ContainsKey(deviceName))
                {
                    Tracing.WriteLine(Tracing.Severity.Informational, "DeviceStatusInfoCollection.Update(string deviceName, DeviceStatus status)", "Device name is null or invalid");
                    return;
                }

                DeviceStatusInfo statusInfo = this[deviceName];
                if (null == statusInfo)
                {
                    Tracing.WriteLine(Tracing.Severity.Informational, "DeviceStatusInfoCollection.Update(string deviceName, DeviceStatus status)", $"Device name: {deviceName} is invalid");
                    return;
                }
                
                var newStatus = status;
                DeviceEx device;
                try
                {
                    device = _devices[deviceName];
                }
                catch
                {
                    device = null;
                    newStatus = DeviceStatus.Unknown;
                }

                if (newStatus == statusInfo.Status)
                {
                    return;
                }

                // The position comes from the map rather than a search, so the entry and its
                // IsChanged flag are replaced at the device's original index.
                int position = _mapDeviceNameToCollectionPosition[deviceName];
                if (device != null)
                {
                    InnerList[position] = new DeviceStatusInfo(device.DeviceInfo, newStatus);
                }
                else
                {
                    // Without a device, the stored entry's device info is reused so its details
                    // carry over to the new status.
                    DeviceInfo info = (DeviceStatusInfo)InnerList[position];
                    if (info != null)
                    {
                        InnerList[position] = new DeviceStatusInfo(info, newStatus);
                    }
                }

                _isChanged[position] = true;
            } // lock
        }

        /// <summary>
        /// Refreshes the status of every instrument device in the collection.
        /// </summary>
        public void Update()
        {
            lock (_updateLock)
            {
                // Polls each device's Status, and a device whose lookup or Status read throws is
                // recorded as Unknown. For example, a device that starts failing is flagged once
                // as Unknown, then stays unflagged while it keeps failing.
                for (int index = 0; index < _devices.Count; index++)
                {
                    DeviceEx device;
                    DeviceStatus status;
                    try
                    {
                        device = _devices[index];
                        status = device.Status;
                    }
                    catch
                    {
                        device = null;
                        status = DeviceStatus.Unknown;
                    }

                    // Only a changed status replaces the entry and raises the flag, so a device
                    // whose status holds steady is not reported again.
                    if (status != this[index].Status)
                    {
                        if (device != null)
                        {
                            InnerList[index] = new DeviceStatusInfo(device.DeviceInfo, status);
                        }
                        else
                        {
                            DeviceInfo info = (DeviceStatusInfo)InnerList[index];
                            if (info != null)
                            {
                                InnerList[index] = new DeviceStatusInfo(info, status);
                            }
                        }
                        _isChanged[index] = true;
                    }
                }
            } // lock
        }
    }
}
