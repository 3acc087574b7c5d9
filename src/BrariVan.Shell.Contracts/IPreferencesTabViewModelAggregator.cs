/*
 * Combines preferences tab view models, passed in through InitializeFrom, behind a single settable
 * CanSave flag.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace BrariVan.Shell.Contracts
{
    public interface IPreferencesTabViewModelAggregator<T> : INotifyPropertyChanged where T : class, IPreferencesTabViewModel
    {
        bool CanSave { get; set; }

        void InitializeFrom(ObservableCollection<T> items);
    }
}
