/*
 * Window size in which either dimension may be null.
 */
namespace BrariVan.Toolbar.DataAccess.MyAppsService
{
    public interface IWindowPropertiesDto
    {
        int? Width { get; }
        int? Height { get; }
    }

}
