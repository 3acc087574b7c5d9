/*
 * Decides after a login whether the toolbar must restart because the update service now assigns
 * this user a different manifest than the one in use. IsRestartRequired queries the service only
 * when updates are enabled, the login is not local anonymous and the login name has changed. A
 * different manifest that passes the background checks does not force a restart. Any exception
 * turns on safe mode and yields false.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.AutoUpdateService;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.AutoUpdateService;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using LoginType = BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models.LoginType;

namespace BrariVan.Toolbar.Model.ToolbarUpdater;

internal sealed class GradualUpdateChecker : IGradualUpdateChecker
{
    public GradualUpdateChecker(IAutoUpdateServiceClient autoUpdateServiceClient, IWritableToolbarContext toolbarContext, IToolbarComponentManifestService manifestService, ICommandLineArguments commandLineArguments)
    {
        _autoUpdateServiceClient = autoUpdateServiceClient;
        _toolbarContext = toolbarContext;
        _manifestService = manifestService;
        _commandLineArguments = commandLineArguments;
    }

    public async Task<bool> IsRestartRequired(IToolbarComponentManifestDto? currentManifest, ISession session, string? lastLoginName)
    {
        try
        {
            if (_commandLineArguments.DisableUpdate)
            {
                return false;
            }

            if (session.LoginType == LoginType.LocalAnonymous) // There is no gradual updates for local user
            {
                return false;
            }
            
            // string.Equals without a comparison is ordinal and case-sensitive, so a login that
            // differs only in case triggers a fresh check. A null previous name with a non-null
            // login also proceeds.
            if (string.Equals(lastLoginName, session.UserLogin))
            {
                return false;
            }
            
            Log.InfoFormat("Current user login '{0}' is different from the previous '{1}', re-checking for gradual activated manifest", session.UserLogin, lastLoginName);
             
            var autoUpdateResult = await _autoUpdateServiceClient.TryGetToolbarUpdateInfo(_toolbarContext.Location, false, session.UserLogin, null);
            // object.Equals compares the versions as values and treats two nulls as equal, so a
            // result without a manifest, while no current manifest exists, also stops here.
            if (Equals(autoUpdateResult.AutoUpdateDetails?.Manifest?.Version, currentManifest?.Version))
            {
                return false;
            }

            var gradualActivatedManifest = autoUpdateResult.AutoUpdateDetails?.Manifest;
            if (autoUpdateResult.ResultType != AutoUpdateResultType.Success || gradualActivatedManifest is null)
            {
                return false;
            }
            
            // A manifest that passes the background checks against the saved current manifest does
            // not force a restart.
            if (_manifestService.IsUpdateInBackgroundAllowed(gradualActivatedManifest))
            {
                return false;
            }
            
            Log.InfoFormat("Version '{0}' is gradually activated for the current user which is different from current active version '{1}'. Restarting Toolbar to perform update.", gradualActivatedManifest.Version, currentManifest?.Version);
            return true;
        }
        catch (Exception ex)
        {
            Log.ErrorFormat("SAFE MODE: Exception while checking gradual activated version", ex);
            
            // The failure is reported to the context as safe mode rather than rethrown, and false
            // is returned, so no restart is requested.
            _toolbarContext.NotifyToolbarSafeModeOn();
            return false;
        }
    }
    
    private static readonly ILog Log = LogManager.GetLogger<GradualUpdateChecker>();
    private readonly IAutoUpdateServiceClient _autoUpdateServiceClient;
    private readonly IToolbarComponentManifestService _manifestService;
    private readonly ICommandLineArguments _commandLineArguments;
    private readonly IWritableToolbarContext _toolbarContext;
}
