using System.Collections.Generic;
using GarlaTro.Contracts.Metadata;

namespace GarlaTro.Contracts
{
    /// <summary>   Interface for metadata provider. </summary>
    public interface IMetadataProvider
    {
        /// <summary>   Gets the metadata. </summary>
        ///
        /// <returns>   An enumerator that allows foreach to be used to process the metadata below. </returns>
        IEnumerable<BaseMetadata> GetMetadata();
    }
}
