/*
 * Registers an application ID with the acquisition server for each configured device. Main calls
 * RegisterConfiguredDevices, which gets its device array from GetDevices; that array is either
 * empty or a copy of XcaliburInfo.ConfiguredDevices. For each device whose AppID is not null or
 * empty, the name is logged, ExecuteRegAppID is called on the server, and a line is logged once
 * the call returns.
 */
using System;
using System.Collections.Generic;
using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.Configuration;

namespace RegisterConfiguredDevicesApp
{
    class Program
    {
        static void Main(string[] args)
        {
            RegisterConfiguredDevices();
        }
        
        private static void RegisterConfiguredDevices()
        {
            DeviceInfo[] devicesInfo = GetDevices();

            if (devicesInfo != null)
                {
                    // The try covers the whole loop, so an exception from one device skips every
                    // device after it; only the exception message is printed and the method
                    // returns normally.
                    try
                    {
                    // Open the Acquisition service
                    IAcquisition acquisition = AcquisitionService.GetServer();

                    if (acquisition != null)
                    {
                        if (devicesInfo.Length > 0)
                        {
                            // Configure devices
                            foreach (DeviceInfo device in devicesInfo)
                            {
                                // A new DeviceConfigInfo is built from the device name so that its
                                // AppID can be read.
                                DeviceConfigInfo deviceConfigInfo = new DeviceConfigInfo(device.Name);

                                string appId = deviceConfigInfo.AppID;

                                // Skip devices that have no application id
                                if (!string.IsNullOrEmpty(appId))
                                {
                                    string message = "Calling RegAppId on " + deviceConfigInfo.Name;
                                    Console.WriteLine(message);

                                    acquisition.ExecuteRegAppID(appId);

                                    message = "Returned from call to RegAppId " + deviceConfigInfo.Name;
                                    Console.WriteLine(message);
                                }
                            }
                        }
                        else
                        {
                            Console.WriteLine("No devices are configured!");
                        }
                    }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Exception: " + ex.Message);
                    }
                }
        }

        // Return an array of DeviceInfo objects that represent the configured physical devices on the system
        private static DeviceInfo[] GetDevices()
        {
            List<DeviceInfo> deviceList = new List<DeviceInfo> ();

            // If no device names exist at all, an empty array is returned without reading
            // XcaliburInfo, and the caller then prints that no devices are configured.
            if (ConfigInfo.GetAllDeviceNames().Length == 0)
                return deviceList.ToArray();
            
            foreach (DeviceConfigInfo device in XcaliburInfo.ConfiguredDevices)
            {
                deviceList.Add (device);
            }
            
            return deviceList.ToArray();
        }
    }
}
