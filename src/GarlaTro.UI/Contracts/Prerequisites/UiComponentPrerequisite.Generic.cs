/*
 * Prerequisite keyed by a component UiKey that resolves a TController. The private constructor
 * builds a keyless ProviderKey for each closed type. ConvertToProviderKey ignores that instance
 * and returns UiComponentPrerequisite.ProviderKey, the instance for object, so every TController
 * shares one provider key.
 */
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.UI.Contracts.Prerequisites
{
    public sealed class UiComponentPrerequisite<TController> : KeyedPrerequisite<UiKey, TController> where TController : class
    {
        public UiComponentPrerequisite(UiKey componentKey)
            : base(componentKey)
        {
        }

        UiComponentPrerequisite()
        {
        }

        public static readonly UiComponentPrerequisite<TController> ProviderKey = new UiComponentPrerequisite<TController>();

        protected override BasePrerequisite ConvertToProviderKey()
        {
            return UiComponentPrerequisite.ProviderKey;
        }
    }
}
