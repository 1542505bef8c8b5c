// Stand-in for the WCF NetMsmqBinding and NetNamedPipeBinding transports, which Mono does not
// implement: a binding that keeps the address scheme the code uses (net.msmq, net.pipe) and
// carries the messages over net.tcp on the loopback host. Every such address, whatever host it
// names, maps to net.tcp://localhost:<port>/<path>, the port made from the address's path, so a
// service and its callers meet at the same port. There are no queues: a one-way message reaches
// a service that is listening at the time it is sent.
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
using System.Threading.Tasks;
using System.Xml;

namespace WcfLoopback
{
    public class LoopbackBinding : Binding
    {
        /// <summary>
        /// The ports that addresses map to: FirstPort to FirstPort + PortCount - 1, below the
        /// system's ephemeral ports.
        /// </summary>
        public const int FirstPort = 20000;

        public const int PortCount = 10000;

        private readonly string _scheme;

        private readonly TcpTransportBindingElement _transport = new TcpTransportBindingElement();

        private readonly XmlDictionaryReaderQuotas _readerQuotas = new XmlDictionaryReaderQuotas();

        /// <summary>
        /// A binding for the addresses of this scheme, such as net.msmq or net.pipe.
        /// </summary>
        public LoopbackBinding(string scheme)
        {
            _scheme = scheme;
        }

        public override string Scheme
        {
            get { return _scheme; }
        }

        public int MaxConnections
        {
            get { return _transport.MaxPendingConnections; }
            set { _transport.MaxPendingConnections = value; }
        }

        public long MaxReceivedMessageSize
        {
            get { return _transport.MaxReceivedMessageSize; }
            set { _transport.MaxReceivedMessageSize = value; }
        }

        public int MaxBufferSize
        {
            get { return _transport.MaxBufferSize; }
            set { _transport.MaxBufferSize = value; }
        }

        public long MaxBufferPoolSize
        {
            get { return _transport.MaxBufferPoolSize; }
            set { _transport.MaxBufferPoolSize = value; }
        }

        public XmlDictionaryReaderQuotas ReaderQuotas
        {
            get { return _readerQuotas; }
            set { value.CopyTo(_readerQuotas); }
        }

        public override BindingElementCollection CreateBindingElements()
        {
            // A new encoder each time: Mono cannot clone one.
            var encoding = new BinaryMessageEncodingBindingElement();
            _readerQuotas.CopyTo(encoding.ReaderQuotas);
            return new BindingElementCollection { encoding, new LoopbackTransportBindingElement(_scheme, _transport) };
        }

        /// <summary>
        /// The net.tcp address on this machine that an address of the binding's scheme maps to.
        /// The environment variable WCF_LOOPBACK_SEED, when set, goes into the port with the path:
        /// processes that share it meet, apart from those of another seed (a second installation,
        /// a test).
        /// </summary>
        public static Uri ToLoopback(Uri address)
        {
            string path = Environment.GetEnvironmentVariable("WCF_LOOPBACK_SEED") + address.AbsolutePath.Trim('/').ToLowerInvariant();
            int port;
            using (MD5 md5 = MD5.Create())
            {
                port = FirstPort + (int)(BitConverter.ToUInt32(md5.ComputeHash(Encoding.UTF8.GetBytes(path)), 0) % PortCount);
            }
            return new UriBuilder(Uri.UriSchemeNetTcp, "localhost", port, address.AbsolutePath).Uri;
        }
    }

    /// <summary>
    /// The transport: net.tcp's, with the address mapped when a channel is made or a listener
    /// opened.
    /// </summary>
    internal sealed class LoopbackTransportBindingElement : TransportBindingElement
    {
        private readonly string _scheme;

        private readonly TcpTransportBindingElement _tcp;

        public LoopbackTransportBindingElement(string scheme, TcpTransportBindingElement tcp)
        {
            _scheme = scheme;
            _tcp = (TcpTransportBindingElement)tcp.Clone();
            MaxReceivedMessageSize = tcp.MaxReceivedMessageSize;
            MaxBufferPoolSize = tcp.MaxBufferPoolSize;
        }

        public override string Scheme
        {
            get { return _scheme; }
        }

        public override BindingElement Clone()
        {
            return new LoopbackTransportBindingElement(_scheme, _tcp);
        }

        public override T GetProperty<T>(BindingContext context)
        {
            return _tcp.GetProperty<T>(context);
        }

        public override bool CanBuildChannelFactory<TChannel>(BindingContext context)
        {
            return _tcp.CanBuildChannelFactory<TChannel>(context);
        }

        public override bool CanBuildChannelListener<TChannel>(BindingContext context)
        {
            return _tcp.CanBuildChannelListener<TChannel>(context);
        }

        public override IChannelFactory<TChannel> BuildChannelFactory<TChannel>(BindingContext context)
        {
            return new LoopbackChannelFactory<TChannel>(_tcp.BuildChannelFactory<TChannel>(context));
        }

        public override IChannelListener<TChannel> BuildChannelListener<TChannel>(BindingContext context)
        {
            Uri address = context.ListenUriBaseAddress;
            if (!string.IsNullOrEmpty(context.ListenUriRelativeAddress))
            {
                address = new Uri(address.ToString().TrimEnd('/') + "/" + context.ListenUriRelativeAddress);
            }
            context.ListenUriBaseAddress = LoopbackBinding.ToLoopback(address);
            context.ListenUriRelativeAddress = string.Empty;
            return new LoopbackChannelListener<TChannel>(_tcp.BuildChannelListener<TChannel>(context), context.Binding);
        }
    }

