/*
 * Holds one menu item action: a key and a command fixed at construction, plus an icon and a
 * tooltip that can change later.
 */
#region Using Directives
  using System.Windows.Input;
  using BrariVan.Common;
  using GarlaTro.UI.Contracts.Menuitem;
  using BrariVan.Shell.Contracts.Modularity;
#endregion

namespace GarlaTro.Magneto.UI.Menu.ViewModels
{
    internal class BaseMagnetoMenuItemAction : NotificationModel, IMagnetoMenuItemAction
    {
        private object _icon;
        private string _tooltip;

        /// <summary>
        /// Fields are assigned directly here, bypassing UpdateProperty during construction.
        /// </summary>
        public BaseMagnetoMenuItemAction(UiKey actionKey, string tooltip, ICommand command, object icon)
        {
            this.ActionKey = actionKey;
            _icon = icon;
            _tooltip = tooltip;
            this.Command = command;
        }

        public UiKey ActionKey { get; private set; }

        public object Icon
        {
            get
            {
                return _icon;
            }
            set
            {
                // Both setters go through UpdateProperty with the backing field by ref and a
                // selector that names the property.
                this.UpdateProperty(() => this.Icon, ref _icon, value);
            }
        }

        public string Tooltip
        {
            get
            {
                return _tooltip;
            }
            set
            {
                UpdateProperty(() => this.Tooltip, ref _tooltip, value);
            }
        }

        public ICommand Command { get; private set; }
    }
}
