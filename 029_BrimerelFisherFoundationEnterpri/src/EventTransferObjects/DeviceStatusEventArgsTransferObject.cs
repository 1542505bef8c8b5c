/*
 * Serializes the device status carried by DeviceStatusEventArgs to XML and rebuilds it as a
 * DeviceStatusEventMasqueradeArgs, not as the original args type. The status enum travels as its
 * integer value and the device type as its enum name. Both sides must therefore agree on the
 * DeviceStatus numbering and the DeviceType names.
 */
using System;
using System.Runtime.Serialization;
using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.Configuration;

namespace BrimerelFisher.Foundation.Enterprise.Client.EventTransferObjects
{
    [DataContract]
    public class DeviceStatusEventArgsTransferObject
    {
        [DataMember]
        public int Status { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string DeviceType { get; set; }

        [DataMember]
        public string Name { get; set; }

        private DeviceStatusEventArgsTransferObject(DeviceStatusEventArgs args)
        {
            Status = (int)args.DeviceStatus.Status;
            Description = args.DeviceStatus.Description;
            DeviceType = args.DeviceStatus.DeviceType.ToString();
            Name = args.DeviceStatus.Name;
        }

        public static string CreateTransferInfo(DeviceStatusEventArgs args)
        {
            var transferObject = new DeviceStatusEventArgsTransferObject(args);
            return DataContractSerializationHelper.ToXml(transferObject);
        }

        public static DeviceStatusEventMasqueradeArgs RetrieveDeviceStatusEventArgs(string serializedDeviceEventArgsTransferObject)
        {
            var transferObject =
                DataContractSerializationHelper.FromXml<DeviceStatusEventArgsTransferObject>(
                    serializedDeviceEventArgsTransferObject);
            // The int is cast straight back to DeviceStatus with no range check, while Enum.Parse
            // throws for a DeviceType name it does not recognise.
            return new DeviceStatusEventMasqueradeArgs(
                    (DeviceStatus)transferObject.Status,
                    transferObject.Description,
                    (DeviceType)Enum.Parse(typeof(DeviceType), transferObject.DeviceType),
                    transferObject.Name
                );
        }
    }
}