    /// <summary>
    /// net.tcp's channel factory, sending to the mapped address.
    /// </summary>
    internal sealed class LoopbackChannelFactory<TChannel> : ChannelFactoryBase<TChannel>
    {
        private readonly IChannelFactory<TChannel> _tcp;

        public LoopbackChannelFactory(IChannelFactory<TChannel> tcp)
        {
            _tcp = tcp;
        }

        public override T GetProperty<T>()
        {
            return _tcp.GetProperty<T>() ?? base.GetProperty<T>();
        }

        protected override TChannel OnCreateChannel(EndpointAddress address, Uri via)
        {
            return _tcp.CreateChannel(address, LoopbackBinding.ToLoopback(via ?? address.Uri));
        }

        protected override void OnOpen(TimeSpan timeout)
        {
            _tcp.Open(timeout);
        }

        protected override IAsyncResult OnBeginOpen(TimeSpan timeout, AsyncCallback callback, object state)
        {
            return _tcp.BeginOpen(timeout, callback, state);
        }

        protected override void OnEndOpen(IAsyncResult result)
        {
            _tcp.EndOpen(result);
        }

        protected override void OnClose(TimeSpan timeout)
        {
            _tcp.Close(timeout);
            base.OnClose(timeout);
        }
    }

    /// <summary>
    /// net.tcp's listener with the accepting done here: each connection is taken from the socket
    /// when the service asks for a channel and goes straight into a net.tcp session channel of
    /// Mono's own (an internal class, so made by reflection, with the settings of Mono's listener,
    /// which is never opened). Mono's listener passes each connection from its accepting thread to
    /// the asking one through a queue without a lock (Queue&lt;TcpClient&gt;), wakes the asker with
    /// no lock either, and passes over a connection whose peer address an open channel has: with
    /// concurrent connections, as the enterprise service sends each message on its own, a
    /// connection was accepted and never read, and its sender waited for good.
    /// </summary>
    internal sealed class LoopbackChannelListener<TChannel> : ChannelListenerBase<TChannel> where TChannel : class, IChannel
    {
        private static readonly Type SessionChannel = typeof(TcpTransportBindingElement).Assembly.GetType("System.ServiceModel.Channels.NetTcp.TcpDuplexSessionChannel");

        private readonly ChannelListenerBase<TChannel> _tcp;

        /// <summary>
        /// The settings of Mono's listener that each session channel is made with.
        /// </summary>
        private readonly object _info;

        private TcpListener _listener;

        private Task<TcpClient> _accepting;

        public LoopbackChannelListener(IChannelListener<TChannel> tcp, IDefaultCommunicationTimeouts timeouts) : base(timeouts)
        {
            _tcp = (ChannelListenerBase<TChannel>)tcp;
            _info = _tcp.GetType().GetField("info", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_tcp);
        }

        public override Uri Uri
        {
            get { return _tcp.Uri; }
        }

        public override T GetProperty<T>()
        {
            return _tcp.GetProperty<T>();
        }

        protected override TChannel OnAcceptChannel(TimeSpan timeout)
        {
            // The service asks for one channel at a time; a connection not yet taken waits in
            // the socket's backlog, and one accept outlives a timed-out ask.
            _accepting = _accepting ?? _listener.AcceptTcpClientAsync();
            if (!_accepting.Wait(timeout))
            {
                return null;
            }
            TcpClient client = _accepting.Result;
            _accepting = null;
            return (TChannel)Activator.CreateInstance(SessionChannel, _tcp, _info, client);
        }

        protected override IAsyncResult OnBeginAcceptChannel(TimeSpan timeout, AsyncCallback callback, object state)
        {
            return Begin(() => OnAcceptChannel(timeout), callback, state);
        }

        protected override TChannel OnEndAcceptChannel(IAsyncResult result)
        {
            return ((Task<TChannel>)result).GetAwaiter().GetResult();
        }

        protected override bool OnWaitForChannel(TimeSpan timeout)
        {
            _accepting = _accepting ?? _listener.AcceptTcpClientAsync();
            return _accepting.Wait(timeout);
        }

        protected override IAsyncResult OnBeginWaitForChannel(TimeSpan timeout, AsyncCallback callback, object state)
        {
            return Begin(() => OnWaitForChannel(timeout), callback, state);
        }

        protected override bool OnEndWaitForChannel(IAsyncResult result)
        {
            return ((Task<bool>)result).GetAwaiter().GetResult();
        }

        protected override void OnOpen(TimeSpan timeout)
        {
            // As Mono's listener: every address of the machine, the address's port.
            _listener = new TcpListener(IPAddress.Any, Uri.Port);
            _listener.Start();
        }

        protected override IAsyncResult OnBeginOpen(TimeSpan timeout, AsyncCallback callback, object state)
        {
            return Begin(() => { OnOpen(timeout); return true; }, callback, state);
        }

        protected override void OnEndOpen(IAsyncResult result)
        {
            ((Task<bool>)result).GetAwaiter().GetResult();
        }

        protected override void OnClose(TimeSpan timeout)
        {
            OnAbort();
        }

        protected override IAsyncResult OnBeginClose(TimeSpan timeout, AsyncCallback callback, object state)
        {
            return Begin(() => { OnClose(timeout); return true; }, callback, state);
        }

        protected override void OnEndClose(IAsyncResult result)
        {
            ((Task<bool>)result).GetAwaiter().GetResult();
        }

        protected override void OnAbort()
        {
            if (_listener != null)
            {
                _listener.Stop();
            }
        }

        private static Task<T> Begin<T>(Func<T> call, AsyncCallback callback, object state)
        {
            var task = Task.Factory.StartNew(unused => call(), state);
            if (callback != null)
            {
                task.ContinueWith(done => callback(done), TaskContinuationOptions.ExecuteSynchronously);
            }
            return task;
        }
    }
}
