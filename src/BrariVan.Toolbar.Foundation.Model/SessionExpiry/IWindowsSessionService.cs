/*
 * Contract exposing an observable of Unit signals for session unlocks.
 */
using System;
using System.Reactive;

namespace BrariVan.Toolbar.Foundation.Model.SessionExpiry
{
    public interface IWindowsSessionService
    {
        IObservable<Unit> SessionUnlocked { get; }
    }
}
