namespace BrariVan.Toolbar.WebBrowsers.Chromium.Host
{
    /// <summary>
    /// Each method maps to the JavaScript message name in its attribute. Overloads share a name and
    /// differ only by argument count, so the argument lists must stay distinct.
    /// </summary>
    public interface IChromiumBrowserMessageHandler
    {
        /// <summary>
        /// Resizes window.
        /// </summary>
        /// <param name="newWidth">New width in pixels.</param>
        /// <param name="newHeight">New height in pixels.</param>
        [ChromiumBrowserMessage("ab_toolbar.resizeTo")]
        void ResizeWindow(int newWidth, int newHeight);

        /// <summary>
        /// Activates window.
        /// </summary>
        [ChromiumBrowserMessage("ab_toolbar.activate")]
        void Activate();

        /// <summary>
        /// Activates host container window.
        /// </summary>
        [ChromiumBrowserMessage("ab_toolbar.activateContainer")]
        void ActivateContainer();

        /// <summary>
        /// Shows window without activation.
        /// </summary>
        [ChromiumBrowserMessage("ab_toolbar.showInactive")]
        void ShowInactive();

        /// <summary>
        /// Minimizes window.
        /// </summary>
        [ChromiumBrowserMessage("ab_toolbar.minimize")]
        void Minimize();

        /// <summary>
        /// Maximizes window.
        /// </summary>
        [ChromiumBrowserMessage("ab_toolbar.maximize")]
        void Maximize();

        /// <summary>
        /// Resizes window.
        /// </summary>
        /// <param name="newWidth">New width in pixels.</param>
        /// <param name="newHeight">New height in pixels.</param>
        [ChromiumBrowserMessage("nativeResizeTo")]
        void NativeResizeWindow(int newWidth, int newHeight);

        /// <summary>
        /// Notification about app added.
        /// </summary>
        /// <param name="appId">Application Id.</param>
        [ChromiumBrowserMessage("ab_toolbar.appAdded")]
        void AppAdded(string appId);

        /// <summary>
        /// Notification about app deleted.
        /// </summary>
        /// <param name="appId">Application Id.</param>
        [ChromiumBrowserMessage("ab_toolbar.appDeleted")]
        void AppDeleted(string appId);

        /// <summary>
        /// Favorites list changed.
        /// </summary>
        /// <param name="newFavoritesList">New favorites list in JSON format.</param>
        [ChromiumBrowserMessage("ab_toolbar.favoritesChanged")]
        void FavoritesChanged(string newFavoritesList);

        /// <summary>
        /// Launches application by its id.
        /// </summary>
        /// <param name="appId">Application id.</param>
        /// <param name="appLaunchUrl">Application launch url.</param>
        [ChromiumBrowserMessage("ab_toolbar.launchApp")]
        void LaunchApp(string appId, string appLaunchUrl);

        /// <summary>
        /// Launches application with given parameters
        /// </summary>
        /// <param name="appKey">Application Key</param>
        /// <param name="parametersJson">Desired parameters for launched application passed in Json format</param>
        [ChromiumBrowserMessage("ab_toolbar.launchAppWithParameters")]
        void LaunchAppWithParameters(string appKey, string parametersJson);

        /// <summary>
        /// Opens application market.
        /// </summary>
        [ChromiumBrowserMessage("ab_toolbar.openAppMarket")]
        void OpenAppMarket();

        /// <summary>
        /// Notification about the new SAML token.
        /// </summary>
        /// <param name="saml">SAML token.</param>
        [ChromiumBrowserMessage("ab_toolbar.samlChanged")]
        void SamlChanged(string saml);

        /// <summary>
        /// Logs message to host application's log (can be disabled on the host-side).
        /// </summary>
        /// <param name="message">Message to log.</param>
        [ChromiumBrowserMessage("ab_toolbar.log")]
        void Log(string message);

        /// <summary>
        /// Copies message to the clipboard.
        /// </summary>
        /// <param name="message">Message to copy.</param>
        [ChromiumBrowserMessage("ab_toolbar.copyToClipboard")]
        void CopyToClipboard(string message);

        /// <summary>
        /// Sets test connectivity result
        /// </summary>
        /// <param name="url">test request url</param>
        /// <param name="success">either success or failure</param>
        /// <param name="message">additional information; could be null</param>
        [ChromiumBrowserMessage("ab_toolbar.setConnectivityResult")]
        void SetConnectivityResult(string url, bool success, string message);

