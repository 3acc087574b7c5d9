// Stand-in for the Plexus interop client library: online discovery of a method's providers among
// the applications connected to the in-process broker, and calls to one discovered provider.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Plexus.Interop
{
    public interface IClientDiscoveryInvoker
    {
        /// <summary>The connected applications that provide the method, one entry a connection.</summary>
        Task<IReadOnlyCollection<DiscoveredOnlineMethod<TRequest, TResponse>>> DiscoverOnlineAsync<TRequest, TResponse>(UnaryMethod<TRequest, TResponse> method);
    }

    /// <summary>A method as one connected application provides it.</summary>
    public sealed class DiscoveredOnlineMethod<TRequest, TResponse>
    {
        public DiscoveredOnlineMethod(ProvidedMethodReference providedMethod)
        {
            ProvidedMethod = providedMethod;
        }

        public ProvidedMethodReference ProvidedMethod { get; }

        public MethodCallDescriptor<TRequest, TResponse> CallDescriptor => new MethodCallDescriptor<TRequest, TResponse>(new MethodCallDescriptor(ProvidedMethod));

        /// <summary>The connection of the providing application instance.</summary>
        public UniqueId ProviderConnectionId => ProvidedMethod.ConnectionId ?? UniqueId.Empty;
    }

    /// <summary>A call descriptor that carries its request and response types, so a call infers them.</summary>
    public sealed class MethodCallDescriptor<TRequest, TResponse>
    {
        internal MethodCallDescriptor(MethodCallDescriptor descriptor)
        {
            Descriptor = descriptor;
        }

        public MethodCallDescriptor Descriptor { get; }

        public static implicit operator MethodCallDescriptor(MethodCallDescriptor<TRequest, TResponse> descriptor) => descriptor.Descriptor;
    }

    public static class DiscoveredMethodCallExtensions
    {
        /// <summary>Calls the discovered provider itself.</summary>
        public static IUnaryMethodCall<TResponse> Call<TRequest, TResponse>(this IClientCallInvoker callInvoker, DiscoveredOnlineMethod<TRequest, TResponse> method, TRequest request)
            => callInvoker.CallUnary<TRequest, TResponse>(method.CallDescriptor, request);

        public static IUnaryMethodCall<TResponse> CallUnary<TRequest, TResponse>(this IClientCallInvoker callInvoker, MethodCallDescriptor<TRequest, TResponse> descriptor, TRequest request)
            => callInvoker.CallUnary<TRequest, TResponse>(descriptor.Descriptor, request);
    }

    public partial class ClientBase
    {
        private sealed class DiscoveryInvokerImpl : IClientDiscoveryInvoker
        {
            private readonly ClientBase _client;

            public DiscoveryInvokerImpl(ClientBase client)
            {
                _client = client;
            }

            public Task<IReadOnlyCollection<DiscoveredOnlineMethod<TRequest, TResponse>>> DiscoverOnlineAsync<TRequest, TResponse>(UnaryMethod<TRequest, TResponse> method)
            {
                var found = new List<DiscoveredOnlineMethod<TRequest, TResponse>>();
                foreach (var provided in _client.RequireConnection().FindOnline(method.CallDescriptor.MethodReference, MethodType.Unary))
                {
                    found.Add(new DiscoveredOnlineMethod<TRequest, TResponse>(provided));
                }
                return Task.FromResult<IReadOnlyCollection<DiscoveredOnlineMethod<TRequest, TResponse>>>(found);
            }
        }
    }
}
