/*
 * Answers metadata questions about applications, the services they consume and those services'
 * methods, all read from `interop.json` in the broker metadata directory. The JSON registry, the
 * type registry and the encoder are each built lazily on first use, and the path is computed at
 * that moment from the directory provider. Failed lookups throw specific exceptions naming the
 * missing application, service or method, and the service lookup ignores case.
 */
using System;
using System.IO;
using System.Linq;
using BrariVan.Toolbar.Foundation.Model.Plexus.GenericClient.Exceptions;
using Plexus;
using Plexus.Interop.Metamodel;
using Plexus.Interop.Metamodel.Json;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.GenericClient
{
    public class PlexusRegistry : IPlexusRegistry
    {
        private readonly Lazy<JsonRegistryProvider> _jsonRegistryProvider;
        private readonly Lazy<ProtoTypesRegistry> _protoTypesRegistry;
        private readonly Lazy<MessageEncoder> _encoder;
        private readonly IInteropBrokerDirectoryProvider _brokerDirectoryProvider;

        private const string InteropJsonFileName = "interop.json";

        public IMessageEncoder Encoder => _encoder.Value;

        public PlexusRegistry(IInteropBrokerDirectoryProvider brokerDirectoryProvider)
        {
            _brokerDirectoryProvider = brokerDirectoryProvider;
            // Each lazy value builds its own reader from the same file path. Building them only on
            // first use means the metadata directory is read when a lookup first happens, not when
            // this object is constructed.
            _jsonRegistryProvider =
                new Lazy<JsonRegistryProvider>(() => new JsonRegistryProvider(InteropJsonFilePath));
            _protoTypesRegistry = new Lazy<ProtoTypesRegistry>(() => new ProtoTypesRegistry(InteropJsonFilePath));
            // The encoder gets this registry so that it can call `GetTypeInfo` later, which in
            // turn creates the type registry on demand.
            _encoder = new Lazy<MessageEncoder>(() => new MessageEncoder(this));
        }

        /// <summary>
        /// For example, a metadata directory of `meta` gives `meta/interop.json`, with the
        /// separator chosen by `Path.Combine` for the platform.
        /// </summary>
        private string InteropJsonFilePath => Path.Combine(_brokerDirectoryProvider.MetadataDir, InteropJsonFileName);

        public System.Collections.Generic.IEnumerable<string> GetApplications()
        {
            // Returns the application ids as the keys of the registry's `Current` applications
            // map.
            return _jsonRegistryProvider.Value.Current.Applications.Keys;
        }

        public System.Collections.Generic.IEnumerable<string> GetConsumedServices(string app)
        {
            return GetApplication(app).ConsumedServices.Select(service => service.Service.Id);
        }

        public System.Collections.Generic.IEnumerable<IMethod> GetConsumedMethods(string app, string service)
        {
            // Goes through `GetConsumedService`, so an unknown app or service throws instead of
            // returning an empty list.
            return GetConsumedService(app, service).Methods.Values.Select(m => m.Method);
        }

        public IMethod GetConsumedMethod(string app, string service, string methodName)
        {
            // The method is found by name in the consumed service's method map, and its `Method`
            // is returned when present.
            if (GetConsumedService(app, service).Methods.TryGetValue(methodName, out var consumedMethod))
            {
                return consumedMethod.Method;
            }

            throw new PlexusServiceDoNotProvideMethodException(
                $"Consumed service \"{service}\" from \"{app}\" application do not provide method \"{methodName}\".");
        }

        private IConsumedService GetConsumedService(string app, string service)
        {
            // Service ids are compared ignoring case, so `Foo` and `foo` match the same service.
            // If several ids match, the first in the list is used.
            var consumedService = GetApplication(app)
                .ConsumedServices.FirstOrDefault(s => s.Service.Id.Equals(service, StringComparison.OrdinalIgnoreCase));
            if (consumedService == null)
            {
                throw new PlexusServiceIsNotFoundException(
                    $"Consumed service with \"{service}\" id is not found for \"{app}\" application. Take a note that serviceId and applicationId are different entities.");
            }

            return consumedService;
        }

        public IApplication GetApplication(string applicationId)
        {
            // Applications are looked up with `TryGetValue` on the map, so the map's own key
            // comparison decides which ids match.
            var app = _jsonRegistryProvider.Value.Current.Applications;
            if (app.TryGetValue(applicationId, out var application))
            {
                return application;
            }

            throw new PlexusAppIsNotFoundException(
                $"Application with \"{applicationId}\" id is not exist. Take a note that serviceId and applicationId are different entities.");
        }

        public
            BrariVan.Toolbar.Foundation.Model.Plexus.GenericClient.MessageDescriptorTypes.ProtoTypeInfo.IProtoTypeInfo
            GetTypeInfo(string typeId)
        {
            // The type registry's indexer handles the lookup. The first call builds that registry
            // from `interop.json`.
            return _protoTypesRegistry.Value[typeId];
        }
    }
}
