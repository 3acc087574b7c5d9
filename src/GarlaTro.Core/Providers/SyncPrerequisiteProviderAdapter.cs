/*
 * Adapts a synchronous prerequisite provider to the synchronous adapter base by forwarding each
 * value request to it unchanged, with no check on the prerequisite's kind.
 */
using BrariVan.Common;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Core.Providers
{
    internal sealed class SyncPrerequisiteProviderAdapter<TPrerequisite> : BaseSyncPrerequisiteProviderAdapter<TPrerequisite>
    {
        private readonly ISyncPrerequisiteProvider<TPrerequisite> _provider;

        public SyncPrerequisiteProviderAdapter(ISyncPrerequisiteProvider<TPrerequisite> provider)
        {
            Guard.ArgumentIsNotNull(provider, "provider", null);
            _provider = provider;
        }

        protected override TPrerequisite GetValue(IPrerequisite prerequisite)
        {
            return _provider.GetValue(prerequisite);
        }
    }
}
