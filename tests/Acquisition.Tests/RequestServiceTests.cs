using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.CommonVIExtensionMessages;
using Xunit;

namespace Acquisition.Tests
{
    public class RequestServiceTests
    {
        /// <summary>
        /// A device's reply queue: records the confirmation the acquisition service sends back.
        /// </summary>
        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
        private sealed class DeviceReplies : IAcquisitionServiceResponse
        {
            public readonly ManualResetEvent Confirmed = new ManualResetEvent(false);

            public void OnEvent(string deviceName, string message) { }

            public void OnRequestConfirmed(string requestId, string viExtensionMessage, ExceptionDetail error)
            {
                Confirmed.Set();
            }

            public void OnResponse(string deviceName, string requestId, string message) { }

            public void OnPinged(string deviceName) { }
        }

        [Fact]
        public void ADevicesQueuedStatusReachesTheServiceWhichConfirmsToTheReplyAddressItCarries()
        {
            var service = new AcquisitionServiceRequestService();
            var host = new ServiceHost(service, NetMsmqBindingHelper.AcquisitionServiceWCFContractLocalUri);
            host.AddServiceEndpoint(typeof(IAcquisitionServiceRequest), NetMsmqBindingHelper.DefaultBinding, string.Empty);
            foreach (ServiceEndpoint endpoint in host.Description.Endpoints)
            {
                NetMsmqServiceHelper.VerifyQueue(endpoint);
            }
            var received = new ManualResetEvent(false);
            service.RequestsToAcquisitionService.CollectionChanged += (sender, e) => received.Set();
            host.Open();

            string replyAddress = "net.msmq://localhost/private/test-device-" + Guid.NewGuid();
            var replies = new DeviceReplies();
            var replyHost = new ServiceHost(replies);
            replyHost.AddServiceEndpoint(typeof(IAcquisitionServiceResponse), NetMsmqBindingHelper.DefaultBinding, replyAddress);
            replyHost.Open();
            try
            {
                VIExtensionMessage status = VIExtensionDeviceStatus.Create(DateTime.Now, PeerType.AllDevices,
                    new VIExtensionDeviceStatus("LC1", DeviceStatus.Running, string.Empty));
                var factory = new ChannelFactory<IAcquisitionServiceRequest>(NetMsmqBindingHelper.DefaultBinding,
                    new EndpointAddress(NetMsmqBindingHelper.AcquisitionServiceWCFContractLocalUri));
                IAcquisitionServiceRequest channel = factory.CreateChannel();
                using (new OperationContextScope((IContextChannel)channel))
                {
                    ResponseContext.Current = new ResponseContext(replyAddress, Guid.NewGuid().ToString());
                    channel.Request("LC1", status.XmlMessage);
                }
                factory.Close();

                Assert.True(received.WaitOne(10000));
                ClientRequest request = service.RequestsToAcquisitionService[0];
                Assert.Equal("LC1", request.ClientId);
                Assert.Equal(new[] { PeerType.AcquisitionServiceWCFInterface }, request.ReceiverTypes);
                Assert.True(PeerType.ContainDevice(new System.Collections.Generic.List<PeerType> { request.RequestMessage.OriginatorType }));
                Assert.Equal(DeviceStatus.Running, VIExtensionDeviceStatus.Create(request.RequestMessage).Status);
                Assert.True(replies.Confirmed.WaitOne(10000));
            }
            finally
            {
                replyHost.Close();
                host.Close();
                service.Dispose();
            }
        }
    }
}
