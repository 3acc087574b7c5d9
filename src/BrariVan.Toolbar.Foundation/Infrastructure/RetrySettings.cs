using System;
using System.Collections.Generic;
using System.Net;

namespace BrariVan.Toolbar.Foundation.Infrastructure
{
    /// <summary>
    /// How an HTTP client retries: how many retries after the first send, how long it waits
    /// between them, and which answer codes count as failed.
    /// </summary>
    public class RetrySettings
    {
        public static readonly RetrySettings Default = new RetrySettings(2, TimeSpan.FromSeconds(1),
            new[] { HttpStatusCode.BadGateway, HttpStatusCode.ServiceUnavailable, HttpStatusCode.GatewayTimeout });

        public static readonly RetrySettings NoRetry = new RetrySettings(0, TimeSpan.Zero, new HttpStatusCode[0]);

        public RetrySettings(int maxRetryCount, TimeSpan timeToWaitBetweenRetries, IEnumerable<HttpStatusCode> retryStatusCodes)
        {
            MaxRetryCount = maxRetryCount;
            TimeToWaitBetweenRetries = timeToWaitBetweenRetries;
            RetryStatusCodes = new HashSet<HttpStatusCode>(retryStatusCodes);
        }

        public int MaxRetryCount { get; }

        public TimeSpan TimeToWaitBetweenRetries { get; }

        public ISet<HttpStatusCode> RetryStatusCodes { get; }
    }
}
