/*
 * Contract for a popup browser as its window sees it. It exposes size, maximized state, icon, id
 * and a native handle that arrives asynchronously. It raises events asking the window to change
 * title, size, flashing or badge, apply an action or close, and offers close, mark-loaded, reload
 * and support commands.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using BrariVan.Toolbar.WebBrowsers.Contracts;

namespace BrariVan.Toolbar.WebBrowsers.LightweightPopup
{
    public interface ILightweightPopupBrowser
    {
        Size BrowserWindowContentSize { get; }
        bool BrowserWindowIsMaximized { get; }
        byte[] Icon { get; }
        int PopupBrowserId { get; }

        Task<IntPtr> PopupHwnd { get; }

        Point GetLocationForPopup(Size popupSize);

        event Action<string> ChangeTitleRequired;
        event Action<Size> ChangeSizeRequired;
        event Action<bool> CloseRequired;
        event Action<WebBrowserWindowAction> ApplyWindowActionRequired;
        event Action<WebBrowserWindowFlashingDescriptorDto> ChangeFlashingRequired;
        event Action<BrowserBadgeDto> ChangeBadgeRequired;
        event Action<WebBrowserLoadStatusChangedDto> LoadStatusChanged;
        void Close();

        void MarkAsLoaded();

        void Reload();
        void OpenSupportContacts();
    }
}
