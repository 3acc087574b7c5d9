/*
 * Implements IMetadataRepository with a null Namespaces sequence and an Equals that returns false,
 * even when an instance is compared with itself.
 */
namespace BrariVan.Synapse.Model.ContractClasses
{
    using BrariVan.Synapse.Model.Aggregation;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    [ExcludeFromCodeCoverage]
    internal abstract class BaseMetadataRepositoryContract : IMetadataRepository
    {
        /// <summary>
        /// Namespaces is this class's only property, so the repository presents nothing to walk.
        /// </summary>
        IEnumerable<INamespace> IMetadataRepository.Namespaces
        {
            get
            {
                return null;
            }
        }

        bool IEquatable<IMetadataRepository>.Equals(IMetadataRepository other)
        {
            return default(bool);
        }
    }
}
