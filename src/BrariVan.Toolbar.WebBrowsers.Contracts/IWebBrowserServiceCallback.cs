/*
 * Full callback contract the browser service uses to reach its host. It combines the host, window,
 * download and analytic callbacks with extra request-reply queries, async operations and one-way
 * notices. Queries for the host address, popup details and popup browser id block for a reply. App
 * tags, preferences, launch details and badge reads use Begin/End pairs. Zoom, crash,
 * RegisterMisEvent, support, badge and tab-colour pushes are one-way. It also extends IDisposable,
 * so its owner can dispose a callback instance.
 */
using System;
using System.ServiceModel;
using GarlaTro.UI.Contracts.Modularity.Controllers.TabStatusColor;

namespace BrariVan.Toolbar.WebBrowsers.Contracts
{
    [ServiceContract()]
    public interface IWebBrowserServiceCallback : IWebBrowserHostCallback, IWebBrowserCallback, IWebBrowserDownloadCallback, IAnalyticTrackerCallback, IDisposable
    {
        #region RR

        [OperationContract()]
        string GetMagnetoWebHostAddress();

        #endregion

        #region RR
        [OperationContract()]
        WebAppDetailsForPopupDto GetWebAppDetailsForPopup(string appKey, string appConfig);

        #endregion

        #region RR
        [OperationContract()]
        int GetPopupBrowserId();
        #endregion

        #region Async
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginPerformAppTagsOperationAsync(int browserId, AppTagsOperation appTagsOperation, AsyncCallback callback, object asyncState);
        AppTags EndPerformAppTagsOperationAsync(IAsyncResult asyncResult);
        #endregion Async

        #region Async

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginPerformPreferencesOperationAsync(int browserId, PreferencesOperation preferencesOperation, AsyncCallback callback, object asyncState);
        Preferences EndPerformPreferencesOperationAsync(IAsyncResult asyncResult);

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginGetLaunchAppDetailsAsync(int browserId, AsyncCallback callback, object asyncState);
        LaunchDetailsDto EndGetLaunchAppDetailsAsync(IAsyncResult asyncResult);

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginGetBadgeAsync(int browserId, AsyncCallback callback, object asyncState);
        BrowserBadgeDto EndGetBadgeAsync(IAsyncResult asyncResult);
        #endregion

        /// <summary>
        /// ReloadApp has no IsOneWay, so the caller waits until the host has handled it even though
        /// nothing is returned.
        /// </summary>
        [OperationContract()]
        void ReloadApp(int browserId);

        [OperationContract(IsOneWay = true)]
        void SetZoomScale(int browserId, int scale);

		#region Oneway
		[OperationContract(IsOneWay=true)]
		void OnRendererCrashed(int browserId, WebBrowserRendererCrashInfoDto crashInfoDto);
		#endregion Oneway

		#region Oneway
		[OperationContract(IsOneWay = true)]
        void OpenSupportContacts(int browserId);

        [OperationContract(IsOneWay = true)]
        void RegisterMisEvent(int browserId, WebBrowserMisEventDto eventData);

        #endregion Oneway

        #region Oneway

        /// <summary>
        /// SetBadge and SetTabStatusColor repeat IMagnetoWeb's signatures, but this interface does
        /// not inherit IMagnetoWeb, so here they are separate operations.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SetBadge(int browserId, BrowserBadgeDto badge);

        #endregion Oneway

        #region Oneway

        [OperationContract(IsOneWay = true)]
        void SetTabStatusColor(int browserId, TabStatusColor tabStatusColor);

        #endregion Oneway
    }
}
