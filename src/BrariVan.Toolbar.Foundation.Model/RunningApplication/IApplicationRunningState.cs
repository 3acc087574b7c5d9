using System;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.DataAccess.Analytic;

namespace BrariVan.Toolbar.Foundation.Model.RunningApplication
{
    /// <summary>
    /// The launching and running instances of one application, with events for instances that
    /// start or close and for changes of the application's state.
    /// </summary>
    public interface IApplicationRunningState
    {
        event Action<IApplicationRunningState, IRunningApplication> ApplicationInstanceStarted;

        event Action<IApplicationRunningState, IRunningApplication, ApplicationClosedEventArgs> ApplicationInstanceClosed;

        event Action<IApplicationRunningState, ApplicationStateChangedArgs> ApplicationStateChanged;

        ILaunchable Launchable { get; }

        string ApplicationKey { get; }

        string ApplicationName { get; }

        bool IsStarting { get; }

        bool IsRunning { get; }

        IRunningApplication[] Instances { get; }

        Task<IRunningApplication> LaunchInstance(ILaunchMessage message, CancellationToken cancellationToken = default(CancellationToken));

        Task Close(AppClosingReason reason);

        void CancelApplicationStart();

        void Reauthenticate();

        void Refresh();

        bool TryBringToFrontInstance(string appInstanceId);
    }
}
