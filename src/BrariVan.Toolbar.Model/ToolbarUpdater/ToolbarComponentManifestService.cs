/*
 * Chooses which manifest the toolbar runs with and keeps the local manifest cache in step. At
 * startup, InitializeCurrentManifest either keeps the previously saved manifest so the target can
 * be fetched in the background, or stores the target as the current one. The embedded variant
 * always stores the built-in manifest. IsUpdateInBackgroundAllowed repeats the background check
 * later against the saved current manifest.
 */
using Common.Logging;
using BrariVan.Toolbar.DataAccess.AutoUpdateService;
using BrariVan.Toolbar.Foundation.AutoUpdateService;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.Model.ToolbarUpdater;

internal sealed class ToolbarComponentManifestService : IToolbarComponentManifestService
{
    public ToolbarComponentManifestService(ILocalToolbarComponentManifestCache localManifestCache, IBackgroundUpdateChecker backgroundUpdateChecker)
    {
        _localManifestCache = localManifestCache;
        _backgroundUpdateChecker = backgroundUpdateChecker;
    }

    public IToolbarComponentManifestDto? InitializeCurrentManifest(IToolbarComponentManifestDto? targetManifest)
    {
        // Compared against the manifest returned by LoadUpdatedOrCurrentManifest, whereas
        // IsUpdateInBackgroundAllowed uses LoadCurrentManifest.
        var currentManifest = _localManifestCache.LoadUpdatedOrCurrentManifest();

        if (_backgroundUpdateChecker.IsUpdateInBackgroundAllowed(currentManifest, targetManifest))
        {
            Log.InfoFormat("Keep using previous manifest version {0} and downloading update version {1} in background", currentManifest?.Version, targetManifest?.Version);
        }
        else
        {
            // Save current manifest to a file (no need for network)
            Log.InfoFormat("Updating current manifest from version '{0}' to new version '{1}'", currentManifest?.Version, targetManifest?.Version);
            // In every other case, including a null current manifest or a target that is not
            // newer, the target is saved and becomes current.
            _localManifestCache.SaveCurrentManifest(targetManifest!);
            currentManifest = targetManifest;
        }
        
        Log.InfoFormat("Current manifest version: '{0}'. Target manifest version: '{1}'.", currentManifest?.Version, targetManifest?.Version);
        
        return currentManifest;
    }

    public IToolbarComponentManifestDto? InitializeEmbeddedManifest()
    {
        // Used without a target manifest; whatever the embedded copy holds is saved as current and
        // returned unchanged.
        var embeddedManifest = _localManifestCache.LoadEmbeddedManifest();
        
        // for embedded manifest there is no update preloading so no need to save updated manifest file
        _localManifestCache.SaveCurrentManifest(embeddedManifest);

        return embeddedManifest;
    }

    public bool IsUpdateInBackgroundAllowed(IToolbarComponentManifestDto targetManifest)
    {
        var currentManifest = _localManifestCache.LoadCurrentManifest();
        return _backgroundUpdateChecker.IsUpdateInBackgroundAllowed(currentManifest, targetManifest);
    }

    private static readonly ILog Log = LogManager.GetLogger<ToolbarComponentManifestService>();
    private readonly ILocalToolbarComponentManifestCache _localManifestCache;
    private readonly IBackgroundUpdateChecker _backgroundUpdateChecker;
}
