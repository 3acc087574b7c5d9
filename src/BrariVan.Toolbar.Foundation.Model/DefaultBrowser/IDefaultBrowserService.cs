/*
 * Opens the given URL asynchronously in the system default browser.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.DefaultBrowser
{
    public interface IDefaultBrowserService
    {
        Task OpenUrlAsync(string url);
    }
}
