/*
 * Maps each kind of menu model to its view model, and the builder calls it once per node while
 * walking the menu tree. Commands receive only the scheduler of the UI task factory, regions
 * receive the whole factory, and separators receive neither. CreateSeparator and
 * CreateSeparatorHeader build the same type from the same arguments and differ only in the
 * isHeader flag.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GarlaTro.Magneto.UI.Menu.Models;
using GarlaTro.UI.Contracts.Menuitem;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.UI.Menu.ViewModels
{
    internal sealed class MagnetoMenuItemViewModelFactory : IMagnetoMenuItemViewModelFactory
    {
        public IMagnetoMenuCommandViewModel CreateCommand(UiKey key, ICommandMenuItemModel component, TaskFactory uiTaskFactory, object commandParameter)
        {
            // No tag or shortcut is passed, so both stay null on the command view model.
            return new MagnetoMenuCommandViewModel(key, component, uiTaskFactory.Scheduler, commandParameter);
        }

        public IMagnetoMenuRegionViewModel CreateRegion(ISubMenuItemModel component, TaskFactory uiTaskFactory, IEnumerable<IMagnetoMenuItemViewModel> items)
        {
            return new MagnetoMenuRegionViewModel(component, uiTaskFactory, items);
        }

        public IMagnetoMenuSeparatorViewModel CreateSeparator(ISeparatorMenuItemModel component, TaskFactory uiTaskFactory, IEnumerable<IMagnetoMenuItemViewModel> items)
        {
            // Separator view models take no task factory because they remove destroyed items
            // synchronously. Passing false gives a plain separator, whose visibility depends on
            // the next visible item in the list.
            return new MagnetoMenuSeparatorViewModel(component, items, false);
        }

        public IMagnetoMenuSeparatorViewModel CreateSeparatorHeader(ISeparatorMenuItemModel component, TaskFactory uiTaskFactory, IEnumerable<IMagnetoMenuItemViewModel> items)
        {
            // Passing true makes visibility depend on a non-empty title instead of on what follows
            // in the list.
            return new MagnetoMenuSeparatorViewModel(component, items, true);
        }
    }
}
