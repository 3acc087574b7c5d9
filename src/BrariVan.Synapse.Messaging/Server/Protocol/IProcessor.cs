using System;

namespace BrariVan.Synapse.Messaging.Server.Protocol
{
    /// <summary>
    /// A protocol phase that handles the connections handed to it until it is disposed.
    /// </summary>
    internal interface IProcessor : IDisposable
    {
    }
}
