/*
 * Returns the same metadata sequence it was given at construction on every call.
 */
using BrariVan.Common;
using System.Collections.Generic;
using GarlaTro.Contracts.Metadata;

namespace GarlaTro.Contracts
{
    /// <summary>
    /// A provider of list metadata
    /// </summary>
    public sealed class MetadataProvider : IMetadataProvider
    {
        readonly IEnumerable<BaseMetadata> _metadata;

        public MetadataProvider(params BaseMetadata[] metadata) : this((IEnumerable<BaseMetadata>)metadata)
        {
        }


        public MetadataProvider(IEnumerable<BaseMetadata> metadata)
        {
            Guard.ArgumentIsNotNull(metadata, "metadata");
            // Stored without copying, so later changes to a passed array or list show up in
            // GetMetadata, and a deferred query runs again each time it is enumerated; an empty
            // sequence is accepted.
            _metadata = metadata;
        }

        public IEnumerable<BaseMetadata> GetMetadata()
        {
            return _metadata;
        }
    }
}
