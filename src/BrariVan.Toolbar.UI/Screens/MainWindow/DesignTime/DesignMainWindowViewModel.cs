/*
 * Gives the main toolbar window a set of stub view models and constant values so its layout can be
 * previewed without running the application. The constructor builds the design versions of the
 * search box, favourites, cog menu, alerts indicator, feature-branch selector, help centre and
 * layouts. The remaining properties either return constants or are left unassigned, and the close
 * and popup members have no behaviour.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using BrariVan.Controls;
using BrariVan.Toolbar.Foundation.UI.Common;
using BrariVan.Toolbar.UI.Screens.MainWindow.FavoriteApps;
using BrariVan.Toolbar.UI.Screens.MainWindow.HelpCentre;
using BrariVan.Toolbar.UI.Screens.MainWindow.Layouts;
using BrariVan.Toolbar.UI.Screens.MainWindow.MyApps2;
using BrariVan.Toolbar.UI.Screens.MainWindow.MyWindows.ViewModel;
using BrariVan.Toolbar.UI.Screens.MainWindow.SearchAutoComplete;
using BrariVan.Toolbar.UI.Screens.MainWindow.Settings;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.DesignTime
{
    using Foundation.UI.Dialogs;

    internal class DesignMainWindowViewModel : NotifyPropertyChanged, IMainWindowViewModel
        , IClosePopup, IMainWindowCloseStrategy
    {
        /// <summary>
        /// Initialised to an empty delegate, so raising the event with no subscribers does not
        /// throw a NullReferenceException.
        /// </summary>
        public event Action ClosePopup = () => {};

        public DesignMainWindowViewModel()
        {
            SearchBox = new DesignSearchBoxViewModel();
            FavoriteApps = new DesignFavoriteAppsViewModel();
            CogMenuViewModel = new DesignCogMenuViewModel();
            ElectronAlertsIndicator = new DesignAlertsIndicatorViewModel();
            // The selector receives a fixed list of branch names, including repeated entries, to
            // populate its list.
            FeatureBranchSelectorVewModel = new DesignFeatureBranchSelectorViewModel(new[] { "AAP-19543", "AAP-20180", "AAP-20180", "AAP-20180", "AAP-20180" });
            HelpCentreViewModel = new DesignHelpCentreViewModel();
            Layouts = new DesignLayoutsViewModel();
        }

        /// <summary>
        /// Closing is a no-op because the designer has no window lifecycle to end.
        /// </summary>
        public void Close()
        {
        }

        public IMyApps2ViewModel MyApps2 { get; private set; }
        public IMyWindowsViewModel MyWindows { get; private set; }
        public ILayoutsViewModel Layouts { get; private set; }
        public bool NoLayout => false;
        public IFavoriteAppsViewModel FavoriteApps { get; }
        public Task Initialize() => Foundation.TaskHelper.CompletedTask;

        public ICommand OpenLogsCommand { get; private set; }
        public ICommand OpenInstallDirectoryCommand { get; private set; }
        public ICommand ReloginCommand { get; private set; }
        public ICommand PerformCutOff { get; private set; }
        public ICommand CloseCommand { get; private set; }
        public ICommand WindowStateCommand { get; private set; }
        public ICommand BringAllViewsToFrontCommand { get; private set; }

        public ICogMenuViewModel CogMenuViewModel { get; }
        public IHelpCentreViewModel HelpCentreViewModel { get; }

        public ISearchBoxViewModel SearchBox { get; }
        public IAlertsIndicatorViewModel ElectronAlertsIndicator { get; }
        public IFeatureBranchSelectorVewModel FeatureBranchSelectorVewModel { get; }

        public string EnvironmentInfo => "v0.0.0.0 | DSGNTME";
        public bool ShowEnvironmentalInfo => true;
        public bool IsLimitedModeOn => true;
        public bool NoAuthentication => false;

        public bool IsTopmost => true;

        /// <summary>
        /// Observable.Empty completes at once without emitting, so subscribers never see a
        /// window-state change.
        /// </summary>
        public IObservable<WindowState> WindowState => Observable.Empty<WindowState>();
        public bool PreventCloseAndMinimize => false;
        /// <summary>
        /// A constant width, so the strip renders at a predictable size in the preview.
        /// </summary>
        public int StripWidth => 900;

        /// <summary>
        /// The only public property with a public setter; it simply stores the flag.
        /// </summary>
        public bool ForceShutdown { get; set; }
    }
}
