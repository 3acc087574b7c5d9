/*
 * Changes a popup window accepts, one for each kind of Required event that
 * ILightweightPopupBrowser raises.
 */
using BrariVan.Toolbar.WebBrowsers.Contracts;

namespace BrariVan.Toolbar.WebBrowsers.LightweightPopup
{
    public interface ILightweightPopupWindow
    {
        void ChangeTitle(string title);

        /// <summary>
        /// Takes integer width and height, while ChangeSizeRequired carries a Size.
        /// </summary>
        void Resize(int width, int height);

        void Close();
        void ApplyWindowAction(WebBrowserWindowAction windowAction);
        void ChangeFlashing(WebBrowserWindowFlashingDescriptorDto windowFlashingDescriptor);
        void OnloadStatusChanged(WebBrowserLoadStatusChangedDto loadStatusChangedDescriptor);
        void ChangeBadge(BrowserBadgeDto badge);
    }
}
