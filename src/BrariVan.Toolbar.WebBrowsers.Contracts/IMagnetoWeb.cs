/*
 * Extends the browser-window callbacks with session, handle, layout, popup, badge and tab-colour
 * notifications. Session expiry and layout updates use Begin/End pairs, which WCF exposes as a
 * single operation each, with the End method left without an attribute. OpenPopup and GetBadge are
 * request-reply, so the caller waits for them. SetBadge and SetTabStatusColor are one-way and
 * return as soon as they are sent.
 */
using System;
using System.ServiceModel;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.UI.Contracts.Modularity.Controllers.TabStatusColor;

namespace BrariVan.Toolbar.WebBrowsers.Contracts
{
	[ServiceContract()]
    public interface IMagnetoWeb : IWebBrowserCallback
    {
        #region Async

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginOnSessionExpired(
            int browserAppId,
            AsyncCallback asyncCallback,
            object asyncState);

        void EndOnSessionExpired(IAsyncResult completedTask);

        #endregion

        [OperationContract()]
        void OnSessionRestoring(int browserAppId);

        /// <summary>
        /// newBrowserId is nullable, so a handle change can be reported without supplying a new
        /// browser id.
        /// </summary>
        [OperationContract()]
        void OnBrowserHandleChanged(int browserAppId, IntPtr browserHandle, int? newBrowserId);

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginOnLayoutUpdated(int browserAppId, AsyncCallback asyncCallback, object asyncState);
        void EndOnLayoutUpdated(IAsyncResult completedTask);

        [OperationContract()]
        void OpenPopup(OpenPopupRequestDto openPopupRequestDto);

        #region Oneway

        [OperationContract(IsOneWay = true)]
        void SetBadge(int browserId, BrowserBadgeDto badge);

        #endregion Oneway

        #region RR

        [OperationContract()]
        BrowserBadgeDto GetBadge(int browserAppId);

        #endregion

        [OperationContract(IsOneWay = true)]
        void SetTabStatusColor(int browserId, TabStatusColor tabStatusColor);
    }
}
