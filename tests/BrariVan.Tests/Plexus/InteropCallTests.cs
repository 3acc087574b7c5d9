using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Generated.BrariVan;
using Google.Protobuf.WellKnownTypes;
using global::Plexus.Channels;
using global::Plexus.Interop;
using Xunit;

namespace BrariVan.Tests.Plexus
{
    /// <summary>
    /// Two clients of one process: the provider binds the generated service's method ids the way the
    /// generated client binders do, the consumer calls through the generated service descriptor.
    /// </summary>
    public class InteropCallTests : IDisposable
    {
        private readonly string _brokerDir = "plexus-test-" + Guid.NewGuid();
        private readonly List<IClient> _clients = new List<IClient>();

        public void Dispose()
        {
            foreach (var client in _clients)
            {
                client.Dispose();
            }
        }

        private async Task<IClient> Connect(string appId, Func<ClientOptionsBuilder, ClientOptionsBuilder> setup = null)
        {
            var builder = new ClientOptionsBuilder().WithApplicationId(appId).WithDefaultConfiguration().WithBrokerWorkingDir(_brokerDir);
            var client = new ClientBase((setup ?? (b => b))(builder).Build());
            _clients.Add(client);
            await client.ConnectAsync();
            return client;
        }

        private Task<IClient> ConnectEntitlementProvider(UnaryMethodHandler<GetPermissionsRequest, GetPermissionsResponse> handler)
            => Connect("brarivan.Toolbar", builder => builder.WithProvidedService(EntitlementService.Id, service =>
                service.WithUnaryMethod<GetPermissionsRequest, GetPermissionsResponse>(EntitlementService.GetPermissionsMethodId, handler)));

        [Fact]
        public async Task UnaryCallReachesTheProvidingClientAndReturnsItsAnswer()
        {
            await ConnectEntitlementProvider((request, context) =>
            {
                var response = new GetPermissionsResponse();
                response.Permissions.Add(request.Domain + ":read");
                response.Permissions.Add(context.ConsumerApplicationId);
                return Task.FromResult(response);
            });
            var consumer = await Connect("brarivan.WebApp");

            var response = await consumer.CallInvoker.Call(EntitlementService.DefaultDescriptor.GetPermissionsMethod, new GetPermissionsRequest { Domain = "news" });

            Assert.Equal(new[] { "news:read", "brarivan.WebApp" }, response.Permissions.ToArray());
        }

        [Fact]
        public async Task ProviderFailureFaultsTheCall()
        {
            await ConnectEntitlementProvider((request, context) => throw new InvalidOperationException("entitlements unavailable"));
            var consumer = await Connect("brarivan.WebApp");

            var error = await Assert.ThrowsAsync<InvalidOperationException>(async () =>
                await consumer.CallInvoker.Call(EntitlementService.DefaultDescriptor.GetPermissionsMethod, new GetPermissionsRequest()));

            Assert.Equal("entitlements unavailable", error.Message);
        }

        [Fact]
        public async Task CallFailsOnceTheProviderHasDisconnected()
        {
            var provider = await ConnectEntitlementProvider((request, context) => Task.FromResult(new GetPermissionsResponse()));
            var consumer = await Connect("brarivan.WebApp");
            await provider.DisconnectAsync();

            await Assert.ThrowsAsync<InvalidOperationException>(async () =>
                await consumer.CallInvoker.Call(EntitlementService.DefaultDescriptor.GetPermissionsMethod, new GetPermissionsRequest()));
        }

        [Fact]
        public async Task ServerStreamingCallDeliversEveryTokenThenCompletes()
        {
            await Connect("brarivan.Toolbar", builder => builder.WithProvidedService(AuthService.Id, service =>
                service.WithServerStreamingMethod<Empty, AuthToken>(AuthService.GetAuthTokenStreamMethodId, async (request, stream, context) =>
                {
                    await stream.WriteAsync(new AuthToken { AuthTokenString = "first" });
                    await stream.WriteAsync(new AuthToken { AuthTokenString = "second" });
                })));
            var consumer = await Connect("brarivan.WebApp");

            var call = consumer.CallInvoker.Call(AuthService.DefaultDescriptor.GetAuthTokenStreamMethod, new Empty());
            var tokens = new List<string>();
            await call.ResponseStream.ConsumeAsync(token => tokens.Add(token.AuthTokenString));

            Assert.Equal(new[] { "first", "second" }, tokens);
        }
    }
}
