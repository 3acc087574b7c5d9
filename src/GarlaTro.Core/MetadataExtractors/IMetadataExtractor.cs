/*
 * Asynchronously extracts all metadata for an application configuration as an array.
 */
using System.Threading.Tasks;
using GarlaTro.Contracts.Configuration;
using GarlaTro.Contracts.Metadata;

namespace GarlaTro.Core.MetadataExtractors
{
    public interface IMetadataExtractor {

        Task<BaseMetadata[]> ExtractAsync(IApplicationConfiguration configuration);
    }
}
