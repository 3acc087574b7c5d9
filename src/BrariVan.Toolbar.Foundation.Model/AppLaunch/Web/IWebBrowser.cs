/*
 * Declares a hosted web browser. It exposes a numeric id, a native window handle, a host address
 * and observable streams of registered events. It supports script execution, normal and forced
 * closing, injection of dialog and menu handlers, and embedding. It also raises events toward its
 * host.
 */
using BrariVan.Toolbar.WebBrowsers.Contracts;
using System;
using System.Threading.Tasks;
using GarlaTro.UI.Contracts.Modularity.Controllers.TabStatusColor;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Web
{
	public interface IWebBrowser
	{
		int Id { get; }
		/// <summary>
		/// nint is a native-sized integer, so the handle width follows the process's pointer size.
		/// </summary>
		nint Hwnd { get; }
		string HostAddress { get; }

		IObservable<WebBrowserMisEventDto> RegisteredMisEvents { get; }
		IObservable<string> RegisteredAnalyticEvents { get; }

		Task ExecuteJavaScript(string javaScript);

		Task Close();
		Task ForceClose();
		void SetDialogHandler(IWebBrowserDialogHandler handler);
		void SetMenuHandler(IWebBrowserApplicationMenuHandler handler);
		void OnApplicationVersionUpdated();
		void Embed();

		event Action<int> ZoomScaleUpdated;
		event Action<WebBrowserWindowAction> WindowActionRequested;
		event Action Closed;
		event Action<string> ChangeTitle;
		event Action<WebBrowserLoadStatusChangedDto> LoadStatusChanged;
		event Action<BrowserSize> ChangeSize;
		event Action<ConnectivityCheckResultDto> ConnectivityChecked;
		event Action<WebBrowserWindowFlashingDescriptorDto> ChangeFlashing;
		event Action ReloadApp;
		/// <summary>
		/// These Func-typed events ask the host for a value. If several handlers subscribe,
		/// invoking the multicast delegate returns only the last handler's result.
		/// </summary>
		event Func<AppTagsOperation, AppTags> AppTagsOperationRequest;
		event Func<PreferencesOperation, Task<string>> PreferencesOperationRequest;
		event Func<LaunchDetailsDto> LaunchAppDetailsRequest;
		event Func<BrowserBadgeDto> GetBadgeRequest;
		event Action<BrowserBadgeDto> SetBadgeRequest;
		event Action<TabStatusColor> SetTabStatusColorRequest;
	}
}
