/*
 * My Apps panel view model: visibility, an initialized flag, search term and a collection view
 * over apps, the user's apps and all apps, their icon view models, and commands for support
 * contacts, dropping and loading. Initialize is synchronous.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.UI.MyApps.App;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.MyApps2
{
    public interface IMyApps2ViewModel : INotifyPropertyChanged
    {
        bool IsShown { get; set; }
        bool Initialized { get; }
        string SearchTerm { get; set; }
        ICollectionView AppsView { get; }

        IEnumerable<IToolbarApp> MyApps { get; }
        IEnumerable<IToolbarApp> AllApps { get; }
        IEnumerable<IAppIconViewModel> AppIconViewModels { get; }

        ICommand OpenSupportContactsCommand { get; }
        ICommand DropCommand { get; }
        ICommand LoadedCommand { get; }

        void Initialize();
    }
}
