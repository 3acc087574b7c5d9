using BrariVan.Toolbar.DataAccess.MyAppsService;

namespace BrariVan.Toolbar.UI.Services.ToolbarMigrationService
{
    /// <summary>
    /// Order of startup points at which migrations run. User-app migrations wait until the user's
    /// apps are loaded.
    /// </summary>
    public enum MigrationStep
    {
        StartupAfterLocalSettingsLoaded,
        StartupAfterUserAppsLoaded
    }

    public enum MigrationOccurrence
    {
        /// <summary>
        /// this migration should be performed once
        /// </summary>
        Once,
        /// <summary>
        /// this migration should be performed once per user
        /// </summary>
        OncePerUser,
        /// <summary>
        /// this migration should be performed once per toolbar version
        /// </summary>
        OncePerVersion,
        /// <summary>
        /// this migration should be performed on each toolbar startup
        /// </summary>
        Always
    }

    /// <summary>
    /// Decides what a failing migration does: stay pending for a retry, count as done anyway, or
    /// stop startup by rethrowing.
    /// </summary>
    public enum MigrationErrorTolerance
    {
        DoNotMarkAsCompletedOnException,
        MarkAsCompletedOnException,
        RethrowException
    }
}
