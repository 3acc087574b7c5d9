/*
 * Serves EntitlementServiceImpl over a real Plexus broker as brarivan.Toolbar and calls it from a
 * separate brarivan.WebApp client. It checks that each request gets the permissions for its own
 * domain from a provider made for that request.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Model.Plexus.ToolbarPlexusApi;
using BrariVan.Toolbar.Synapse.Client.Provide;
using Generated.BrariVan;
using global::Plexus.Interop;
using Xunit;

namespace BrariVan.Tests.Plexus
{
    public class EntitlementServiceImplTests : IDisposable
    {
        /// <summary>
        /// Unique per test instance, so provider and consumer meet on a broker no other test uses.
        /// </summary>
        private readonly string _brokerDir = "plexus-test-" + Guid.NewGuid();
        private IClient _provider;
        private IClient _consumer;

        public void Dispose()
        {
            _consumer?.Dispose();
            _provider?.Dispose();
        }

        private sealed class DomainPermissions : IPermissionServiceProvider
        {
            /// <summary>
            /// Permissions follow from the domain alone, e.g. news gives news:read and news:write,
            /// so each answer shows which request it served.
            /// </summary>
            public Task<string[]> GetPermissions(string domain) => Task.FromResult(new[] { domain + ":read", domain + ":write" });
        }

        [Fact]
        public async Task WebAppAsksThroughPlexusAndGetsTheDomainsPermissionsFromAFreshProvider()
        {
            var providersMade = 0;
            // The factory counts its calls; two requests ending at 2 shows that no provider is
            // reused between calls.
            ToolbarClient.IEntitlementServiceImpl impl = new EntitlementServiceImpl(() => { providersMade++; return new DomainPermissions(); });
            _provider = new ClientBase(new ClientOptionsBuilder().WithApplicationId("brarivan.Toolbar").WithDefaultConfiguration().WithBrokerWorkingDir(_brokerDir)
                .WithProvidedService(EntitlementService.Id, service => service.WithUnaryMethod<GetPermissionsRequest, GetPermissionsResponse>(EntitlementService.GetPermissionsMethodId, impl.GetPermissions))
                .Build());
            // The provider connects before the consumer, so the service is registered before
            // anyone calls it.
            await _provider.ConnectAsync();
            _consumer = new ClientBase(new ClientOptionsBuilder().WithApplicationId("brarivan.WebApp").WithDefaultConfiguration().WithBrokerWorkingDir(_brokerDir).Build());
            await _consumer.ConnectAsync();

            var first = await _consumer.CallInvoker.Call(EntitlementService.DefaultDescriptor.GetPermissionsMethod, new GetPermissionsRequest { Domain = "news" });
            var second = await _consumer.CallInvoker.Call(EntitlementService.DefaultDescriptor.GetPermissionsMethod, new GetPermissionsRequest { Domain = "chat" });

            Assert.Equal(new[] { "news:read", "news:write" }, first.Permissions.ToArray());
            Assert.Equal(new[] { "chat:read", "chat:write" }, second.Permissions.ToArray());
            Assert.Equal(2, providersMade);
        }
    }
}
