// Stand-in for the Plexus library: Plexus.Interop.Metamodel, the registry of applications, the
// services they provide and consume, and their methods and messages (built by
// Plexus.Interop.Metamodel.Json.JsonRegistryProvider from the broker's metadata).
using System.Collections.Generic;

namespace Plexus
{
    /// <summary>An optional value (an absent service alias).</summary>
    public struct Maybe<T>
    {
        public Maybe(T value)
        {
            Value = value;
            HasValue = true;
        }

        public bool HasValue { get; }
        public T Value { get; }
    }
}

namespace Plexus.Interop.Metamodel
{
    public enum MethodType
    {
        Unary = 0,
        ServerStreaming = 1,
        ClientStreaming = 2,
        DuplexStreaming = 3,
    }

    public interface IMessage
    {
        string Id { get; }
    }

    public interface IService
    {
        string Id { get; }
        IReadOnlyDictionary<string, IMethod> Methods { get; }
    }

    public interface IMethod
    {
        string Name { get; }
        MethodType Type { get; }
        IService Service { get; }
        IMessage InputMessage { get; }
        IMessage OutputMessage { get; }
    }

    public interface IApplication
    {
        string Id { get; }
        IReadOnlyCollection<IConsumedService> ConsumedServices { get; }
        IReadOnlyCollection<IProvidedService> ProvidedServices { get; }
    }

    public interface IConsumedService
    {
        IApplication Application { get; }
        IService Service { get; }
        Maybe<string> Alias { get; }
        IReadOnlyDictionary<string, IConsumedMethod> Methods { get; }
    }

    public interface IConsumedMethod
    {
        IConsumedService ConsumedService { get; }
        IMethod Method { get; }
    }

    public interface IProvidedService
    {
        IApplication Application { get; }
        IService Service { get; }
        Maybe<string> Alias { get; }
        IReadOnlyDictionary<string, IProvidedMethod> Methods { get; }
    }

    public interface IProvidedMethod
    {
        IProvidedService ProvidedService { get; }
        IMethod Method { get; }
    }

    public interface IRegistry
    {
        IReadOnlyDictionary<string, IApplication> Applications { get; }
        IReadOnlyDictionary<string, IService> Services { get; }
    }

    public interface IRegistryProvider
    {
        IRegistry Current { get; }
    }
}
