// Stand-in for the Plexus library: Plexus.Interop.Metamodel.Json.JsonRegistryProvider, which reads
// the broker's interop.json: "services" (id, methods with name, request, response and type) and
// "applications" (id, "consumes" and "provides": service, optional alias, methods by name).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Plexus.Interop.Metamodel.Json
{
    public sealed class JsonRegistryProvider : IRegistryProvider
    {
        public JsonRegistryProvider(string registryFilePath)
        {
            Current = Load(JObject.Parse(File.ReadAllText(registryFilePath)));
        }

        public IRegistry Current { get; }

        private static IRegistry Load(JObject root)
        {
            var registry = new Registry();
            foreach (var serviceJson in root["services"] ?? new JArray())
            {
                var service = new Service((string)serviceJson["id"]);
                foreach (var methodJson in serviceJson["methods"] ?? new JArray())
                {
                    var type = (MethodType)Enum.Parse(typeof(MethodType), (string)methodJson["type"] ?? nameof(MethodType.Unary), true);
                    var method = new Method((string)methodJson["name"], type, service,
                        new Message((string)methodJson["request"]), new Message((string)methodJson["response"]));
                    service.MethodsMap[method.Name] = method;
                }
                registry.ServicesMap[service.Id] = service;
            }
            foreach (var appJson in root["applications"] ?? new JArray())
            {
                var app = new Application((string)appJson["id"]);
                foreach (var json in appJson["consumes"] ?? new JArray())
                {
                    var consumed = new ConsumedService(app, FindService(registry, json), AliasOf(json));
                    foreach (var method in MethodsOf(json, consumed.Service))
                    {
                        consumed.MethodsMap[method.Name] = new ConsumedMethod(consumed, method);
                    }
                    app.Consumed.Add(consumed);
                }
                foreach (var json in appJson["provides"] ?? new JArray())
                {
                    var provided = new ProvidedService(app, FindService(registry, json), AliasOf(json));
                    foreach (var method in MethodsOf(json, provided.Service))
                    {
                        provided.MethodsMap[method.Name] = new ProvidedMethod(provided, method);
                    }
                    app.Provided.Add(provided);
                }
                registry.ApplicationsMap[app.Id] = app;
            }
            return registry;
        }

        private static IService FindService(Registry registry, JToken json)
        {
            var id = (string)json["service"];
            if (!registry.ServicesMap.TryGetValue(id, out var service))
            {
                throw new InvalidDataException($"Service {id} is not declared in the registry");
            }
            return service;
        }

        private static Maybe<string> AliasOf(JToken json)
        {
            var alias = (string)json["alias"];
            return alias == null ? default(Maybe<string>) : new Maybe<string>(alias);
        }

        /// <summary>The listed methods, or all of the service's methods when none are listed.</summary>
        private static IEnumerable<IMethod> MethodsOf(JToken json, IService service)
        {
            var names = json["methods"]?.Select(m => (string)m["name"]).ToList();
            if (names == null || names.Count == 0)
            {
                return service.Methods.Values;
            }
            return names.Select(name => service.Methods.TryGetValue(name, out var method)
                ? method
                : throw new InvalidDataException($"Service {service.Id} has no method {name}"));
        }

        private sealed class Registry : IRegistry
        {
            public readonly Dictionary<string, IApplication> ApplicationsMap = new Dictionary<string, IApplication>();
            public readonly Dictionary<string, IService> ServicesMap = new Dictionary<string, IService>();
            public IReadOnlyDictionary<string, IApplication> Applications => ApplicationsMap;
            public IReadOnlyDictionary<string, IService> Services => ServicesMap;
        }

        private sealed class Message : IMessage
        {
            public Message(string id) { Id = id; }
            public string Id { get; }
        }

        private sealed class Service : IService
        {
            public readonly Dictionary<string, IMethod> MethodsMap = new Dictionary<string, IMethod>();
            public Service(string id) { Id = id; }
            public string Id { get; }
            public IReadOnlyDictionary<string, IMethod> Methods => MethodsMap;
        }

        private sealed class Method : IMethod
        {
            public Method(string name, MethodType type, IService service, IMessage input, IMessage output)
            {
                Name = name;
                Type = type;
                Service = service;
                InputMessage = input;
                OutputMessage = output;
            }

            public string Name { get; }
            public MethodType Type { get; }
            public IService Service { get; }
            public IMessage InputMessage { get; }
            public IMessage OutputMessage { get; }
        }

        private sealed class Application : IApplication
        {
            public readonly List<IConsumedService> Consumed = new List<IConsumedService>();
            public readonly List<IProvidedService> Provided = new List<IProvidedService>();
            public Application(string id) { Id = id; }
            public string Id { get; }
            public IReadOnlyCollection<IConsumedService> ConsumedServices => Consumed;
            public IReadOnlyCollection<IProvidedService> ProvidedServices => Provided;
        }

        private sealed class ConsumedService : IConsumedService
        {
            public readonly Dictionary<string, IConsumedMethod> MethodsMap = new Dictionary<string, IConsumedMethod>();

            public ConsumedService(IApplication application, IService service, Maybe<string> alias)
            {
                Application = application;
                Service = service;
                Alias = alias;
            }

            public IApplication Application { get; }
            public IService Service { get; }
            public Maybe<string> Alias { get; }
            public IReadOnlyDictionary<string, IConsumedMethod> Methods => MethodsMap;
        }

        private sealed class ConsumedMethod : IConsumedMethod
        {
            public ConsumedMethod(IConsumedService service, IMethod method) { ConsumedService = service; Method = method; }
            public IConsumedService ConsumedService { get; }
            public IMethod Method { get; }
        }

        private sealed class ProvidedService : IProvidedService
        {
            public readonly Dictionary<string, IProvidedMethod> MethodsMap = new Dictionary<string, IProvidedMethod>();

            public ProvidedService(IApplication application, IService service, Maybe<string> alias)
            {
                Application = application;
                Service = service;
                Alias = alias;
            }

            public IApplication Application { get; }
            public IService Service { get; }
            public Maybe<string> Alias { get; }
            public IReadOnlyDictionary<string, IProvidedMethod> Methods => MethodsMap;
        }

        private sealed class ProvidedMethod : IProvidedMethod
        {
            public ProvidedMethod(IProvidedService service, IMethod method) { ProvidedService = service; Method = method; }
            public IProvidedService ProvidedService { get; }
            public IMethod Method { get; }
        }
    }
}
