/*
 * Applies a browser app's menu changes: items are added one at a time and removed in batches by
 * key.
 */
using BrariVan.Toolbar.WebBrowsers.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Web
{
    public interface IWebBrowserApplicationMenuHandler
    {
        void CreateMenuItem(WebBrowserMenuItemCreateMessageDto itemDescriptor);

        void RemoveMenuItems(WebBrowserMenuItemKeyMessageDto[] items);
    }
}
