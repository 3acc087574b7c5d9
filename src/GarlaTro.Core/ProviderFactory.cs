/*
 * Creates provider instances by reflection from a Type or a type name; Default exposes one shared
 * instance, and the constructor is internal so other assemblies cannot create their own.
 */
using System;
using System.Reflection;
using BrariVan.Common;
using GarlaTro.Contracts;

namespace GarlaTro.Core
{
    public sealed class ProviderFactory : IProviderFactory
    {
        private static readonly ProviderFactory Instance = new ProviderFactory();

        internal ProviderFactory()
        {
        }

        public static ProviderFactory Default { get { return Instance; } }

        public T Create<T>(string providerTypeName)
        {
            Guard.ArgumentIsNotEmpty(providerTypeName, "providerTypeName");

            // Type.GetType returns null for a name it cannot resolve, which becomes an
            // InvalidOperationException naming the requested type.
            var type = Type.GetType(providerTypeName);
            if (type == null)
                throw new InvalidOperationException("Provider type '{0}' could not be loaded".FormatWithArguments(providerTypeName));
            return Create<T>(type);
        }

        public T Create<T>(Type providerType)
        {
            Guard.ArgumentIsNotNull(providerType, "providerType");

            // Rejects types that cannot be cast to T before any instance is made.
            if (!typeof(T).IsAssignableFrom(providerType))
                throw new InvalidOperationException("Type of provider " + providerType.FullName + " does not implement " + typeof(IMetadataProvider).FullName + ".");
            // A type with no public parameterless constructor is rejected before
            // Activator.CreateInstance is called, so the failure comes as
            // InvalidOperationException rather than a reflection error.
            if (providerType.GetConstructor(new Type[0]) == null)
                throw new InvalidOperationException("Type of provider " + providerType.FullName + " should have default constructor with public accessibility.");
            return (T)Activator.CreateInstance(providerType);
        }
    }
}
