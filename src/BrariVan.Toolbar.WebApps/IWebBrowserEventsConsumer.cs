/*
 * Receives one embedded browser's events and requests: title, flashing, resize, window actions,
 * zoom, crashes and load status. It also handles dialogs, menu items, badges, tab color, analytic
 * and MIS events, app tag and preference operations, and launch details.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Toolbar.WebBrowsers.Contracts;
using GarlaTro.UI.Contracts.Modularity.Controllers.TabStatusColor;

namespace BrariVan.Toolbar.WebApps
{
    internal interface IWebBrowserEventsConsumer
    {
        event Action Closed;

        Task Embedded { get; }

        /// <summary>
        /// Called when the page title has changed.
        /// </summary>
        /// <param name="title">New title of the page.</param>
        void OnChangeTitle(string title);

        void OnChangeFlashing(WebBrowserWindowFlashingDescriptorDto windowFlashingDescriptor);

        void OnResize(int width, int height);

        void OnConnectivityChecked(ConnectivityCheckResultDto connectivityCheckResult);

        void OnWindowAction(WebBrowserWindowAction windowAction);

        void OnClosed();

        /// <summary>
        /// The Try-prefixed members return a bool, so the consumer can turn down a dialog or menu
        /// request.
        /// </summary>
        bool TryShowDialog(WebBrowserDialogDescriptorDto dialogDescriptor);

        bool TryCreateMenuItem(WebBrowserMenuItemCreateMessageDto itemDescriptor);

        bool TryRemoveMenuItems(WebBrowserMenuItemKeyMessageDto[] items);

        void OnReloadApp();

        void RegisterMisEvent(WebBrowserMisEventDto eventData);

        void RegisterAnalyticEvent(string analyticEvent);

        void OnSetZoom(int scale);

        void OnRendererCrashed(WebBrowserRendererCrashInfoDto crashInfoDto);

        void OnLoadStatusChanged(WebBrowserLoadStatusChangedDto loadStatusChangedDescription);

        AppTags InvokeAppTagsOperation(AppTagsOperation appTagsOperation);

        /// <summary>
        /// Preference operations complete asynchronously, while app tag operations return their
        /// result directly.
        /// </summary>
        Task<string> InvokePreferencesOperation(PreferencesOperation preferencesOperation);

        LaunchDetailsDto GetLaunchAppDetails();

        BrowserBadgeDto GetBadge();

        void OnSetBadge(BrowserBadgeDto badge);

        void OnSetTabStatusColor(TabStatusColor tabStatusColor);
    }
}
