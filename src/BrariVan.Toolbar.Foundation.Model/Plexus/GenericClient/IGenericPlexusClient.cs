/*
 * Plexus client that addresses calls by service and method name with string requests. Unary calls
 * yield a JToken and subscriptions yield an ISubscriptionStream.
 */
using Newtonsoft.Json.Linq;
using Plexus.Interop;
using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.GenericClient;

public interface IGenericPlexusClient : System.IDisposable, IClient
{
    Task<JToken> CallUnary(string service, string method, string request, bool includeEmptyObjects);
    ISubscriptionStream Subscribe(string service, string method, string request);
}
