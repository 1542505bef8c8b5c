namespace BrimerelFisher.Foundation.Enterprise.Client {
    using BrimerelFisher.Foundation.Acquisition;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Provides a means to exchange data with a Data Acquisition Service provider.
    /// </summary>
    public interface IDataAcquisitionClient {
        /// <summary>
        /// Solicits either a Response or a Notification (<see cref="ExchangeType"/>) with one or more target peers.
        /// </summary>
        /// <param name="addressees">One more more peer addresses that are intended to receive and the respond to
        /// the request (<paramref name="message"/>).</param>
        /// <param name="message">The data pertaining to the request made to the peers (<paramref name="addressees"/>).</param>
        /// <returns>The assigned identifier of the request (solicitation). This token must be used to associate a request with a response.</returns>
        Guid Request(List<PeerType> addressees, VIExtensionMessage message);


        /// <summary>
        /// Indicates that the message is information to be sent and that no answer is expected (see ExchangeType)
        /// </summary>
        /// <param name="addressees">Receiver(s) of the Notification.</param>
        /// <param name="message">The message to be sent.</param>
        void RaiseEvent(List<PeerType> addressees, VIExtensionMessage message);
    }
}
