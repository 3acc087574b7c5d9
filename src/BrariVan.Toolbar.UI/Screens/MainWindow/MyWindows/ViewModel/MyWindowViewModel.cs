/*
 * View model for one entry in a window list. It holds the window's id, title, pinned, selected and
 * visible state, and chooses an icon once when it is built. It also builds a context menu whose
 * every command passes the same window id to the workspace manager. Pin and unpin are mirror
 * images: each one's visibility and can-execute depend on _isPinned, and the IsPinned setter keeps
 * both in step. Each settable property raises a change notification only when its value actually
 * changes.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Foundation.UI.Common;
using BrariVan.Toolbar.Foundation.UI.Framework;
using BrariVan.Toolbar.Foundation.UI.Framework.ContextMenu;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.MyWindows.ViewModel
{
    public class MyWindowViewModel : NotifyPropertyChanged, IMyWindowViewModel
    {
        private bool _isVisible  = true;
        private bool _isPinned;
        private string _title;
        private bool _isSelected;

        /// <summary>
        /// Both icons are read from the application resources on every access, and the cast fails
        /// if a key holds something other than a DrawingImage.
        /// </summary>
        private static DrawingImage WindowActive => (DrawingImage)Application.Current.Resources["WindowActive"];
        private static DrawingImage WindowInactive => (DrawingImage)Application.Current.Resources["WindowInactive"];

        public MyWindowViewModel(UiKey id, string title, bool isActive, bool isPinned, IWorkspaceManager workspaceManager)
        {
            this.Id = id;
            // The field is set directly, not through IsPinned, because that setter calls
            // UpdatePinVisibility, which dereferences PinCommand and UnpinCommand, and they are
            // still null at this point.
            _isPinned = isPinned;
            this.Title = title;

            // Icon has no setter, so an item keeps the icon chosen here; MyWindowsViewModel passes
            // true for running windows and false for saved ones.
            this.Icon = isActive ? WindowActive : WindowInactive;

            // The local state is flipped before the manager call, so the menu swaps Pin for Unpin
            // at once. The can-execute lambdas read the field at query time, not the constructor
            // argument.
            var pinCommand = new DelegateCommand(() =>
                {
                    this.IsPinned = true;
                    workspaceManager.PinWindow(id);
                },
                () => !_isPinned);

            var unPinCommand = new DelegateCommand(() =>
                {
                    this.IsPinned = false;
                    workspaceManager.UnpinWindow(id);
                },
                () => _isPinned);

            this.PinCommand = new ContextMenuCommand("pin", "Add to Favorite Views", pinCommand)
            {
                Visible = !_isPinned                                                                    // PinCommand (add to favorite) is only visible if the window is not pinned (that would be called UnpinCommand - remove from favorite)
            };

            this.UnpinCommand = new ContextMenuCommand("unpin", "Remove from Favorite Views", unPinCommand)
            {
                Visible = _isPinned                                                                     // UnpinCommand (remove from favorite) is only visible if the window is pinned (that would be called PinCommand)
            };

            // The same command instance serves both as the LaunchCommand property and as the "Open
            // View" menu entry.
            this.LaunchCommand = new DelegateCommand(() => workspaceManager.ActivateWindow(id));
            
            // Share and Rename pass the isActive value captured here, so an item built as saved
            // keeps reporting false.
            this.ContextMenu = new ContextMenuRoot(
                new ContextMenuCommand("launch", "Open View", this.LaunchCommand)
                {
                    Icon = ContextMenuItem.EnterIcon
                },

                this.PinCommand,
                this.UnpinCommand,

                new ContextMenuCommand("share", "Share View", new DelegateCommand(() => workspaceManager.ShareWindow(id,isActive))),
                new ContextMenuCommand("rename", "Rename", new DelegateCommand(() => workspaceManager.RenameWindow(id,isActive))),
                new ContextMenuSeparator(),
                new ContextMenuCommand("delete", "Delete", new DelegateCommand(() => workspaceManager.DeleteWindow(id)))
                {
                    Icon = ContextMenuItem.DeleteIcon
                }
            );
        }

        public UiKey Id { get; }

        public string Title
        {
            get => _title;
            set
            {
                if (value == _title)
                {
                    return;
                }

                _title = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// The menu state is updated before the notification fires, so anything reacting to
        /// IsPinned already sees the matching Pin or Unpin entry.
        /// </summary>
        public bool IsPinned
        {
            get => _isPinned;
            set
            {
                if (value == _isPinned)
                {
                    return;
                }

                _isPinned = value;
                UpdatePinVisibility();
                this.OnPropertyChanged();
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (value == _isSelected)
                {
                    return;
                }

                _isSelected = value;
                this.OnPropertyChanged();
            }
        }


        public DrawingImage Icon { get; }

        public IContextMenuRoot ContextMenu { get; }

        public IContextMenuCommand PinCommand { get; }
        public IContextMenuCommand UnpinCommand { get; }

        public ICommand LaunchCommand { get; }

        /// <summary>
        /// The casts back to DelegateCommand hold only because the constructor wrapped both menu
        /// commands in DelegateCommand. RaiseCanExecuteChanged makes bound controls re-query the
        /// lambdas that read _isPinned.
        /// </summary>
        private void UpdatePinVisibility()
        {
            this.PinCommand.Visible = !this.IsPinned;
            ((DelegateCommand)this.PinCommand.Command).RaiseCanExecuteChanged();
            this.UnpinCommand.Visible = this.IsPinned;
            ((DelegateCommand)this.UnpinCommand.Command).RaiseCanExecuteChanged();
        }

        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                if (value == _isVisible)
                {
                    return;
                }

                _isVisible = value;
                this.OnPropertyChanged();
            }
        }
    }
}
