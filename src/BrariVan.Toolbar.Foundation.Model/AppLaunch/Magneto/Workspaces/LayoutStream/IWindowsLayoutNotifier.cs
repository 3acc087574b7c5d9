/*
 * Returns an observable of area descriptors for the closing of one area, identified by its UiKey.
 */
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Foundation.Workspaces;

using System;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LayoutStream
{
    public interface IWindowsLayoutNotifier
    {
        IObservable<AppAreaDescriptor> SubscribeAreaClosing(UiKey areaId);
    }
}
