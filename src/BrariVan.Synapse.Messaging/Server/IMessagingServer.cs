using System;
using System.Threading.Tasks;

namespace BrariVan.Synapse.Messaging.Server
{
    /// <summary>
    /// Messaging server interface. Responsible for instantiating observable sequences of messaging communication
    /// and defines the programmable messaging API surface on top of that.
    /// </summary>
    public interface IMessagingServer : IDisposable
    {
        /// <summary>
        /// Starts the messaging server accepting requests from upstream.
        /// </summary>
        void Start();

        /// <summary>
        /// Stops the messaging server.
        /// </summary>
        /// <returns>Stop acknowledgement</returns>
        Task Stop();
    }
}