        /// <summary>
        /// Registers shared worker
        /// </summary>
        /// <param name="url">url of the worker being registered</param>
        [ChromiumBrowserMessage("ab_toolbar.registerSharedWorker")]
        void RegisterSharedWorker(string url);

        /// <summary>
        /// Starts flashing
        /// </summary>
        [ChromiumBrowserMessage("ab_toolbar.startFlashing")]
        void StartFlashing();

        /// <summary>
        /// Starts flashing
        /// </summary>
        /// <param name="forceFlashingInForeground">if true, then flashing will happen also in active container window. e. g. 
        ///     for notifications</param>
        [ChromiumBrowserMessage("ab_toolbar.startFlashing")]
        void StartFlashing(bool forceFlashingInForeground);

        /// <summary>
        /// Stops flashing
        /// </summary>
        [ChromiumBrowserMessage("ab_toolbar.stopFlashing")]
        void StopFlashing();

        /// <summary>
        /// Increases zoom level by the default steps.
        /// </summary>
        [ChromiumBrowserMessage("ab_toolbar.zoomIncrease")]
        void ZoomIncrease();

        /// <summary>
        /// Decreases zoom level by the default steps.
        /// </summary>
        [ChromiumBrowserMessage("ab_toolbar.zoomDecrease")]
        void ZoomDecrease();

        /// <summary>
        /// Resets the zoom level for the current page.
        /// </summary>
        [ChromiumBrowserMessage("ab_toolbar.resetZoom")]
        void ResetZoom();

        /// <summary>
        /// Disables zoom handling for the current page.
        /// </summary>
        [ChromiumBrowserMessage("ab_toolbar.disableZoomHandling")]
        void DisableZoomHandling();

        /// <summary>
        /// Enables zoom handling for the current page (by default, zoom is not handled by toolbar).
        /// </summary>
        [ChromiumBrowserMessage("ab_toolbar.enableZoomHandling")]
        void EnableZoomHandling();

        /// <summary>
        /// Crashes the host.
        /// </summary>
        [ChromiumBrowserMessage("ab_toolbar.crashHost")]
        void CrashHost();

        /// <summary>
        /// doesn't return while process is running
        /// </summary>
        [ChromiumBrowserMessage("ab_toolbar.freezeHost")]
        void FreezeHost();

        /// <summary>
        /// Reloads this application.
        /// </summary>
        [ChromiumBrowserMessage("ab_toolbar.reloadApp")]
        void ReloadApp();

        /// <summary>
        /// Opens URL in system browser
        /// </summary>
        [ChromiumBrowserMessage("ab_toolbar.openInSystemBrowser")]
        void OpenInSystemBrowser(string url);

        /// <summary>
        /// Closes this application.
        /// </summary>
        [ChromiumBrowserMessage("ab_toolbar.closeApp")]
        void CloseApp();

        /// <summary>
        /// Sets counter badge value
        /// </summary>
        /// <param name="value">Counter badge value</param>
        [ChromiumBrowserMessage("ab_toolbar.setCounterBadge")]
        void SetCounterBadge(int value);

        /// <summary>
        /// Sets counter badge value, along with tooltip
        /// </summary>
        /// <param name="value">Counter badge value</param>
        /// <param name="tooltip">Tooltip to be set</param>
        [ChromiumBrowserMessage("ab_toolbar.setCounterBadge")]
        void SetCounterBadge(int value, string tooltip);

        /// <summary>
        /// Sets Icon badge
        /// </summary>
        /// <param name="iconType">Icon badge type</param>
        [ChromiumBrowserMessage("ab_toolbar.setIconBadge")]
        void SetIconBadge(string iconType);

        /// <summary>
        /// Sets Icon badge along with tooltip
        /// </summary>
        /// <param name="iconType">Icon badge type</param>
        /// <param name="tooltip">Tooltip to be set</param>
        [ChromiumBrowserMessage("ab_toolbar.setIconBadge")]
        void SetIconBadge(string iconType, string tooltip);

        /// <summary>
        /// Removes existing badge along with tooltip
        /// </summary>
        [ChromiumBrowserMessage("ab_toolbar.removeBadge")]
        void RemoveBadge();

        /// <summary>
        /// Sets the tab status color
        /// </summary>
        /// <param name="tabStatusColor">Color to be set in RGB format like #FFFFFF or CSS Colors</param>
        [ChromiumBrowserMessage("ab_toolbar.setTabStatusColor")]
        void SetTabStatusColor(string tabStatusColor);
    }
}
