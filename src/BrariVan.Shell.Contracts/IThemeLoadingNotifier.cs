/*
 * Signals theme loading through an observable of Unit.
 */
using System;
using System.Reactive;

namespace BrariVan.Shell.Contracts
{
    public interface IThemeLoadingNotifier
    {
        IObservable<Unit> ThemeLoaded { get; }
    }
}
