/*
 * Places an app launch can come from, such as MyApps, Search or RestoreLayout. Members are
 * implicitly numbered, so new ones belong at the end to keep existing values unchanged.
 */
namespace BrariVan.Toolbar.DataAccess.Analytic
{
    public enum LaunchReferrer
    {
        MyApps, 
        Favourites, 
        Intent, 
        AutoLaunch,
        Search,
        ShowInfo,
        UriHandler,
        Synapse,
        Popup,
        EmbeddedAppMarket,
        EmbeddedAppMarketInfo,
        EmbeddedAppBrowseApp,
        EmbeddedAppMarketMyApps,
        EmbeddedAppMarketFavourites,
        EmbeddedAppMarketRelated,
        SingleInstanceAppRelaunch,
        RestoreLayout,
        RevertLayout,
        ShareLayout,
        ActivateSaved,
        Repair,
        Plexus,
        JsApi,
        HelpCentre,
        Toolbar,
        MagnetoRelatedApp,
        SecondaryLogin
    }
}
