/*
 * Turns app launch lifecycle notifications into analytics calls on the MIS service client.
 * Initialize subscribes handlers to the provider's launched, closed, failed and cancelled streams,
 * and Dispose releases those subscriptions. The launched, failed and cancelled handlers first send
 * a technical event through RegisterAppLaunchTech. Then, unless the launch message sets
 * SkipMisReporting, they send a user-facing event; the closed handler sends only the closing
 * event. Every service call is scheduled on the thread pool and not awaited, so handlers hand
 * control back to the provider's reporting thread quickly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShellApp;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.DataAccess.Analytic.MISService;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.LaunchEvents.EventMessages;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.LaunchEvents
{
	[ManualRegistration]
    internal sealed class AppLaunchEventReporter : IToolbarApplicationService, IDisposable
    {
        private static readonly ILog Log = LogManager.GetLogger<AppLaunchEventReporter>();

        private readonly IMISServiceClient _misServiceClient;
        private readonly IAppLaunchEventProvider _appLaunchEventProvider;

        /// <summary>
        /// Subscription handles set by Initialize; they stay null until it runs.
        /// </summary>
        private IDisposable _launchedEventsSubscription;
        private IDisposable _appClosedEventsSubscription;
        private IDisposable _launchFailedEventsSubscription;
        private IDisposable _launchCancelledEventsSubscription;

        public AppLaunchEventReporter(IMISServiceClient misServiceClient, IAppLaunchEventProvider appLaunchEventProvider)
        {
            _misServiceClient = misServiceClient;
            _appLaunchEventProvider = appLaunchEventProvider;
        }

        /// <summary>
        /// Notifications reported before this runs are not seen, since the provider's subjects do
        /// not replay. The method does its work synchronously and returns an already completed
        /// task.
        /// </summary>
        public Task Initialize()
        {
            _launchedEventsSubscription = _appLaunchEventProvider.LaunchedEvents.Subscribe(ReportLaunched);
            _appClosedEventsSubscription = _appLaunchEventProvider.AppClosedEvents.Subscribe(ReportClosed);
            _launchFailedEventsSubscription = _appLaunchEventProvider.LaunchFailedEvents.Subscribe(ReportLaunchFailed);
            _launchCancelledEventsSubscription = _appLaunchEventProvider.LaunchCancelledEvents.Subscribe(ReportLaunchCancelled);

            return TaskHelper.CompletedTask;
        }

        /// <summary>
        /// The null-conditional calls make Dispose harmless if Initialize never ran. After
        /// disposal, new notifications no longer trigger any MIS calls.
        /// </summary>
        public void Dispose()
        {
            _launchedEventsSubscription?.Dispose();
            _appClosedEventsSubscription?.Dispose();
            _launchFailedEventsSubscription?.Dispose();
            _launchCancelledEventsSubscription?.Dispose();
        }

        /// <summary>
        /// The technical event is requested before the SkipMisReporting check, so it goes out even
        /// when the user-facing launch event is suppressed.
        /// </summary>
        private void ReportLaunched(LaunchedEventMessage eventMessage)
        {
            var launchMessage = eventMessage.LaunchMessage;

            // There is no point to wait until MIS event is reported, therefore we doesnt await for this task to complete
            RegisterAppLaunchTech(launchMessage, LaunchResult.Launched, null);

            if (launchMessage.SkipMisReporting)
                return;

            // Schedule on thread pool to avoid blocking UI while retrieving performance monitor steps
            TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPool(async () =>
            {
                var steps = launchMessage.PerformanceMonitor.GetSteps();

                // startupDuration is the NonUIDuration total over all steps; for example, steps of
                // 120, 300 and 80 ms give 500 ms. updateDuration and termCheckDuration total only
                // the steps carrying the matching reference.
                var appLaunchEvent = new MISAppLaunchEvent(
                    appName: launchMessage.Name,
                    appKey: launchMessage.AppKey,
                    appLocation: launchMessage.LocationName,
                    referrer: launchMessage.Referer,
                    referrerAppKey: launchMessage.RefererAppKey,
                    startupDuration: TimeSpan.FromMilliseconds(steps.Sum(s => s.NonUIDuration.TotalMilliseconds)),
                    updateDuration: GetReferencedDuration(steps, StepReference.AppDownload),
                    termCheckDuration: GetReferencedDuration(steps, StepReference.GetUnacceptedTermsEnd),
                    appLocationUrl: launchMessage.OriginalLocationUrl,
                    appInstanceId: launchMessage.AppInstanceId);

                await _misServiceClient.RegisterAppLaunched(appLaunchEvent).ConfigureAwait(false);
            }), Log, "Exception while sending app launched MIS event");
		}

        /// <summary>
        /// Unlike the other handlers, this one neither checks SkipMisReporting nor sends a
        /// technical event, so a closing event is requested for every closed notification.
        /// </summary>
        private void ReportClosed(AppClosedEventMessage closedEventMessage)
        {
            var launchMessage = closedEventMessage.LaunchMessage;
            var exitCode = closedEventMessage.ExitCode;
            var reason = closedEventMessage.AppClosingReason;
            TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPool(async () =>
            {
                await _misServiceClient.RegisterAppClosed(
                    appName: launchMessage.Name,
                    appKey: launchMessage.AppKey,
                    appInstanceId: launchMessage.AppInstanceId,
                    exitCode: exitCode,
                    reason: reason)
                    .ConfigureAwait(false);
            }), Log, "Exception while sending app closed MIS event");
        }

        private void ReportLaunchFailed(LaunchFailedEventMessage launchFailedEventMessage)
        {
            var launchMessage = launchFailedEventMessage.LaunchMessage;
            // Exception.Message is read on the reporting thread, before anything is scheduled. If
            // this throws, the exception travels back through the subject to the provider's
            // ReportLaunchFailed catch, which logs it.
            var reason = launchFailedEventMessage.Exception.Message;

            // There is no point to wait until MIS event is reported, therefore we doesnt await for this task to complete
            RegisterAppLaunchTech(launchMessage, LaunchResult.Failed, reason);

            if (launchMessage.SkipMisReporting)
                return;

            TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPool(
                    () => _misServiceClient.RegisterAppFailedToStart(
                        appName: launchMessage.Name,
                        appKey: launchMessage.AppKey,
                        appInstanceId: launchMessage.AppInstanceId,
                        reason: reason)),
                Log, "Exception while sending app launch failed MIS event");
        }

        /// <summary>
        /// The cancel reason goes through the same RegisterAppFailedToStart call as a failure. The
        /// user-facing event therefore differs from a failure only by its reason text, while the
        /// technical event carries the Cancelled result.
        /// </summary>
        private void ReportLaunchCancelled(LaunchCancelledEventMessage launchCancelledEventMessage)
        {
            var launchMessage = launchCancelledEventMessage.LaunchMessage;
            var reason = launchCancelledEventMessage.CancelReason;

            // There is no point to wait until MIS event is reported, therefore we doesnt await for this task to complete
            RegisterAppLaunchTech(launchMessage, LaunchResult.Cancelled, reason);

            if (launchMessage.SkipMisReporting)
                return;

            TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPool(() =>
                    _misServiceClient.RegisterAppFailedToStart(
                        appName: launchMessage.Name,
                        appKey: launchMessage.AppKey,
                        appInstanceId: launchMessage.AppInstanceId,
                        reason: reason)),
                Log, "Exception while sending app launch cancelled MIS event");
        }

        /// <summary>
        /// Builds and sends the technical launch event inside the scheduled lambda, so reading
        /// performance steps and converting the app type happen off the reporting thread. A null
        /// reason is sent as an empty string. The app name and result are passed as format
        /// arguments for the log message given alongside the not-awaited task.
        /// </summary>
        private void RegisterAppLaunchTech(ILaunchMessage launchMessage, LaunchResult result, string reason = null)
        {
            TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPool(() =>
            {
	            var steps = launchMessage.PerformanceMonitor.GetSteps();

	            var techEvent = new MISAppLaunchTechEvent(
		            appName: launchMessage.Name,
		            appKey: launchMessage.AppKey,
		            location: launchMessage.LocationName,
		            locationUrl: launchMessage.OriginalLocationUrl,
		            appType: ConvertType(launchMessage),
		            referrer: launchMessage.Referer,
		            referrerAppKey: launchMessage.RefererAppKey,
		            result: result,
		            reason: reason ?? string.Empty,
		            visualContainer: GetVisualContainer(launchMessage),
		            appInstanceId: launchMessage.AppInstanceId,
		            updateDuration: GetReferencedDuration(steps, StepReference.AppDownload),
		            startupDuration: TimeSpan.FromMilliseconds(steps.Sum(s => s.NonUIDuration.TotalMilliseconds)));
	            return _misServiceClient.RegisterAppLaunchTech(techEvent);
            }), Log, "Exception while registerring technical app launch MIS event for app {0} with result {1}",
                launchMessage.Name, result);
        }

        /// <summary>
        /// Sums NonUIDuration over only the steps with the given reference; for example, two
        /// AppDownload steps of 200 and 50 ms give 250 ms. With no matching step, Sum yields 0, so
        /// the result is TimeSpan.Zero.
        /// </summary>
        private static TimeSpan GetReferencedDuration(IEnumerable<PerformanceStep> steps, StepReference stepReference)
        {
            return TimeSpan.FromMilliseconds(steps
                .Where(x => x.Reference == stepReference)
                .Sum(x => x.NonUIDuration.TotalMilliseconds));
        }

        /// <summary>
        /// Desktop shell and Magneto launch messages both map to the Magneto container; any other
        /// message maps to Simple.
        /// </summary>
        private static VisualContainer GetVisualContainer(ILaunchMessage launchMessage)
        {
			if (launchMessage is IDesktopShellAppLaunchMessage || launchMessage is IMagnetoAppLaunchMessage)
				return VisualContainer.Magneto;

			return VisualContainer.Simple;
        }

        private static AppLaunchType ConvertType(ILaunchMessage launchMessage)
        {
            // An AppType not listed below throws. Because ConvertType runs inside the scheduled
            // lambda of RegisterAppLaunchTech, that throw ends the lambda before
            // RegisterAppLaunchTech is called, so no technical event is sent for that launch.
            switch (launchMessage.Launchable.Type)
            {
                case AppType.Web:
                    return AppLaunchType.Web;
                case AppType.DotNet:
                    return AppLaunchType.DotNet;
                case AppType.Java:
                    return AppLaunchType.Java;
                case AppType.PackagedJava:
                    return AppLaunchType.PackagedJava;
                case AppType.Exe:
                    // Exe apps are reported as PreInstalled, and the two desktop shell types as
                    // their Magneto counterparts.
                    return AppLaunchType.PreInstalled;
                case AppType.DesktopShellBundle:
                    return AppLaunchType.MagnetoBundle;
                case AppType.DesktopShellEntryPoint:
                    return AppLaunchType.MagnetoEntryPoint;
                case AppType.Electron:
                    return AppLaunchType.Electron;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
