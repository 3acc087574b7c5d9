/*
 * Called back asynchronously after a browser app's layout has updated.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Web
{
    public interface IWebBrowserLayoutHandler
    {
        Task OnLayoutUpdated();

    }
}
