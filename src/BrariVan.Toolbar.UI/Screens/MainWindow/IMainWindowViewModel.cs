/*
 * Root view model of the main window. It aggregates the child view models for apps, windows,
 * favourites, search box, cog menu, help centre, alerts, feature branches and layouts, along with
 * window commands and display flags such as environment info, limited mode and topmost. It also
 * inherits popup closing, property change notification and the close strategy flag. Initialize is
 * asynchronous, and WindowState is an observable stream of WPF window states, so a view subscribes
 * to changes rather than reading a plain property.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Foundation.UI.Framework;
using BrariVan.Toolbar.UI.Screens.MainWindow.FavoriteApps;
using BrariVan.Toolbar.UI.Screens.MainWindow.HelpCentre;
using BrariVan.Toolbar.UI.Screens.MainWindow.Layouts;
using BrariVan.Toolbar.UI.Screens.MainWindow.MyApps2;
using BrariVan.Toolbar.UI.Screens.MainWindow.MyWindows.ViewModel;
using BrariVan.Toolbar.UI.Screens.MainWindow.SearchAutoComplete;
using BrariVan.Toolbar.UI.Screens.MainWindow.Settings;

namespace BrariVan.Toolbar.UI.Screens.MainWindow
{
    public interface IMainWindowViewModel : IClosePopup, INotifyPropertyChanged, IMainWindowCloseStrategy
    {
        IMyApps2ViewModel MyApps2 { get; }
        IMyWindowsViewModel MyWindows { get; }
        IFavoriteAppsViewModel FavoriteApps { get; }

        Task Initialize();

        // Commands
        ICommand WindowStateCommand { get; }
        ICommand CloseCommand { get; }
        ICommand OpenLogsCommand { get; }
        ICommand OpenInstallDirectoryCommand { get; }
        ICommand ReloginCommand { get; }
        ICommand PerformCutOff { get; }

        ICogMenuViewModel CogMenuViewModel { get; }
        ISearchBoxViewModel SearchBox { get; }
        string EnvironmentInfo { get; }
        bool ShowEnvironmentalInfo { get; }
        bool IsLimitedModeOn { get; }
        bool NoAuthentication { get; }
        bool IsTopmost { get; }
        IObservable<System.Windows.WindowState> WindowState { get; }
        IAlertsIndicatorViewModel ElectronAlertsIndicator { get; }
        IFeatureBranchSelectorVewModel FeatureBranchSelectorVewModel { get; }
        int StripWidth { get; }
        IHelpCentreViewModel HelpCentreViewModel { get; }
        ILayoutsViewModel Layouts { get; }
        bool NoLayout { get; }
        /// <summary>
        /// The only settable member here; every other member is read-only.
        /// </summary>
        bool ForceShutdown { get; set; }
    }
}
