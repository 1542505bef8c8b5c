/*
 * Wraps the base service client so each outgoing call runs in its own operation context with a
 * response context built from the response address and a per-call id, which is returned as a Guid
 * for matching later responses. Every constructor hands its arguments to the base client and then
 * starts a watchdog timer that calls Ping, with one Ping during construction. Request checks its
 * input, turns peers into JSON strings and the message into request-typed XML. A flag keeps timer
 * ticks from overlapping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.Foundation.Enterprise.Client
{
    internal class DataAcquisitionRequestServiceProxy : DataAcquisitionRequestClientBase
    {
        /// <summary>
        /// Interval in milliseconds for System.Timers.Timer: 300000 ms is five minutes between
        /// watchdog pings.
        /// </summary>
        private const int Watchdogtimer = 300000;

        /// <summary>
        /// Created with the field, before any constructor body runs, but idle until InitializeTimer
        /// attaches the handler and enables it.
        /// </summary>
        private readonly Timer _watchDog = new Timer(Watchdogtimer);

        /// <summary>
        /// True only while ProcessSessionTick is inside Ping, so a tick that fires during a slow
        /// Ping returns at once.
        /// </summary>
        private bool _isProcessingTick;

        public DataAcquisitionRequestServiceProxy(string responseAddress) : base(responseAddress)
        {
            // Each constructor calls InitializeTimer exactly once, so the Elapsed handler is
            // attached once per instance.
            InitializeTimer();
            Tracing.WriteLine(Tracing.Severity.Debug, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAcquisitionRequestServiceProxy() - CONSTRUCTOR", string.Format("responseAddress = {0}", responseAddress));
        }

        public DataAcquisitionRequestServiceProxy(string responseAddress, string endpointName)
            : base(responseAddress, endpointName)
        {
            InitializeTimer();
            Tracing.WriteLine(Tracing.Severity.Debug, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAcquisitionRequestServiceProxy() - CONSTRUCTOR", string.Format("responseAddress = {0}, endpointName =  {1}", responseAddress, endpointName));
        }

        public DataAcquisitionRequestServiceProxy(string responseAddress, string endpointName, string remoteAddress) : base(responseAddress, endpointName, remoteAddress)
        {
            InitializeTimer();
            Tracing.WriteLine(Tracing.Severity.Debug, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAcquisitionRequestServiceProxy() - CONSTRUCTOR", string.Format("responseAddress = {0}, endpointName =  {1}, remoteAddress = {2}", responseAddress, endpointName, remoteAddress));
        }

        public DataAcquisitionRequestServiceProxy(string responseAddress, string endpointName, System.ServiceModel.EndpointAddress remoteAddress) : base(responseAddress, endpointName, remoteAddress)
        {
            InitializeTimer();
            Tracing.WriteLine(Tracing.Severity.Debug, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAcquisitionRequestServiceProxy() - CONSTRUCTOR", string.Format("responseAddress = {0}, endpointName =  {1}, remoteAddress = {2}", responseAddress, endpointName, remoteAddress));
        }

        public DataAcquisitionRequestServiceProxy(string responseAddress, System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : base(responseAddress, binding, remoteAddress)
        {
            InitializeTimer();
            Tracing.WriteLine(Tracing.Severity.Debug, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAcquisitionRequestServiceProxy() - CONSTRUCTOR", string.Format("responseAddress = {0}, binding =  {1}, remoteAddress = {2}", responseAddress, binding, remoteAddress));
        }

        /// <summary>
        /// Virtual so a derived class can supply its own ids; Request, Register and Unregister all
        /// take their correlation ids from here.
        /// </summary>
        protected virtual Guid GenerateRequestId()
        {
            return Guid.NewGuid();
        }

        public Guid Request(string applicationId, List<PeerType> addressees, VIExtensionMessage requestMessage, bool requireResponse)
        {
            var result = Guid.Empty;
            try
            {
                // Nothing is sent for null or empty addressees or a null message, and Guid.Empty
                // comes back just as it does on failure.
                if (addressees == null || addressees.Count == 0 || requestMessage == null)
                {
                    return Guid.Empty;
                }
                // The scope lasts for the whole send, so the ResponseContext assigned inside it is
                // in place when the base Request runs.
                using (new System.ServiceModel.OperationContextScope(InnerChannel))
                {
                    // Copies the caller's fields but always sets ExchangeType.Request, whatever
                    // exchange type the incoming message had.
                    var requestBody = new VIExtensionMessage(requestMessage.DateTime, requestMessage.OriginatorType, ExchangeType.Request, requestMessage.MessageType, requestMessage.MessageBody);
                    // Without a required response the id is Guid.Empty, so a fire-and-forget send
                    // and a failed send return the same value.
                    result = requireResponse ? GenerateRequestId() : Guid.Empty;
                    var responseContext = new ResponseContext(ResponseAddress, result.ToString());
                    ResponseContext.Current = responseContext;
                    // Each PeerType is wrapped in a DataContractPeerType and sent as its JSon
                    // string, in the same order as the addressees list.
                    Request(applicationId, (from addressee in addressees
                                            select new DataContractPeerType(addressee)
                                            into dataContractPeerType
                                            select dataContractPeerType.JSon).ToArray(), requestBody.XmlMessage);
                    // Logs the caller's original XML rather than the rebuilt request body.
                    Tracing.WriteLine(Tracing.Severity.Debug, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAcquisitionRequestServiceProxy.Request", string.Format("exit: {0}, {1}", result, requestMessage.XmlMessage));
                }
            }
            catch (Exception exception)
            {
                // Every exception is logged with its message only and turned into an empty result,
                // so Request itself does not throw.
                Tracing.WriteLine(Tracing.Severity.Error, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAcquisitionRequestServiceProxy.Request", exception.Message);
                result = Guid.Empty;
            }
            return result;
        }

        public void WriteLog(Severity severity, string xmlMessage)
        {
            // Null or empty XML is dropped without reaching the base client.
            if (string.IsNullOrEmpty(xmlMessage))
            {
                return;
            }
            base.WriteLog(severity, xmlMessage);
        }

        /// <summary>
        /// Unlike Request there is no try/catch here, so an exception from base.Register leaves
        /// this method and no id is returned.
        /// </summary>
        public Guid Register(string applicationId, bool isEntityModeParticipant)
        {
            Guid result;
            using (new System.ServiceModel.OperationContextScope(InnerChannel))
            {
                var guid = GenerateRequestId();
                var responseContext = new ResponseContext(ResponseAddress, guid.ToString());
                ResponseContext.Current = responseContext;
                base.Register(applicationId, isEntityModeParticipant);
                result = guid;
            }
            return result;
        }

        public Guid Unregister(string applicationId)
        {
            Guid result;
            using (new System.ServiceModel.OperationContextScope(InnerChannel))
            {
                var guid = GenerateRequestId();
                var responseContext = new ResponseContext(ResponseAddress, guid.ToString());
                ResponseContext.Current = responseContext;
                base.Unregister(applicationId);
                result = guid;
            }
            return result;
        }

        /// <summary>
        /// The direct Ping means the first ping does not wait the full five-minute interval.
        /// </summary>
        private void InitializeTimer()
        {
            _watchDog.Elapsed += ProcessSessionTick;
            _watchDog.Enabled = true;
            Ping();
        }

        private void ProcessSessionTick(object sender, EventArgs e)
        {
            if (_isProcessingTick)
            {
                return;
            }
            _isProcessingTick = true;
            try
            {
                Ping();
            }
            finally
            {
                // Cleared in finally so that a Ping that throws does not leave the flag set and
                // block every later tick.
                _isProcessingTick = false;
            }
        }
    }
}
