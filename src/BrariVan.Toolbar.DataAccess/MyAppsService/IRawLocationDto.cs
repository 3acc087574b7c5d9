/*
 * A location record whose nine members all have setters, including id, position, display name and
 * the key, location and version of a linked app.
 */
namespace BrariVan.Toolbar.DataAccess.MyAppsService
{
    public interface IRawLocationDto
    {
        long Id { get; set; }
        string Name { get; set; }
        string Type { get; set; }
        string Url { get; set; }
        long Position { get; set; }
        string DisplayName { get; set; }
        string LinkedAppKey { get; set; }
        string LinkedAppLocation { get; set; }
        string LinkedAppVersion { get; set; }
    }
}
