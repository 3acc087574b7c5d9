/*
 * Fetches an app's icon and screenshot as raw bytes asynchronously.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.DataAccess
{
    public interface IAppIconService
    {
        Task<byte[]> GetIconAsync(int appId);

        Task<byte[]> GetScreenshotAsync(int appId);
    }
}
