/*
 * A metadata reader that also returns its metadata as an array.
 */
using GarlaTro.Contracts;
using GarlaTro.Contracts.Metadata;

namespace GarlaTro.Core.MetadataExtractors
{
    internal interface IExtractorMetadataReader : IMetadataReader {
        
        BaseMetadata[] GetMetadata();
    }
}
