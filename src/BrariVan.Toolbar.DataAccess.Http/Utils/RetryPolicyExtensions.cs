/*
 * Polly helper that adds three retries to a policy builder and logs a warning on each one. Each
 * warning names the policy key, the operation key and the correlation id from the Polly context.
 */
using System;
using Common.Logging;
using Polly;
using Polly.Retry;

namespace BrariVan.Toolbar.DataAccess.Http.Utils
{
    internal static class RetryPolicyExtensions
    {
        public static AsyncRetryPolicy RetryAndLogAsync(this PolicyBuilder policyBuilder, ILog log)
        {
            // Three retries means up to four attempts in total. The callback runs before each
            // retry, never after the last failure.
            return policyBuilder.RetryAsync(3,
                (exception, retryCount, context) =>
                {
                    // A cancelled attempt is logged without the exception object. Any other
                    // failure is logged with it.
                    if (exception is OperationCanceledException)
                    {
                        log.Warn(
                            $"Retry {retryCount} of {context.PolicyKey} at {context.OperationKey}, correlation id '{context.CorrelationId}', was cancelled");
                    }
                    else
                    {
                        log.Warn(
                            $"Retry {retryCount} of {context.PolicyKey} at {context.OperationKey}, correlation id '{context.CorrelationId}'",
                            exception);
                    }
                });
        }
    }
}
