using System;
using Common.Logging;
using Polly;
using Polly.Retry;

namespace BrariVan.Toolbar.Foundation.IO
{
    public static class IoRetryPolicyExtensions
    {
        private const int Retries = 4;
        private static readonly TimeSpan RetryDelay = TimeSpan.FromSeconds(1);

        /// <summary>
        /// Retries the handled errors after a short wait, logging each retry.
        /// </summary>
        public static AsyncRetryPolicy RetryIoPolicyAndLogAsync(this PolicyBuilder policyBuilder, ILog log)
        {
            return policyBuilder.WaitAndRetryAsync(Retries, _ => RetryDelay,
                    (exception, delay, retryCount, context) => log.Warn($"I/O retry {retryCount} of {Retries}", exception));
        }
    }
}
