/*
 * Pairs a Unit observable, Connected, with a parameterless NotifyConnected method.
 */
using System.Reactive;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell
{
    internal interface IDesktopShellMissionControlConnectionNotifier
    {
        System.IObservable<Unit> Connected { get; }
        void NotifyConnected();
    }
}
