/*
 * Resends a request after a transport failure or after a response whose status code is listed in
 * RetrySettings, waiting a fixed time between attempts. Failures that are expected during
 * connectivity checks are never retried, and exceptions of any other type pass through
 * immediately.
 */
using Common.Logging;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.DataAccess.Http.Infrastructure
{
    internal class RetryHandler : DelegatingHandler
    {
        private static readonly ILog Log = LogManager.GetLogger<RetryHandler>();
        private readonly Foundation.Infrastructure.RetrySettings _retrySettings;

        public RetryHandler(HttpMessageHandler innerHandler, Foundation.Infrastructure.RetrySettings retrySettings) : base(innerHandler)
        {
            _retrySettings = retrySettings;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Result result = await TrySendAsync(request, cancellationToken);

            // MaxRetryCount counts resends, so a value of 2 allows up to 3 sends in total.
            int retryCount = _retrySettings.MaxRetryCount;
            while(NeedRetry(result) && retryCount > 0)
            {
                --retryCount;
                string resultDescription;
                HttpResponseMessage response = result.Response;
                if (response != null)
                {
                    resultDescription = String.Format("a bad response status received: {0} ({0:D})", response.StatusCode);
                    // A rejected response is disposed before it is replaced by the next attempt.
                    result.Response.Dispose();
                }
                else
                {
                    resultDescription = "an exception occurred";
                }
                
                Log.WarnFormat("Request[{0}]: {1}. Waiting {2} before retrying the request...",
                    request.GetOrSetupId(), resultDescription, _retrySettings.TimeToWaitBetweenRetries);

                // Cancelling the token during the wait throws out of the loop.
                await Task.Delay(_retrySettings.TimeToWaitBetweenRetries, cancellationToken);
                result = await TrySendAsync(request, cancellationToken);
            }

            // Once retries run out, the last exception is thrown, or the last response is returned
            // even if its status is still in the retry list.
            if(result.Exception != null)
            {
                throw result.Exception;
            }
            return result.Response;
        }

        private async Task<Result> TrySendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            try
            {
                // Only HttpRequestException is captured into a Result; any other exception escapes
                // on the first try.
                return new Result(await base.SendAsync(request, cancellationToken));
            }
            catch(HttpRequestException e)
            {
                return new Result(e);
            }
        }

        private bool NeedRetry(Result result)
        {
            HttpRequestException requestException = result.Exception;
            HttpResponseMessage response = result.Response;

            // Retries happen on an unexpected transport exception or on a response whose status
            // appears in RetryStatusCodes.
            return requestException != null && !requestException.IsExpectedOnConnectivityCheck()
                   ||
                   response != null && _retrySettings.RetryStatusCodes.Contains(response.StatusCode);
        }

        private class Result
        {
            public Result(HttpResponseMessage response)
            {
                Response = response;
            }

            public Result(HttpRequestException exception)
            {
                Exception = exception;
            }

            public HttpResponseMessage Response
            {
                get;
                private set;
            }

            public HttpRequestException Exception
            {
                get;
                private set;
            }
        }
    }
}
