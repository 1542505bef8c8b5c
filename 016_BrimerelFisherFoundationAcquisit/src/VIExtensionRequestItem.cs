/*
 * Bundles a message with the peer types it is addressed to; both properties are read-only outside
 * the class.
 */
using System.Collections.Generic;
using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.Foundation.AcquisitionService
{
    internal class VIExtensionRequestItem
    {
        public VIExtensionRequestItem(List<PeerType> receivers, VIExtensionMessage message)
        {
            // Stores the caller's list reference, so later changes to that list show here.
            Receivers = receivers;
            Message = message;
        }
        public List<PeerType> Receivers { get; private set; }
        public VIExtensionMessage Message { get; private set; }
    }
}
