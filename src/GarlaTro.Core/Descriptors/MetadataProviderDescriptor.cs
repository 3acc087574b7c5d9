/*
 * Pairs one metadata provider instance with the context providers and interceptors that apply to
 * it, all set at construction and returned as given.
 */
using System.Collections.Generic;
using System.Linq;

using BrariVan.Common;

using GarlaTro.Contracts;
using GarlaTro.Contracts.Descriptors;

namespace GarlaTro.Core.Descriptors
{
    internal sealed class MetadataProviderDescriptor : IMetadataProviderDescriptor
    {
        private readonly IMetadataProvider _metadataProvider;
        private readonly IEnumerable<IMetadataContextProvider> _metadataContextProviders;
        private readonly IEnumerable<IMetadataInterceptor> _metadataInterceptors;

        /// <summary>
        /// Convenience form for a provider with no context providers or interceptors; both become
        /// empty sequences, never null.
        /// </summary>
        public MetadataProviderDescriptor(IMetadataProvider metadataProvider):
            this(metadataProvider, Enumerable.Empty<IMetadataContextProvider>(), Enumerable.Empty<IMetadataInterceptor>())
        {
        }

        /// <summary>
        /// Each argument is checked with Guard.ArgumentIsNotNull. The sequences are kept by
        /// reference, so lazy ones, such as those from ApplicationDescriptorFactory, wait on their
        /// creation tasks each time a caller enumerates them.
        /// </summary>
        public MetadataProviderDescriptor(
            IMetadataProvider metadataProvider,
            IEnumerable<IMetadataContextProvider> metadataContextProviders,
            IEnumerable<IMetadataInterceptor> metadataInterceptors)
        {
            Guard.ArgumentIsNotNull(metadataProvider, "metadataProvider");
            Guard.ArgumentIsNotNull(metadataContextProviders, "metadataContextProviders");
            Guard.ArgumentIsNotNull(metadataInterceptors, "metadataInterceptors");

            _metadataProvider = metadataProvider;
            _metadataContextProviders = metadataContextProviders;
            _metadataInterceptors = metadataInterceptors;
        }

        public IMetadataProvider MetadataProvider
        {
            get { return _metadataProvider; }
        }

        public IEnumerable<IMetadataContextProvider> MetadataContextProviders
        {
            get { return _metadataContextProviders; }
        }

        public IEnumerable<IMetadataInterceptor> MetadataInterceptors
        {
            get { return _metadataInterceptors; }
        }
    }
}
