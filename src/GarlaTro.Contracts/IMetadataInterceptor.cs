using System.Collections.Generic;
using GarlaTro.Contracts.Metadata;

namespace GarlaTro.Contracts
{
    /// <summary>
    /// Intercepts metadata.
    /// </summary>
    public interface IMetadataInterceptor
    {
        /// <summary>
        /// Intercepts the giving metadata enumeration.
        /// </summary>
        /// <param name="metadata">The metadata.</param>
        IEnumerable<BaseMetadata> Intercept(IEnumerable<BaseMetadata> metadata);
    }
}
