namespace BrimerelFisher.Foundation.Enterprise.Client {
    using BrimerelFisher.Foundation.Acquisition;
    using BrimerelFisher.Foundation.Configuration;
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Represents a request to set a mode of operation (<see cref="OperatingMode"/>) across multiple devices. Device
    /// selection is based on their association with <see cref="DeviceType"/>.
    /// </summary>
    [DataContract]
    internal class LegacyIAcquisitionSetDeviceOperatingModeByTypeInput {

        /// <summary>
        /// Gets the type of device to be configured. Type information is already included in device classification
        /// records. This value can exist as a standalone to simplify the inference of the device configuration logic.
        /// </summary>
        [DataMember]
        public DeviceType DeviceType { get; set; }

        /// <summary>
        /// Gets the operating mode desired for the device.
        /// </summary>
        [DataMember]
        public DeviceOperatingMode OperatingMode { get; set; }

        /// <summary>
        /// Creates a new instance of the <see cref="LegacyIAcquisitionSetDeviceOperatingModeByTypeInput"/> class.
        /// </summary>
        /// <param name="deviceType">The type of device being configured.</param>
        /// <param name="operatingMode">The desired operating mode of the device in determined .</param>
        public LegacyIAcquisitionSetDeviceOperatingModeByTypeInput(DeviceType deviceType, DeviceOperatingMode operatingMode) {
            // Both values are copied as given, and no check is made that the operating mode
            // applies to this device type.
            this.DeviceType = deviceType;
            this.OperatingMode = operatingMode;
        }

        /// <summary>
        /// Attempts to creates an instance of type <see cref="LegacyIAcquisitionSetDeviceOperatingModeByTypeInput"/> from data contract serialized
        /// to Xml representation.
        /// </summary>
        /// <param name="serializedWcfDataContract">Serialized representation of <see cref="LegacyIAcquisitionSetDeviceOperatingModeByTypeInput"/>.</param>
        /// <returns>The newly created instance of the <see cref="LegacyIAcquisitionSetDeviceOperatingModeByTypeInput"/> class, or a null reference if 
        /// <paramref name="serializedWcfDataContract"/> does not represent a valid <see cref="LegacyIAcquisitionSetDeviceOperatingModeByTypeInput"/>.</returns>
        public static LegacyIAcquisitionSetDeviceOperatingModeByTypeInput Create(string serializedWcfDataContract) {
            // Null and empty input short-circuit to null.
            if (!String.IsNullOrEmpty(serializedWcfDataContract)) {
                return DataContractSerializationHelper.FromXml<LegacyIAcquisitionSetDeviceOperatingModeByTypeInput>(serializedWcfDataContract);
            }
            return null;
        }
    }
}
