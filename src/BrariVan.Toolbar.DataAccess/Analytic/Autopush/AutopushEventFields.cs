/*
 * Short Data keys shared across events. BaseAutopushEvent writes the type, version and timestamp
 * keys, FeatureUsageEvent writes ApplicationKey, and ToolbarSessionContextEvent writes
 * LocationKey.
 */
namespace BrariVan.Toolbar.DataAccess.Analytic.Autopush
{
    public static class AutopushEventFields
    {
        public static string EventType = "et";

        public static string EventId = "eid";

        public static string EventTimeStamp = "ets";

        public static string SessionId = "sid";

        public static string TrackerVersion = "tv";

        public static string EventVersion = "ev";

        public static string Source = "src";

        public static string ApplicationKey = "app_key";

        public static string ApplicationVersion = "app_ver";

        public static string LocationKey = "loc_key";
    }
}
