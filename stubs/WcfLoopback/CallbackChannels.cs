// Stand-in for the one callback proxy that .NET keeps per duplex channel: Mono's
// OperationContext.GetCallbackChannel (and OperationContext.Channel) returns a new proxy on every
// call, so a service that knows its clients by their callback proxy (its hash code) would not know
// a client's next call. Here the first proxy of a session is kept and returned for every call in
// it, and the session's channel events (Closed, Faulted, whose sender is its channel) find it.
using System.Collections.Generic;
using System.ServiceModel;

namespace WcfLoopback
{
    public static class CallbackChannels
    {
        private static readonly Dictionary<string, object> Proxies = new Dictionary<string, object>();

        /// <summary>
        /// The callback proxy of the current call's session, the same for every call in it.
        /// </summary>
        public static T Get<T>(OperationContext context)
        {
            lock (Proxies)
            {
                object proxy;
                if (!Proxies.TryGetValue(context.SessionId, out proxy))
                {
                    Proxies[context.SessionId] = proxy = context.GetCallbackChannel<T>();
                }
                return (T)proxy;
            }
        }

        /// <summary>
        /// The callback proxy kept for a channel's session, which is then forgotten; else the
        /// channel.
        /// </summary>
        public static object ProxyOf(object channel)
        {
            var session = (channel as IContextChannel)?.SessionId;
            lock (Proxies)
            {
                object proxy;
                if (session == null || !Proxies.TryGetValue(session, out proxy))
                {
                    return channel;
                }
                Proxies.Remove(session);
                return proxy;
            }
        }
    }
}
