/*
 * Generic factory for Plexus Interop clients. T is covariant, and setup adjusts a
 * ClientOptionsBuilder before the client is created.
 */
using System;
using Plexus.Interop;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.ClientFactory;

internal interface IPlexusApiClientFactory<out T> where T : IClient
{
    T Create(Func<ClientOptionsBuilder, ClientOptionsBuilder> setup);
    string ClientAppId { get; }
}
