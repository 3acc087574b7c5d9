// ReSharper disable InconsistentNaming

namespace BrariVan.Toolbar.DataAccess.Http.MISService
{
    /// <summary>
    /// MIS event name strings; every value is a lowercase, hyphenated wire name, and a value need
    /// not echo its constant's name.
    /// </summary>
    internal static class MISEvents
    {
        public const string Login = "login-event";
        /// <summary>
        /// An access point launch is reported as load-event, not under a launch name.
        /// </summary>
        public const string AccessPointLaunched = "load-event";
        public const string AppLaunchTech = "launch-app-technical";
        public const string AppLaunched = "launch-app";
        /// <summary>
        /// Here the verb leads (fail-launch-app), while FailedLogin is failed-login; senders must
        /// use these exact strings.
        /// </summary>
        public const string AppLaunchFailed = "fail-launch-app";
        public const string AppClosed = "close-app";
        public const string LaunchPromo = "launch-promo";
        public const string SendLogs = "send-logs";
        public const string Search = "search-event";
        public const string SystemSpec = "system-spec";
        public const string SystemUtilization = "system-utilization";
        public const string UserProxy = "user-proxy";
        public const string Close = "close-event";
        public const string ToolbarStateChange = "toolbar-state";
        public const string InactivityEvent = "inactivity-event";
        public const string Bespoke = "bespoke-event";
        public const string FailedLogin = "failed-login";
        public const string AppStarted = "started-app";
        public const string AppRequested = "request-app";
        public const string AppAddedToMyApps = "add-my-app";
        /// <summary>
        /// Closing an app with a profile has its own name, separate from close-app.
        /// </summary>
        public const string AppClosedWithProfile = "close-profile-app";
        public const string MigrationFailed = "migration-failed";
        public const string BenchmarkResults = "benchmark-event";
    }
}
