using System.Collections.Generic;
using System.Threading.Tasks;
using GarlaTro.Magneto.UI.Menu.MenuViewPart;
using GarlaTro.Magneto.UI.Menu.Models;
using GarlaTro.UI.Contracts.Menuitem;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.UI.Menu.ViewModels
{
    /// <summary>
    /// Makes the view model of each kind of menu element.
    /// </summary>
    internal interface IMagnetoMenuItemViewModelFactory
    {
        IMagnetoMenuCommandViewModel CreateCommand(UiKey key, ICommandMenuItemModel component, TaskFactory uiTaskFactory, object commandParameter);

        IMagnetoMenuRegionViewModel CreateRegion(ISubMenuItemModel component, TaskFactory uiTaskFactory, IEnumerable<IMagnetoMenuItemViewModel> items);

        IMagnetoMenuSeparatorViewModel CreateSeparator(ISeparatorMenuItemModel component, TaskFactory uiTaskFactory, IEnumerable<IMagnetoMenuItemViewModel> items);

        IMagnetoMenuSeparatorViewModel CreateSeparatorHeader(ISeparatorMenuItemModel component, TaskFactory uiTaskFactory, IEnumerable<IMagnetoMenuItemViewModel> items);
    }

    /// <summary>
    /// Builds the view model of a whole menu from its menu view part tree.
    /// </summary>
    internal interface IMagnetoMenuViewModelBuilder
    {
        IMagnetoMenuRegionViewModel Build(IMenuViewPart viewPart);
    }
}
