/*
 * Category and core-object enums for generic feature events. The event factories pass categories
 * through GetEnumDescriptionAttributeValueSafe. Several members carry Description text, such as
 * "Favorites Apps" for FavoritesApps.
 */
using System.ComponentModel;

namespace BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents
{
    public enum FeatureCategories
    {
        /// <summary>
        /// Members take implicit sequential values, so appending at the end keeps existing numbers
        /// while inserting in the middle shifts every later one.
        /// </summary>
        Authentication,
        Core,
        [Description("Favorites Apps")]
        FavoritesApps,
        Unknown,
        [Description("Uri Handling")]
        UriHandling,
        Magneto,
        [Description("Connectivity Settings")]
        ConnectivitySettings,
        Chromium,
        Plexus,
        Synapse,
        [Description("Layout management")]
        LayoutManagement,
        [Description("Application Management")]
        ApplicationManagement,
        Apps,
        Shortcuts,
        Downloads,
        Layouts,
        QuickSearch,
        SecondaryLogins,
        [Description("App Internal Navigation") ]
        InAppNavigation,
        UnitTests,
        CogMenu,
        ApiUsage,
        System,
        BrokerOperation
    }

    public enum CoreObjects
    {
        [Description("Mission Control")]
        MissionControl,
        Toolbar,
        [Description("Plexus Broker")]
        PlexusBroker,
        InteropConfiguration,
        BrokerOS
    }
}
