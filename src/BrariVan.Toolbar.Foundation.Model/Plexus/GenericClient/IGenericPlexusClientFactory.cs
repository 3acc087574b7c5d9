/*
 * Declares async creation of an IGenericPlexusClient for an app id, optionally for a specific app
 * instance given by UniqueId.
 */
using Newtonsoft.Json.Linq;
using Plexus;
using Plexus.Interop;
using System.Collections.Concurrent;
using System.ServiceModel;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.GenericClient;

public interface IGenericPlexusClientFactory
{
    Task<IGenericPlexusClient> CreateClient(string appId);
    Task<IGenericPlexusClient> CreateClient(string appId, UniqueId appInstanceId);
}
