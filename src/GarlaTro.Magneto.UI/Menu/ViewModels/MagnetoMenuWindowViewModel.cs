/*
 * A command menu item for a window entry. On top of the command behavior it holds an observable
 * list of item actions, which starts empty, a favorites toggle action, a subtitle taken from
 * appName and an IsActive flag. The action, subtitle and flag are fixed at construction; only the
 * contents of the action list can change afterward.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using GarlaTro.Magneto.UI.Menu.Models;
using GarlaTro.UI.Contracts.Menuitem;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.UI.Menu.ViewModels
{
    internal sealed class MagnetoMenuWindowViewModel : MagnetoMenuCommandViewModel, IMagnetoMenuWindowViewModel
    {
        public MagnetoMenuWindowViewModel(UiKey key, ICommandMenuItemModel component, TaskScheduler scheduler, object commandParameter,
            IMagnetoMenuFavoritesToggleAction favoriteAction, string appName, bool isActive, object tag = null)
            : base(key, component, scheduler, commandParameter, tag)
        {
            MenuItemActions = new ObservableCollection<IMagnetoMenuItemAction>();
            FavoriteAction = favoriteAction;
            // The application name becomes the item's SubTitle.
            SubTitle = appName;
            IsActive = isActive;
        }

        public ObservableCollection<IMagnetoMenuItemAction> MenuItemActions { get; private set; }
        public IMagnetoMenuFavoritesToggleAction FavoriteAction { get; private set; }
        public bool IsActive { get; private set; }
    }
}
