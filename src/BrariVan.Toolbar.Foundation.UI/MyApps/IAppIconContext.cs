using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using System;
using GenericFeatureEvents = BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents;

namespace BrariVan.Toolbar.Foundation.UI.MyApps
{
    /// <summary>
    /// Represents additional info that is used to create an icon
    /// </summary>
    public interface IAppIconContext
    {
        /// <summary>
        /// Where the launch started from, used for reporting.
        /// </summary>
        LaunchReferrer LaunchReferrer { get; }
        /// <summary>
        /// Optional area the icon belongs to; null when not bound to an area.
        /// </summary>
        UiKey? AreaId { get; }
        GenericFeatureEvents.FeatureCategories AnalyticsCategory { get; }
        /// <summary>
        /// Runs before the app is launched from this icon.
        /// </summary>
        Action BeforeLaunchActionHandler { get; }
    }
}
