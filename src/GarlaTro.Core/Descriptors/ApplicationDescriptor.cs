/*
 * Holds an application's source, its module descriptors, and the application-level context
 * providers and interceptors, all set at construction and exposed through getters.
 */
using System.Collections.Generic;
using System.Linq;

using BrariVan.Common;

using GarlaTro.Contracts;
using GarlaTro.Contracts.Descriptors;

namespace GarlaTro.Core.Descriptors
{
    internal sealed class ApplicationDescriptor : IApplicationDescriptor
    {
        private readonly IEnumerable<IModuleDescriptor> _modules;
        private readonly IEnumerable<IMetadataContextProvider> _metadataContextProviders;
        private readonly IEnumerable<IMetadataInterceptor> _metadataInterceptors;
        private readonly string _source;

        /// <summary>
        /// Shorthand with no application-level context providers or interceptors; both become empty
        /// sequences rather than null.
        /// </summary>
        public ApplicationDescriptor(string source, IEnumerable<IModuleDescriptor> modules) : 
            this(source, modules, Enumerable.Empty<IMetadataContextProvider>(), Enumerable.Empty<IMetadataInterceptor>())
        {
        }

        /// <summary>
        /// Each argument is checked with Guard.ArgumentIsNotNull. The sequences are stored by
        /// reference, not copied, so a lazy sequence, such as those from
        /// ApplicationDescriptorFactory, is evaluated again each time the property is enumerated.
        /// </summary>
        public ApplicationDescriptor(
            string source, IEnumerable<IModuleDescriptor> modules,
            IEnumerable<IMetadataContextProvider> metadataContextProviders,
            IEnumerable<IMetadataInterceptor> metadataInterceptors)
        {
            Guard.ArgumentIsNotNull(source, "source");
            Guard.ArgumentIsNotNull(modules, "modules");
            Guard.ArgumentIsNotNull(metadataContextProviders, "metadataContextProviders");
            Guard.ArgumentIsNotNull(metadataInterceptors, "metadataInterceptors");

            _source = source;
            _modules = modules;
            _metadataContextProviders = metadataContextProviders;
            _metadataInterceptors = metadataInterceptors;
        }

        public string Source
        {
            get { return _source; }
        }

        public IEnumerable<IModuleDescriptor> Modules
        {
            get { return _modules; }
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
