// Stand-in for the Plexus broker (a separate program in the product): an in-process registry of
// connected clients, one per broker working directory, that routes each call to a connected
// client providing the called service and method.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Plexus.Interop
{
    internal sealed class InProcessBroker
    {
        private static readonly Dictionary<string, InProcessBroker> Brokers = new Dictionary<string, InProcessBroker>(StringComparer.OrdinalIgnoreCase);
        private readonly List<Connection> _connections = new List<Connection>();

        public static InProcessBroker For(string brokerWorkingDir)
        {
            lock (Brokers)
            {
                var key = brokerWorkingDir ?? string.Empty;
                if (!Brokers.TryGetValue(key, out var broker))
                {
                    broker = new InProcessBroker();
                    Brokers[key] = broker;
                }
                return broker;
            }
        }

        public Connection Connect(ClientBase client)
        {
            var options = client.Options;
            var services = options.ProvidedServices
                .Select(s => new ProvidedService(s.Id, s.Alias, s.Methods.ToDictionary(m => m.Key, m => m.Value(options.Marshaller))))
                .ToArray();
            var connection = new Connection(this, client, UniqueId.Generate(), services);
            lock (_connections)
            {
                _connections.Add(connection);
            }
            return connection;
        }

        private ProvidedMethod Find(MethodCallDescriptor descriptor, MethodType type)
        {
            var reference = descriptor.MethodReference;
            var target = descriptor.ProvidedMethodReference;
            lock (_connections)
            {
                foreach (var connection in _connections)
                {
                    if (target != null
                        && (target.ApplicationId != connection.ApplicationId || (target.ConnectionId.HasValue && target.ConnectionId.Value != connection.Id)))
                    {
                        continue;
                    }
                    foreach (var service in connection.Services)
                    {
                        if (service.Id == reference.ServiceId
                            && (reference.ServiceAlias == null || reference.ServiceAlias == service.Alias)
                            && service.Methods.TryGetValue(reference.MethodId, out var method))
                        {
                            if (method.Type != type)
                            {
                                throw new InvalidOperationException($"{reference} is a {method.Type} method, called as {type}");
                            }
                            return method;
                        }
                    }
                }
            }
            throw new InvalidOperationException($"No connected application provides {(object)target ?? reference}");
        }

        internal sealed class ProvidedService
        {
            public ProvidedService(string id, string alias, Dictionary<string, ProvidedMethod> methods)
            {
                Id = id;
                Alias = alias;
                Methods = methods;
            }

            public string Id { get; }
            public string Alias { get; }
            public Dictionary<string, ProvidedMethod> Methods { get; }
        }

        internal sealed class Connection
        {
            private readonly InProcessBroker _broker;
            private readonly ClientBase _client;

            public Connection(InProcessBroker broker, ClientBase client, UniqueId id, IReadOnlyList<ProvidedService> services)
            {
                _broker = broker;
                _client = client;
                Id = id;
                Services = services;
            }

            public UniqueId Id { get; }
            public string ApplicationId => _client.ApplicationId;
            public IReadOnlyList<ProvidedService> Services { get; }

            public (ProvidedMethod, MethodCallContext) Resolve(MethodCallDescriptor reference, MethodType type, CancellationToken cancellationToken)
            {
                var method = _broker.Find(reference, type);
                return (method, new MethodCallContext(_client.ApplicationId, _client.ApplicationInstanceId, Id, cancellationToken));
            }

            /// <summary>The connections that provide the method, as references to each provider.</summary>
            public IReadOnlyList<ProvidedMethodReference> FindOnline(MethodReference reference, MethodType type)
            {
                lock (_broker._connections)
                {
                    return _broker._connections
                        .Where(c => c.Services.Any(s => s.Id == reference.ServiceId
                                                        && (reference.ServiceAlias == null || reference.ServiceAlias == s.Alias)
                                                        && s.Methods.TryGetValue(reference.MethodId, out var m) && m.Type == type))
                        .Select(c => ProvidedMethodReference.CreateWithConnectionId(reference.ServiceId, reference.MethodId, c.ApplicationId, c.Id))
                        .ToList();
                }
            }

            public void Close()
            {
                lock (_broker._connections)
                {
                    _broker._connections.Remove(this);
                }
            }
        }
    }
}
