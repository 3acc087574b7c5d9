/*
 * Fixed text labels for application events about complex views, kept as constants so every caller
 * sends identical strings.
 */
namespace BrariVan.Toolbar.DataAccess.Analytic.Autopush.Apps
{
    public static class AppConstants
    {
        public const string AddedToComplexView = "Added To A Complex View";
        public const string RemovedFromComplexView = "Removed From A Complex View";
        public const string MovedBetweenComplexViews = "Moved Betwen Complex Views";
        public const string Application = "Application";
    }
}
