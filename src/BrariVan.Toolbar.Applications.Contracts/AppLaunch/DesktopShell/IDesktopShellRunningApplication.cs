/*
 * Contract for a running desktop-shell app. It extends IRunningApplication with the entry-point
 * instance it was launched for, and with a callback that receives the reason that entry point
 * closed.
 */
using System.Runtime.ExceptionServices;
using BrariVan.Toolbar.Foundation;
using System.Reactive.Subjects;
using BrariVan.Toolbar.Foundation.Time;
using System.Reactive.Linq;
using BrariVan.Toolbar.Foundation.Extensions;
using System.Reactive;
using BrariVan.Toolbar.Applications.Contracts;
using GarlaTro.Magneto.MissionControl.Contracts;
using System.Reactive.Disposables;
using BrariVan.Toolbar.DataAccess.Analytic;

namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShell
{
    public interface IDesktopShellRunningApplication : IRunningApplication
    {
        DesktopShellApplicationEntryPointInstanceDto ApplicationEntryPointInstance { get; }

        void OnEntryPointClosed(AppClosingReason appClosingReason);
    }
}
