namespace BrimerelFisher.Foundation.Enterprise.Client {
    using BrimerelFisher.Foundation.Acquisition;
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Represents a request to set the <see cref="OperatingMode"/> to all devices.
    /// </summary>
    [DataContract]
    internal class LegacyIAcquisitionSetDeviceOperatingModeInput {

        /// <summary>
        /// Gets the device operating mode to be set on all the devices currently monitored by the system.
        /// </summary>
        [DataMember]
        public DeviceOperatingMode OperatingMode { get; set; }

        /// <summary>
        /// Creates a new instance of the <see cref="LegacyIAcquisitionSetDeviceOperatingModeInput"/> class.
        /// </summary>
        /// <param name="operatingMode">The mode of operation to set as the desired one 
        /// for all the devices monitored by the system.</param>
        public LegacyIAcquisitionSetDeviceOperatingModeInput(DeviceOperatingMode operatingMode) {
            // Unlike the by-name and by-type inputs, this request carries no device selector, so
            // it targets every monitored device.
            this.OperatingMode = operatingMode;
        }

        /// <summary>
        /// Attempts to creates an instance of type <see cref="LegacyIAcquisitionSetDeviceOperatingModeInput"/> from data contract serialized
        /// to Xml representation.
        /// </summary>
        /// <param name="serializedWcfDataContract">Serialized representation of <see cref="LegacyIAcquisitionSetDeviceOperatingModeInput"/>.</param>
        /// <returns>The newly created instance of the <see cref="LegacyIAcquisitionSetDeviceOperatingModeInput"/> class, or a null reference if 
        /// <paramref name="serializedWcfDataContract"/> does not represent a valid <see cref="LegacyIAcquisitionSetDeviceOperatingModeInput"/>.</returns>
        public static LegacyIAcquisitionSetDeviceOperatingModeInput Create(string serializedWcfDataContract) {
            // Null or empty input yields null rather than an instance with a default mode.
            if (!String.IsNullOrEmpty(serializedWcfDataContract)) {
                return DataContractSerializationHelper.FromXml<LegacyIAcquisitionSetDeviceOperatingModeInput>(serializedWcfDataContract);
            }
            return null;
        }
    }
}
