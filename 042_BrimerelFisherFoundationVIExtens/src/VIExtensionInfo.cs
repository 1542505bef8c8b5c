/*
 * Pairs a callback with the peer type it is tied to and a hash code supplied by the caller; all
 * three stay settable after construction.
 */
using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.Foundation.VIExtension
{
    internal class VIExtensionInfo
    {
        public IVIExtensionCallback Callback { get; set; }
        public int CallbackHashCode { get; set; }    
        public PeerType PeerType { get; set; }

        public VIExtensionInfo(IVIExtensionCallback callback, PeerType deviceType, int callbackHashCode)
        {
            Callback=callback;
            PeerType=deviceType;
            CallbackHashCode = callbackHashCode;
        }
    }
}
