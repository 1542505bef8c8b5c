/*
 * Data contract wrapping a list of device status infos for a device-status response; after
 * deserialization a missing list is replaced with an empty one.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.Foundation.Enterprise.Client
{
    [DataContract]
    internal class LegacyIAcquisitionGetDeviceStatusResponse
    {
        [DataMember]
        public List<DataContractDeviceStatusInfo> DeviceStatusInfos { get; set; }

        public LegacyIAcquisitionGetDeviceStatusResponse(List<DataContractDeviceStatusInfo> deviceStatusInfos)
        {
            DeviceStatusInfos = deviceStatusInfos;
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            Initialize();
        }

        private void Initialize()
        {
            // The constructor stores whatever it is given, including null; only deserialization
            // passes through this check.
            if (DeviceStatusInfos == null)
            {
                DeviceStatusInfos = new List<DataContractDeviceStatusInfo>();
            }
        }
    }
}
