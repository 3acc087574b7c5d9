using System.Collections.Generic;

namespace GarlaTro.Contracts.Descriptors
{
    /// <summary>
    /// Defines a configuration descriptor for an application.
    /// </summary>
    public interface IApplicationDescriptor
    {
        /// <summary>
        /// Gets the source of the application descriptor.
        /// </summary>
        string Source { get; }

        /// <summary>
        /// Gets the module descriptors.
        /// </summary>
        IEnumerable<IModuleDescriptor> Modules { get; }

        /// <summary>
        /// Gets the application metadata context providers.
        /// </summary>
        IEnumerable<IMetadataContextProvider> MetadataContextProviders { get; }

        /// <summary>
        /// Gets the application metadata interceptors.
        /// </summary>
        IEnumerable<IMetadataInterceptor> MetadataInterceptors { get; }
    }
}
