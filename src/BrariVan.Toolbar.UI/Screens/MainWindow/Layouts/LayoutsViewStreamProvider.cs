/*
 * Passes the layout stream provider's observable of layout item arrays to the layouts panel. The
 * reference is read once in the constructor and exposed unchanged.
 */
using System;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.Layouts
{
    /// <summary>
    /// The layouts panel's view of the layout provider's stream.
    /// </summary>
    [ManualRegistration]
    internal class LayoutsViewStreamProvider : ILayoutsViewStreamProvider
    {
        public LayoutsViewStreamProvider(ILayoutStreamProvider layoutStreamProvider)
        {
            LayoutsViewStream = layoutStreamProvider.LayoutStream;
        }

        public IObservable<LayoutStreamItem[]> LayoutsViewStream { get; }
    }
}
