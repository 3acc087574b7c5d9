/*
 * Describes an image by path, optional width and height, and raw bytes.
 */
namespace BrariVan.Toolbar.DataAccess.MyAppsService
{
    public interface IImageDto
    {
        string Path { get; }
        int? Width { get; }
        int? Height { get; }
        byte[] Data { get; }
    }
}
