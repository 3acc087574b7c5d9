/*
 * Holds the bindable state and actions of one application tile: descriptive text, category, icon,
 * screenshot, locations, secondary logins and open app views. It also exposes commands to launch
 * the app, launch it as another login, show more information, delete it, manage shortcuts, manage
 * My Apps membership and manage launch on startup. Change notification lets bound views refresh
 * state such as IsLaunching or IsSelected. The tile is IDisposable, so whoever creates a tile must
 * dispose it when it is discarded.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Toolbar.Foundation.UI.Framework;
using BrariVan.Toolbar.Foundation.UI.Framework.ContextMenu;
using BrariVan.Toolbar.Foundation.UI.MyApps.Location;
using BrariVan.Toolbar.Foundation.UI.MyApps.SecondaryLogin;
using System;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Media;
using UiKey = BrariVan.Shell.Contracts.Modularity.UiKey;

namespace BrariVan.Toolbar.Foundation.UI.MyApps.App
{
    public interface IAppIconViewModel : INotifyPropertyChanged, IVisibleItem, IDisposable, IHasContextMenu
    {
        string Name { get; }
        string? DisplayName { get; }
        string AppVersion { get; }
        string Description { get; }

        /// <summary>
        /// Name of the app default location
        /// </summary>
        string? DefaultLocationName { get; }
        AppCategory Category { get; }
        /// <summary>
        /// Built-in locations are kept in a separate array from CustomLocations.
        /// </summary>
        ILocationViewModel[] PredefinedLocations { get; }
        ILocationViewModel[] CustomLocations { get; }
        ILoginItemViewModel[] SecondaryLogins { get; }
        /// <summary>
        /// Unlike the other collections this one is settable, so the list of app views can be
        /// replaced after the tile is created.
        /// </summary>
        IWindowMenuEntry[] AppViews { get; set; }


        /// <summary>
        /// It's used just for My Apps
        /// </summary>
        int Position { get; }
        bool IsShortcut { get; }
        bool IsFeatured { get; }
        bool LaunchOnStartup { get; }
        bool IsLocationChangeable { get; }
        IPresentableAppImageViewModel Icon { get; }
        ImageSource Screenshot { get; }
        IToolbarApp App { get; }
        ICommand LaunchCommand { get; }
        /// <summary>
        /// The command parameter is the secondary login item to launch with. The command is
        /// asynchronous, which lets callers await the launch.
        /// </summary>
        IAsyncCommand<ILoginItemViewModel> LaunchAsCommand { get; }

        /// <summary>
        /// Opens the additional info window
        /// </summary>
        ICommand ShowMoreInfoCommand { get; }
        ICommand DeleteCommand { get; }
        ICommand RemoveFromShortcutsCommand { get; }
        ICommand SwitchLaunchOnStartupCommand { get; }
        /// <summary>
        /// Set from outside, together with IsFilteredOut, and independent of IsVisible.
        /// </summary>
        bool IsSelected { get; set; }
        bool CanLaunch { get; }
        bool SuppressAutoLaunch { get; }
        bool IsLaunching { get; }
        bool IsFilteredOut { get; set; }
        string? SearchText { get; }
        bool IsInMyApps { get; }
        ICommand AddToMyAppsCommand { get; }
        ICommand RemoveFromMyAppsCommand { get; }
        bool SupportMenuVisible { get; }
        /// <summary>
        /// The parameter is the UI key of the view to open, which matches the type of WindowId on
        /// the entries in AppViews.
        /// </summary>
        ICommand<UiKey> OpenViewCommand { get; }
        /// <summary>
        /// Both badges are exposed as display-ready strings rather than as numbers.
        /// </summary>
        string AppViewsCountBadge { get; }
        string AppViewsAvailableBadge { get; }
        ICommand LinkedSecondaryLoginsHelpCommand { get; }
        bool IsHelpCenterAvailable { get; }
    }
}
