using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using System;
using System.Reactive.Subjects;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto;
using System.Reactive.Linq;
using BrariVan.Toolbar.Foundation.Logging;
using BrariVan.Toolbar.Foundation.Workspaces;
using System.Windows;
using System.ServiceModel;
using BrariVan.Shell.Contracts.Modularity;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LayoutStream
{
    /// <summary>
    /// Enables subscription to the Magneto's window events
    /// </summary>
    public interface IWindowEventsStreamProvider
    {
        /// <summary>
        /// Window status change events stream
        /// </summary>
        IObservable<WindowEventStreamUnit> WindowEventStream { get; }
    }
}
