using System.Collections.Generic;

namespace GarlaTro.Contracts.Descriptors
{
    /// <summary>
    /// Provides descriptor infos for the a metadata provider
    /// within a module.
    /// </summary>
    public interface IMetadataProviderDescriptor
    {
        /// <summary>
        /// Gets the metadata provider associated with this descriptor.
        /// </summary>
        IMetadataProvider MetadataProvider { get; }

        /// <summary>
        /// Gets the providers metadata context providers.
        /// </summary>
        IEnumerable<IMetadataContextProvider> MetadataContextProviders { get; }

        /// <summary>
        /// Gets the providers metadata interceptors.
        /// </summary>
        IEnumerable<IMetadataInterceptor> MetadataInterceptors { get; }
    }
}
