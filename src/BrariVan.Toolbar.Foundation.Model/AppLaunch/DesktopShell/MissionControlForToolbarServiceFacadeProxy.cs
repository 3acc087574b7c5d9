/*
 * Forwards toolbar calls to the mission control service when it is available and supplies a
 * fallback when it is not. Every call goes through Do, which asks the factory for the mission
 * control object anew and reads its handle, so availability is decided per call. Launch and layout
 * saving fail with a faulted task when the handle is missing. The notification-style calls log a
 * warning and complete.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Common.Extensions;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Native;
using GarlaTro.Magneto.MissionControl.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell
{
    [ManualRegistration]
    internal sealed class MissionControlForToolbarServiceFacadeProxy : IMissionControlForToolbar
    {
        private static readonly ILog Log = LogManager.GetLogger<DesktopShellMissionControl>();

        private readonly Func<IDesktopShellMissionControl> _desktopShellMissionControlFactory;

        public MissionControlForToolbarServiceFacadeProxy(Func<IDesktopShellMissionControl> desktopShellMissionControlFactory)
        {
            _desktopShellMissionControlFactory = desktopShellMissionControlFactory;
        }

        public Task<DesktopShellApplicationEntryPointInstanceDto> StartEntryPointLaunch(DesktopShellEntryPointLaunchRequestDto launchRequest)
        {
            // Without a handle the caller gets a faulted task carrying InvalidOperationException,
            // not an exception thrown here.
            return Do(
                x => x.MissionControl.StartEntryPointLaunch(launchRequest),
                () => Task.FromException<DesktopShellApplicationEntryPointInstanceDto>(
                    new InvalidOperationException(
                        nameof(IMissionControlForToolbarServiceFacade) + ".StartEntryPointLaunch is accessed when mission control is not available")));
        }

        public void OnBundleInstanceClosed(DesktopShellApplicationInstanceDto bundleInstanceDto)
        {
            // Both lambdas return 0 only so this void call fits Do's generic shape.
            Do(
                x =>
                {
                    x.MissionControl.OnBundleInstanceClosed(bundleInstanceDto);
                    return 0;
                },
                () =>
                {
                    Log.Warn(
                        nameof(IMissionControlForToolbarServiceFacade) + ".OnBundleInstanceClosed" +
                        " is accessed when mission control is not available. Ignoring notification");
                    return 0;
                });
        }

        public Task SaveLayout()
        {
            return Do(
                x => x.MissionControl.SaveLayout(),
                () => Task.FromException<DesktopShellApplicationEntryPointInstanceDto>(
                    new InvalidOperationException(
                        nameof(IMissionControlForToolbarServiceFacade) + ".SaveLayout is accessed when mission control is not available")));
        }

        public Task Shutdown()
        {
            return Do(
                x => x.ShutDownService.Shutdown(),
                () =>
                {
                    Log.Warn(
                        nameof(IMissionControlForToolbarServiceFacade) + ".ShutdownAmbassadorsAsync" +
                        " is accessed when mission control is not available. Ignoring notification");
                    // Missing mission control is treated as nothing to shut down, so a completed
                    // task is returned.
                    return ThreadingExtensions.TrueTask;
                });
        }

        public Task OnClientClicked(NativeWindowsMessage eventData)
        {
            return Do(
                x => x.MultiProcessHost.OnClientClicked(eventData),
                () =>
                {
                    Log.Warn(
                        nameof(IMissionControlForToolbarServiceFacade) + ".OnClientClicked" +
                        " is accessed when mission control is not available. Ignoring notification");
                    // The click is dropped, but the returned task still completes.
                    return ThreadingExtensions.TrueTask;
                });
        }

        /// <summary>
        /// Resolves the factory on every call, so a handle that appears or goes away later is
        /// picked up; the chosen branch's result is returned unchanged.
        /// </summary>
        private T Do<T>(Func<IMissionControlForToolbarServiceFacade, T> nonNullAction, Func<T> nullAction)
        {
            var instance = _desktopShellMissionControlFactory().MissionControlHandle;
            return instance == null ? nullAction() : nonNullAction(instance);
        }
    }
}
