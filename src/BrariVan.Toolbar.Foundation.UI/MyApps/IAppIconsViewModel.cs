/*
 * Holds an observable collection of app tiles and at most one highlighted tile. Initialize takes
 * an optional area key and a flag that limits the list to My Apps. The list is IDisposable, so the
 * owner must dispose it.
 */
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Foundation.UI.MyApps.App;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace BrariVan.Toolbar.Foundation.UI.MyApps
{
    public interface IAppIconsViewModel : INotifyPropertyChanged, IDisposable
    {
        ObservableCollection<IAppIconViewModel> ApplicationIcons { get; }
        IAppIconViewModel? HighlightedAppIcon { get; set; }

        void Initialize(UiKey? areaId = null, bool showOnlyMyApps = false);
    }
}
