/*
 * Maps an app key and an AppIconSize to a cache file path and sets up icon storage, and it signals
 * updates through a Unit stream that carries no data.
 */
using System;
using System.Reactive;

namespace BrariVan.Toolbar.Foundation.Model.AppIcons
{
    public interface IAppIconFileCache
    {
        string GetIconCacheFilePathForApp(string appKey, AppIconSize iconSize);
        IObservable<Unit> CachedIconsUpdatedStream { get; }
        void InitializeIconStorages();
    }
}
