using System;

namespace BrimerelFisher.Foundation.Multiplexing
{
    /// <summary>
    /// A request of the mux VI, handed to the instrument manager; its answer comes back under the
    /// same session id.
    /// </summary>
    public class MuxRequestArgs : EventArgs
    {
        public MuxRequestArgs(Guid sessionId, RequestSignature request)
        {
            SessionId = sessionId;
            Request = request;
        }

        public Guid SessionId { get; private set; }

        public RequestSignature Request { get; private set; }
    }

    public delegate void MuxRequestHandler(object sender, MuxRequestArgs e);
}
