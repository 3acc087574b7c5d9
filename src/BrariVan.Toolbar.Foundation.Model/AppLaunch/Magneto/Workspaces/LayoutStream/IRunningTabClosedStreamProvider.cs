using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using System;
using System.Reactive.Subjects;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto;
using System.Reactive.Linq;
using BrariVan.Toolbar.Foundation.Logging;
using BrariVan.Toolbar.Applications.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LayoutStream
{
    /// <summary>
    /// Enables subscription on running tab closed events
    /// </summary>
    internal interface IRunningTabClosedStreamProvider
    {
        /// <summary>
        /// Running tab closed events stream
        /// </summary>
        IObservable<RunningTabClosedEvent> RunningTabClosed { get; }
    }
}
