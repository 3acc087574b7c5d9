/*
 * My Windows panel: searchable collections of running and saved windows, visibility, search term
 * and two empty-state flags. It is disposable, and a separate factory interface creates instances
 * with no arguments.
 */
using System;
using System.ComponentModel;
using BrariVan.Toolbar.Foundation.UI.Framework;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.MyWindows.ViewModel
{
    public interface IMyWindowsViewModel : INotifyPropertyChanged, IDisposable
    {
        SearchableCollection<IMyWindowViewModel> RunningWindows { get; }
        SearchableCollection<IMyWindowViewModel> SavedWindows { get; }
        bool IsShown { get; set; }
        string SearchTerm { get; set; }
        bool NoWindows { get; set; }
        bool NoSearchResults { get; set; }
    }

    public interface IMyWindowsViewModelFactory
    {
        IMyWindowsViewModel Create();
    }
}
