/*
 * Gives typed access to the body of an HTTP response. The body can be read as a string with or
 * without a time limit, as a stream, as bytes, or as JSON deserialized with Newtonsoft defaults.
 * Each method reads from the same wrapped message's content.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace BrariVan.Toolbar.DataAccess.Http.Infrastructure
{
    /// <summary>
    /// A response whose body can be read; owns the wrapped message like Response.
    /// </summary>
    public class GetResponse : Response, IGetResponse
    {
        private readonly HttpResponseMessage _httpResponseMessage;

        public GetResponse(HttpResponseMessage httpResponseMessage) : base(httpResponseMessage)
        {
            _httpResponseMessage = httpResponseMessage;
        }

        public HttpContentHeaders ContentHeaders => _httpResponseMessage.Content.Headers;

        public Task<string> ReadContentAsStringAsync()
        {
            return _httpResponseMessage.Content.ReadAsStringAsync();
        }

        /// <summary>
        /// Throws TimeoutException when the body has not been read within contentReadTimeout.
        /// </summary>
        public async Task<string> ReadContentAsStringAsync(TimeSpan contentReadTimeout)
        {
            var readTask = _httpResponseMessage.Content.ReadAsStringAsync();
            // Races the read against a delay of contentReadTimeout; if the delay completes first,
            // the method throws.
            if (await Task.WhenAny(readTask, Task.Delay(contentReadTimeout)) != readTask)
            {
                throw new TimeoutException($"Reading the response content took longer than {contentReadTimeout}");
            }
            // Awaiting the finished task again returns its string or rethrows its exception.
            return await readTask;
        }

        public Task<Stream> ReadContentAsStreamAsync()
        {
            return _httpResponseMessage.Content.ReadAsStreamAsync();
        }

        public async Task<T> ReadContentAsAsync<T>()
        {
            var json = await _httpResponseMessage.Content.ReadAsStringAsync();
            // The whole body is buffered as a string, then deserialized with JsonConvert's default
            // settings.
            return JsonConvert.DeserializeObject<T>(json);
        }

        public Task<byte[]> ReadAsByteArrayAsync()
        {
            return _httpResponseMessage.Content.ReadAsByteArrayAsync();
        }
    }
}
