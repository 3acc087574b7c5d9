/*
 * Commands the host sends to the browser process: cookie changes, creating, preloading, closing
 * and scripting browsers, authentication, layout, dialog and menu results, and page lifecycle
 * calls. It also inherits download cancellation and renderer analytic reporting. Operations that
 * produce a value use Begin/End pairs: a browser, a preload int, an auth result, a cookie string,
 * a layout or a close decision. State pushes are one-way.
 */
using System;
using System.Net;
using System.ServiceModel;
using BrariVan.Shell.Contracts.Modularity;

namespace BrariVan.Toolbar.WebBrowsers.Contracts
{
	[ServiceContract()]
	public interface IWebBrowserService : IWebBrowserDownloadService, IRendererCallbackHandler
    {
        #region Oneway

        /// <summary>
        /// One-way: a failure to set or delete the cookie is not reported back to the caller.
        /// </summary>
        [OperationContract(IsOneWay=true)]
		void SetCookie(Cookie cookie);

		[OperationContract(IsOneWay=true)]
		void DeleteCookie(string name, string url);

		#endregion

		#region Async

		/// <summary>
		/// WCF exposes each Begin/End pair as one operation named without the Begin prefix, for
		/// example CreateWebBrowser. The End method must stay without an OperationContract.
		/// </summary>
		[OperationContract(AsyncPattern = true)]
		IAsyncResult BeginCreateWebBrowser(WebBrowserStartParametersDto startParameters, AsyncCallback asyncCallback, object asyncState);
		WebBrowserDto EndCreateWebBrowser(IAsyncResult completedTask);

		[OperationContract(AsyncPattern = true)]
		IAsyncResult BeginPreloadWebBrowser(WebBrowserPreloadParametersDto parameters, AsyncCallback asyncCallback, object asyncState);
		int EndPreloadWebBrowser(IAsyncResult completedTask);

		[OperationContract(AsyncPattern = true)]
		IAsyncResult BeginAuthenticate(AuthenticationParametersDto parameters, AsyncCallback asyncCallback, object asyncState);
		AuthenticationResult EndAuthenticate(IAsyncResult completedTask);

		[OperationContract(AsyncPattern = true)]
		IAsyncResult BeginNavigateAndReadCookie(NavigateAndReadCookieParametersDto parameters, AsyncCallback asyncCallback, object asyncState);
		string EndNavigateAndReadCookie(IAsyncResult completedTask);

		#endregion

		#region Oneway

		[OperationContract(IsOneWay = true)]
		void CloseWebBrowser(int id);

		[OperationContract(IsOneWay = true)]
		void ExecuteJavaScript(int id, string javaScript);

		/// <summary>
		/// One-way, so the caller cannot tell when shutdown has finished.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void Shutdown();

		#endregion

		#region Async

		/// <summary>
		/// Unlike the one-way CloseWebBrowser, this waits for a bool, so the caller learns whether
		/// the browser agreed to close.
		/// </summary>
		[OperationContract(AsyncPattern = true)]
		IAsyncResult BeginTryCloseWebBrowser(int browserId, AsyncCallback asyncCallback, object asyncState);
		bool EndTryCloseWebBrowser(IAsyncResult completedTask);

        #endregion
        #region Oneway

        [OperationContract(IsOneWay = true)]
		void OnDialogClosed(WebBrowserDialogResultDto result);
		
		[OperationContract(IsOneWay = true)]
		void OnMenuCommandExecuted(WebBrowserMenuCommandExecutedDto result);

		[OperationContract(IsOneWay = true)]
		void SetContainerKey(int browserId, WebBrowserContainerKeyDto containerKey);

		[OperationContract(IsOneWay = true)]
		void SetHostAreaId(int browserId, UiKey hostAreaId);

		[OperationContract(IsOneWay = true)]
		void SetLayout(int browserId, string contentState);

		[OperationContract(IsOneWay = true)]
		void ReloadPage(int browserId);

		[OperationContract(IsOneWay = true)]
		void SetDefaultLayout(int browserId, bool skipIfAlreadyExists);

		#endregion

		#region Async

		[OperationContract(AsyncPattern = true)]
		IAsyncResult BeginGetLayout(int browserId, AsyncCallback asyncCallback, object asyncState);
		GetLayoutResponse EndGetLayout(IAsyncResult completedTask);

        #endregion
		#region Oneway

		[OperationContract(IsOneWay = true)]
		void OnApplicationVersionUpdated(int browserId);

        #endregion

        #region Async

        /// <summary>
        /// Both closing steps are async pairs rather than one-way, so the caller can wait for each
        /// to finish; only InvokeOnBeforeClose yields a value, a string.
        /// </summary>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginInvokeOnBeforeClose(int browserId, AsyncCallback asyncCallback, object asyncState);
        string EndInvokeOnBeforeClose(IAsyncResult completedTask);

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginPerformClosingAction(int browserId, AsyncCallback asyncCallback, object asyncState);
        void EndPerformClosingAction(IAsyncResult completedTask);

        #endregion

        #region Oneway

        [OperationContract(IsOneWay = true)]
        void OpenSupportContacts(int browserId);

        [OperationContract(IsOneWay = true)]
        void OnPreferenceUpdated(PreferenceUpdateDto update);

        #endregion
    }
}
