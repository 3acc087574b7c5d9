/*
 * Window showing a browser app: it can be raised, force-closed and made to show owned dialogs. It
 * is also told about session expiry and restoration.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Toolbar.WebBrowsers.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Web
{
    public interface IWebBrowserWindow
    {
        event Action Closed;

        void BringToFront();

        Task ForceClose();

        void OnSessionExpired();

        void OnSessionRestoring();

        Task<WebBrowserDialogResultStatus> ShowOwnedDialog(WebBrowserDialogDescriptorDto dialogDescriptor);
    }
}
