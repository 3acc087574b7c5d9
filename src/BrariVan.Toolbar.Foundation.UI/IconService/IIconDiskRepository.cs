/*
 * Loads and stores raw image bytes under an integer app id.
 */
namespace BrariVan.Toolbar.Foundation.UI.IconService
{
    public interface IIconDiskRepository
    {
        byte[] Load(int appId);
        void Store(int appId, byte[] image);
    }
}
