/*
 * Wraps one HttpClient behind typed HEAD, GET, PUT, POST and DELETE operations. Each builds an
 * HttpRequestMessage, sets its content and headers, and hands it to the private SendAsync, which
 * stamps a db-client header and turns client timeouts into TimeoutException. Raw
 * HttpResponseMessage results are wrapped in the Response, GetResponse, PutResponse, PostResponse
 * or DeleteResponse types, while GetStringAsync checks the status and returns the body instead.
 * Every public operation except EnsureHandshakeHappened runs its request through
 * TaskHelper.RunOnThreadPool. The injected certificate validator alters single requests, and the
 * client is shared by every call until Dispose releases it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Serialization;
using Newtonsoft.Json;
using Formatting = Newtonsoft.Json.Formatting;

namespace BrariVan.Toolbar.DataAccess.Http.Infrastructure
{
    internal class HttpClientFacade : IHttpClientFacade, IDisposable
    {
        /// <summary>
        /// Not readonly because Dispose swaps it to null. Every request goes through this one
        /// client, so its handlers, timeout and default headers apply to all calls.
        /// </summary>
        private HttpClient _httpClient;
        private readonly IJsonSerializer _jsonSerializer;
        /// <summary>
        /// Used only to mark single requests: it skips certificate validation in
        /// HeadIgnoreCertificateAsync and stops after the TLS handshake in EnsureHandshakeHappened.
        /// </summary>
        private readonly ICertificateValidatorExceptions _certificateValidator;

        public HttpClientFacade(HttpClient httpClient, IJsonSerializer jsonSerializer, ICertificateValidatorExceptions certificateValidator)
        {
            _httpClient = httpClient;
            _jsonSerializer = jsonSerializer;
            _certificateValidator = certificateValidator;
        }

        public async Task<IResponse> HeadAsync(Uri requestUri, CancellationToken cancellationToken)
        {
            return await HeadAsyncInternal(requestUri, cancellationToken, false);
        }

        public async Task<IResponse> HeadIgnoreCertificateAsync(Uri requestUri, CancellationToken cancellationToken)
        {
            return await HeadAsyncInternal(requestUri, cancellationToken, true);
        }
        
        public Task<IPutResponse> PutAsync(Uri requestUri, Action<HttpRequestHeaders> setHeaders = null)
        {
            return TaskHelper.RunOnThreadPool(async () =>
            {
                using (var request = new HttpRequestMessage(HttpMethod.Put, requestUri))
                {
                    setHeaders?.Invoke(request.Headers);
                    // This PUT has no body, only the headers added by setHeaders. No cancellation
                    // token is passed, so only the client timeout can end the call early.
                    var result = await SendAsync(request, completionOption: HttpCompletionOption.ResponseContentRead);
                    return (IPutResponse) new PutResponse(result);
                }
            });
        }

        /// <summary>
        /// Shared body of both HEAD methods. The flag decides whether the request is marked to skip
        /// certificate validation before sending, and the token reaches both the thread-pool run
        /// and the send.
        /// </summary>
        private Task<IResponse> HeadAsyncInternal(Uri requestUri, CancellationToken cancellationToken, bool ignoreCertificate)
        {
            return TaskHelper.RunOnThreadPool(
                async () =>
                {
                    var request = new HttpRequestMessage(HttpMethod.Head, requestUri);
                    if(ignoreCertificate) _certificateValidator.IgnoreCertificateValidation(request);
                    var result = await SendAsync(request, cancellationToken, HttpCompletionOption.ResponseContentRead);
                    return (IResponse) new Response(result);
                }, cancellationToken);
        }

        public Task<IPutResponse> PutJsonAsync(Uri requestUri, string json, Action<HttpRequestHeaders> setHeaders = null)
        {
            return TaskHelper.RunOnThreadPool(async () =>
            {
                var request = new HttpRequestMessage(HttpMethod.Put, requestUri) { Content = new StringContent(json) };
                using (request)
                {
                    request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                    request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    // Runs after the defaults above, so the caller can change the Accept values or
                    // add more headers. Only request headers are passed, so the Content-Type stays
                    // application/json.
                    setHeaders?.Invoke(request.Headers);

                    var result = await SendAsync(request, completionOption: HttpCompletionOption.ResponseContentRead);
                    return (IPutResponse)new PutResponse(result);
                } 
            });
        }

        public Task<IPutResponse> PutAsJsonAsync<T>(Uri requestUri, T data)
        {
            return TaskHelper.RunOnThreadPool(async () =>
            {
                // Serializes with the injected serializer, then reuses PutJsonAsync. The request
                // therefore gets the same JSON content type and Accept header, but no extra
                // headers.
                var serialized = await _jsonSerializer.SerializeAsync(data);
                return await PutJsonAsync(requestUri, serialized);
            });   
        }
        
        public Task<IPostResponse> PostAsJsonSecurely<T>(Uri requestUri, T data, CancellationToken cancellationToken)
        {
            return TaskHelper.RunOnThreadPool(async () =>
            {
                // Serializes straight into a memory stream with a fresh Newtonsoft serializer
                // instead of the injected one, so this method never builds the JSON as a string.
                var serializer = new Newtonsoft.Json.JsonSerializer();
                using(var memoryStream = new MemoryStream())
                using(var sw = new StreamWriter(memoryStream))
                {
                    serializer.Serialize(sw, data);
                    // Flush pushes the StreamWriter's buffered characters into the stream. Without
                    // it the content could be empty or cut short.
                    sw.Flush();

                    // Rewinds so StreamContent reads from the start of the written JSON rather
                    // than from its end.
                    memoryStream.Seek(0, SeekOrigin.Begin);

                    var content = new StreamContent(memoryStream);
                    // ResponseHeadersRead returns as soon as the headers arrive, without buffering
                    // the response body first.
                    var result = await PostJsonContent(requestUri, cancellationToken, content, HttpCompletionOption.ResponseHeadersRead);

                    // Clear the buffer to reduce the risk of a memory dump leaking the contents
                    var buffer = memoryStream.GetBuffer();
                    // GetBuffer returns the whole underlying array, including unused capacity, so
                    // this zeroes every byte the serializer could have written.
                    Array.Clear(buffer, 0, buffer.Length);
                    
                    return result;
                }
            }, cancellationToken);
        }

        /// <summary>
        /// The caller picks the completion option and may add headers. The StringContent's default
        /// text content type is replaced with application/json in PostJsonContent.
        /// </summary>
        public Task<IPostResponse> PostJsonAsync(Uri requestUri, string json, HttpCompletionOption httpCompletionOption = HttpCompletionOption.ResponseContentRead, CancellationToken cancellationToken = default(CancellationToken), Action<HttpRequestHeaders> setHeaders = null)
        {
            return TaskHelper.RunOnThreadPool(async () =>
                await PostJsonContent(requestUri, cancellationToken, new StringContent(json), httpCompletionOption, setHeaders), cancellationToken);
        }

        /// <summary>
        /// Shared POST path for JSON bodies: it sets Content-Type to application/json, accepts JSON
        /// or plain text, then lets setHeaders adjust the request headers. Disposing the request
        /// also disposes the content, so callers must not reuse that content.
        /// </summary>
        private async Task<IPostResponse> PostJsonContent(Uri requestUri, CancellationToken cancellationToken, HttpContent content, HttpCompletionOption httpCompletionOption, Action<HttpRequestHeaders> setHeaders = null)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, requestUri) { Content = content };
            using (request)
            {
                request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("text/plain"));

                setHeaders?.Invoke(request.Headers);

                var result = await SendAsync(request, cancellationToken, httpCompletionOption);
                return (IPostResponse)new PostResponse(result);
            }
        }

        public Task<string> GetStringAsync(Uri requestUri, CancellationToken cancellationToken = default(CancellationToken))
        {
            return TaskHelper.RunOnThreadPool(async () =>
            {
                using (var request = new HttpRequestMessage(HttpMethod.Get, requestUri))
                using (var response = await SendAsync(request, cancellationToken, HttpCompletionOption.ResponseContentRead))
                {
                    // A non-success status throws HttpRequestException here, so callers get the
                    // body only for 2xx responses. Both the request and the response are disposed
                    // after reading.
                    response.EnsureSuccessStatusCode();
                    return await response.Content.ReadAsStringAsync();
                }
            }, cancellationToken);
        }

        public Task<IPostResponse> PostAsync(Uri requestUri, byte[] content)
        {
            // A no-op header action is passed because the overload below invokes setHeaders
            // directly, so that argument must not be null.
            return PostAsync(requestUri, _ => {}, content);
        }

        public Task<IPostResponse> PostAsync(Uri requestUri, Action<HttpRequestHeaders> setHeaders, byte[] content)
        {
            return TaskHelper.RunOnThreadPool(async () =>
            {
                var request = new HttpRequestMessage(HttpMethod.Post, requestUri) { Content = new ByteArrayContent(content) };
                setHeaders(request.Headers);
                var result = await SendAsync(request, completionOption: HttpCompletionOption.ResponseContentRead);
                return (IPostResponse)new PostResponse(result);
            });
        }

        public Task<IPostResponse> PostAsync(Uri requestUri, string stringContent)
        {
            // Same reason as the byte overload: setHeaders is invoked without a null check.
            return PostAsync(requestUri, headers => { }, stringContent);
        }

        public Task<IPostResponse> PostAsync(Uri requestUri, Action<HttpRequestHeaders> setHeaders, string stringContent)
        {
            return TaskHelper.RunOnThreadPool(async () =>
            {
                var request = new HttpRequestMessage(HttpMethod.Post, requestUri);
                // A null string sends the POST with no body at all rather than an empty one.
                if(stringContent != null) request.Content = new StringContent(stringContent);
                setHeaders(request.Headers);
                var result = await SendAsync(request, completionOption: HttpCompletionOption.ResponseContentRead);
                return (IPostResponse)new PostResponse(result);
            });
        }

        public Task<IDeleteResponse> DeleteAsync(Uri requestUri)
        {
            return TaskHelper.RunOnThreadPool(async () =>
            {
                var request = new HttpRequestMessage(HttpMethod.Delete, requestUri);
                // DELETE carries no body or extra headers. Without a token, it ends only by
                // completing or by the client timeout.
                var result = await SendAsync(request, completionOption: HttpCompletionOption.ResponseContentRead);
                return (IDeleteResponse)new DeleteResponse(result);
            });
        }

        /// <summary>
        /// The content type is set on the content itself, because the shared XML path below adds no
        /// headers of its own.
        /// </summary>
        public Task<IPostResponse> PostXmlAsync(Uri requestUri, string xmlContent, CancellationToken cancellationToken)
        {
            var content = new StringContent(xmlContent)
            {
                Headers =
                {
                    ContentType = new MediaTypeHeaderValue("application/xml")
                }
            };
            return PostXmlAsync(requestUri, content, cancellationToken);
        }
        
        /// <summary>
        /// The stream is read from its current position using a buffer of bufferSize bytes, so
        /// callers should rewind it first.
        /// </summary>
        public Task<IPostResponse> PostXmlAsync(Uri requestUri, MemoryStream xmlContent, int bufferSize = 1024, CancellationToken cancellationToken = default(CancellationToken))
        {
            var content = new StreamContent(xmlContent, bufferSize)
            {
                Headers =
                {
                    ContentType = new MediaTypeHeaderValue("application/xml")
                }
            };
            return PostXmlAsync(requestUri, content, cancellationToken);
        }

        private Task<IPostResponse> PostXmlAsync(Uri requestUri, HttpContent content, 
            CancellationToken cancellationToken = default(CancellationToken))
        {
            return TaskHelper.RunOnThreadPool(async () =>
            {
                var request = new HttpRequestMessage(HttpMethod.Post, requestUri)
                {
                    Content = content
                };

                var result = await SendAsync(request, cancellationToken, HttpCompletionOption.ResponseContentRead);
                return (IPostResponse)new PostResponse(result);
            }, cancellationToken);
        }

        public Task<IPostResponse> PostFormDataAsync(Uri requestUri, Dictionary<string, string> formData)
        {
            return TaskHelper.RunOnThreadPool(async () =>
            {
                var request = new HttpRequestMessage()
                {
                    RequestUri = requestUri,
                    Method = HttpMethod.Post,
                    Content = new FormUrlEncodedContent(formData)
                };

                // FormUrlEncodedContent escapes keys and values and sets the form content type.
                // PostNonUrlEncodedFormDataAsync sends the pairs unescaped.
                var result = await SendAsync(request, completionOption: HttpCompletionOption.ResponseContentRead);
                return (IPostResponse)new PostResponse(result);
            });
        }

        public Task<IPostResponse> PostNonUrlEncodedFormDataAsync(Uri requestUri, Dictionary<string, string> formData)
        {
            return TaskHelper.RunOnThreadPool(async () =>
            {
                var request = new HttpRequestMessage()
                {
                    RequestUri = requestUri,
                    Method = HttpMethod.Post,
                    Content = new HttpFormNonUrlEncodedContent(formData)
                };

                var result = await SendAsync(request, completionOption: HttpCompletionOption.ResponseContentRead);
                return (IPostResponse) new PostResponse(result);
            });
        }

        public Task<IGetResponse> GetAsync(Uri requestUri, CancellationToken cancellationToken)
        {
            // Reads the whole body before returning and adds no headers.
            return GetAsync(requestUri, HttpCompletionOption.ResponseContentRead, _ => {}, cancellationToken);
        }

        public Task<IGetResponse> GetAsync(Uri requestUri, HttpCompletionOption httpCompletionOption, Action<HttpRequestHeaders> setHeaders, CancellationToken cancellationToken)
        {
            return TaskHelper.RunOnThreadPool(async () =>
            {
                var request = new HttpRequestMessage(HttpMethod.Get, requestUri);
                setHeaders(request.Headers);
                
                // With ResponseHeadersRead the result comes back once the headers arrive, and the
                // body is read later through the response.
                var result = await SendAsync(request, cancellationToken, httpCompletionOption);
                return (IGetResponse) new GetResponse(result);
            }, cancellationToken);
        }
        
        /// <summary>
        /// Checks that the TLS handshake with the host can complete. The validator marks the
        /// request to stop right after the handshake, so an expected HttpRequestException counts as
        /// success and only other failures are rethrown. It awaits SendAsync directly rather than
        /// on the thread pool.
        /// </summary>
        public async Task EnsureHandshakeHappened(Uri uri, CancellationToken cancellationToken)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, uri);
            _certificateValidator.ThrowStopOnHandshake(request);

            try
            {
                await SendAsync(request, cancellationToken);
            }
            catch (HttpRequestException e)
            {
                if (!StopOnHandshakeExceptionHelper.IsExpectedOnConnectivityCheck(e))
                    throw;
            }
        }

        /// <summary>
        /// Single exit point for all requests: it adds the db-client header, then sends with the
        /// chosen completion option. Each request must pass through only once, since adding the
        /// header twice would give it two values.
        /// </summary>
        private async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken = default(CancellationToken), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead)
        {            
            AddNextGenHeader(request);
            try
            {
                return await _httpClient.SendAsync(request, completionOption, cancellationToken);
            }
            catch (TaskCanceledException e)
            {
                // HttpClient also signals its own Timeout with TaskCanceledException. If the
                // caller's token was cancelled, the original exception is rethrown. Otherwise, for
                // example when a 30-second client timeout hits an uncancelled call, it becomes a
                // TimeoutException that names the request.
                if (cancellationToken.IsCancellationRequested) throw;
                throw new TimeoutException("Http request timeout: " + request, e);
            }
        }

        private static void AddNextGenHeader(HttpRequestMessage request)
        {
            request.Headers.Add("db-client", "NEXTGEN");
        }

        public void Dispose()
        {
            // Exchange swaps in null atomically, so only the first Dispose call disposes the
            // client, and later or concurrent calls see null and do nothing.
            Interlocked.Exchange(ref _httpClient, null)
                ?.Dispose();
        }
    }
}
