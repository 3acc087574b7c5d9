/*
 * A preferences tab view model that reports whether it can save and saves asynchronously.
 */
using System;
using System.ComponentModel;

namespace BrariVan.Shell.Contracts
{
    public interface IPreferencesTabViewModel : INotifyPropertyChanged
    {
        bool CanSave { get; }
        IObservable<System.Reactive.Unit> Save();
    }
}
