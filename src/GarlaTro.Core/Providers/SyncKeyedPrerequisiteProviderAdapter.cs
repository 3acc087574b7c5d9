/*
 * Adapts a synchronous keyed provider to the synchronous adapter base by passing it only
 * prerequisites that carry a key of type TKey.
 */
using BrariVan.Common;
using GarlaTro.Contracts.Exceptions;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Core.Providers
{
    internal sealed class SyncKeyedPrerequisiteProviderAdapter<TKey, TPrerequisite> : BaseSyncPrerequisiteProviderAdapter<TPrerequisite>
    {
        private readonly ISyncKeyedPrerequisiteProvider<TKey, TPrerequisite> _provider;

        public SyncKeyedPrerequisiteProviderAdapter(ISyncKeyedPrerequisiteProvider<TKey, TPrerequisite> provider)
        {
            Guard.ArgumentIsNotNull(provider, "provider", null);
            _provider = provider;
        }

        protected override TPrerequisite GetValue(IPrerequisite prerequisite)
        {
            // Prerequisites not implementing IKeyedPrerequisite<TKey> are rejected with a
            // PrerequisiteProviderException naming their runtime type, rather than reaching the
            // provider.
            IKeyedPrerequisite<TKey> keyedPrerequisite = prerequisite as IKeyedPrerequisite<TKey>;
            if (keyedPrerequisite == null)
            {
                throw new PrerequisiteProviderException(prerequisite.GetType());
            }
            return _provider.GetValue(keyedPrerequisite);
        }
    }
}
