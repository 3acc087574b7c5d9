using System;
using BrariVan.Synapse.Client;

namespace BrariVan.Toolbar.Opus
{
    /// <summary>
    /// Client of the Opus service (application reference <c>BrariVan.Toolbar.Opus.Service.1</c>); the
    /// service hosts its actions through IService1ActionHost and calls none through this client.
    /// </summary>
    [Application("BrariVan.Toolbar.Opus.Service.1")]
    [Implementation(typeof(Service1Client))]
    internal interface IService1Client : ISynapseClient, IDisposable
    {
    }
}
