/*
 * Moves users in scope from the ABFX3 apps to the ABFX4 app. Once eligibility passes, it builds or
 * reuses a layout named Peltelin FX, makes it current and preselects it for the next launch. It
 * then removes the listed ABFX3 apps from favorites and adds ABFX4 to favorites and shortcuts. The
 * new layout starts with a maximized ABFX4 window and copies the current layout's windows. Windows
 * holding only apps to remove are dropped, and in mixed windows those apps are swapped for a
 * configured placeholder. The app list and placeholder come from preferences, and a completion
 * preference stops later runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.Foundation.Model.PreferencesService;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Shutdown;
using BrariVan.Toolbar.UI.Services;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.Model.MyApps;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;
using BrariVan.Toolbar.UI.Services.ToolbarMigrationService;
using ToolbarStartupService = BrariVan.Toolbar.UI.Services.ToolbarStartupService;
using StorableWindow = BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage.StorableWindow;
using WindowLayoutItem = BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage.WindowLayoutItem;

namespace BrariVan.Toolbar.UI.Migrations._2025._4._2
{
    [Migration(
        id: "Abfx4Migration",
        step: MigrationStep.StartupAfterUserAppsLoaded,
        occurrence: MigrationOccurrence.Always, // Always: re-runs until the completion flag (Toolbar/Migrations/Abfx4/Completed) is set to true.
        errorTolerance: MigrationErrorTolerance.DoNotMarkAsCompletedOnException // to retry on next startup if exception occurs
        )]
    public class Abfx4Migration : IAsyncMigration
    {
        private static readonly ILog Log = LogManager.GetLogger<Abfx4Migration>();
        /// <summary>
        /// Read with a default of false by IsCompleted and set to true only by MarkCompletion.
        /// </summary>
        private const string CompletionPreferenceKey = "Toolbar/Migrations/Abfx4/Completed";
        /// <summary>
        /// Holds a comma-separated list of app keys, optionally quoted, which is parsed by
        /// GetAppsToRemove.
        /// </summary>
        private const string Abfx3AppsPreferenceKey = "Toolbar/Migrations/Abfx4/AppsToRemove";
        /// <summary>
        /// Holds the app key that takes the place of removed apps inside windows that also contain
        /// apps being kept.
        /// </summary>
        private const string PlaceholderAppPreferenceKey = "Toolbar/Migrations/Abfx4/PlaceholderAppKey";
        /// <summary>
        /// Existing layouts are matched by this exact name, so a layout that already has it is
        /// reused rather than created again.
        /// </summary>
        private const string Abfx4LayoutName = "Peltelin FX";
        private const string Abfx4WindowTitle = "Peltelin FX";

        private readonly IPersonalFeatureFlagManager _featureFlagManager;
        private readonly IPreferencesManager _preferencesManager;
        private readonly IAppsCache _appsCache;
        private readonly ILayoutController _layoutController;
        private readonly ILayoutProvider _layoutProvider;
        private readonly IApplicationLaunchSettingProvider _applicationLaunchSettingProvider;
        private readonly IMyAppsService _myAppsService;
        private readonly IToolbarContext _toolbarContext;
        private readonly ILayoutDeduplicator _layoutDeduplicator;

        public Abfx4Migration(
            IPersonalFeatureFlagManager featureFlagManager,
            IPreferencesManager preferencesManager,
            IAppsCache appsCache,
            ILayoutController layoutController,
            IApplicationLaunchSettingProvider applicationLaunchSettingProvider,
            ILayoutProvider layoutProvider,
            IMyAppsService myAppsService,
            IToolbarContext toolbarContext,
            ILayoutDeduplicator layoutDeduplicator)
        {
            _featureFlagManager = featureFlagManager;
            _preferencesManager = preferencesManager;
            _appsCache = appsCache;
            _layoutController = layoutController;
            _applicationLaunchSettingProvider = applicationLaunchSettingProvider;
            _layoutProvider = layoutProvider;
            _myAppsService = myAppsService;
            _toolbarContext = toolbarContext;
            _layoutDeduplicator = layoutDeduplicator;
        }

        /// <summary>
        /// Only layout creation is fatal: its failure returns before MarkCompletion, so the next
        /// startup retries. Failures in the two favorites steps are logged, and the migration is
        /// still marked completed.
        /// </summary>
        public async Task Perform(ToolbarStartupService.StartupContext startupContext)
        {
            if (!await IsEligible(startupContext))
            {
                return;
            }

            try
            {
                await CreateAndPreselectNewLayout();
            }
            catch (Exception ex)
            {
                Log.Error("Error creating ABFX4 layout. The migration will be attempted again on the next launch.", ex);
                return;
            }

            try
            {
                await RemoveAbfx3FromFavorites();
            }
            catch (Exception ex)
            {
                Log.Error("Error removing ABFX3 from favorites. Ignoring this error since the layout was already created and selected.", ex);
            }

            try
            {
                await AddAbfx4ToFavorites();
            }
            catch (Exception ex)
            {
                Log.Error("Error adding ABFX4 to favorites. Ignoring this error since the layout was already created and selected.", ex);
            }

            MarkCompletion();
        }

        /// <summary>
        /// Checks run in this order: Limited Mode, the feature flag, the completion preference,
        /// then access to the ABFX4 app. The first failing check returns false, so a user who gains
        /// access later is picked up on a later startup.
        /// </summary>
        private async Task<bool> IsEligible(ToolbarStartupService.StartupContext startupContext)
        {
            if (_toolbarContext.IsToolbarSafeModeOn)
            {
                Log.Info("Toolbar is in Limited Mode. Skipping migration at this time.");
                return false;
            }

            if (!EnabledForCurrentUser())
            {
                Log.Info($"User '{startupContext?.ToolbarContext?.Session?.UserLogin}' is not in scope of ABFX4 migration.");
                return false;
            }

            if (await IsCompleted())
            {
                Log.Info($"User '{startupContext?.ToolbarContext?.Session?.UserLogin}' is already migrated to ABFX4.");
                return false;
            }

            if (!HasAccessToAbfx4())
            {
                Log.Info($"User '{startupContext?.ToolbarContext?.Session?.UserLogin}' is in scope of ABFX4 migration, but doesn't have access to the ABFX4 app. Skipping migration at this time.");
                return false;
            }

            Log.Info($"User '{startupContext?.ToolbarContext?.Session?.UserLogin}' is eligible for ABFX4 migration. Starting migration.");
            return true;
        }

        private bool EnabledForCurrentUser()
        {
            return _featureFlagManager.GetFlagValue("toolbar.migrations.abfx4", false);
        }

        private Task<bool> IsCompleted()
        {
            return _preferencesManager.GetValueAsync(CompletionPreferenceKey, false);
        }

        private bool HasAccessToAbfx4()
        {
            return _appsCache.GetAppOrNull("ABFX4") != null;
        }

        /// <summary>
        /// Looking the layout up by name first means that a run which saved the layout but failed
        /// before completion does not create a second copy on retry.
        /// </summary>
        private async Task CreateAndPreselectNewLayout()
        {
            var abfx4Layout = _layoutProvider.GetAllLayouts().FirstOrDefault(l => l.Name == Abfx4LayoutName);

            if (abfx4Layout != null)
            {
                Log.Info($"Layout '{Abfx4LayoutName}' already exists (id={abfx4Layout.Id}), will not create it again.");
            }
            else
            {
                Log.Info($"Creating layout '{Abfx4LayoutName}'.");
                abfx4Layout = await CreateAbfx4Layout();
            }

            Log.Info($"Selecting layout '{Abfx4LayoutName}' (id={abfx4Layout.Id}) as current.");

            await SetCurrentLayout(abfx4Layout.Id);

            // Both calls make the next launch open the saved layout with this id.
            await _applicationLaunchSettingProvider.PreselectLayoutForNextLaunch(LayoutSelection.Saved);
            await _applicationLaunchSettingProvider.PreselectLayoutIdForNextLaunch(abfx4Layout.Id.ToString());
        }

        /// <summary>
        /// Reads the list again from preferences rather than reusing the layout step's copy. An
        /// empty list logs a warning and returns without error.
        /// </summary>
        private async Task RemoveAbfx3FromFavorites()
        {
            Log.Info("Removing ABFX3 apps from favorites.");

            var appKeysToRemove = await GetAppsToRemove();
            Log.Info("App list to remove: " + string.Join(",", appKeysToRemove));

            if (!appKeysToRemove.Any())
            {
                Log.Warn($"No ABFX3 app keys found in '{Abfx3AppsPreferenceKey}'. Nothing to remove from favorites.");
                return;
            }

            foreach (var appKey in appKeysToRemove)
            {
                // Membership in MyApps is tested with exact, case-sensitive equality on AppKey.
                var isFavorite = _appsCache.MyApps.Any(app => app.AppKey == appKey);

                if (isFavorite)
                {
                    Log.Info(appKey + " is in favorites, removing.");
                    await _myAppsService.AddOrRemoveFromMyApps(appKey, false);
                }
                else
                {
                    Log.Info(appKey + " is not in favorites.");
                }
            }
        }

        /// <summary>
        /// A missing app here only logs an error and returns, and Perform still marks completion
        /// afterwards.
        /// </summary>
        private async Task AddAbfx4ToFavorites()
        {
            Log.Info("Adding the ABFX4 app to favorites.");

            var abfx4 = _appsCache.GetAppOrNull("ABFX4");
            if (abfx4 == null)
            {
                Log.Error("No access to the ABFX4 app.");
                return;
            }

            await _myAppsService.AddOrRemoveFromMyApps("ABFX4", true);
            _appsCache.AddToShortcuts("ABFX4");
        }

        private async Task<LayoutDto> CreateAbfx4Layout()
        {
            // The app must be a WebApp because its width and height size the new window. Any other
            // app type is treated like a missing app and throws, which aborts the migration for
            // this startup.
            var abfx4 = _appsCache.GetAppOrNull("ABFX4") as WebApp;
            if (abfx4 == null)
            {
                throw new ApplicationException("ABFX4 is not available.");
            }

            var appKeysToRemove = await GetAppsToRemove();
            var placeholderAppKey = await GetPlaceholderAppKey();
            var abfx4Window = CreateAbfx4Window(abfx4);
            var layout = CopyCurrentLayoutWithMigrationRules(appKeysToRemove, placeholderAppKey, abfx4Window);

            Log.Info($"Generated layout '{layout.Name}' (id={layout.Id}).");

            await _layoutController.SaveLayout(layout);
            return layout;
        }

        /// <summary>
        /// Example: the value "A", b ,,C becomes A, b ,,C once quotes are removed, splits into A, "
        /// b " and C with the empty entry dropped, and trims to the set {A, b, C}. Lookups in the
        /// set ignore case, and a missing or empty value gives an empty set.
        /// </summary>
        private async Task<HashSet<string>> GetAppsToRemove()
        {
            var appsToRemove = await _preferencesManager.Get(Abfx3AppsPreferenceKey);

            if (string.IsNullOrEmpty(appsToRemove))
            {
                return new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            }

            return new HashSet<string>(appsToRemove
                .Replace("\"", string.Empty)
                .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(key => key.Trim())
                .Where(key => !string.IsNullOrEmpty(key)), StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns null for a missing or whitespace-only value; otherwise quotes are removed and
        /// the result is trimmed.
        /// </summary>
        private async Task<string> GetPlaceholderAppKey()
        {
            var placeholderAppKey = await _preferencesManager.Get(PlaceholderAppPreferenceKey);

            if (string.IsNullOrWhiteSpace(placeholderAppKey))
            {
                return null;
            }

            return placeholderAppKey.Replace("\"", string.Empty).Trim();
        }

        /// <summary>
        /// The ABFX4 window is always first and always in the window keys. Copied windows follow in
        /// source order with new ids. A copy's id joins the window keys only when its source
        /// window's id was in the current layout's keys. With no current layout or no windows, the
        /// new layout holds only the ABFX4 window.
        /// </summary>
        private LayoutDto CopyCurrentLayoutWithMigrationRules(HashSet<string> appKeysToRemove, string placeholderAppKey, StorableWindow abfx4Window)
        {
            var windows = new List<StorableWindow> { abfx4Window };
            var windowKeys = new List<UiKey> { abfx4Window.WindowId };

            var currentLayout = _layoutProvider.GetCurrentLayout();
            if (currentLayout?.Windows == null)
            {
                return new LayoutDto(
                    UiKey.Create(),
                    Abfx4LayoutName,
                    windows,
                    windowKeys);
            }

            foreach (var window in currentLayout.Windows)
            {
                var copiedWindow = CopyWindowWithMigrationRules(window, appKeysToRemove, placeholderAppKey);
                if (copiedWindow == null)
                {
                    continue;
                }

                windows.Add(copiedWindow);

                if (currentLayout.WindowKeys.Contains(window.WindowId))
                {
                    windowKeys.Add(copiedWindow.WindowId);
                }
            }

            return new LayoutDto(
                UiKey.Create(),
                Abfx4LayoutName,
                windows,
                windowKeys);
        }

        /// <summary>
        /// Returns null to drop a window, a plain clone when none of its apps are listed, or a
        /// clone with the listed apps replaced by the placeholder. Example: areas a1→K1 and a2→K2
        /// with only K1 listed become a1→placeholder and a2→K2. If both are listed, the window is
        /// dropped.
        /// </summary>
        private StorableWindow CopyWindowWithMigrationRules(
            StorableWindow sourceWindow,
            HashSet<string> appKeysToRemove,
            string placeholderAppKey)
        {
            // Windows without any area mappings are dropped. This also keeps All below from being
            // true for an empty mapping.
            if (sourceWindow?.Saved?.AreaToAppKeyMapping == null || !sourceWindow.Saved.AreaToAppKeyMapping.Any())
            {
                return null;
            }

            var sourceMapping = sourceWindow.Saved.AreaToAppKeyMapping;
            var sourceInnerLayoutMapping = sourceWindow.Saved.AreaToInnerLayoutMapping;
            var everyAppWillBeRemoved = sourceMapping.Values.All(appKeysToRemove.Contains);
            var noAppWillBeRemoved = !sourceMapping.Values.Any(appKeysToRemove.Contains);

            if (everyAppWillBeRemoved)
            {
                // The window is removed entirely.
                return null;
            }

            if (noAppWillBeRemoved)
            {
                // The window is copied as-is.
                return CloneWindow(sourceWindow, sourceMapping, sourceInnerLayoutMapping);
            }

            // The exception propagates through CreateAbfx4Layout to Perform, which returns without
            // marking completion. The migration is therefore retried on each startup until a
            // placeholder is configured.
            if (string.IsNullOrWhiteSpace(placeholderAppKey))
            {
                Log.Error($"Placeholder app key is empty in '{PlaceholderAppPreferenceKey}', but replacement is required for mixed window '{sourceWindow.WindowId}'. Aborting ABFX4 migration.");
                throw new ApplicationException("Placeholder app key is not configured for mixed-window app replacement.");
            }

            // The window contains both apps to remove and other apps: apps to remove are replaced with the specified placeholder.
            var updatedMapping = new HashSet<string>();
            // updatedMapping collects the ids of areas whose app was replaced, and mixedMapping is
            // the full area-to-app map written into the clone.
            var mixedMapping = new Dictionary<string, string>();
            foreach (var areaId in sourceMapping.Keys)
            {
                var appKey = sourceMapping[areaId];
                if (appKeysToRemove.Contains(appKey))
                {
                    mixedMapping[areaId] = placeholderAppKey;
                    updatedMapping.Add(areaId);
                }
                else
                {
                    mixedMapping[areaId] = appKey;
                }
            }

            var updatedInnerLayoutMapping = new Dictionary<string, string>();
            // Replace inner layout mapping for apps that were replaced with the placeholder app.
            foreach (var areaId in sourceInnerLayoutMapping.Keys)
            {
                var appKey = sourceMapping[areaId];
                var appName = _appsCache.GetAppOrNull(appKey)?.DisplayName ?? appKey;

                // Example: a replaced area that held K1, shown as Alpha in the apps cache, gets {
                // "formerAppKey": "K1", "formerAppName":"Alpha" }; an app missing from the cache
                // uses its key as the name. Areas that kept their app keep their original inner
                // layout, and areas absent from the source inner layout map get no entry.
                var replacementInnerLayout =
                       "{ \"formerAppKey\": \"" + appKey +
                       "\", \"formerAppName\":\"" + appName + "\" }";

                updatedInnerLayoutMapping[areaId] = updatedMapping.Contains(areaId)
                    ? replacementInnerLayout
                    : sourceInnerLayoutMapping[areaId];
            }

            return CloneWindow(sourceWindow, mixedMapping, updatedInnerLayoutMapping);
        }

        /// <summary>
        /// Gives the copy a fresh window id and rebuilds the app and inner layout maps as
        /// case-insensitive dictionaries. The other saved fields are carried over by assignment. A
        /// window without saved state yields null, which the caller treats as a dropped window.
        /// </summary>
        private StorableWindow CloneWindow(
            StorableWindow sourceWindow,
            IDictionary<string, string> mapping,
            IDictionary<string, string> updatedInnerLayout)
        {
            if (sourceWindow?.Saved == null)
            {
                return null;
            }

            var freshWindowId = UiKey.Create();
            var sourceLayout = sourceWindow.Saved;
            var copiedSavedItem = new WindowLayoutItem
            {
                AreaToAppKeyMapping = new Dictionary<string, string>(mapping, StringComparer.OrdinalIgnoreCase),
                AreaToInnerLayoutMapping = new Dictionary<string, string>(updatedInnerLayout, StringComparer.OrdinalIgnoreCase),
                AreaToContextsMapping = sourceLayout.AreaToContextsMapping,
                AreaToTagsMapping = sourceLayout.AreaToTagsMapping,
                DefaultLayouts = sourceLayout.DefaultLayouts,
                UpdatedOn = sourceLayout.UpdatedOn,
                Dto = sourceLayout.Dto
            };

            // Tab ids are regenerated first, and then the Dto's window id is set to the fresh id,
            // so the StorableWindow and its Dto carry the same id.
            copiedSavedItem = _layoutDeduplicator.RegenerateWindowTabsIds(copiedSavedItem);
            copiedSavedItem.Dto.WindowId = freshWindowId;

            // Running starts as a copy of the saved item, so both states are identical in the new
            // layout.
            return new StorableWindow
            {
                WindowId = freshWindowId,
                Saved = copiedSavedItem,
                Running = copiedSavedItem.MakeCopy()
            };
        }

        /// <summary>
        /// Builds a single maximized, active window whose docking area holds one tabs area with one
        /// ABFX4 tab. The tab's AreaId is the same key used in AreaToAppKeyMapping, which ties that
        /// tab to the ABFX4 app. The size comes from the web app's width and height.
        /// </summary>
        private static StorableWindow CreateAbfx4Window(WebApp abfx4)
        {
            var windowId = UiKey.Create();
            var tabsAreaId = UiKey.Create();

            var savedItem = new WindowLayoutItem
            {
                AreaToAppKeyMapping = new Dictionary<string, string>
                {
                    { tabsAreaId.ToString(), "ABFX4" }
                },
                UpdatedOn = DateTime.Now,
                Dto = new WindowDto
                {
                    WindowId = windowId,
                    Title = abfx4.DisplayName,
                    WindowState = System.Windows.WindowState.Maximized,
                    Size = new System.Windows.Size(abfx4.WebAppDetails.Width, abfx4.WebAppDetails.Height),
                    IsActive = true,
                    PartsHolder = new DockingAreaDto
                    {
                        DockableId = UiKey.Create(),
                        Dockables = new DockableDto[]
                        {
                            new TabsAreaDto
                            {
                                DockableId = UiKey.Create(),
                                Tabs = new []
                                {
                                    new TabDto { AreaId = tabsAreaId, Title = abfx4.DisplayName }
                                }
                            }
                        }
                    }
                }
            };

            return new StorableWindow
            {
                WindowId = windowId,
                Saved = savedItem,
                Running = savedItem.MakeCopy()
            };
        }

        private Task<LayoutDto> SetCurrentLayout(UiKey layoutId)
        {
            return _layoutController.SetCurrentLayout(layoutId);
        }

        /// <summary>
        /// Sets the preference read by IsCompleted, then asks the preferences manager to
        /// synchronize with the server, so later startups that see the value skip the migration.
        /// </summary>
        private void MarkCompletion()
        {
            _preferencesManager.Set(CompletionPreferenceKey, "true", false);
            _preferencesManager.TrySynchronizeWithServer(true);
        }
    }
}
