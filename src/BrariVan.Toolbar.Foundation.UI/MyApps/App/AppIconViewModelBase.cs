/*
 * Holds the bindable state of one app tile as a WPF view model. Each settable property keeps a
 * private backing field and raises a property change notification only when the new value differs
 * from the stored one. Derived classes fill most values and commands through protected setters.
 * AppViews, IsSelected, IsFilteredOut and IsVisible have public setters, so outside code can
 * change them too. The two badge strings keep no state of their own; they are computed from the
 * AppViews array on every read, so the AppViews setter also announces them. Members that depend on
 * the concrete app, such as Icon, App, CanLaunch and Dispose, are abstract.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.UI.Common;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Toolbar.Foundation.UI.Framework;
using BrariVan.Toolbar.Foundation.UI.MyApps.Location;
using BrariVan.Toolbar.Foundation.UI.MyApps.SecondaryLogin;
using BrariVan.Toolbar.Foundation.UI.Framework.ContextMenu;
using BrariVan.Toolbar.Foundation.UI.SplashScreen;
using static System.String;

namespace BrariVan.Toolbar.Foundation.UI.MyApps.App
{
    /// <summary>
    /// The ContextMenu property below satisfies the context menu contract and stays null until a
    /// derived class assigns a menu through its protected setter.
    /// </summary>
    public abstract class AppIconViewModelBase : NotifyPropertyChanged, IAppIconViewModel, IHasContextMenu
    {
        private bool _supportMenuVisible;
        public bool SupportMenuVisible
        {
            get => _supportMenuVisible;
            protected set
            {
                // The equality guard keeps a repeated assignment of the same value from raising
                // PropertyChanged, so bindings refresh only on a real change; every setter in this
                // class follows this pattern.
                if (value == _supportMenuVisible)
                {
                    return;
                }

                _supportMenuVisible = value;
                OnPropertyChanged();
            }
        }

        public abstract string AppVersion { get; }

        /// <summary>
        /// These backing fields are private, so derived classes can change them only through the
        /// property setters, which keeps every change announced to bindings.
        /// </summary>
        private IWindowMenuEntry[] _appViews;
        private string _name;
        private string _displayName;
        private string _description;
        private string _defaultLocationName;
        private AppCategory _category;
        private ILocationViewModel[] _predefinedLocations;
        private ILocationViewModel[] _customLocations;
        private ILoginItemViewModel[] _secondaryLogins;
        private ILoginItemViewModel[] _linkedSecondaryLogins;
        private IContextMenuRoot _contextMenu;
        private int _position;
        private bool _isShortcut;
        private bool _isFeatured;
        private bool _launchOnStartup;
        private ICommand _launchCommand;
        private IAsyncCommand<ILoginItemViewModel> _launchAsCommand;
        private IAsyncCommand _newLoginCommand;
        private ICommand _showMoreInfoCommand;
        private ICommand _deleteCommand;
        private ICommand _removeFromShortcutsCommand;
        private ICommand _switchLaunchOnStartupCommand;
        private bool _isSelected;
        private bool _isLaunching;
        private bool _isFilteredOut;
        private string _searchText;
        private bool _isInMyApps;
        private ICommand _addToMyAppsCommand;
        private ICommand _removeFromMyAppsCommand;
        private ICommand<UiKey> _openViewCommand;

        public abstract bool IsLocationChangeable { get; }

        public abstract IPresentableAppImageViewModel Icon { get; }

        public abstract System.Windows.Media.ImageSource Screenshot { get; }

        public abstract IToolbarApp App { get; }

        [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
        public string Name
        {
            get => _name;
            protected set
            {
                // String equality here is ordinal, and null and an empty string count as different
                // values, so switching between them raises a notification.
                if (value == _name) return;
                _name = value;
                OnPropertyChanged();
            }
        }

        //used in DesignAppIconViewModel
        [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
        public string DisplayName
        {
            get => _displayName;
            protected set
            {
                if (value == _displayName) return;
                _displayName = value;
                OnPropertyChanged();
            }
        }

        public string Description
        {
            get => _description;
            protected set
            {
                if (value == _description) return;
                _description = value;
                OnPropertyChanged();
            }
        }

        public string DefaultLocationName
        {
            get => _defaultLocationName;
            protected set
            {
                if (value == _defaultLocationName) return;
                _defaultLocationName = value;
                OnPropertyChanged();
            }
        }
    
        //used in DesignAppIconViewModel
        [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
        public AppCategory Category
        {
            get => _category;
            protected set
            {
                // Static object.Equals treats two nulls as equal and a single null as different.
                // When both values are set it defers to AppCategory's Equals, which is reference
                // equality unless that type overrides it.
                if (Equals(value, _category))
                {
                    return;
                }
                _category = value;
                OnPropertyChanged();
            }
        }
    
        [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
        public ILocationViewModel[] PredefinedLocations
        {
            get => _predefinedLocations;
            protected set
            {
                // For arrays Equals is reference equality. Assigning a new array with the same
                // elements still replaces the field and notifies, so a caller that wants no
                // refresh must keep the same array instance.
                if (Equals(value, _predefinedLocations)) return;
                _predefinedLocations = value;
                OnPropertyChanged();
            }
        }
    
        [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
        public ILocationViewModel[] CustomLocations
        {
            get => _customLocations;
            protected set
            {
                if (Equals(value, _customLocations)) return;
                _customLocations = value;
                OnPropertyChanged();
            }
        }
    
        [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
        public ILoginItemViewModel[] SecondaryLogins
        {
            get => _secondaryLogins;
            protected set
            {
                if (Equals(value, _secondaryLogins)) return;
                _secondaryLogins = value;
                OnPropertyChanged();
            }
        }

        public ILoginItemViewModel[] LinkedSecondaryLogins
        {
            get => _linkedSecondaryLogins;
            protected set
            {
                if (Equals(value, _linkedSecondaryLogins)) return;
                _linkedSecondaryLogins = value;
                OnPropertyChanged();
            }
        }

        //used in DesignAppIconViewModel
        [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
        public IWindowMenuEntry[] AppViews
        {
            get => _appViews;
            set
            {
                // This is a reference comparison, so a new array with the same entries still
                // counts as a change and raises all three notifications.
                if (value == _appViews) return;
                _appViews = value;

                OnPropertyChanged();
                // Both badge properties are computed from _appViews and have no setters. These
                // extra notifications are the only way bindings learn that the badges changed;
                // without them the badges would keep their old text.
                OnPropertyChanged(nameof(AppViewsCountBadge));
                OnPropertyChanged(nameof(AppViewsAvailableBadge));
            }
        }

        public string AppViewsCountBadge
        {
            get
            {
                // Null and empty are treated alike. For example, a null or zero-length array gives
                // "No views", and an array of five entries gives "5".
                if (_appViews == null || _appViews.Length == 0)
                    return "No views";
                return _appViews.Length.ToString();
            }
        }

        public string AppViewsAvailableBadge
        {
            get
            {
                // A null array counts as zero. Zero returns null instead of text. A count of 1
                // gives "1 view available", and 3 gives "3 views available" because the plural
                // suffix is added only above one.
                var count = _appViews?.Length ?? 0;
                if (count == 0)
                    return null;
                return $"{count} view{(count > 1 ? "s" : "")} available";
            }
        }

        /// <summary>
        /// This property is get-only with no initializer, so it is null unless a derived class
        /// overrides it.
        /// </summary>
        public virtual ICommand LinkedSecondaryLoginsHelpCommand { get; }

        /// <summary>
        /// This is false unless a derived class overrides it.
        /// </summary>
        [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
        public virtual bool IsHelpCenterAvailable { get; }

        public IContextMenuRoot ContextMenu
        {
            get => _contextMenu;
            protected set
            {
                if (value == _contextMenu)
                {
                    return;
                }
                _contextMenu = value;
                OnPropertyChanged();
            }
        }

        public int Position
        {
            get => _position;
            protected set
            {
                if (value == _position) return;
                _position = value;
                OnPropertyChanged();
            }
        }

        public bool IsShortcut
        {
            get => _isShortcut;
            protected set
            {
                if (value == _isShortcut) return;
                _isShortcut = value;
                OnPropertyChanged();
            }
        }

        public bool IsFeatured
        {
            get => _isFeatured;
            protected set
            {
                if (value == _isFeatured) return;
                _isFeatured = value;
                OnPropertyChanged();
            }
        }

        public bool LaunchOnStartup
        {
            get => _launchOnStartup;
            protected set
            {
                if (value == _launchOnStartup) return;
                _launchOnStartup = value;
                OnPropertyChanged();
            }
        }

        public ICommand LaunchCommand
        {
            get => _launchCommand;
            protected set
            {
                // Commands are compared with Equals, which means the same instance for any command
                // type without its own override, so a new but equivalent command object still
                // notifies.
                if (Equals(value, _launchCommand)) return;
                _launchCommand = value;
                OnPropertyChanged();
            }
        }

        public IAsyncCommand<ILoginItemViewModel> LaunchAsCommand
        {
            get => _launchAsCommand;
            protected set
            {
                if (Equals(value, _launchAsCommand)) return;
                _launchAsCommand = value;
                OnPropertyChanged();
            }
        }

        public IAsyncCommand NewLoginCommand
        {
            get => _newLoginCommand;
            protected set
            {
                if (Equals(value, _newLoginCommand)) return;
                _newLoginCommand = value;
                OnPropertyChanged();
            }
        }

        public ICommand ShowMoreInfoCommand
        {
            get => _showMoreInfoCommand;
            protected set
            {
                if (Equals(value, _showMoreInfoCommand)) return;
                _showMoreInfoCommand = value;
                OnPropertyChanged();
            }
        }

        public ICommand DeleteCommand
        {
            get => _deleteCommand;
            protected set
            {
                if (Equals(value, _deleteCommand)) return;
                _deleteCommand = value;
                OnPropertyChanged();
            }
        }

        public ICommand RemoveFromShortcutsCommand
        {
            get => _removeFromShortcutsCommand;
            protected set
            {
                if (Equals(value, _removeFromShortcutsCommand)) return;
                _removeFromShortcutsCommand = value;
                OnPropertyChanged();
            }
        }

        public ICommand SwitchLaunchOnStartupCommand
        {
            get => _switchLaunchOnStartupCommand;
            protected set
            {
                if (Equals(value, _switchLaunchOnStartupCommand)) return;
                _switchLaunchOnStartupCommand = value;
                OnPropertyChanged();
            }
        }

        [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
        public bool IsSelected
        {
            get => _isSelected;
            // Unlike most setters here, this one is public, so the selection can be changed from
            // outside the derived classes.
            set
            {
                if (value == _isSelected) return;
                _isSelected = value;
                OnPropertyChanged();
            }
        }

        [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
        public bool IsLaunching
        {
            get => _isLaunching;
            protected set
            {
                if (value == _isLaunching) return;
                _isLaunching = value;
                OnPropertyChanged();
            }
        }

        public bool IsFilteredOut
        {
            get => _isFilteredOut;
            // This setter is public, so filtering code outside the class hierarchy can hide or
            // show the tile.
            set
            {
                if (value == _isFilteredOut) return;
                _isFilteredOut = value;
                OnPropertyChanged();
            }
        }

        //used in DesignAppIconViewModel
        [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
        public string SearchText
        {
            get => _searchText;
            protected set
            {
                if (value == _searchText) return;
                _searchText = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// This property is virtual. An override may ignore _isInMyApps, in which case the
        /// protected setter still stores and announces the value but the getter no longer returns
        /// it.
        /// </summary>
        public virtual bool IsInMyApps
        {
            get => _isInMyApps;
            protected set
            {
                if (value == _isInMyApps) return;
                _isInMyApps = value;
                OnPropertyChanged();
            }
        }

        public ICommand AddToMyAppsCommand
        {
            get => _addToMyAppsCommand;
            protected set
            {
                if (Equals(value, _addToMyAppsCommand)) return;
                _addToMyAppsCommand = value;
                OnPropertyChanged();
            }
        }

        public ICommand RemoveFromMyAppsCommand
        {
            get => _removeFromMyAppsCommand;
            protected set
            {
                if (Equals(value, _removeFromMyAppsCommand)) return;
                _removeFromMyAppsCommand = value;
                OnPropertyChanged();
            }
        }

        public ICommand<UiKey> OpenViewCommand
        {
            get => _openViewCommand;
            protected set
            {
                if (Equals(value, _openViewCommand)) return;
                _openViewCommand = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// This starts true, while the other flags start false, so a new tile is visible until
        /// something sets it otherwise.
        /// </summary>
        private bool _isVisible = true;

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (value == _isVisible)
                {
                    return;
                }
                _isVisible = value;
                OnPropertyChanged();
            }
        }

        [SuppressMessage("ReSharper", "UnusedMember.Global")]
        public abstract bool CanLaunch { get; }

        public abstract bool SuppressAutoLaunch { get; }

        /// <summary>
        /// This is abstract so each derived class decides what it releases; the base class disposes
        /// nothing itself.
        /// </summary>
        public abstract void Dispose();
    }
}
