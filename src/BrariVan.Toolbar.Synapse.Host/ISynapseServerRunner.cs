/*
 * Starts a MessagingServer asynchronously and is disposable.
 */
using System;
using System.Threading.Tasks;

using BrariVan.Synapse.Messaging.Server;

namespace BrariVan.Toolbar.Synapse.Host
{
    interface ISynapseServerRunner : IDisposable
    {
        Task<MessagingServer> RunSynapseServer();
    }
}
