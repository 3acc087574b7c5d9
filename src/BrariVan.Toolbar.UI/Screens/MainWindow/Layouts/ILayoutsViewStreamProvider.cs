/*
 * Supplies an observable stream in which each value is a whole array of layout stream items.
 */
using System;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.Layouts
{
    internal interface ILayoutsViewStreamProvider
    {
        IObservable<LayoutStreamItem[]> LayoutsViewStream { get; }
    }
}
