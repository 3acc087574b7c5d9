/*
 * Declares a keyed prerequisite for a view part repository, keyed by a root component UiKey, whose
 * provider-side form is one shared keyless instance.
 */
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.UI.Modularity.Prerequisites
{
    public sealed class ViewPartRepositoryPrerequisite : KeyedPrerequisite<UiKey, ViewParts.IViewPartRepository>
    {
        /// <summary>
        /// Built with the private keyless constructor; every keyed instance converts to this
        /// object, so all root keys map to the same provider key.
        /// </summary>
        public static readonly ViewPartRepositoryPrerequisite ProviderKey = new ViewPartRepositoryPrerequisite();

        public ViewPartRepositoryPrerequisite(UiKey rootComponentKey) : base(rootComponentKey)
        {
        }

        private ViewPartRepositoryPrerequisite()
        {
        }

        protected override BasePrerequisite ConvertToProviderKey()
        {
            return ProviderKey;
        }
    }
}
