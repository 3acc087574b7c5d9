using System;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.DataAccess.Analytic;
using GenericFeatureEvents = BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents;

namespace BrariVan.Toolbar.Foundation.UI.MyApps
{
    /// <summary>
    /// Where an app icon is shown: the referrer its launches report, the analytics category, the
    /// action run before a launch and, when the icon sits in an area, that area.
    /// </summary>
    public class AppIconContext : IAppIconContext
    {
        public AppIconContext(LaunchReferrer launchReferrer, GenericFeatureEvents.FeatureCategories analyticsCategory, Action beforeLaunchActionHandler, UiKey? areaId = null)
        {
            LaunchReferrer = launchReferrer;
            AnalyticsCategory = analyticsCategory;
            BeforeLaunchActionHandler = beforeLaunchActionHandler;
            AreaId = areaId;
        }

        public LaunchReferrer LaunchReferrer { get; }
        public UiKey? AreaId { get; }
        public GenericFeatureEvents.FeatureCategories AnalyticsCategory { get; }
        public Action BeforeLaunchActionHandler { get; }
    }
}
