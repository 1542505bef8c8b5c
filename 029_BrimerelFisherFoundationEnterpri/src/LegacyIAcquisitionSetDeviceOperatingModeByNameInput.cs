namespace BrimerelFisher.Foundation.Enterprise.Client {
    using BrimerelFisher.Foundation.Acquisition;
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Represents a request to set a mode of operation (<see cref="OperatingMode"/>) 
    /// of device <see cref="DeviceName"/>.
    /// </summary>
    [DataContract]
    internal class LegacyIAcquisitionSetDeviceOperatingModeByNameInput {

        /// <summary>
        /// Gets the name of the device to be configured.
        /// </summary>
        [DataMember]
        public string DeviceName { get; set; }

        /// <summary>
        /// Gets the operating mode desired for the device.
        /// </summary>
        [DataMember]
        public DeviceOperatingMode OperatingMode { get; set; }

        /// <summary>
        /// Creates a new instance of the <see cref="LegacyIAcquisitionSetDeviceOperatingModeByNameInput"/> class..
        /// </summary>
        /// <param name="deviceName">The name of the device being configured.</param>
        /// <param name="operatingMode">The desired operating mode of the device in determined .</param>
        public LegacyIAcquisitionSetDeviceOperatingModeByNameInput(string deviceName, DeviceOperatingMode operatingMode) {
            // DeviceName is stored as given; null and empty names are not rejected here.
            this.DeviceName = deviceName;
            this.OperatingMode = operatingMode;
        }

        /// <summary>
        /// Attempts to creates an instance of type <see cref="LegacyIAcquisitionSetDeviceOperatingModeByNameInput"/> from data contract serialized
        /// to Xml representation.
        /// </summary>
        /// <param name="serializedWcfDataContract">Serialized representation of <see cref="LegacyIAcquisitionSetDeviceOperatingModeByNameInput"/>.</param>
        /// <returns>The newly created instance of the <see cref="LegacyIAcquisitionSetDeviceOperatingModeByNameInput"/> class, or a null reference if 
        /// <paramref name="serializedWcfDataContract"/> does not represent a valid <see cref="LegacyIAcquisitionSetDeviceOperatingModeByNameInput"/>.</returns>
        public static LegacyIAcquisitionSetDeviceOperatingModeByNameInput Create(string serializedWcfDataContract) {
            // Empty or null input returns null without touching the serializer.
            if (!String.IsNullOrEmpty(serializedWcfDataContract)) {
                return DataContractSerializationHelper.FromXml<LegacyIAcquisitionSetDeviceOperatingModeByNameInput>(serializedWcfDataContract);
            }
            return null;
        }
    }
}
