/*
 * Contract for one app running inside a browser. Consumers read its ids, window handle and host
 * address, and subscribe to events for title, size, load status, flashing, badge, tab color and
 * closing. They drive it through close, refresh, query-string, reauthentication and session
 * methods. Dialog, menu and layout handlers are supplied afterwards through setters.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Toolbar.WebBrowsers.Contracts;
using GarlaTro.UI.Contracts.Modularity.Controllers.TabStatusColor;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Web
{
    /// <summary>
    /// Represents a browser with an app loaded into it.
    /// </summary>
    public interface IWebBrowserApp
    {
        event Action<WebBrowserWindowAction> WindowActionRequested;

        event Action<string> TitleChanged;
        
        event Action<BrowserSize> SizeChanged;

        event Action Closed;

        event Action<WebBrowserLoadStatusChangedDto> LoadStatusChanged;

        event Action<WebBrowserWindowFlashingDescriptorDto> WindowFlashingChanged;

        event Action<IntPtr> BrowserWindowChanged;

        event Action<BrowserBadgeDto> BadgeChanged;

        /// <summary>
        /// Unlike the other events, this one is a Func, so the app pulls the current badge from its
        /// subscriber. With several subscribers, a multicast delegate returns only the last one's
        /// value.
        /// </summary>
        event Func<BrowserBadgeDto> BadgeRequested;

        event Action<TabStatusColor> TabStatusColorChanged;

        string AppKey { get; }

        int BrowserAppId { get; }

        IntPtr BrowserHwnd { get; }

        /// <remarks>
        /// The value may change after the renderer process crash. It is the caller's responsibility to check it accordingly.
        /// </remarks>
        int? BrowserId { get; }
        
        int? ProcessId { get; }

        string BrowserHostAddress { get; }

        Task ForceClose();

        Task Close();

        Task Reauthenticate();

        void Refresh();

        void ChangeQueryString(string queryString);

        void SetDialogHandler(IWebBrowserDialogHandler handler);

        void SetMenuHandler(IWebBrowserApplicationMenuHandler handler);

        void SetLayoutHandler(IWebBrowserLayoutHandler handler);

        Task OnSessionExpired();
        Task OnSessionRestored();
        Task ReloadApp();
    }
}
