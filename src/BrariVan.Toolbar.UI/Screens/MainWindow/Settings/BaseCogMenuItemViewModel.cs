/*
 * Serves as the abstract base for cog-menu items. It holds text, tooltip, visibility, checked and
 * checkable state as change-notifying properties, and each setter raises PropertyChanged only when
 * the value differs. Subclasses supply the command and set text, tooltip and checkability through
 * protected setters, while IsVisible and IsChecked can be set publicly. Items start visible, and
 * Bold is false unless a subclass overrides it.
 */
using System.Windows.Input;
using BrariVan.Toolbar.Foundation.UI;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.Settings
{
    public abstract class BaseCogMenuItemViewModel : ViewModelBase, ICogMenuItemViewModel
    {
        private string _text;
        private string _tooltip;
        private bool _isVisible;
        private bool _isChecked;
        private bool _isCheckable;

        /// <summary>
        /// The command takes the modifier keys held when the item is invoked.
        /// </summary>
        public abstract IAsyncCommand<ModifierKeys> Command { get; }

        protected BaseCogMenuItemViewModel()
        {
            // Setting this through the property moves the default false to true, which raises
            // PropertyChanged during construction.
            IsVisible = true;
        }

        public string Text
        {
            get => _text;
            protected set
            {
                // String == compares by value, so assigning the same text again raises no
                // notification.
                if (value == _text) return;
                _text = value;
                OnPropertyChanged(nameof(Text));
            }
        }

        public string Tooltip
        {
            get => _tooltip;
            protected set
            {
                if (value == _tooltip) return;
                _tooltip = value;
                OnPropertyChanged(nameof(Tooltip));
            }
        }

        public virtual bool Bold => false;

        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                if (value == _isVisible) return;
                _isVisible = value;
                OnPropertyChanged(nameof(IsVisible));
            }
        }

        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                if (value == _isChecked) return;
                _isChecked = value;
                OnPropertyChanged(nameof(IsChecked));
            }
        }

        public bool IsCheckable
        {
            get => _isCheckable;
            protected set
            {
                if (value == _isCheckable) return;
                _isCheckable = value;
                OnPropertyChanged(nameof(IsCheckable));
            }
        }
    }
}
