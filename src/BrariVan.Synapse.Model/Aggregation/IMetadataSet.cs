using System;

namespace BrariVan.Synapse.Model.Aggregation
{
    /// <summary>
    /// Contains metadata
    /// </summary>
    public interface IMetadataSet
    {
        /// <summary>
        /// Metadata set version
        /// </summary>
        String Version { get; }

        /// <summary>
        /// <see cref="IServiceMap"/>
        /// </summary>
        IServiceMap ServiceMap { get; }

        /// <summary>
        /// <see cref="IMetadataRepository"/>
        /// </summary>
        IMetadataRepository MetadataRepository { get; }
    }
}
