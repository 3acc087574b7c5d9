/*
 * Raises Loaded, reports whether layout loading has completed, and saves the layout with an
 * observable bool result.
 */
using System;
using System.ComponentModel;
using System.Reactive;

namespace BrariVan.FX.UserPreferences.Contracts.Layout
{
    public interface ILayoutManager : INotifyPropertyChanged
    {
        event EventHandler Loaded;
        bool LoadingCompleted { get; }

        IObservable<bool> SaveLayout();
    }
}
