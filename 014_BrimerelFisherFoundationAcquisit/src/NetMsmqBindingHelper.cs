using System;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Xml;
using WcfLoopback;

namespace BrimerelFisher.Foundation.Acquisition
{
    /// <summary>
    /// Common binding and addresses of the queued (one-way) services: the data acquisition request
    /// service, the acquisition service's WCF contract and the device user control request
    /// service, and their callers' reply queues. Services derive from it to use DefaultBinding.
    /// Mono has no MSMQ transport: the binding carries the net.msmq addresses over net.tcp on this
    /// machine (stubs/WcfLoopback).
    /// </summary>
    public class NetMsmqBindingHelper
    {
        private const string DataAcquisitionQueue = "BrimerelFisher.Foundation.DataAcquisitionRequest";

        private const string AcquisitionServiceQueue = "BrimerelFisher.Foundation.AcquisitionServiceRequest";

        private const string DeviceUserControlQueue = "BrimerelFisher.Foundation.DeviceUserControlRequest";

        public static Binding DefaultBinding
        {
            get
            {
                // A new binding on each call, as the named pipe helper's.
                return new LoopbackBinding("net.msmq")
                {
                    MaxReceivedMessageSize = int.MaxValue,
                    MaxBufferPoolSize = int.MaxValue,
                    OpenTimeout = new TimeSpan(0, 30, 0),
                    ReceiveTimeout = new TimeSpan(0, 30, 0),
                    SendTimeout = new TimeSpan(0, 30, 0),
                    CloseTimeout = new TimeSpan(0, 30, 0),
                    ReaderQuotas = new XmlDictionaryReaderQuotas
                    {
                        MaxStringContentLength = int.MaxValue - 1,
                        MaxDepth = int.MaxValue,
                        MaxBytesPerRead = int.MaxValue,
                        MaxNameTableCharCount = int.MaxValue,
                        MaxArrayLength = int.MaxValue
                    }
                };
            }
        }

        public static Uri DataAcquisitionServerLocalUri
        {
            get { return new Uri(GetQueueUriString("localhost", DataAcquisitionQueue)); }
        }

        public static Uri AcquisitionServiceWCFContractLocalUri
        {
            get { return new Uri(GetQueueUriString("localhost", AcquisitionServiceQueue)); }
        }

        public static string GetDataAcquisitionRemoteServerUriString(string ipAddress)
        {
            return GetQueueUriString(ipAddress, DataAcquisitionQueue);
        }

        public static string GetDeviceUserControlRemoteServerUriString(string ipAddress)
        {
            return GetQueueUriString(ipAddress, DeviceUserControlQueue);
        }

        /// <summary>
        /// Folder where a controls container keeps the device user control assemblies it downloaded.
        /// </summary>
        public static string DefaultDeviceUserControlClientStorage
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BrimerelFisher", "DeviceUserControls"); }
        }

        /// <summary>
        /// Folder of the device user control assemblies that the server hands out: beside the
        /// programs.
        /// </summary>
        public static string DefaultDeviceUserControlServerStorage
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DeviceUserControls"); }
        }

        private static string GetQueueUriString(string host, string queueName)
        {
            return string.Format("net.msmq://{0}/private/{1}", host, queueName);
        }
    }

    /// <summary>
    /// Queue upkeep for the queued services' endpoints. With the loopback transport a message
    /// goes straight to its listener and no queue exists, so there is nothing to create, purge or
    /// delete.
    /// </summary>
    public static class NetMsmqServiceHelper
    {
        public static void VerifyQueue(ServiceEndpoint endpoint)
        {
        }

        public static void PurgeQueue(Uri queueUri)
        {
        }

        public static void DeleteQueue(Uri queueUri)
        {
        }
    }
}
