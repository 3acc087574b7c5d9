/*
 * Contract for tracking one desktop-shell app launch through its stages. Each Set method pairs
 * with a completion task: started, prepared, ready, launched and closed. SetFailed takes the
 * exception for a failed launch. Progress DTOs go in through ProgressObserver and come out through
 * ProgressObservable.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation;
using System.Reactive.Subjects;
using BrariVan.Toolbar.Foundation.Time;
using System.Reactive.Linq;
using BrariVan.Toolbar.Foundation.Extensions;
using System.Reactive;
using BrariVan.Toolbar.Applications.Contracts;
using GarlaTro.Magneto.MissionControl.Contracts;
using System.Reactive.Disposables;

namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShell
{
    public interface IDesktopShellAppLaunchState
    {
        DesktopShellApplicationEntryPointInstanceDto ApplicationEntryPointInstance { get; }
        ILaunchMessage LaunchMessage { get; }
        IObservable<DesktopShellProgressDto> ProgressObservable { get; }
        IObserver<DesktopShellProgressDto> ProgressObserver { get; }

        Task StartCompletion { get; }

        Task PrepareCompletion { get; }

        Task ReadyCompletion { get; }

        /// <summary>
        /// Of all the stages, only this one carries a result: the running application handed to
        /// SetLaunched.
        /// </summary>
        Task<IDesktopShellRunningApplication> LaunchCompletion { get; }

        Task CloseCompletion { get; }

        void SetStarted();

        void SetPrepared();

        void SetReady();

        void SetLaunched(IDesktopShellRunningApplication application);

        void SetClosed();
        void SetFailed(Exception ex);
    }
}
