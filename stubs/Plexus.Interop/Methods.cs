// Stand-in for the Plexus interop client library: method descriptors (Method.Unary/ServerStreaming,
// MethodReference, MethodCallDescriptor), the handler delegates and the call context that
// generated service code uses.
using System.Threading;
using System.Threading.Tasks;
using Plexus.Channels;

namespace Plexus.Interop
{
    /// <summary>Kind of a provided method, as the broker checks it (internal: the code names only the
    /// metamodel's method type).</summary>
    internal enum MethodType
    {
        Unary = 0,
        ServerStreaming = 1,
        ClientStreaming = 2,
        DuplexStreaming = 3,
    }

    /// <summary>A consumed method: service id, optional alias, method id.</summary>
    public sealed class MethodReference
    {
        private MethodReference(string serviceId, string serviceAlias, string methodId)
        {
            ServiceId = serviceId;
            ServiceAlias = serviceAlias;
            MethodId = methodId;
        }

        public string ServiceId { get; }
        public string ServiceAlias { get; }
        public string MethodId { get; }

        public static MethodReference Create(string serviceId, string methodId) => new MethodReference(serviceId, null, methodId);

        public static MethodReference Create(string serviceId, string serviceAlias, string methodId) => new MethodReference(serviceId, serviceAlias, methodId);

        public override string ToString() => ServiceAlias == null ? $"{ServiceId}.{MethodId}" : $"{ServiceId}({ServiceAlias}).{MethodId}";
    }

    /// <summary>A method of one given provider: its application and, if set, its connection.</summary>
    public sealed class ProvidedMethodReference
    {
        private ProvidedMethodReference(MethodReference method, string applicationId, UniqueId? connectionId)
        {
            Method = method;
            ApplicationId = applicationId;
            ConnectionId = connectionId;
        }

        public MethodReference Method { get; }
        public string ApplicationId { get; }
        public UniqueId? ConnectionId { get; }

        /// <summary>The providing application's side of the method.</summary>
        public ProvidedServiceReference ProvidedService => new ProvidedServiceReference(Method.ServiceId, ApplicationId);

        public string Name => Method.MethodId;

        public static ProvidedMethodReference CreateWithConnectionId(string serviceId, string methodId, string applicationId, UniqueId connectionId)
            => new ProvidedMethodReference(MethodReference.Create(serviceId, methodId), applicationId, connectionId);

        public override string ToString() => $"{Method} of {ApplicationId} (ConnectionId: {ConnectionId})";
    }

    /// <summary>A service as one application provides it.</summary>
    public sealed class ProvidedServiceReference
    {
        public ProvidedServiceReference(string serviceId, string applicationId)
        {
            ServiceId = serviceId;
            ApplicationId = applicationId;
        }

        public string ServiceId { get; }
        public string ApplicationId { get; }
    }

    public sealed class MethodCallDescriptor
    {
        public MethodCallDescriptor(MethodReference methodReference)
        {
            MethodReference = methodReference;
        }

        public MethodCallDescriptor(ProvidedMethodReference providedMethodReference)
        {
            MethodReference = providedMethodReference.Method;
            ProvidedMethodReference = providedMethodReference;
        }

        public MethodReference MethodReference { get; }

        /// <summary>Set when the call goes to one given provider rather than to any.</summary>
        public ProvidedMethodReference ProvidedMethodReference { get; }

        public static implicit operator MethodCallDescriptor(MethodReference reference) => new MethodCallDescriptor(reference);
    }

    public sealed class UnaryMethod<TRequest, TResponse>
    {
        internal UnaryMethod(MethodReference reference) { CallDescriptor = new MethodCallDescriptor(reference); }
        public MethodCallDescriptor CallDescriptor { get; }
    }

    public sealed class ServerStreamingMethod<TRequest, TResponse>
    {
        internal ServerStreamingMethod(MethodReference reference) { CallDescriptor = new MethodCallDescriptor(reference); }
        public MethodCallDescriptor CallDescriptor { get; }
    }

    public static class Method
    {
        public static UnaryMethod<TRequest, TResponse> Unary<TRequest, TResponse>(string serviceId, string methodId)
            => new UnaryMethod<TRequest, TResponse>(MethodReference.Create(serviceId, methodId));

        public static UnaryMethod<TRequest, TResponse> Unary<TRequest, TResponse>(string serviceId, string serviceAlias, string methodId)
            => new UnaryMethod<TRequest, TResponse>(MethodReference.Create(serviceId, serviceAlias, methodId));

        public static ServerStreamingMethod<TRequest, TResponse> ServerStreaming<TRequest, TResponse>(string serviceId, string methodId)
            => new ServerStreamingMethod<TRequest, TResponse>(MethodReference.Create(serviceId, methodId));

        public static ServerStreamingMethod<TRequest, TResponse> ServerStreaming<TRequest, TResponse>(string serviceId, string serviceAlias, string methodId)
            => new ServerStreamingMethod<TRequest, TResponse>(MethodReference.Create(serviceId, serviceAlias, methodId));
    }

    /// <summary>What the provider learns about the caller of one invocation.</summary>
    public sealed class MethodCallContext
    {
        internal MethodCallContext(string consumerApplicationId, UniqueId consumerApplicationInstanceId, UniqueId consumerConnectionId, CancellationToken cancellationToken)
        {
            ConsumerApplicationId = consumerApplicationId;
            ConsumerApplicationInstanceId = consumerApplicationInstanceId;
            ConsumerConnectionId = consumerConnectionId;
            CancellationToken = cancellationToken;
        }

        public string ConsumerApplicationId { get; }
        public UniqueId ConsumerApplicationInstanceId { get; }
        public UniqueId ConsumerConnectionId { get; }
        public CancellationToken CancellationToken { get; }

        public override string ToString() => $"Consumer: {ConsumerApplicationId} (AppInstanceId: {ConsumerApplicationInstanceId}, ConnectionId: {ConsumerConnectionId})";
    }

    public delegate Task<TResponse> UnaryMethodHandler<TRequest, TResponse>(TRequest request, MethodCallContext context);

    public delegate Task ServerStreamingMethodHandler<TRequest, TResponse>(TRequest request, IWritableChannel<TResponse> responseStream, MethodCallContext context);

    public delegate Task<TResponse> ClientStreamingMethodHandler<TRequest, TResponse>(IReadableChannel<TRequest> requestStream, MethodCallContext context);

    public delegate Task DuplexStreamingMethodHandler<TRequest, TResponse>(IReadableChannel<TRequest> requestStream, IWritableChannel<TResponse> responseStream, MethodCallContext context);
}
