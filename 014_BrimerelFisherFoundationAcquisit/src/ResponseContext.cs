using System;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace BrimerelFisher.Foundation.Acquisition
{
    /// <summary>
    /// Where the answer to a one-way request goes: the caller's reply address and the request's id,
    /// carried as a header of the request message. Setting Current puts it on the outgoing
    /// message of the current operation context; reading it takes it from the incoming one.
    /// </summary>
    [DataContract]
    public class ResponseContext
    {
        private const string HeaderName = "ResponseContext";

        private const string HeaderNamespace = "urn:BrimerelFisher.Foundation.Acquisition";

        public ResponseContext(string responseAddress, string requestId)
        {
            ResponseAddress = responseAddress;
            RequestId = requestId;
        }

        [DataMember]
        public string ResponseAddress { get; private set; }

        [DataMember]
        public string RequestId { get; private set; }

        /// <summary>
        /// The context of the message being served; null outside a service operation or when the
        /// message carries none.
        /// </summary>
        public static ResponseContext Current
        {
            get
            {
                OperationContext operationContext = OperationContext.Current;
                if (operationContext == null || operationContext.IncomingMessageHeaders == null)
                {
                    return null;
                }
                int index = operationContext.IncomingMessageHeaders.FindHeader(HeaderName, HeaderNamespace);
                return index < 0 ? null : operationContext.IncomingMessageHeaders.GetHeader<ResponseContext>(index);
            }
            set
            {
                MessageHeaders headers = OperationContext.Current.OutgoingMessageHeaders;
                int index = headers.FindHeader(HeaderName, HeaderNamespace);
                if (index >= 0)
                {
                    headers.RemoveAt(index);
                }
                headers.Add(new MessageHeader<ResponseContext>(value).GetUntypedHeader(HeaderName, HeaderNamespace));
            }
        }
    }

    /// <summary>
    /// A channel to the reply address of the message being served, whose calls carry the same
    /// response context (the request's id). Disposing it closes the channel.
    /// </summary>
    public sealed class ResponseScope<T> : IDisposable where T : class
    {
        private readonly ChannelFactory<T> _factory;

        private readonly OperationContextScope _scope;

        public ResponseScope(Binding binding)
        {
            ResponseContext context = ResponseContext.Current;
            _factory = new ChannelFactory<T>(binding, new EndpointAddress(context.ResponseAddress));
            Response = _factory.CreateChannel();
            _scope = new OperationContextScope((IContextChannel)Response);
            ResponseContext.Current = context;
        }

        public T Response { get; private set; }

        public void Dispose()
        {
            _scope.Dispose();
            try
            {
                ((ICommunicationObject)Response).Close();
                _factory.Close();
            }
            catch (CommunicationException)
            {
                _factory.Abort();
            }
            catch (TimeoutException)
            {
                _factory.Abort();
            }
        }
    }
}
