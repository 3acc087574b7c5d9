/*
 * Base for close-result prerequisites; it wraps an inner prerequisite and forwards metadata
 * visitors to it. The protected constructor requires a non-null inner prerequisite, while the
 * private one leaves it null for ProviderKey.
 */
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.UI.Contracts.Prerequisites
{
    public class UiFactoryCloseResultPrerequisite<TFactory> : Prerequisite<TFactory>
    {
        private readonly BasePrerequisite _basicPrerequisite;

        protected UiFactoryCloseResultPrerequisite(BasePrerequisite basicPrerequisite)
        {
            Guard.ArgumentIsNotNull(basicPrerequisite, nameof(basicPrerequisite));

            _basicPrerequisite = basicPrerequisite;
        }

        UiFactoryCloseResultPrerequisite()
        {
            _basicPrerequisite = null;
        }

        /// <summary>
        /// Each closed type gets its own static instance, but ConvertToProviderKey returns only the
        /// IUiFactory one, so all close-result prerequisites share that key.
        /// </summary>
        public static readonly Prerequisite<IUiFactory> ProviderKey = new UiFactoryCloseResultPrerequisite<IUiFactory>();

        protected override void AcceptCore(IMetadataVisitor visitor)
        {
            // The null check lets the keyless ProviderKey accept a visitor and do nothing.
            _basicPrerequisite?.Accept(visitor);
        }

        protected override BasePrerequisite ConvertToProviderKey()
        {
            return UiFactoryCloseResultPrerequisite<IUiFactory>.ProviderKey;
        }
    }
}
