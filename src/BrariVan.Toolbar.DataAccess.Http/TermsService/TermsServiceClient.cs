/*
 * Fetches the list of terms and conditions and individual term texts from the toolbar web service,
 * and posts accept or reject decisions. Each download retries through a Polly policy; on final
 * failure it switches to "safe mode", reading the last good copy saved by the local storage and
 * notifying the toolbar context. Successful downloads are cached only after they deserialize, so
 * the cache keeps the last parseable response. Accepting a term first drops it from the cached
 * list and deletes its cached text, then posts to the server. One HTTP client, created lazily on
 * first use, serves every request.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.DataAccess.Http.Utils;
using BrariVan.Toolbar.DataAccess.TermsService;
using BrariVan.Toolbar.Foundation.Serialization;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using Polly;

namespace BrariVan.Toolbar.DataAccess.Http.TermsService
{
    class TermsServiceClient : ITermsServiceClient
    {
        private readonly IJsonSerializer _jsonSerializer;
        private readonly Lazy<IHttpClientFacade> _httpClient;
        private readonly IToolbarContextWriter _toolbarContextWriter;
        private readonly ITermsLocalStorage _termsLocalStorage;

        private static readonly ILog Log = LogManager.GetLogger<TermsServiceClient>();

        public TermsServiceClient(IHttpClientFactory httpClientFactory, IJsonSerializer jsonSerializer, IToolbarContextWriter toolbarContextWriter, ITermsLocalStorage termsLocalStorage)
        {
            // The client is built on first request rather than in the constructor, with
            // keep-alive, a five-minute timeout and the factory's own retry disabled, since
            // retries come from the Polly policies below.
            _httpClient = new Lazy<IHttpClientFacade>(
                () => httpClientFactory.Create( RequestOption.EnableKeepAlive, TimeSpan.FromMinutes(5), RequestOption.DisableRetry, true));
            _jsonSerializer = jsonSerializer;
            _toolbarContextWriter = toolbarContextWriter;
            _termsLocalStorage = termsLocalStorage;
        }

        /// <summary>
        /// Any exception from the download or the deserialize step, not only network errors, sends
        /// control to the local cache; if the cache is empty too, the fallback throws.
        /// </summary>
        public async Task<ITermInfo[]> GetAllTermsToAccept()
        {
            TermInfo[] terms;
            try
            {
                var termsString = await LoadAllTermsFromServer();
                terms = await DeserializeAllTermsAsync(termsString);
                // Runs after deserialization succeeds; StoreAllTerms swallows its own errors, so a
                // cache write problem never triggers the fallback path.
                _termsLocalStorage.StoreAllTerms(termsString);
            }
            catch(Exception e)
            {
                var termsString = LoadAllTermsFromLocalStorage(e);
                terms = await DeserializeAllTermsAsync(termsString);
            }
            return terms.Cast<ITermInfo>().ToArray();
        }

        private async Task<string> LoadAllTermsFromServer()
        {
            var uri = new Uri("/tbws/api/user/terms", UriKind.Relative);            
            // Policy.Handle<Exception>() covers every exception, so a non-success status thrown by
            // EnsureSuccessStatusCode is retried as well.
            return await Policy.Handle<Exception>()
                .RetryAndLogAsync(Log)
                .ExecuteAsync(async () =>
                {
                    var response = await _httpClient.Value.GetAsync(uri).ConfigureAwait(false);
                    response.EnsureSuccessStatusCode();
                    return await response.ReadContentAsStringAsync().ConfigureAwait(false);
                });
        }

        /// <summary>
        /// A 404 for the term is read as nothing left to accept and returns Term.AcceptedTerm
        /// without touching the cache.
        /// </summary>
        public async Task<Term> DownloadTermsToAccept(int termVersionId)
        {
            byte[] termContent;
            try
            {
                var termString = await LoadTermFromServer(termVersionId);
                if (termString == null) return Term.AcceptedTerm;
                // Null base64 content yields a null byte array, which is still passed to
                // Term.Create.
                termContent = await DeserializeTermAsync(termString);
                _termsLocalStorage.StoreTerm(termVersionId, termString);
            }
            catch (Exception e)
            {
                var termString = LoadTermFromLocalStorage(termVersionId, e);
                termContent = await DeserializeTermAsync(termString);
            }
            return Term.Create(termContent);
        }

        private async Task<string> LoadTermFromServer(int termVersionId)
        {
            var uri = new Uri(string.Format("/tbws/api/user/terms/content/{0}.json", termVersionId), UriKind.Relative);
            return await Policy.Handle<Exception>()
                .RetryAndLogAsync(Log)
                .ExecuteAsync<string>(async () =>
                {
                    var response = await _httpClient.Value.GetAsync(uri).ConfigureAwait(false);
                    // Returning null rather than throwing keeps a 404 out of the retry loop and
                    // out of the cache fallback.
                    if (response.StatusCode == HttpStatusCode.NotFound) return null; //no tc to accept
                    response.EnsureSuccessStatusCode();
                    return await response.ReadContentAsStringAsync().ConfigureAwait(false);
                });
        }

        /// <summary>
        /// Cache cleanup failures are only logged, so the accept request is still sent even when
        /// local storage is broken.
        /// </summary>
        public async Task AcceptTermAsync(int termVersionId)
        {
            try
            {
                // Rewrites the cached list without this term first, then deletes the term's own
                // cached file.
                await RemoveTermFromLocalStorage(termVersionId);
                _termsLocalStorage.RemoveTerm(termVersionId);
            }
            catch (Exception e)
            {
                Log.Warn("An error occurred when trying to update the list of T&Cs in local storage.", e);
            }

            var uri = new Uri(string.Format("/tbws/api/user/terms/accept/{0}", termVersionId), UriKind.Relative);
            await Policy.Handle<Exception>().RetryAndLogAsync(Log).ExecuteAsync(async () =>
            {
                // The POST has no body; the response is disposed after its status is checked.
                var result = await _httpClient.Value.PostAsync(uri, (string)null).ConfigureAwait(false);
                using (result)
                    result.EnsureSuccessStatusCode();
            });
        }

        public async Task RejectTermAsync(int termVersionId)
        {
            var uri = new Uri(string.Format("/tbws/api/user/terms/reject/{0}", termVersionId), UriKind.Relative);
            await Policy.Handle<Exception>().RetryAndLogAsync(Log).ExecuteAsync(async () =>
            {
                var result = await _httpClient.Value.PostAsync(uri, (string)null).ConfigureAwait(false);
                using (result)
                    result.EnsureSuccessStatusCode();
            });
        }

        /// <summary>
        /// Reached only after the server path failed; a cached copy switches the toolbar into safe
        /// mode, and no copy raises a new exception.
        /// </summary>
        private string LoadTermFromLocalStorage(int termVersionId, Exception e)
        {
            Log.WarnFormat("Loading terms for '{0}' from cache", termVersionId);
            var termString = _termsLocalStorage.LoadTerm(termVersionId);
            if (termString == null)
                throw new Exception("An error occurred while retrieving Terms and Conditions and safe mode failed as there was no TCs saved to local storage.");

            _toolbarContextWriter.NotifyToolbarSafeModeOn();
            Log.InfoFormat("SAFE MODE: {0} terms successfully loaded from local storage", termVersionId);
            return termString;
        }

        private string LoadAllTermsFromLocalStorage(Exception e)
        {
            Log.Warn("SAFE MODE: An error occurred while downloading list of Terms and Conditions, Toolbar will attempt to load T&Cs from local storage...", e);
            var allTermsString = _termsLocalStorage.LoadAllTerms();
            if (allTermsString == null)
                throw new Exception("An error occurred while retrieving Terms and Conditions and safe mode failed as there was no TCs saved to local storage.");

            _toolbarContextWriter.NotifyToolbarSafeModeOn();
            Log.InfoFormat("SAFE MODE: Terms successfully loaded from local storage");
            return allTermsString;
        }

        /// <summary>
        /// Filters by TermVersionId, e.g. a cached list with ids 3, 5, 9 and termVersionId 5 is
        /// stored back as 3, 9; no cached list means nothing to do.
        /// </summary>
        private async Task RemoveTermFromLocalStorage(int termVersionId)
        {
            var allTermsString = _termsLocalStorage.LoadAllTerms();
            if (allTermsString == null) return;

            var terms = await DeserializeAllTermsAsync(allTermsString);
            terms = terms.Where(d => d.TermVersionId != termVersionId).ToArray();
            allTermsString = await SerializeAsync(terms);
            _termsLocalStorage.StoreAllTerms(allTermsString);
        }

        private Task<TermInfo[]> DeserializeAllTermsAsync(string allTerms)
        {
            return _jsonSerializer.DeserializeAsync<TermInfo[]>(allTerms);
        }

        private Task<string> SerializeAsync(TermInfo[] terms)
        {
            return _jsonSerializer.SerializeAsync(terms);
        }

        /// <summary>
        /// The term body arrives as JSON with base64 text in "content", decoded here to raw bytes.
        /// </summary>
        private async Task<byte[]> DeserializeTermAsync(string termContent)
        {
            var originalTermDto = await _jsonSerializer.DeserializeAsync<TermContentJsonDto>(termContent);
            var originalBase64 = originalTermDto.Content;
            return originalBase64 == null ? null : Convert.FromBase64String(originalBase64);
        }
    }
}
