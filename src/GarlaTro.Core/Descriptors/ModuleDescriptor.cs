/*
 * Describes one module: its source, the descriptors of its metadata providers, and the context
 * providers and interceptors that apply at module level. All are set once in the constructor and
 * exposed through getters.
 */
using System.Collections.Generic;
using System.Linq;

using BrariVan.Common;

using GarlaTro.Contracts;
using GarlaTro.Contracts.Descriptors;

namespace GarlaTro.Core.Descriptors
{
    internal sealed class ModuleDescriptor : IModuleDescriptor
    {
        private readonly IEnumerable<IMetadataProviderDescriptor> _metadataProviders;
        private readonly IEnumerable<IMetadataContextProvider> _metadataContextProviders;
        private readonly IEnumerable<IMetadataInterceptor> _metadataInterceptors;
        private readonly string _source;

        /// <summary>
        /// Shorthand for a module with providers only; context providers and interceptors become
        /// empty sequences, never null.
        /// </summary>
        public ModuleDescriptor(string source, IEnumerable<IMetadataProviderDescriptor> metadataProviders) :
            this(source, metadataProviders, Enumerable.Empty<IMetadataContextProvider>(), Enumerable.Empty<IMetadataInterceptor>())
        {
        }

        /// <summary>
        /// Every argument passes Guard.ArgumentIsNotNull before it is stored. The sequences are
        /// kept by reference rather than copied, so those built by ApplicationDescriptorFactory
        /// wait on their creation tasks whenever they are enumerated.
        /// </summary>
        public ModuleDescriptor(
            string source, IEnumerable<IMetadataProviderDescriptor> metadataProviders,
            IEnumerable<IMetadataContextProvider> metadataContextProviders,
            IEnumerable<IMetadataInterceptor> metadataInterceptors)
        {
            Guard.ArgumentIsNotNull(source, "source");
            Guard.ArgumentIsNotNull(metadataProviders, "metadataProviders");
            Guard.ArgumentIsNotNull(metadataContextProviders, "metadataContextProviders");
            Guard.ArgumentIsNotNull(metadataInterceptors, "metadataInterceptors");

            _source = source;
            _metadataProviders = metadataProviders;
            _metadataContextProviders = metadataContextProviders;
            _metadataInterceptors = metadataInterceptors;
        }

        public string Source
        {
            get { return _source; }
        }

        public IEnumerable<IMetadataProviderDescriptor> MetadataProviders
        {
            get { return _metadataProviders; }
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
