using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GarlaTro.Contracts.Metadata;

namespace GarlaTro.Contracts
{
    /// <summary>   Interface for metadata reader. </summary>
    public interface IMetadataReader
    {
        /// <summary>   Starts metadata batch. </summary>
        ///
        /// <returns>   The new metadata batch. </returns>
        IDisposable StartMetadataBatch();

        /// <summary>   Reads the metadata provided. </summary>
        ///
        /// <param name="metadataProvider"> The metadata source. </param>
        ///
        /// <returns>   An IEnumerable containing the metadata. </returns>
        Task<IEnumerable<BaseMetadata>> ReadMetadataProvider(IMetadataProvider metadataProvider);

        /// <summary>   Stops this object. </summary>
        void Stop();
    }
}
