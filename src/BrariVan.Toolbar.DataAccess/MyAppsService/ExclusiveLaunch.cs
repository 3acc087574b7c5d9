using System.Runtime.Serialization;

namespace BrariVan.Toolbar.DataAccess.MyAppsService
{
    /// <summary>
    /// Serialized as upper-case strings that must match the catalogue service.
    /// </summary>
    public enum ExclusiveLaunch
    {
        /// <summary>
        /// Launch Anywhere, no restriction
        /// </summary>
        [EnumMember( Value = "ANYWHERE" )]
        Anywhere,

        /// <summary>
        /// Launch Through Access Point only
        /// </summary>
        [EnumMember( Value = "ACCESSPOINT" )]
        AccessPoint,

        /// <summary>
        /// Launch Through Toolbar only
        /// </summary>
        [EnumMember( Value = "TOOLBAR" )]
        Toolbar,
    }
}
