/*
 * Rewrites the app keys stored in window layouts according to migration definitions read from the
 * layout manager under "ApplicationMigrations". Each definition set is keyed by a feature flag,
 * and a set is applied only if the permission provider allows that flag. It returns the ids of
 * windows whose area-to-app mapping changed. Any exception stops further migrations and is only
 * logged, so windows already rewritten keep their changes and their ids are still returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.Foundation.Model.LayoutService;
using BrariVan.Toolbar.Foundation.Model.PreferencesService;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.ApplicationMigration
{
  [ManualRegistration]
  public class WindowApplicationsMigrator : IWindowApplicationsMigrator
  {
    private static readonly global::Common.Logging.ILog Log = global::Common.Logging.LogManager.GetLogger<WindowApplicationsMigrator>();
    private const string MigrationPath = "ApplicationMigrations";
    private readonly IApplicationMigrationPermissionProvider _applicationMigrationPermissionProvider;
    private readonly ILayoutManager _layoutManager;

    public WindowApplicationsMigrator(IApplicationMigrationPermissionProvider applicationMigrationPermissionProvider,
      ILayoutManager layoutManager)
    {
      if (applicationMigrationPermissionProvider == null)
      {
        throw new ArgumentNullException("applicationMigrationPermissionProvider");
      }

      if (layoutManager == null)
      {
        throw new ArgumentNullException("layoutManager");
      }

      _applicationMigrationPermissionProvider = applicationMigrationPermissionProvider;
      _layoutManager = layoutManager;
    }

    public async Task<UiKey[]> MigrateApplications(WindowLayoutItem[] windows)
    {
      var migratedWindows = new List<UiKey>();

      try
      {
        var migrationData =
          await _layoutManager.GetValueAsync(MigrationPath, new Dictionary<string, ApplicationMigrationDto[]>());

        Log.Info($"Got {migrationData.Count} available migrations, migration flags: [{string.Join(",", migrationData.Keys)}]");

        if (migrationData.Count > 0)
        {
          foreach (var migration in migrationData)
          {
            Log.Info($"Checking migration by feature flag: {migration.Key}");
            // Migrations are checked and applied one after another, each on the mappings as left
            // by the previous one.
            var isPermitted = await _applicationMigrationPermissionProvider.IsMigrationPermitted(migration.Key);
            if (!isPermitted)
            {
              Log.Info($"Migration: {migration.Key} won't be applied, cause it is not permitted for current user");
              continue;
            }

            Log.Info($"Applying migration by feature flag: {migration.Key}");
            var appKeyMigrationMap = new Dictionary<string, string>();

            // Fill the migration map
            foreach (var dto in migration.Value)
            {
              // If two definitions share a FromAppKey, the later ToAppKey wins.
              appKeyMigrationMap[dto.FromAppKey] = dto.ToAppKey;
            }

            if (appKeyMigrationMap.Count > 0)
            {
              // Update the app keys in the windows
              foreach (var window in windows)
              {
                bool hasChanges = false;
                // For example, with map {"a":"b"}, a mapping {area1:"a", area2:"c"} becomes
                // {area1:"b", area2:"c"} and the window id is recorded.
                window.AreaToAppKeyMapping = window.AreaToAppKeyMapping
                  .Select(areaToAppKeyMapping =>
                  {
                    // A target that is null, empty or whitespace leaves the area's app key
                    // unchanged and does not count as a change.
                    if (appKeyMigrationMap.TryGetValue(areaToAppKeyMapping.Value, out var newAppKey) &&
                        !string.IsNullOrWhiteSpace(newAppKey))
                    {
                      hasChanges = true;
                      return new KeyValuePair<string, string>(areaToAppKeyMapping.Key, newAppKey);
                    }

                    return areaToAppKeyMapping;
                  })
                  .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
                if (hasChanges)
                {
                  // A window changed by several migrations is added once per migration, because
                  // this list does not remove duplicates.
                  migratedWindows.Add(window.Dto.WindowId);
                }
              }
            }
            else
            {
              Log.Info($"No migration definitions found for feature flag: {migration.Key}");
            }
          }
        }
      }
      catch (Exception e)
      {
        Log.Warn("Applications migration failed", e);
      }

      return migratedWindows.ToArray();
    }
  }
}
