/*
 * Streams version strings for an app key as an observable.
 */
using System;

namespace BrariVan.Toolbar.Foundation.Model.MyApps
{
    public interface IApplicationVersionProvider
    {
        IObservable<string> GetVersionUpdates(string appKey);
    }
}
