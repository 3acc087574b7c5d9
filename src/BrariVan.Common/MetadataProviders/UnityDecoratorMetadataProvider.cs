/*
 * Wraps another metadata provider and passes its metadata through an
 * IocRegistrationMetadataInterceptor before returning it. The generic subclass builds the wrapped
 * provider itself through a parameterless constructor.
 */
using System.Collections.Generic;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Interceptors;
using GarlaTro.Contracts.Metadata;

namespace BrariVan.Common.MetadataProviders
{
    public class UnityDecoratorMetadataProvider : IMetadataProvider
    {
        private readonly IMetadataProvider _metadataProvider;

        public UnityDecoratorMetadataProvider(IMetadataProvider metadataProvider)
        {
            // A null provider is rejected at construction rather than in GetMetadata.
            Guard.ArgumentIsNotNull(metadataProvider, "metadataProvider");

            _metadataProvider = metadataProvider;
        }

        public IEnumerable<BaseMetadata> GetMetadata()
        {
            // A new interceptor is created on each call and applied to whatever the inner provider
            // yields at that moment.
            return new IocRegistrationMetadataInterceptor().Intercept(_metadataProvider.GetMetadata());
        }
    }

    /// <summary>
    /// Lets a provider type be wrapped without passing an instance, since TMetadataProvider must
    /// have a parameterless constructor.
    /// </summary>
    public sealed class UnityDecoratorMetadataProvider<TMetadataProvider> : UnityDecoratorMetadataProvider where TMetadataProvider : IMetadataProvider, new()
    {
        public UnityDecoratorMetadataProvider()
            : base(new TMetadataProvider())
        {
        }
    }
}
