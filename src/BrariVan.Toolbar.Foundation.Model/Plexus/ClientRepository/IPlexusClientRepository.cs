/*
 * Declares a repository of Plexus clients: a Run task, typed client access as a task or an
 * observable, and an internal-client check by app id.
 */
using Plexus;
using Plexus.Interop;
using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.ClientRepository;

internal interface IPlexusClientRepository
{
    Task Run();
    Task<T> GetClientAsync<T>() where T : IClient;
    IObservable<T> GetClientObservable<T>()     where T : IClient;
    bool IsToolbarInternalClient(string appId, out UniqueId appInstanceId);
}
