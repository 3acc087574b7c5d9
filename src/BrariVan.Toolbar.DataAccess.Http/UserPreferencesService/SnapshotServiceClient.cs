/*
 * Talks to the snapshots REST endpoint, sending and receiving snapshots as JSON objects whose
 * content is base64 text. Every public operation goes through Call, which checks authentication
 * first and then runs the request lambda under a Polly policy. Each attempt sends a fresh request
 * and disposes its response. The HTTP client is created lazily on first use and disposed only if
 * it was ever created.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.DataAccess.Http.Utils;
using BrariVan.Toolbar.DataAccess.UserPreferencesService;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Serialization;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using Newtonsoft.Json;
using Polly;

namespace BrariVan.Toolbar.DataAccess.Http.UserPreferencesService
{
    /// <summary>
    /// Reads and writes snapshots on the toolbar server, by schema and by id. Only a toolbar
    /// signed in with SAML may call it; each request is retried as RetryAndLogAsync says, and an
    /// error left after the retries is logged and rethrown.
    /// </summary>
    [ManualRegistration]
    internal sealed class SnapshotServiceClient : ISnapshotServiceClient, IDisposable
    {
        private static readonly ILog Log = LogManager.GetLogger<SnapshotServiceClient>();
        private const string SnapshotsUrl = "/tbws/api/snapshots";

        private readonly IJsonSerializer _jsonSerializer;
        private readonly IToolbarContext _toolbarContext;
        /// <summary>
        /// Created on first Call, so constructing this client never builds an HTTP client; Dispose
        /// checks IsValueCreated to avoid creating one just to dispose it.
        /// </summary>
        private readonly Lazy<IHttpClientFacade> _httpClient;

        public SnapshotServiceClient(IHttpClientFactory httpClientFactory, IJsonSerializer jsonSerializer, IToolbarContext toolbarContext)
        {
            _jsonSerializer = jsonSerializer;
            _toolbarContext = toolbarContext;
            // Retries come only from the Polly policy in Call; the facade's own retries are
            // disabled, and each attempt times out after 20 seconds.
            _httpClient = new Lazy<IHttpClientFacade>(() => httpClientFactory.Create(
                RequestOption.DisableKeepAlive,
                RequestOption.TimeoutIs20Sec,
                RequestOption.DisableRetry));
        }

        public async Task<ISnapshot[]> GetAllSnapshots(string schema)
        {
            // The schema is escaped as a single query value: "a b/c" becomes "a%20b%2Fc".
            var uri = new Uri(SnapshotsUrl + "?schema=" + Uri.EscapeDataString(schema), UriKind.Relative);
            var snapshots = await Call("get snapshots of schema '" + schema + "'", async client =>
            {
                using (var response = await client.GetAsync(uri).ConfigureAwait(false))
                {
                    response.EnsureSuccessStatusCode();
                    return await _jsonSerializer.DeserializeAsync<Snapshot[]>(await response.ReadContentAsStringAsync().ConfigureAwait(false)).ConfigureAwait(false);
                }
            }).ConfigureAwait(false);
            // Exposes the private Snapshot objects through ISnapshot.
            return snapshots.Cast<ISnapshot>().ToArray();
        }

        public async Task<long> CreateSnapshot(byte[] content, string schema, string snapshotName, bool shared)
        {
            // Id 0 is sent for a new snapshot; the id in the snapshot the server returns is what
            // the caller gets.
            var json = await SerializeSnapshot(0, content, schema, snapshotName, shared).ConfigureAwait(false);
            var created = await Call("create snapshot '" + snapshotName + "'", async client =>
            {
                using (var response = await client.PostJsonAsync(new Uri(SnapshotsUrl, UriKind.Relative), json).ConfigureAwait(false))
                {
                    response.EnsureSuccessStatusCode();
                    return await _jsonSerializer.DeserializeAsync<Snapshot>(await response.ReadContentAsStringAsync().ConfigureAwait(false)).ConfigureAwait(false);
                }
            }).ConfigureAwait(false);
            return created.Id;
        }

        public Task DeleteSnapshot(long id)
        {
            // Returns Call's task directly; because Call is async, even the authentication failure
            // arrives through the task rather than being thrown here.
            return Call("delete snapshot " + id, async client =>
            {
                using (var response = await client.DeleteAsync(IdUri(id)).ConfigureAwait(false))
                {
                    response.EnsureSuccessStatusCode();
                    // Call needs a result type, so a placeholder true is returned; it carries no
                    // meaning.
                    return true;
                }
            });
        }

        public async Task<ISnapshot> GetSnapshot(long id)
        {
            return await Call("get snapshot " + id, async client =>
            {
                using (var response = await client.GetAsync(IdUri(id)).ConfigureAwait(false))
                {
                    response.EnsureSuccessStatusCode();
                    return await _jsonSerializer.DeserializeAsync<Snapshot>(await response.ReadContentAsStringAsync().ConfigureAwait(false)).ConfigureAwait(false);
                }
            }).ConfigureAwait(false);
        }

        public async Task UpdateSnapshot(long id, byte[] content, string schema, string snapshotName, bool shared)
        {
            // The id goes both in the JSON body and in the URL.
            var json = await SerializeSnapshot(id, content, schema, snapshotName, shared).ConfigureAwait(false);
            await Call("update snapshot " + id, async client =>
            {
                using (var response = await client.PutJsonAsync(IdUri(id), json).ConfigureAwait(false))
                {
                    response.EnsureSuccessStatusCode();
                    return true;
                }
            }).ConfigureAwait(false);
        }

        private static Uri IdUri(long id)
        {
            return new Uri(SnapshotsUrl + "/" + id, UriKind.Relative);
        }

        private Task<string> SerializeSnapshot(long id, byte[] content, string schema, string name, bool shared)
        {
            // The content bytes become base64 text in the JSON; Owner is left unset.
            return _jsonSerializer.SerializeAsync(new Snapshot
            {
                Id = id,
                ContentBase64 = Convert.ToBase64String(content),
                Schema = schema,
                Name = name,
                Shared = shared
            });
        }

        private async Task<T> Call<T>(string what, Func<IHttpClientFacade, Task<T>> request)
        {
            // Checked before the policy runs, so an unauthenticated call fails once, with no
            // retries and without the Warn below.
            EnsureToolbarAuthenticated();
            try
            {
                return await Policy
                    .Handle<Exception>().RetryAndLogAsync(Log)
                    .ExecuteAsync(() => request(_httpClient.Value)).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Log.Warn("An error occurred while trying to " + what, e);
                // throw; rethrows the same exception with its original stack trace.
                throw;
            }
        }

        private void EnsureToolbarAuthenticated()
        {
            if (!_toolbarContext.AuthenticatedWithSaml)
            {
                Log.Warn("Toolbar not authenticated: cannot use snapshot service anonymous");
                throw new InvalidOperationException(
                    "Toolbar not authenticated: cannot use snapshot service anonymous");
            }
        }

        public void Dispose()
        {
            if (_httpClient.IsValueCreated)
            {
                _httpClient.Value.Dispose();
            }
        }

        /// <summary>
        /// The JSON shape of a snapshot on the wire: properties map to lower-case keys, and
        /// "content" holds base64 text.
        /// </summary>
        private class Snapshot : ISnapshot
        {
            [JsonProperty("id")]
            public long Id { get; set; }

            [JsonProperty("content")]
            public string ContentBase64 { get; set; }

            [JsonProperty("schema")]
            public string Schema { get; set; }

            [JsonProperty("name")]
            public string Name { get; set; }

            [JsonProperty("owner")]
            public string Owner { get; set; }

            [JsonProperty("shared")]
            public bool Shared { get; set; }
        }
    }
}
