/*
 * Decides whether a named migration may run by checking two sources in order. The first is a
 * single migration name given on the command line, and the second is a feature flag keyed by the
 * migration name. The first source that allows the migration wins and is logged; otherwise the
 * answer is false. Both dependencies are required at construction.
 */
using Common.Logging;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Configuration;
using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.ApplicationMigration
{
    [ManualRegistration]
    public class ApplicationMigrationPermissionProvider : IApplicationMigrationPermissionProvider
    {
        private static readonly ILog Log = LogManager.GetLogger<ApplicationMigrationPermissionProvider>();

        private readonly IFeatureFlagManager _featureFlagManager;
        private readonly ICommandLineArguments _commandLine;

        public ApplicationMigrationPermissionProvider(
            IFeatureFlagManager featureFlagManager,
            ICommandLineArguments commandLine)
        {
            if (featureFlagManager == null) { throw new ArgumentNullException(nameof(featureFlagManager)); }
            if (commandLine == null) { throw new ArgumentNullException(nameof(commandLine)); }

            _featureFlagManager = featureFlagManager;
            _commandLine = commandLine;
        }

        public async Task<bool> IsMigrationPermitted(string migration)
        {
            // This is an ordinal, case-sensitive match against the one name from the command line;
            // on a match the feature flag is never queried.
            if (_commandLine.EnableApplicationsMigrationName == migration)
            {
                Log.Info($"Migration: {migration} is enabled by command-line parameter.");
                return true;
            }

            // The flag name is the migration name itself, and false is passed as the default
            // value.
            if (await _featureFlagManager.GetFlagValueAsync(migration, false))
            {
                Log.Info($"Migration: {migration} is enabled by feature flag.");
                return true;
            }

            return false;
        }
    }
}
