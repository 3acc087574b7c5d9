/*
 * Builds the applicability keys for a composite metadata context by running a fresh
 * ApplicabilityContextProcessor over it.
 */
using System.Collections.Generic;

using BrariVan.Common;

using GarlaTro.Contracts.Context;

namespace GarlaTro.Core.Context
{
    internal class ApplicabilityDescriptorProvider : IApplicabilityDescriptorProvider
    {
        public IEnumerable<ApplicabilityContextKey> Create(CompositeMetadataContext context)
        {
            Guard.ArgumentIsNotNull(context, "context");

            // A new processor is needed per call, since its calculators keep state from every
            // visit.
            ApplicabilityContextProcessor processor = new ApplicabilityContextProcessor();
            context.Accept(processor);

            return processor.CreateDescriptor();
        }
    }
}
