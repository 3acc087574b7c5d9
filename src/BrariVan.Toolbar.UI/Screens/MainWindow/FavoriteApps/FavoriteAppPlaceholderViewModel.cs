using System;
using System.Windows.Input;
using BrariVan.Toolbar.Foundation.UI;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Toolbar.Foundation.UI.MyApps.App;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.FavoriteApps
{
    /// <summary>
    /// One numbered favourite slot: holds the pinned app's icon (null when empty), lights up while a
    /// drop over it is valid, and its command asks for an app to pin at its position.
    /// </summary>
    public class FavoriteAppPlaceholderViewModel : ViewModelBase
    {
        private IAppIconViewModel _appIcon;
        private bool _highlightDropArea;

        public FavoriteAppPlaceholderViewModel(int position, Action<int> addShortcut)
        {
            Position = position;
            AddShortcutCommand = new ActionCommand(() => addShortcut(Position));
        }

        public int Position { get; }

        public ICommand AddShortcutCommand { get; }

        public IAppIconViewModel AppIcon
        {
            get { return _appIcon; }
            set
            {
                _appIcon = value;
                OnPropertyChanged(nameof(AppIcon));
            }
        }

        public bool HighlightDropArea
        {
            get { return _highlightDropArea; }
            set
            {
                _highlightDropArea = value;
                OnPropertyChanged(nameof(HighlightDropArea));
            }
        }
    }
}
