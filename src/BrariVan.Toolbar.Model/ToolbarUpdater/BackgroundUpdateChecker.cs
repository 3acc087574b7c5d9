/*
 * Decides whether a newer manifest may be applied by downloading it in the background while the
 * running session continues. IsUpdateInBackgroundAllowed runs a fixed chain of checks and returns
 * false at the first one that fails, logging the reason. The checks, in order, are: the update
 * switches on the command line, missing manifests, no version increase, no preload section, a
 * current version below the target's minimum, and a passed deadline. The only state it keeps is
 * the clock service and the command-line arguments.
 */
using Common.Logging;
using BrariVan.Toolbar.Foundation.AutoUpdateService;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Time;

namespace BrariVan.Toolbar.Model.ToolbarUpdater;

internal sealed class BackgroundUpdateChecker : IBackgroundUpdateChecker
{
    public BackgroundUpdateChecker(ICommandLineArguments commandLineArguments, IDateTimeService dateTimeService)
    {
        _commandLineArguments = commandLineArguments;
        _dateTimeService = dateTimeService;
    }
    
    /// <summary>
    /// Worked case: current 2.3.0 and new 2.4.0, with a preload minimum of 2.2.0 and a deadline
    /// later than now, returns true. The same target seen from current 2.1.0 fails the minimum
    /// check and returns false.
    /// </summary>
    public bool IsUpdateInBackgroundAllowed(IToolbarComponentManifestDto? currentManifest, IToolbarComponentManifestDto? newManifest)
    {
        Log.InfoFormat("Checking if background update allowed from version {0} to {1}", currentManifest?.Version, newManifest?.Version);
        
        if (_commandLineArguments.DisableUpdate || _commandLineArguments.DisableBackgroundUpdate)
        {
            Log.WarnFormat("Background update not allowed: command-line argument /{0} or /{1} provided", nameof(ICommandLineArguments.DisableUpdate), nameof(ICommandLineArguments.DisableBackgroundUpdate));
            return false;
        }
        
        if (currentManifest == null && newManifest == null) 
        {
            Log.InfoFormat("Background update not allowed: both current and new manifests not exist");
            return false;
        }

        if (currentManifest == null || newManifest == null)
        {
            Log.InfoFormat("Background update not allowed: either current or new manifest does not exist");
            return false;
        }

        // An equal version also fails here, so re-offering the manifest already in use never
        // starts a background download.
        if (currentManifest.Version.CompareTo(newManifest.Version) >= 0) 
        {
            Log.InfoFormat("Background update not allowed: current manifest version {0} is greater or equal to new manifest version {1}", currentManifest.Version, newManifest.Version);
            return false;
        }

        if (newManifest.UpdatePreloadInfo == null)
        {
            Log.InfoFormat("Background update not allowed: new manifest version {0} has no 'preload' section", newManifest.Version);
            return false;
        }
        
        if (currentManifest.Version.CompareTo(newManifest.UpdatePreloadInfo.MinAllowedPreviousVersion) < 0) 
        {
            Log.InfoFormat("Background update not allowed: current manifest version {0} is less than min allowed version {1} specified in target manifest {2}", currentManifest.Version, newManifest.UpdatePreloadInfo.MinAllowedPreviousVersion, newManifest.Version);
            return false;
        }

        var utcNow = _dateTimeService.UtcNow();
        // Only a time strictly after the deadline fails; a clock reading exactly at the deadline
        // still passes.
        if (utcNow.CompareTo(newManifest.UpdatePreloadInfo.UpdateDeadlineUtc) > 0)
        {
            Log.InfoFormat("Background update not allowed: current UTC date {0} is greater than update deadline {1} specified in target manifest {2}", utcNow, newManifest.UpdatePreloadInfo.UpdateDeadlineUtc, newManifest.Version);
            return false;
        }
        
        return true;
    }

    private static readonly ILog Log = LogManager.GetLogger<BackgroundUpdateChecker>();
    private readonly ICommandLineArguments _commandLineArguments;
    private readonly IDateTimeService _dateTimeService;
}
