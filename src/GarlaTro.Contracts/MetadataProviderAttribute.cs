/*
 * Class attribute naming a provider type; several may be applied, and derived classes inherit
 * them.
 */
using System;
using BrariVan.Common;

namespace GarlaTro.Contracts
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class MetadataProviderAttribute : Attribute
    {
        readonly Type _providerType;

        public MetadataProviderAttribute(Type providerType)
        {
            // Only null is rejected here.
            Guard.ArgumentIsNotNull(providerType, "providerType");
            _providerType = providerType;
        }

        public Type ProviderType { get { return _providerType; } }
    }
}
