/*
 * Lets a browser ask its host to launch apps and open the app market, and report app, favourites
 * and SAML changes, all without waiting. Host settings, client clicks and permission lookups get
 * replies. Permission lookups and the UI-event-propagation check use Begin/End pairs, so the host
 * can answer asynchronously.
 */
using System;
using System.ServiceModel;

namespace BrariVan.Toolbar.WebBrowsers.Contracts
{
	[ServiceContract()]
	public interface IWebBrowserHostCallback
	{
		#region Oneway

		/// <summary>
		/// parameters defaults to null, so C# callers can launch by appKey alone; the default is
		/// filled in by the caller's compiler, and a null is what gets sent.
		/// </summary>
		[OperationContract(IsOneWay=true)]
		void LaunchApp(string appKey, LaunchAppParameters parameters=null);

		[OperationContract(IsOneWay = true)]
		void OpenAppMarket();

		[OperationContract(IsOneWay=true)]
		void AppDeleted(string id);

        [OperationContract(IsOneWay = true)]
        void AppAdded(string id);

        [OperationContract(IsOneWay=true)]
		void FavoritesChanged(string apps);

		[OperationContract(IsOneWay=true)]
		void SamlChanged(string saml);

		#endregion

		#region RR

		[OperationContract()]
		WebBrowserHostSettingsDto GetHostSettings();

		#endregion

		#region Async

		[OperationContract(AsyncPattern=true)]
		IAsyncResult BeginIsBrowserUiEventPropagationEnabled(AsyncCallback asyncCallback, object asyncState);
		bool EndIsBrowserUiEventPropagationEnabled(IAsyncResult completedTask);

        #endregion

        #region RR

        /// <summary>
        /// Request-reply although it returns nothing, so the caller still waits until the host has
        /// handled the click.
        /// </summary>
        [OperationContract()]
		void OnClientClicked(WebBrowserUiEventDto eventData);

        #endregion

        #region Async

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginGetPermissionsAsync(string domain, AsyncCallback callback, object asyncState);
        string[] EndGetPermissionsAsync(IAsyncResult asyncResult);

        #endregion
    }
}
