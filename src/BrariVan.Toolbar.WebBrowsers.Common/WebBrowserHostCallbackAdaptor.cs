/*
 * Forwards browser-side events and queries to the main process through a callback contract typed
 * as IWebBrowserServiceCallback, so one object can serve as toolbar, analytics, download and
 * window adaptor at once. Each method is a thin pass-through: it often writes a log line, then
 * runs a single lambda against the host through WrapWcfCall or WrapWcfCallAsync, which come from
 * InteropAdapter. Synchronous methods return the host's result directly. The task-returning
 * methods turn the contract's Begin/End method pairs into tasks with Task.Factory.FromAsync. Apart
 * from the static logger the class keeps no state of its own, and the host address goes to the
 * base constructor once.
 */
using System;
using System.Threading.Tasks;

using GarlaTro.UI.Contracts.Modularity.Controllers.TabStatusColor;

using Common.Logging;

using BrariVan.Toolbar.Foundation.OutProc;
using BrariVan.Toolbar.WebBrowsers.Contracts;
using BrariVan.Toolbar.WebBrowsers.Contracts.Analytic;


namespace BrariVan.Toolbar.WebBrowsers.Common
{
    internal class WebBrowserHostCallbackAdaptor
        : InteropAdapter<IWebBrowserServiceCallback>, IWebBrowserHostCallbackAdaptor, IToolbarAdaptor, IAnalyticTracker, IWebBrowserDownloadCallback, IWebWindowAdapter
    {
        /// <summary>
        /// The callback address goes only to the InteropAdapter base, whose wrap helpers make every
        /// host call below; nothing in this class stores it.
        /// </summary>
        public WebBrowserHostCallbackAdaptor(Uri callbackAddress)
            : base(callbackAddress)
        {
        }

        /// <summary>
        /// Fetches the settings as a DTO from the host and converts them with
        /// WebBrowserHostSettings.FromDto before returning, so callers get the converted settings
        /// rather than the wire type. The converted settings are logged in full only at debug
        /// level, while the info line just announces the request.
        /// </summary>
        public WebBrowserHostSettings GetHostSettings()
        {
            Log.InfoFormat("Retrieving browser settings from the main process");
            var hostSettingsDto = WrapWcfCall(host => host.GetHostSettings());
            var hostSettings = WebBrowserHostSettings.FromDto(hostSettingsDto);
            Log.DebugFormat("Retrieved browser settings from the main process: {0}", hostSettings);
            return hostSettings;
        }

        /// <summary>
        /// Not marked async: the task that FromAsync builds from the Begin/End pair, with a null
        /// state object, is returned as is, so the result arrives only when the host answers and
        /// awaiting is left to the caller.
        /// </summary>
        public Task<bool> IsBrowserUiEventPropagationEnabled()
        {
            Log.InfoFormat("IsBrowserUiEventPropagationEnabled");
            return WrapWcfCallAsync(
                host => Task.Factory.FromAsync(host.BeginIsBrowserUiEventPropagationEnabled, host.EndIsBrowserUiEventPropagationEnabled, null));
        }

        public void AppAdded(string appId)
        {
            Log.InfoFormat("AppAdded: appId={0}", appId);
            WrapWcfCall(host => host.AppAdded(appId));
        }

        public void AppDeleted(string appId)
        {
            Log.InfoFormat("AppDeleted: appId={0}", appId);
            WrapWcfCall(host => host.AppDeleted(appId));
        }

        public void FavoritesChanged(string newFavoritesList)
        {
            Log.InfoFormat("FavoritesChanged: newFavoritesList={0}", newFavoritesList);
            WrapWcfCall(host => host.FavoritesChanged(newFavoritesList));
        }

        /// <summary>
        /// Interpolation logs parameters through its string form, while the object itself is passed
        /// to the host exactly as received.
        /// </summary>
        public void LaunchApp(string appKey, LaunchAppParameters parameters)
        {
            Log.Info($"LaunchApp: appKey={appKey}, parameters: {parameters}");
            WrapWcfCall(host => host.LaunchApp(appKey, parameters));
        }

        public void OpenAppMarket()
        {
            Log.InfoFormat("OpenAppMarket");
            WrapWcfCall(host => host.OpenAppMarket());
        }

        public void ChangeTitle(int browserId, string title)
        {
            Log.InfoFormat("ChangeTitle: browserId={0}, title='{1}'", browserId, title);
            WrapWcfCall(host => host.ChangeTitle(browserId, title));
        }

        /// <summary>
        /// The saml string is sent to the host but left out of the log line, whereas most methods
        /// here log their arguments.
        /// </summary>
        public void SamlChanged(string saml)
        {
            Log.InfoFormat("SamlChanged");
            WrapWcfCall(host => host.SamlChanged(saml));
        }

        public void Resize(int browserId, int width, int height)
        {
            Log.InfoFormat("Resize: browserId={0}, width={1}, height={2}", browserId, width, height);
            WrapWcfCall(host => host.Resize(browserId, width, height));
        }

        public void ConnectivityChecked(int browserId, ConnectivityCheckResultDto result)
        {
            Log.Info($"{nameof(ConnectivityChecked)}: browserId={browserId}, result={result}");
            WrapWcfCall(host => host.ConnectivityChecked(browserId, result));
        }

        /// <summary>
        /// ApplyWindowAction, SaveZoomScale and the analytic Register methods further down forward
        /// to the host without writing any log line.
        /// </summary>
        public void ApplyWindowAction(int browserId, WebBrowserWindowAction windowAction)
        {
            WrapWcfCall(host => host.ApplyWindowAction(browserId, windowAction));
        }

        /// <summary>
        /// The local and host names differ: the scale is sent through the host's SetZoomScale.
        /// </summary>
        public void SaveZoomScale(int browserId, int scale)
        {
            WrapWcfCall(host => host.SetZoomScale(browserId, scale));
        }

        public void Close(int browserId)
        {
            Log.InfoFormat("Close: browserId={0}", browserId);
            WrapWcfCall(host => host.Close(browserId));
        }

        /// <summary>
        /// Returns the host's boolean answer unchanged; nothing here decides what true or false
        /// means.
        /// </summary>
        public bool TryShowDialog(int browserId, WebBrowserDialogDescriptorDto dialogDescriptor)
        {
            Log.InfoFormat("TryShowDialog: browserId={0}, {1}", browserId, dialogDescriptor);
            return WrapWcfCall(host => host.TryShowDialog(browserId, dialogDescriptor));
        }

        public void ChangeFlashing(int browserId, WebBrowserWindowFlashingDescriptorDto windowFlashingDescriptor)
        {
            Log.InfoFormat("Flash: browserId={0}, {1}", browserId, windowFlashingDescriptor);
            WrapWcfCall(host => host.ChangeFlashing(browserId, windowFlashingDescriptor));
        }

        /// <summary>
        /// Unlike the other download callbacks, this one returns a value: the string the host hands
        /// back for the new download reaches the caller unchanged. Only downloadId is logged,
        /// though browserId and downloadInfoDto are sent too.
        /// </summary>
        public string DownloadStarted(int browserId, uint downloadId, DownloadInfoDto downloadInfoDto)
        {
            Log.InfoFormat("DownloadStarted: downloadId={0}", downloadId);
            return WrapWcfCall(host => host.DownloadStarted(browserId, downloadId, downloadInfoDto));
        }

        /// <summary>
        /// percentComplete is nullable and passed through as is, so an update can be reported even
        /// when no progress figure is known.
        /// </summary>
        public void DownloadUpdated(int browserId, UInt32 downloadId, int? percentComplete)
        {
            Log.InfoFormat("DownloadUpdated: downloadId={0}", downloadId);
            WrapWcfCall(host => host.DownloadUpdated(browserId, downloadId, percentComplete));
        }

        public void DownloadComplete(int browserId, UInt32 downloadId)
        {
            Log.InfoFormat("DownloadComplete: downloadId={0}", downloadId);
            WrapWcfCall(host => host.DownloadComplete(browserId, downloadId));
        }

        public void DownloadCanceled(int browserId, UInt32 downloadId)
        {
            Log.InfoFormat("DownloadCanceled: downloadId={0}", downloadId);
            WrapWcfCall(host => host.DownloadCanceled(browserId, downloadId));
        }

        public void DownloadFailed(int browserId, UInt32 downloadId)
        {
            Log.InfoFormat("DownloadFailed: downloadId={0}", downloadId);
            WrapWcfCall(host => host.DownloadFailed(browserId, downloadId));
        }

        /// <summary>
        /// eventData is logged through its string form, and ToDto runs inside the lambda, so the
        /// conversion happens within the wrapped call rather than before it.
        /// </summary>
        public void OnClientClicked(WebBrowserUiEvent eventData)
        {
            Log.InfoFormat("OnClientClicked: clientHandle={0}", eventData);
            WrapWcfCall(host => host.OnClientClicked(eventData.ToDto()));
        }
        
        public void OnRendererCrashed(int browserId, WebBrowserRendererCrashInfoDto rendererCrashInfo)
        {
            Log.Info($"{nameof(OnRendererCrashed)}: browserId={browserId}");
            WrapWcfCall(host => host.OnRendererCrashed(browserId, rendererCrashInfo));
        }

        public void OpenSupportContacts(int browserId)
        {
            Log.Info($"{nameof(OpenSupportContacts)}: browserId={browserId}");
            WrapWcfCall(host => host.OpenSupportContacts(browserId));
        }

        public bool TryCreateMenuItem(int browserId, WebBrowserMenuItemCreateMessageDto itemDescriptor)
        {
            Log.InfoFormat("TryCreateMenuItem: item={0}", itemDescriptor);
            return WrapWcfCall(host => host.TryCreateMenuItem(browserId, itemDescriptor));
        }

        /// <summary>
        /// items.Length is read for the log before the host is called, so items must not be null;
        /// an empty array is logged as 0 and still sent.
        /// </summary>
        public bool TryRemoveMenuItems(int browserId, WebBrowserMenuItemKeyMessageDto[] items)
        {
            Log.InfoFormat("TryRemoveMenuItems: items={0}", items.Length);
            return WrapWcfCall(host => host.TryRemoveMenuItems(browserId, items));
        }

        public void ReloadApp(int browserId)
        {
            Log.InfoFormat("OnReloadApp: browserId={0}", browserId);
            WrapWcfCall(host => host.ReloadApp(browserId));
        }

        /// <summary>
        /// eventData.Type is read for the log line before the host call, so a null eventData throws
        /// here and is never forwarded.
        /// </summary>
        public void RegisterMisEvent(int browserId, WebBrowserMisEventDto eventData)
        {
            Log.InfoFormat("RegisterMisEvent: type={0}", eventData.Type);
            WrapWcfCall(host => host.RegisterMisEvent(browserId, eventData));
        }

        /// <summary>
        /// The payload is a raw string passed straight to the host with no parsing or logging.
        /// </summary>
        public void RegisterAnalyticEvent(string eventData)
        {
            WrapWcfCall(host => host.RegisterAnalyticEvent(eventData));
        }

        public void RegisterAPIAnalyticEvent(string @object, string context)
        {
            WrapWcfCall(host => host.RegisterAPIAnalyticEvent(@object, context));
        }

        public void RegisterRamUsageReportEvent(RamUsageStatInfoDto ramUsageStatInfoDto)
        {
            WrapWcfCall(host => host.RegisterRamUsageReportEvent(ramUsageStatInfoDto));
        }

        public void RegisterPopupLaunch(AppLaunchEventDto appLaunchEventDto)
        {
            WrapWcfCall(host => host.RegisterPopupLaunch(appLaunchEventDto));
        }

        public void RegisterPopupClosed(AppClosedEventDto appClosedEventDto)
        {
            WrapWcfCall(host => host.RegisterPopupClosed(appClosedEventDto));
        }

        /// <summary>
        /// Logs both the request and the returned DTO, so each lookup's input and result appear as
        /// a pair in the log.
        /// </summary>
        public WebAppDetailsForPopupDto GetWebAppDetails(string appKey, string appConfig)
        {
            Log.Info($"GetWebAppDetails: appKey={appKey}, appConfig={appConfig}");
            var details = WrapWcfCall(host => host.GetWebAppDetailsForPopup(appKey, appConfig));
            Log.Info($"Got {nameof(WebAppDetailsForPopupDto)} for {appKey} app with {appConfig} config: {details}");
            return details;
        }

        /// <summary>
        /// The id comes entirely from the host; nothing is computed or cached locally.
        /// </summary>
        public int GetPopupBrowserId()
        {
            return WrapWcfCall(host => host.GetPopupBrowserId());
        }

        /// <summary>
        /// Successfully is read for the log, so loadStatusChangedDescription must not be null when
        /// this is called.
        /// </summary>
        public void LoadStatusChanged(int browserId, WebBrowserLoadStatusChangedDto loadStatusChangedDescription)
        {
            Log.Info($"{nameof(LoadStatusChanged)}: browserId={browserId}, successfully={loadStatusChangedDescription.Successfully}");
            WrapWcfCall(host => host.LoadStatusChanged(browserId, loadStatusChangedDescription));
        }

        public void SetBadge(int browserId, BrowserBadgeDto badge)
        {
            Log.InfoFormat("Badge: browserId={0}", browserId);
            WrapWcfCall(host => host.SetBadge(browserId, badge));
        }

        public void SetTabStatusColor(int browserId, TabStatusColor tabStatusColor)
        {
            Log.Info($"{nameof(SetTabStatusColor)}: browserId={browserId}, tab status color={tabStatusColor}");
            WrapWcfCall(host => host.SetTabStatusColor(browserId, tabStatusColor));
        }

        /// <summary>
        /// browserId and tagsOperation become the two arguments of the Begin method and the
        /// trailing null is its state object. ConfigureAwait(false) lets the rest of the method
        /// continue without returning to the caller's synchronization context.
        /// </summary>
        public async Task<AppTags> PerformAppTagsOperation(int browserId, AppTagsOperation tagsOperation)
        {
            var appTags = await
                WrapWcfCallAsync(host => Task.Factory.FromAsync(host.BeginPerformAppTagsOperationAsync,
                    host.EndPerformAppTagsOperationAsync, browserId, tagsOperation, null)).ConfigureAwait(false);
            return appTags;
        }

        /// <summary>
        /// Same Begin/End bridging as PerformAppTagsOperation, with preferencesOperation as the
        /// second argument passed to the Begin method.
        /// </summary>
        public async Task<Preferences> PerformPreferencesOperation(int browserId, PreferencesOperation preferencesOperation)
        {
            var preferences = await
                WrapWcfCallAsync(host => Task.Factory.FromAsync(host.BeginPerformPreferencesOperationAsync,
                    host.EndPerformPreferencesOperationAsync, browserId, preferencesOperation, null)).ConfigureAwait(false);
            return preferences;
        }

        /// <summary>
        /// Single-argument form of FromAsync: only browserId is passed to the Begin method,
        /// followed by the null state.
        /// </summary>
        public async Task<LaunchDetailsDto> GetLaunchAppDetails(int browserId)
        {
            var launchDetails = await
                WrapWcfCallAsync(host => Task.Factory.FromAsync(host.BeginGetLaunchAppDetailsAsync,
                    host.EndGetLaunchAppDetailsAsync, browserId, null)).ConfigureAwait(false);
            return launchDetails;
        }

        /// <summary>
        /// The reverse of SetBadge: here the BrowserBadgeDto comes from the host instead of being
        /// sent to it.
        /// </summary>
        public async Task<BrowserBadgeDto> GetBadge(int browserId)
        {
            var badge = await
                WrapWcfCallAsync(host => Task.Factory.FromAsync(host.BeginGetBadgeAsync,
                    host.EndGetBadgeAsync, browserId, null)).ConfigureAwait(false);
            return badge;
        }

        /// <summary>
        /// Logs the domain before the call; the array the host returns is handed back unchanged,
        /// with no local null or empty check.
        /// </summary>
        public async Task<string[]> GetPermissions(string domain)
        {
            Log.Info($"GetPermissions: domain={domain}");
            var permissions = await
                WrapWcfCallAsync(host => Task.Factory.FromAsync(host.BeginGetPermissionsAsync,
                    host.EndGetPermissionsAsync, domain, null))
                    .ConfigureAwait(false);
            return permissions;
        }

        /// <summary>
        /// Static and shared by all instances; although declared last, static field initialization
        /// finishes before any method here reads it.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger<WebBrowserHostCallbackAdaptor>();
    }
}
