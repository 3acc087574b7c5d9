/*
 * Disposable view model contract listing app icon view models in an observable collection, with
 * one settable highlighted icon, set up from an area key.
 */
using System;
using System.Collections.ObjectModel;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Foundation.UI.MyApps.App;

namespace BrariVan.Toolbar.Foundation.UI.Workspaces
{
    internal interface IInAppNavigationViewModel : IDisposable
    {
        ObservableCollection<IAppIconViewModel> ApplicationIcons { get; }

        IAppIconViewModel HighlightedAppIcon { get; set; }

        void Initialize(UiKey areaId);
    }
}
