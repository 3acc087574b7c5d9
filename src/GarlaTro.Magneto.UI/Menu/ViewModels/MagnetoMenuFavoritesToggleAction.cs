/*
 * Pairs an action key and command, fixed after construction, with a favourite flag that bindings
 * can observe.
 */
using System.Windows.Input;
using GarlaTro.UI.Contracts.Menuitem;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.UI.Menu.ViewModels
{
    /// <summary>
    /// Favourite toggle for a menu entry; setting IsFavorite raises a change notification through
    /// UpdateProperty.
    /// </summary>
    internal class MagnetoMenuFavoritesToggleAction : NotificationModel, IMagnetoMenuFavoritesToggleAction
    {
        private bool _isFavorite;

        public MagnetoMenuFavoritesToggleAction(UiKey actionKey, ICommand command, bool isFavorite)
        {
            ActionKey = actionKey;
            Command = command;
            // Writing the field directly means the initial value raises no change notification.
            _isFavorite = isFavorite;
        }

        public UiKey ActionKey { get; private set; }
        public ICommand Command { get; private set; }

        public bool IsFavorite
        {
            get { return _isFavorite; }
            // The lambda supplies the property name for the notification, and the ref lets
            // UpdateProperty write the backing field.
            set { UpdateProperty(() => IsFavorite, ref _isFavorite, value); }
        }
    }
}
