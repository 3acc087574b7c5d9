/*
 * Inactivity settings given as a nullable required flag and nullable minutes.
 */
namespace BrariVan.Toolbar.DataAccess.MyAppsService
{
    public interface IUserInactivityDto
    {
        bool? Required { get; }
        double? ValueMinutes { get; }
    }
}
