using BrariVan.Shell.Core.Modularity;
using BrariVan.Shell.Core.Modularity.Controllers;

namespace GarlaTro.Magneto.UI.Windows
{
    /// <summary>
    /// A component that holds tab components (a window or the tab control region inside it): tabs
    /// are added, initialized and removed through it.
    /// </summary>
    internal interface IMagnetoTabParentComponent :
        IUiComponent,
        IContainerController<IMagnetoTabComponent>
    {
    }
}
