/*
 * Controller contract, also a window context reference, that takes an area key, a UI element and a
 * disposable through Initialize, and is then driven by Activate and Close.
 */
using System;
using System.Windows;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces;

namespace BrariVan.Toolbar.Foundation.UI.Workspaces
{
    public interface IRemoteViewController : IWindowContextReference
    {

        void Initialize(UiKey areaId, UIElement control, IDisposable disposable, bool showOnlyIfAreaPrepared, PlaceHolderContext placeHolderContext = null);
        void Activate();
        void Close();
    }
}
