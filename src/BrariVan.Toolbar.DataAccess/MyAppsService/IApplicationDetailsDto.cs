namespace BrariVan.Toolbar.DataAccess.MyAppsService
{
    /// <summary>
    /// Per-user view of one catalogue entry. The nullable position and startup flag mean the value
    /// was not set.
    /// </summary>
    public interface IApplicationDetailsDto
    {
        /// <summary>
        /// ID of the application
        /// </summary>
        int Id { get; }

        /// <summary>
        /// Application position
        /// </summary>
        int? Position { get; }

        /// <summary>
        /// Application to be launched on startup
        /// </summary>
        bool? LaunchOnStartup { get; }

        /// <summary>
        /// If the asset can be viewed
        /// </summary>
        bool AllowView { get; }

        /// <summary>
        /// If the asset can be launched
        /// </summary>
        bool AllowLaunch { get; }

        /// <summary>
        /// Application default Location
        /// </summary>
        string DefaultLocationName { get; }

        /// <summary>
        /// Application default package Location
        /// </summary>
        string DefaultPackageLocationName { get; }

        /// <summary>
        /// Flag to hide the application from MyApps
        /// </summary>
        bool HideFromMyApps { get; }

        /// <summary>
        /// Flag indicating if an application is featured
        /// </summary>
        bool IsFeatured { get; }

        /// <summary>
        /// Last time user launched an application
        /// </summary>
        long? LastLoginTime { get; }

        /// <summary>
        /// Locations the app can run from
        /// </summary>
        ILocationDto[] Locations { get; }

        /// <summary>
        /// The full application record behind these details.
        /// </summary>
        IApplicationDto Application { get; }
    }
}
