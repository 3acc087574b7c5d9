using System.Collections.Generic;

namespace GarlaTro.Contracts.Descriptors
{
    /// <summary>
    /// Provides descriptor infos for a module descriptor.
    /// </summary>
    public interface IModuleDescriptor
    {
        /// <summary>
        /// Gets the source of the module descriptor.
        /// </summary>
        string Source { get; }

        /// <summary>
        /// Gets the metadata providers.
        /// </summary>
        IEnumerable<IMetadataProviderDescriptor> MetadataProviders { get; }

        /// <summary>
        /// Gets the module metadata context providers.
        /// </summary>
        IEnumerable<IMetadataContextProvider> MetadataContextProviders { get; }

        /// <summary>
        /// Gets the module metadata interceptors.
        /// </summary>
        IEnumerable<IMetadataInterceptor> MetadataInterceptors { get; }
    }
}
