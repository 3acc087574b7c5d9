/*
 * A command menu item that also holds an observable list of item actions, which starts empty, and
 * an IsActive flag fixed at construction. Everything else comes from MagnetoMenuCommandViewModel,
 * including the always-visible rule and command disposal. No shortcut is passed to the base, so it
 * stays null.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using GarlaTro.Magneto.UI.Menu.Models;
using GarlaTro.UI.Contracts.Menuitem;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.UI.Menu.ViewModels
{
    internal sealed class MagnetoMenuLayoutViewModel : MagnetoMenuCommandViewModel, IMagnetoMenuLayoutViewModel
    {
        public MagnetoMenuLayoutViewModel(UiKey key, ICommandMenuItemModel component, TaskScheduler scheduler, object commandParameter, bool isActive,
            object tag = null)
            : base(key, component, scheduler, commandParameter, tag)
        {
            MenuItemActions = new ObservableCollection<IMagnetoMenuItemAction>();
            IsActive = isActive;
        }

        public ObservableCollection<IMagnetoMenuItemAction> MenuItemActions { get; private set; }

        public bool IsActive { get; private set; }
    }
}
