/*
 * Prerequisite keyed by a UiKey whose resolved type is Nothing. Every instance, ProviderKey
 * included, converts to ProviderKey, which is built with UiKey.Empty.
 */
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.UI.Contracts.Prerequisites
{
    public class UiComponentRootBuildingCompletionPrerequisite : KeyedPrerequisite<UiKey, Nothing>
    {
        public UiComponentRootBuildingCompletionPrerequisite(UiKey key) : base(key)
        {
        }

        public static readonly UiComponentRootBuildingCompletionPrerequisite ProviderKey = new UiComponentRootBuildingCompletionPrerequisite(UiKey.Empty);

        protected override BasePrerequisite ConvertToProviderKey()
        {
            return ProviderKey;
        }
    }
}
