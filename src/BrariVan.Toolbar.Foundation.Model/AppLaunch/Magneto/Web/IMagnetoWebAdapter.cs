/*
 * Receives browser-side events and requests for Magneto web apps, keyed by integer ids. Session,
 * handle and badge lookups take a browser app id, while window, menu, dialog, title and status
 * calls take a browser id. OnSessionExpired and OnLayoutUpdated are the only asynchronous members.
 */
using System.Threading.Tasks;
using BrariVan.Toolbar.WebBrowsers.Contracts;
using GarlaTro.UI.Contracts.Modularity.Controllers.TabStatusColor;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Web
{
    internal interface IMagnetoWebAdapter
    {
        Task OnSessionExpired(int browserAppId);

        void OnSessionRestoring(int browserAppId);

        /// <summary>
        /// Links a browser app to its native window handle; the browser id is nullable, so it may
        /// be absent.
        /// </summary>
        void OnBrowserHandleChanged(int browserAppId, nint browserHandle, int? browserId);

        void ChangeTitle(int browserId, string title);

        void Resize(int browserId, int width, int height);

        void ConnectivityChecked(int browserId, ConnectivityCheckResultDto connectivityCheckResult);

        void ApplyWindowAction(int browserId, WebBrowserWindowAction windowAction);

        void Close(int browserId);

        /// <summary>
        /// Follows the Try pattern: the return value tells the caller whether the dialog was shown.
        /// </summary>
        bool TryShowDialog(int browserId, WebBrowserDialogDescriptorDto dialogDescriptor);

        void ChangeFlashing(int browserId, WebBrowserWindowFlashingDescriptorDto windowFlashingDescriptor);

        void CreateMenuItem(int browserId, WebBrowserMenuItemCreateMessageDto itemDescriptor);

        void RemoveMenuItems(int browserId, WebBrowserMenuItemKeyMessageDto[] items);

        void LoadStatusChanged(int browserId, WebBrowserLoadStatusChangedDto loadStatus);

        Task OnLayoutUpdated(int browserId);

        void SetBadge(int browserId, BrowserBadgeDto badge);

        BrowserBadgeDto GetBadge(int browserAppId);

        void SetTabStatusColor(int browserId, TabStatusColor tabStatusColor);
    }
}
