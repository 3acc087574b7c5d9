/*
 * RetryAndLogAsync extends a Polly policy that handles any exception and adds retries. Both tests
 * count how many times the policy calls a delegate.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.Http.Utils;
using Common.Logging;
using Polly;
using Xunit;

namespace BrariVan.Tests.DataAccess
{
    // The policy the my-apps and feature-flag clients wrap each request in.
    public class RetryPolicyTests
    {
        private static readonly ILog Log = LogManager.GetLogger<RetryPolicyTests>();

        [Fact]
        public async Task A_failing_request_is_tried_four_times_then_its_error_surfaces()
        {
            var calls = 0;
            var error = await Assert.ThrowsAsync<HttpRequestException>(() =>
                Policy.Handle<Exception>().RetryAndLogAsync(Log).ExecuteAsync(() =>
                {
                    calls++;
                    throw new HttpRequestException("attempt " + calls);
                }));

            // One try plus three retries makes four calls, and the last call's exception is the
            // one that surfaces.
            Assert.Equal(4, calls);
            Assert.Equal("attempt 4", error.Message);
        }

        [Fact]
        public async Task A_request_that_succeeds_on_a_retry_returns_its_answer()
        {
            var calls = 0;
            var result = await Policy.Handle<Exception>().RetryAndLogAsync(Log).ExecuteAsync(() =>
            {
                calls++;
                // The two TimeoutExceptions are retried, and the third call's result is returned.
                if (calls < 3) throw new TimeoutException();
                return Task.FromResult("answer " + calls);
            });

            Assert.Equal("answer 3", result);
        }
    }
}
