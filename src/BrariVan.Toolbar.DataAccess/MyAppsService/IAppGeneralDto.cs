/*
 * General app settings. Many of the flags are bool?, so null is distinct from false, while
 * SkipSplashScreen, IsBrowsable and HostedInPublishPortal are plain bool. AppTechnology and
 * ExclusiveLaunch are nullable too. Restrictions, inactivity settings and raw locations come from
 * nested DTOs.
 */
namespace BrariVan.Toolbar.DataAccess.MyAppsService
{
    public interface IAppGeneralDto
    {
        AppTechnology? AppTechnology { get; }

        ExclusiveLaunch? ExclusiveLaunch { get; }

        string DisplayName { get; }

        bool? IsDetachedFromToolbar { get; }

        bool? IsNonWebSsoApp { get; }

        string StartupTokenType { get; }

        bool? SamlAssertionInStartupTokenEnabled { get; }

        bool? CtSessionCookieInStartupTokenEnabled { get; }

        bool? EntitlementsInStartupTokenEnabled { get; }

        bool? PluginsInStartupTokenEnabled { get; }

        string AppKey { get; }

        bool SkipSplashScreen { get; }

        RequiredAuthentication RequiredAuthentication { get; }

        bool IsBrowsable { get; }

        bool? IsLogsRetrievalEnabled { get; }

        bool HostedInPublishPortal { get; }

        IUserInactivityDto UserInactivityDto { get; }

        string DefaultWorkspaceKey { get; }

        IRawLocationDto[] RawLocations { get; }

        IAppRestrictionsDto AppRestrictions { get; }        
    }
}
