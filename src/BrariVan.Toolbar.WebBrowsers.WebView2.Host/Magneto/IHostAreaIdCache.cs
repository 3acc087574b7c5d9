/*
 * Stores a host area UiKey per browser id, set synchronously and read back as a Task.
 */
using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity;

namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host.Magneto
{
    public interface IHostAreaIdCache
    {
        Task<UiKey> GetHostAreaId(int browserId);

        void SetWebBrowserHostAreaId(int browserId, UiKey hostAreaKey);
    }
}
