/*
 * Provides sample window entries for design-time views. The constructor sets the title and the pin
 * state. It picks the icon from application resources by open state and builds a fixed six-entry
 * context menu. PinCommand and UnpinCommand read IsPinned only once, at construction, so setting
 * IsPinned later raises a change notification but leaves both commands as they were. LaunchCommand
 * is never assigned and stays null. IsVisible, Title and IsSelected are plain properties that
 * raise no notification.
 */
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Foundation.UI.Common;
using BrariVan.Toolbar.Foundation.UI.Framework;
using BrariVan.Toolbar.Foundation.UI.Framework.ContextMenu;
using BrariVan.Toolbar.UI.Screens.MainWindow.MyWindows.ViewModel;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.MyWindows.DesignTime
{
    public class DesignMyWindowViewModel : NotifyPropertyChanged, IMyWindowViewModel
    {
        private bool _isPinned;
        /// <summary>
        /// Each read looks the brush up again in Application.Current.Resources; the value is not
        /// cached.
        /// </summary>
        private static DrawingImage WindowActive => (DrawingImage) System.Windows.Application.Current.Resources["WindowActive"];
        private static DrawingImage WindowInactive => (DrawingImage) System.Windows.Application.Current.Resources["WindowInactive"];

        public bool IsVisible { get; set; } = true;
        
        public DesignMyWindowViewModel(string title, bool isOpened, bool pinned = false)
        {
            Id = UiKey.Empty;
            Title = title;
            _isPinned = pinned;
            // For example, isOpened true gives the WindowActive icon.
            Icon = isOpened ? WindowActive : WindowInactive;
            
            // The last argument is !IsPinned here and IsPinned on the next line, so exactly one of
            // the two commands gets true. With pinned false, Pin gets true and Unpin gets false.
            PinCommand = new ContextMenuCommand("pin", "Add to Favorite Views", null, !IsPinned);
            UnpinCommand = new ContextMenuCommand("unpin", "Remove from Favorite Views", null, IsPinned);
            
            // The array order is the menu order. The Pin and Unpin instances placed here are the
            // same ones the properties expose.
            ContextMenu = new ContextMenuRoot(new IContextMenuItem[]
            {
                new ContextMenuCommand("launch", "Open View"),
                PinCommand,
                UnpinCommand,
                new ContextMenuCommand("share", "Share View"),
                new ContextMenuCommand("rename", "Rename"),
                new ContextMenuCommand("delete", "Delete")
            });
        }

        //Empty Id for design-time only
        public UiKey Id { get; }

        public string Title { get; set; }

        public bool IsPinned
        {
            get => _isPinned;
            set
            {
                // Returning on an unchanged value avoids raising a redundant change notification.
                if (value == _isPinned)
                    return;

                _isPinned = value;
                OnPropertyChanged("IsPinned");
            }
        }

        public ICommand LaunchCommand { get; }

        public DrawingImage Icon { get; }

        public IContextMenuRoot ContextMenu { get; }

        /// <summary>
        /// Reads through to the root's Children, so it lists the six entries built in the
        /// constructor.
        /// </summary>
        public IEnumerable<IContextMenuItem> ContextMenuCommands => ContextMenu.Children;

        public IContextMenuCommand PinCommand { get; }

        public IContextMenuCommand UnpinCommand { get; }

        public bool IsSelected { get; set; }
     }
}
