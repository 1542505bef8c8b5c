// Stand-in for a COM connection point (IConnectionPoint) of the instrument stand-ins: the sinks
// advised on it, each one called directly when the driver raises an event.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace InstrumentStandIn
{
    internal sealed class ConnectionPoint<T> : IConnectionPoint where T : class
    {
        private const int CONNECT_E_NOCONNECTION = unchecked((int)0x80040200);

        private const int CONNECT_E_CANNOTCONNECT = unchecked((int)0x80040202);

        private readonly IConnectionPointContainer _container;

        private readonly Dictionary<int, T> _sinks = new Dictionary<int, T>();

        private int _lastCookie;

        public ConnectionPoint(IConnectionPointContainer container)
        {
            _container = container;
        }

        public Guid Iid
        {
            get { return typeof(T).GUID; }
        }

        /// <summary>
        /// Calls every advised sink; a sink that fails is passed over, as a COM event source does.
        /// </summary>
        public void Raise(Action<T> call)
        {
            T[] sinks;
            lock (_sinks)
            {
                sinks = _sinks.Values.ToArray();
            }
            foreach (T sink in sinks)
            {
                try
                {
                    call(sink);
                }
                catch (Exception)
                {
                    // The sink's failure is its own.
                }
            }
        }

        public void Advise(object pUnkSink, out int pdwCookie)
        {
            var sink = pUnkSink as T;
            if (sink == null)
            {
                throw new COMException("The sink does not implement " + typeof(T).Name, CONNECT_E_CANNOTCONNECT);
            }
            lock (_sinks)
            {
                pdwCookie = ++_lastCookie;
                _sinks.Add(pdwCookie, sink);
            }
        }

        public void Unadvise(int dwCookie)
        {
            lock (_sinks)
            {
                if (!_sinks.Remove(dwCookie))
                {
                    throw new COMException("No sink has this cookie", CONNECT_E_NOCONNECTION);
                }
            }
        }

        public void GetConnectionInterface(out Guid pIID)
        {
            pIID = Iid;
        }

        public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC)
        {
            ppCPC = _container;
        }

        public void EnumConnections(out IEnumConnections ppEnum)
        {
            throw new NotSupportedException();
        }
    }
}
