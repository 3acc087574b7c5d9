/*
 * Composes a provider with an interceptor; both are required and fixed at construction.
 */
using BrariVan.Common;
using System.Collections.Generic;
using GarlaTro.Contracts.Metadata;

namespace GarlaTro.Contracts
{
    /// <summary>
    /// A provider that passes the metadata of another provider through an interceptor
    /// </summary>
    public sealed class InterceptingMetadataProvider : IMetadataProvider
    {
        readonly IMetadataProvider _target;
        readonly IMetadataInterceptor _interceptor;

        public InterceptingMetadataProvider(IMetadataProvider target, IMetadataInterceptor interceptor)
        {
            Guard.ArgumentIsNotNull(target, "target");
            Guard.ArgumentIsNotNull(interceptor, "interceptor");

            _target = target;
            _interceptor = interceptor;
        }

        public IEnumerable<BaseMetadata> GetMetadata()
        {
            // Nothing is cached: each call fetches the target's metadata anew and returns whatever
            // the interceptor makes of the whole sequence.
            return _interceptor.Intercept(_target.GetMetadata());
        }
    }
}
