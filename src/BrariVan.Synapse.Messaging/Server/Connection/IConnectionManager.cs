using System;
namespace BrariVan.Synapse.Messaging.Server.Connection
{
    /// <summary>
    /// Owns every messaging connection it creates and disposes them with itself, so connections
    /// should be created through it for drop notifications to reach observers.
    /// </summary>
    internal interface IConnectionManager : IDisposable
    {
        /// <summary>
        /// Creates a new <see cref="IMessagingConnection"/> from the supplied
        /// </summary>
        IMessagingConnection Create(Transport.IConnection connection);

        /// <summary>
        /// Subscribes an IObserver to be receiving notifications
        /// </summary>
        /// <param name="observer">As observer that will receive notification every time a connection drop happens.</param>
        /// <returns>An <see cref="IDisposable"/> resource that can be used for unsubscription.</returns>
        IDisposable SubscribeConnectionDrop(IObserver<IMessagingConnection> observer);
    }
}
