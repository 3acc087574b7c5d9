/*
 * Launches applications named in command-line arguments. LaunchAsync parses the arguments on the
 * thread pool, then launches each requested app key in turn through the launch service, first
 * waiting for the apps cache to initialize. Each app gets a newly generated area key. A success
 * raises LaunchSucceeded with that key; a failure may show a user message chosen from the
 * exception type and then raises LaunchFailed. Calls to LaunchAsync in progress are tracked in a
 * concurrent set, so Launching lets callers await all current launches. LaunchInArea skips parsing
 * and launches one app into an area that is already prepared.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.Threading;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.UserMessageService;
using BrariVan.Toolbar.Lite.Model.Configuration;
using BrariVan.Toolbar.Lite.Services.StartupParametersProvider;

namespace BrariVan.Toolbar.Lite.Services.AppLauncher;

[ManualRegistration]
internal class AppLauncherService : IAppLauncherService
{
    private static readonly ILog Log = LogManager.GetLogger<AppLauncherService>();

    private readonly IAppsCache _appsCache;
    private readonly Func<ILiteCommandLineParametersParser> _commandLineParametersParserFactory;
    private readonly Func<IUserMessageService> _userMessageServiceFactory;
    private readonly ILaunchService _launchService;
    private readonly IToolbarContext _toolbarContext;
    /// <summary>
    /// Holds one completion task per LaunchAsync call in progress. Each is added before the work
    /// starts and removed in a finally block, so the set also empties when launching throws.
    /// </summary>
    private readonly ConcurrentSet<Task> _launchingTasks = new ConcurrentSet<Task>();

    /// <summary>
    /// Both events start with an empty handler, so they can be raised without a null check.
    /// </summary>
    public event Action<UiKey, string, ILiteCommandLineArguments> LaunchSucceeded = (areaId, appKey, ILiteCommandLineArguments) => { };
    public event Action LaunchFailed = () => { };

    public AppLauncherService(
        IAppsCache appsCache,
        Func<ILiteCommandLineParametersParser> commandLineParametersParserFactory,
        Func<IUserMessageService> userMessageServiceFactory,
        ILaunchService launchService,
        IToolbarContext toolbarContext)
    {
        _appsCache = appsCache;
        _commandLineParametersParserFactory = commandLineParametersParserFactory;
        _userMessageServiceFactory = userMessageServiceFactory;
        _launchService = launchService;
        _toolbarContext = toolbarContext;
    }

    /// <summary>
    /// Built from the tasks present at the moment of the call; launches started later are not part
    /// of the returned task.
    /// </summary>
    public Task Launching => TaskHelper.WhenAll(_launchingTasks.ToArray());

    public async Task LaunchAsync(string[] args)
    {
        Argument.RequireNotNull(args, nameof(args));

        // Launching waits on this task, not on the launch itself; completing it in the finally
        // block lets those waiters resume even when the launch fails.
        var launching = new TaskCompletionSource();

        var launchingTask = launching.Task;
        _launchingTasks.Add(launchingTask);
        try
        {
            // Parsing runs outside the per-app error handling, so an exception from parsing
            // reaches the caller after the cleanup below.
            await TaskHelper.RunOnThreadPool(() => LaunchInternal(args));
        }
        finally
        {
            launching.Complete();
            _launchingTasks.Remove(launchingTask);
        }
    }

    /// <summary>
    /// Unlike LaunchAsync, this call is not tracked by Launching and raises neither event; its
    /// exceptions go to the caller.
    /// </summary>
    public Task LaunchInArea(UiKey areadId, string appKey, ILiteCommandLineArguments commandLineParameters)
    {
        return LaunchPackage(areadId, appKey, commandLineParameters, true);
    }

    private async Task LaunchInternal(string[] args)
    {
        Log.DebugFormat("Request to launch application using arguments: {0}", FormattingHelper.FormatArgs(args));

        var commandLineParameters = _commandLineParametersParserFactory().Parse(args);

        var appKeys = commandLineParameters.AppKeys;
        Log.InfoFormat("There are {0} packages to launch. ({1})", appKeys.Length, string.Join(" ", appKeys));

        foreach (var appKey in appKeys)
        {
            Log.DebugFormat("Sending monitoring ping - app launch started {0}", appKey);

            var launched = false;
            // A failed launch of any of these three keys never shows the user an error message,
            // but LaunchFailed is still raised.
            var skipErrorMessage = appKey == "TBNG-HELPER"
                                || appKey == "TBNG-STATISTICS"
                                || appKey == "TBNG-SYSTEM-INFO";
            // A new GUID per app, so launching the same key twice gives two different areas.
            var areaId = UiKey.Create($"TBNGLITE-{appKey}-{Guid.NewGuid()}");

            Exception exception = null;
            try
            {
                await LaunchPackage(areaId, appKey, commandLineParameters, false);
                launched = true;
            }
            catch (AppLaunchCancelledException e)
            {
                Log.InfoFormat("App launch canceled {0}: {1}", appKey, e.Message);
                // A cancelled launch counts as a failure for the events but is never shown to the
                // user.
                skipErrorMessage = true;
                exception = e;
            }
            catch (Exception e)
            {
                exception = e;
                Log.ErrorFormat("An exception occurred while launching {0}({1})", exception, commandLineParameters.AppName, appKey);
            }

            if (launched)
            {
                LaunchSucceeded(areaId, appKey, commandLineParameters);
            }
            else
            {
                Log.DebugFormat("Sending monitoring ping - app launch failed {0}", appKey);
                if (skipErrorMessage == false)
                {
                    // The message is awaited before LaunchFailed is raised, and the next app key
                    // waits for both.
                    await _userMessageServiceFactory().Show(
                        ChooseMessageType(exception),
                        commandLineParameters.AppName,
                        GetMaskedUserId());
                }

                LaunchFailed();
            }
        }
    }

    private string GetMaskedUserId()
    {
        // Lower-cases the first authenticated user name before masking, so the shown id does not
        // depend on its original casing.
        return WebssoIdMasker.MaskWebSsoId(
            _toolbarContext.UserNameAfterFirstAuthentication.ToLower());
    }

    /// <summary>
    /// Checked in order: permissions, restricted environment, full disk, and otherwise a generic
    /// error. The exception is never null here, because both failure branches set it.
    /// </summary>
    private UserMessageType ChooseMessageType(Exception exception)
    {
        if (exception is InsufficientPermissionsException)
        {
            return UserMessageType.InsufficientPermissionsOnLaunchApp;
        }

        if (exception is RestrictedEnvironmentException)
        {
            return UserMessageType.RestrictedEnvironmentOnLaunchApp;
        }

        if (exception.IsDiskFull())
        {
            return UserMessageType.ErrorOnLaunchAppDueInsufficientDiskSpace;
        }

        return UserMessageType.ErrorOnLaunchApp;
    }

    /// <summary>
    /// Waits on the apps cache before every launch, so a launch blocks until the cache is ready.
    /// The package location, when present, takes precedence over the app location name, and the
    /// area key's string form becomes the app instance id.
    /// </summary>
    private async Task LaunchPackage(UiKey areaId, string appKey, ILiteCommandLineArguments commandLineParameters, bool launchInPreparedArea)
    {
        Log.Debug($"Launching app {commandLineParameters.AppName} ({appKey}) in area {areaId}");
        await _appsCache.Initialized;

        await _launchService.LaunchApp(appKey, new LaunchParameters(
            LaunchReferrer.Toolbar,
            locationName: commandLineParameters.PackageLocation ?? commandLineParameters.AppLocationName,
            locationUrl: commandLineParameters.AppLocationUrl,
            appInstanceId: areaId.ToString(),
            launchInPreparedArea: launchInPreparedArea));
    }
}
