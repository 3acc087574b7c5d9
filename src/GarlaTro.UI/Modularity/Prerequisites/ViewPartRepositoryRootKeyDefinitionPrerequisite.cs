using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.UI.Modularity.Prerequisites
{
    /// <summary>
    /// Each module that owns a view part repository defines its root key; the UI core reads them
    /// all together, so the prerequisite is Multiple.
    /// </summary>
    public class ViewPartRepositoryRootKeyDefinitionPrerequisite : Prerequisite<UiKey>
    {
        public ViewPartRepositoryRootKeyDefinitionPrerequisite() : base(PrerequisiteOptions.Multiple)
        {
        }
    }
}
