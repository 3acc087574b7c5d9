/*
 * A subscription identified by Id. PullData returns data as a JToken, shaped by three flags, and
 * Unsubscribe is async.
 */
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.GenericClient;

public interface ISubscriptionStream
{
    string Id { get; }
    Task<JToken> PullData(bool discardAccumulatedMessages, bool onlyLastMessage, bool includeEmptyObjects);
    Task Unsubscribe();
}
