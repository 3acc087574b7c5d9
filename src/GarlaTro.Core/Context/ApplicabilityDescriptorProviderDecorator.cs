using System;
using System.Collections.Generic;
using BrariVan.Common;
using GarlaTro.Contracts.Context;
using GarlaTro.Contracts.Metadata;

namespace GarlaTro.Core.Context
{
    /// <summary>
    ///     Provides a decoration of another <see cref="IApplicabilityDescriptorProvider" />
    ///     that completes the metadata context used to evaluate views and data integration
    ///     using the available values within <see cref="CompositeMetadataContext" />.
    /// </summary>
    public sealed class ApplicabilityDescriptorProviderDecorator
        : IApplicabilityDescriptorProvider
    {
        #region Private Fields

        private readonly IApplicabilityDescriptorProvider _provider;
        private readonly CompositeMetadataContext _context;

        #endregion

        #region Public Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="ApplicabilityDescriptorProviderDecorator" /> class.
        /// </summary>
        /// <param name="provider">
        ///     Applicability context provider that receives the request to generate
        ///     the applicability context keys.
        /// </param>
        /// <param name="context">
        ///     Context to be combined with the given metadata context in order to generate the
        ///     applicability context keys.
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///     <paramref name="provider" /> is null.<br />
        ///     <paramref name="context" /> is null.
        /// </exception>
        public ApplicabilityDescriptorProviderDecorator(
            IApplicabilityDescriptorProvider provider,
            CompositeMetadataContext context)
        {
            Guard.ArgumentIsNotNull(provider, "provider");
            Guard.ArgumentIsNotNull(context, "context");

            _provider = provider;
            _context = context;
        }

        #endregion

        #region IApplicabilityDescriptorProvider Members

        /// <summary>
        ///     Returns the <see cref="ApplicabilityContextKey" /> values that produce a
        ///     <see cref="ContextMatch.Positive">positive match</see> with the given
        ///     <paramref name="context" />.
        /// </summary>
        /// <param name="context">
        ///     The metadata context which steers the selection mechanism for the
        ///     generated applicability context keys.
        /// </param>
        /// <returns>
        ///     An immutable enumeration of context key values representing the combinations of views
        ///     that have positive matches within the given context.
        /// </returns>
        public IEnumerable<ApplicabilityContextKey> Create(CompositeMetadataContext context)
        {
            // The caller's context comes first and the decorator's context is appended to it; a
            // null argument fails here with a NullReferenceException, not an
            // ArgumentNullException.
            return _provider.Create(context.Append(_context));
        }

        #endregion
    }
}
