using System.Collections.Generic;

namespace GarlaTro.Contracts.Context
{
    /// <summary>Provides creation of an applicability descriptor</summary>
    public interface IApplicabilityDescriptorProvider
    {
        /// <summary>
        /// Creates an applicability context key enumeration for the specified
        /// metadata context.
        /// </summary>
        /// <param name="context">The metadata context</param>
        /// <returns>An enumeration of applicability context keys.</returns>
        IEnumerable<ApplicabilityContextKey> Create(CompositeMetadataContext context);
    }
}
