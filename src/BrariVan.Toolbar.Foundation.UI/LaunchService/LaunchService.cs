/*
 * Launches toolbar apps and reports failures to the user. A launch runs in two phases: the start,
 * where a launch message is built and dispatched to the launcher for its kind, and the completion,
 * which yields the running application; the internal methods return a task of a task so callers
 * can wait for the start alone. The error-handling entry points run both phases on the thread pool
 * and turn each failure into a log entry, usually a user message, and a returned exception rather
 * than a thrown one. Launches by app key resolve the app through the apps cache first.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShell;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShellApp;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DotNet;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Electron;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Exe;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Java;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Web;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.PackagedJava;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Applications.Contracts.Magneto.Bundle;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.Logging;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.AppIcons;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto;
using BrariVan.Toolbar.Foundation.Threading;
using BrariVan.Toolbar.Foundation.UI.AppLaunch.DesktopShell;
using BrariVan.Toolbar.Foundation.UI.UserMessageService;
using Common.Logging;
using static System.Threading.Tasks.Task;

namespace BrariVan.Toolbar.Foundation.UI.LaunchService
{
    internal sealed class LaunchService : ILaunchService
    {
        private static readonly ILog Log = LogManager.GetLogger<LaunchService>();

        private readonly IUserMessageService _userMessageService;
        private readonly ILaunchMessageFactory _launchMessageFactory;
        /// <summary>
        /// Invoked once per generic launch, so each launch asks the factory for its launcher.
        /// </summary>
        private readonly Func<IAppLauncher> _appLauncherFactory;
        private readonly Func<IDesktopShellAppLauncher> _desktopShellAppLauncherFactory;
        private readonly IMagnetoBundleRepository _magnetoBundleRepository;
        private readonly IAppsCache _appsCache;

        public LaunchService(
            IUserMessageService userMessageService,
            ILaunchMessageFactory launchMessageFactory,
            Func<IAppLauncher> appLauncherFactory,
            Func<IDesktopShellAppLauncher> desktopShellAppLauncherFactory,
            IMagnetoBundleRepository magnetoBundleRepository,
            IAppsCache appsCache
        )
        {
            _userMessageService = userMessageService;
            _launchMessageFactory = launchMessageFactory;
            _appLauncherFactory = appLauncherFactory;
            _desktopShellAppLauncherFactory = desktopShellAppLauncherFactory;
            _magnetoBundleRepository = magnetoBundleRepository;
            _appsCache = appsCache;
        }

        /// <summary>
        /// Returns as soon as the start phase has ended; the inner task resolves to the caught
        /// exception, or null when the launch succeeded.
        /// </summary>
        public async Task<Task<Exception>> StartAppLaunchWithErrorHandling(ILaunchable launchable, LaunchParameters launchParameters)
        {
            var appLaunchTask = await StartAppLaunchWithErrorHandlingInternal(launchable, launchParameters).ConfigureAwait(false);
            return appLaunchTask;
        }

        /// <summary>
        /// Waits for both phases and returns the exception the launch ended with, or null on
        /// success.
        /// </summary>
        public async Task<Exception> LaunchAppWithErrorHandling(ILaunchable launchable, LaunchParameters launchParameters)
        {
            var appLaunchTask = await StartAppLaunchWithErrorHandlingInternal(launchable, launchParameters).ConfigureAwait(false);
            var exception = await appLaunchTask.ConfigureAwait(false);
            return exception;
        }

        private Task<Task<Exception>> StartAppLaunchWithErrorHandlingInternal(ILaunchable launchable, LaunchParameters launchParameters)
        {
            // Signals the end of the start phase, independent of when the whole launch finishes.
            var startCompletion = new TaskCompletionSource();
            var launchTask = TaskHelper.SuppressNonAwaitedExceptions(
                TaskHelper.ScheduleOnThreadPool<Exception>(
                    async () =>
                    {
                        // The correlation scope covers both phases, so every log line from this
                        // launch carries the app key and instance id.
                        using (LogContextExtensions.CreateCorrelationIdContext($"Launch [{launchable?.AppKey}:{launchParameters.AppInstanceId}]"))
                        {
                            try
                            {
                                Task appLaunchTask;
                                try
                                {
                                    appLaunchTask = await StartAppLaunch(launchable, launchParameters).ConfigureAwait(false);
                                }
                                finally
                                {
                                    // In finally so the start signal also fires when
                                    // StartAppLaunch throws; otherwise callers waiting on the
                                    // start phase would never resume.
                                    TaskHelper.TryCompleteOnThreadPool(startCompletion);
                                }
                                // Awaiting the completion inside the same try routes its failures
                                // through the catch blocks below.
                                await appLaunchTask.ConfigureAwait(false);
                                return null;
                            }
                            catch (AppLaunchCancelledException ex)
                            {
                                // Cancellation is only logged at info level; the user sees no
                                // message.
                                Log.InfoFormat(
                                    "Launch of application {0} has been canceled with reason '{1}'",
                                    GetDisplayNameOrDefault(launchable),
                                    ex.Message);
                                return ex;
                            }
                            catch (InsufficientPermissionsException ex)
                            {
                                // Permission and restricted-environment failures each show their
                                // own message type naming the app.
                                Log.ErrorFormat("Insufficient permissions to launch app '{0}' by browser request", ex, GetDisplayNameOrDefault(launchable));
                                _userMessageService.ShowAndForget(UserMessageType.InsufficientPermissionsOnLaunchApp,
                                    GetDisplayNameOrDefault(launchable));
                                return ex;
                            }
                            catch (RestrictedEnvironmentException ex)
                            {
                                Log.ErrorFormat("Restricted environment: {0}", ex.Message);
                                _userMessageService.ShowAndForget(UserMessageType.RestrictedEnvironmentOnLaunchApp,
                                    GetDisplayNameOrDefault(launchable));
                                return ex;
                            }
                            catch (AppLaunchFailWithRecommendationException ex)
                            {
                                // The user message carries the recommendation taken from the
                                // exception.
                                Log.ErrorFormat("An exception occurred while launching app '{0}' with parameters {1}.",
                                    GetDisplayNameOrDefault(launchable), launchParameters);
                                _userMessageService.ShowAndForget(UserMessageType.ErrorOnLaunchAppWithCustomRecommendation,
                                    GetDisplayNameOrDefault(launchable),
                                    ex.Recommendation);
                                return ex;
                            }
                            catch (Exception ex)
                            {
                                Log.ErrorFormat("An exception occurred while launching app '{0}' with parameters {1}.", ex,
                                    GetDisplayNameOrDefault(launchable), launchParameters);
                                // The three helper app keys listed here get no user-facing error
                                // but are still logged and returned; for other apps a disk-full
                                // failure picks a dedicated message in place of the generic one.
                                if (launchable?.AppKey != "TBNG-HELPER" &&
                                    launchable?.AppKey != "TBNG-STATISTICS" &&
                                    launchable?.AppKey != "TBNG-SYSTEM-INFO")
                                    _userMessageService.ShowAndForget(
                                        ex.IsDiskFull() ? UserMessageType.ErrorOnLaunchAppDueInsufficientDiskSpace : UserMessageType.ErrorOnLaunchAppGeneric,
                                        GetDisplayNameOrDefault(launchable));
                                return ex;
                            }
                        }
                    }));
            // The outer task completes when the start signal does and then yields the launch task,
            // so awaiting it twice gives first the start and then the final exception or null.
            return startCompletion.Task.ContinueWithSynchronously(t => launchTask);
        }

        public async Task<Exception> LaunchAppWithErrorHandling(string appKey, LaunchParameters launchParameters)
        {
            Log.DebugFormat("Launching app by key: appKey='{0}', parameters: {1}", appKey, launchParameters);

            IToolbarApp app;
            try
            {
                // Anything thrown by the key check or the lookup is caught below and returned
                // instead of thrown.
                Argument.RequireNotNull(appKey, "appKey");
                app = _appsCache.GetApp(appKey);
            }
            catch (InsufficientPermissionsException e)
            {
                Log.ErrorFormat("Exception while getting app info by appKey '{0}'", e, appKey);
                // No app is known yet, so the message shows the key itself, e.g. Application Key:
                // MY-APP.
                var appKeyDescription = $"Application Key: {appKey}";
                _userMessageService.ShowAndForget(UserMessageType.InsufficientPermissionsOnLaunchApp, appKeyDescription);
                return e;
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("Exception while getting app info by appKey '{0}'", ex, appKey);
                _userMessageService.ShowAndForget(UserMessageType.ErrorOnLaunchAppGeneric);
                return ex;
            }

            // Continues with the resolved app through the launchable overload, which handles
            // failures from here on.
            return await ((ILaunchService)this).LaunchAppWithErrorHandling(app, launchParameters).ConfigureAwait(false);
        }

        /// <summary>
        /// Unlike the error-handling variants, this path lets lookup and launch exceptions reach
        /// the caller.
        /// </summary>
        public async Task<IRunningApplication> LaunchApp(string appKey, LaunchParameters launchParameters)
        {
            Argument.RequireNotNull(appKey, nameof(appKey));

            Log.DebugFormat("Launching app by key: appKey='{0}', parameters: {1}", appKey, launchParameters);

            var app = _appsCache.GetApp(appKey);
            return await ((ILaunchService)this).LaunchApp(app, launchParameters).ConfigureAwait(false);
        }

        public async Task<IRunningApplication> LaunchApp(ILaunchable launchable, LaunchParameters launchParameters)
        {
            using (LogContextExtensions.CreateCorrelationIdContext($"Launch {launchParameters.AppInstanceId}"))
            {
                Argument.RequireNotNull(launchable, nameof(launchable));

                // The first await ends with the start phase, the second with the running
                // application.
                Task<IRunningApplication> launchTask = await StartAppLaunch(launchable, launchParameters).ConfigureAwait(false);

                return await launchTask.ConfigureAwait(false);
            }
        }

        /// <summary>
        /// A null launchable yields a null name in logs and messages.
        /// </summary>
        private static string GetDisplayNameOrDefault(ILaunchable launchable) => launchable?.DisplayName;

        private async Task<Task<IRunningApplication>> StartAppLaunch(ILaunchable launchable, LaunchParameters launchParameters)
        {
            // On the error-handling path this is the first null check, so a null launchable ends
            // up there as a returned exception.
            Argument.RequireNotNull(launchable, nameof(launchable));

            Log.InfoFormat("Launching app '{0}' with parameters {1}", launchable.DisplayName, launchParameters);

            var launchMessage = _launchMessageFactory.Create(launchable, launchParameters);

            // One handler per launch message kind, matched by position to DispatchAsync's
            // parameters; most kinds use the generic launcher, while desktop shell, Magneto web
            // and Magneto bundle launches use their own handlers.
            var runningAppTaskTask = await launchMessage.DispatchAsync(
                StartGenericAppLaunch,
                StartGenericAppLaunch,
                StartGenericAppLaunch,
                StartGenericAppLaunch,
                StartDesktopShellAppLaunch,
                StartMagnetoWebAppLaunch,
                StartGenericAppLaunch,
                StartMagnetoBundleAppLaunch,
                StartGenericAppLaunch,
                StartGenericAppLaunch
            ).ConfigureAwait(false);

            return runningAppTaskTask;
        }

        /// <summary>
        /// The outer task is already complete, so for generic launches the start phase ends at once
        /// and the whole launcher call, scheduled on the thread pool, lives in the inner task.
        /// </summary>
        private Task<Task<IRunningApplication>> StartGenericAppLaunch(ILaunchMessage launchMessage)
        {
            return FromResult(TaskHelper.SuppressNonAwaitedExceptions(TaskHelper.ScheduleOnThreadPool(
                () => _appLauncherFactory().LaunchAsync(launchMessage, default))));
        }

        /// <summary>
        /// Here the start phase lasts until StartLaunch on the thread pool has returned; the inner
        /// task then awaits the returned object's LaunchCompletion for the running application.
        /// </summary>
        private Task<Task<IRunningApplication>> StartDesktopShellAppLaunch(IDesktopShellAppLaunchMessage desktopShellAppLaunchMessage)
        {
            return TaskHelper.SuppressNonAwaitedExceptions(TaskHelper.ScheduleOnThreadPool(
                    () => _desktopShellAppLauncherFactory().StartLaunch(desktopShellAppLaunchMessage)))
                .ContinueWithOnThreadPool(
                    async t => (IRunningApplication)await (await t.ConfigureAwait(false)).LaunchCompletion.ConfigureAwait(false));
        }

        private Task<Task<IRunningApplication>> StartMagnetoBundleAppLaunch(ILaunchMessage launchMessage)
        {
            // Same shape as the generic launch: the start phase ends at once and the bundle
            // repository's launch runs in the inner task.
            return FromResult(TaskHelper.SuppressNonAwaitedExceptions(TaskHelper.ScheduleOnThreadPool(
                async () => (IRunningApplication)await _magnetoBundleRepository.LaunchBundle(launchMessage))));
        }

        private Task<Task<IRunningApplication>> StartMagnetoWebAppLaunch(
            IMagnetoWebAppLaunchMessage magnetoWebAppLaunchMessage)
        {
            // we want actually launch the magneto app, but when something goes wrong we want to launch it as a generic web app instead.
            return TaskHelper.ContinueWithOnThreadPool(StartGenericAppLaunch(magnetoWebAppLaunchMessage), async task =>
            {
                // Cancellation, permission and restricted-environment failures are rethrown
                // untouched so callers handle them themselves instead of getting the fallback.
                try
                {
                    // The continuation receives the completed outer task; Unwrap reaches the inner
                    // launch task whose result or failure matters.
                    return await task.Unwrap().ConfigureAwait(false);
                }
                catch (AppLaunchCancelledException) { throw; }
                catch (InsufficientPermissionsException) { throw; }
                catch (RestrictedEnvironmentException) { throw; }
                catch (Exception e)
                {
                    // The fallback relaunches with the message this Magneto message was built
                    // from, through the generic launcher; if that also fails, its exception
                    // propagates to the caller.
                    var webAppLaunchMessage = magnetoWebAppLaunchMessage.OriginalLaunchMessage;
                    Log.ErrorFormat("Cannot launch Magneto web app {0}, trying fallback", e, magnetoWebAppLaunchMessage.Launchable);
                    return await StartGenericAppLaunch(webAppLaunchMessage).Unwrap().ConfigureAwait(false);
                }
            });
        }

    }
}
