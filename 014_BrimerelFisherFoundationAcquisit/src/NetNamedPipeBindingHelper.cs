using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml;
using WcfLoopback;

namespace BrimerelFisher.Foundation.Acquisition
{
    /// <summary>
    /// This class defines common binding configuration used by the AM application.
    /// The behaviors are within what is defined as Named Pipe Binding. Mono has no duplex named
    /// pipes: the binding carries the net.pipe addresses over net.tcp on this machine
    /// (stubs/WcfLoopback).
    /// </summary>
    public class NetNamedPipeBindingHelper
    {
        public static Binding DefaultBinding
        {
            get
            {
                // A new binding is created on each call, so callers can change it without
                // affecting others.
                var binding = new LoopbackBinding("net.pipe")
                {
                    // changed from int.MaxValue to 30 because int.MaxValue does not work on SecureVersion OS 
                    // was also tried to set this to really large values like 2147483647 but it failed
                    MaxConnections = 30,
                    // Max out send/receive limits. The default value is too small, causing
                    // very large objects to fail serialization and transportation.
                    MaxReceivedMessageSize = int.MaxValue,
                    MaxBufferSize = int.MaxValue,
                    MaxBufferPoolSize = int.MaxValue,
                    OpenTimeout = new TimeSpan(0, 30, 0),
                    ReceiveTimeout = new TimeSpan(0, 30, 0),
                    SendTimeout = new TimeSpan(0, 30, 0),
                    CloseTimeout = new TimeSpan(0,30,0),
                    // Max out reader quotas...we want very large payloads to work if they occur !
                    ReaderQuotas = new XmlDictionaryReaderQuotas
                    {
#pragma warning disable 641, 674
                        MaxStringContentLength = int.MaxValue - 1,
                        MaxDepth = int.MaxValue,
                        MaxBytesPerRead = int.MaxValue,
                        MaxNameTableCharCount = int.MaxValue,
                        MaxArrayLength = int.MaxValue
#pragma warning restore 641, 674
                    }
                };
                return binding;
            }
        }
    }
}
