using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.UI.Modularity.Prerequisites
{
    /// <summary>
    /// Resolved when it is registered, since the root key must be defined before keyed repository
    /// prerequisites use it.
    /// </summary>
    public class ViewPartRepositoryRootKeyDefinitionPrerequisite : Prerequisite<UiKey>
    {
        public ViewPartRepositoryRootKeyDefinitionPrerequisite() : base(PrerequisiteOptions.OnRegistration)
        {
        }
    }
}
