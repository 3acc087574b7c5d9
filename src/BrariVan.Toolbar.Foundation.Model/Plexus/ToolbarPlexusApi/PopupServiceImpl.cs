/*
 * Opens a URL in a popup by launching a fixed app key with launch parameters that carry the URL,
 * an optional size and an optional title. The launch is handed to the ordered launch manager as a
 * delegate, and the call completes once that launch task finishes.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LaunchStrategy;
using Generated.BrariVan;
using static Generated.BrariVan.ToolbarClient;
using Google.Protobuf.WellKnownTypes;
using Plexus;
using Plexus.Interop;
using Size = Generated.BrariVan.Size;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.ToolbarPlexusApi
{
	internal sealed class PopupServiceImpl : IPopupServiceImpl
	{
		private static readonly ILogger Log = LogManager.GetLogger<PopupServiceImpl>();

		private readonly ILaunchService _launchService;

		private readonly IOrderedAppLaunchManager _orderedAppLaunchManager;

		public PopupServiceImpl(ILaunchService launchService, IOrderedAppLaunchManager orderedAppLaunchManager)
		{
			_launchService = launchService;
			_orderedAppLaunchManager = orderedAppLaunchManager;
		}

		public async Task<Empty> OpenLink(OpenLinkRequest request, MethodCallContext context)
		{
			int? width = null;
			int? height = null;
			Size size = request.Size;
			if (size != null)
			{
				// A zero width or height counts as unset. Other values are truncated toward zero,
				// so 640.7 becomes 640.
				if (size.Width != 0.0)
				{
					width = (int)size.Width;
				}
				if (size.Height != 0.0)
				{
					height = (int)size.Height;
				}
			}
			// An empty title is passed as null, the same as an absent one.
			string title = ((!string.IsNullOrEmpty(request.Title)) ? request.Title : null);
			Log.Debug($"{"OpenLink"} with url={request.Url}, {"width"}={width}, {"height"}={height}, {"title"}={title}");
			// The launch service is called inside the delegate, so the ordered launch manager
			// decides when the launch actually runs.
			await _orderedAppLaunchManager.LaunchApp("TBNG-WEB-POPUP", () => _launchService.LaunchApp("TBNG-WEB-POPUP", new LaunchParameters(LaunchReferrer.Popup, null, null, request.Url, null, null, null, null, null, false, false, null, true, false, null, null, false, false, false, null, width, height, title)));
			return new Empty();
		}
	}
}
