/*
 * Shows a dialog a browser app asks for; the status is nullable, so a handler may return none.
 */
using System.Threading.Tasks;
using BrariVan.Toolbar.WebBrowsers.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Web
{
    public interface IWebBrowserDialogHandler
    {
        Task<WebBrowserDialogResultStatus?> ShowDialog(WebBrowserDialogDescriptorDto dialogDescriptor);
    }
}
