/*
 * Serves the interop calls that launch an application and list the available ones, passing each to
 * the application service provider and turning its result into a protobuf response. LaunchApp
 * finds the caller's app key, sends a launch request tagged as coming from Plexus, and raises the
 * app-launched event only when a new instance was started. The three dependencies are lazy and are
 * shared by every call. Each one is resolved on its first .Value access during a request, not when
 * the object is built.
 */
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Toolbar.Synapse.Client.Provide;
using BrariVan.Toolbar.Synapse.Client;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Shell.Contracts.Modularity;
using static Generated.BrariVan.AppLaunchService;
using Generated.BrariVan;
using static Generated.BrariVan.ToolbarClient;
using Generated.Interop;
using Plexus;
using Plexus.Interop;
using System;
using System.Collections.Concurrent;
using System.Collections.Immutable;
using BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;

#nullable disable

namespace BrariVan.Toolbar.Foundation.Model.Plexus.ToolbarPlexusApi
{
	/// <summary>
	/// Implementation of the PlexusAdapter internal flow regulating interop AppLaunch functionality:
	/// 1. Plexus API to launch an application instance (with optional appLocation and appLaunchMode)
	/// 2. Plexus event that signals that particular application instance has been launched
	/// 
	/// Used by toolbar apps to access Plexus interop API (toolbar delegates the requests to Synapse service and fire events on their behalf)
	/// </summary>
	internal sealed class AppLaunchServiceImpl : IAppLaunchServiceImpl, ILaunchAppImpl, IGetAvailableAppsImpl
	{
		/// <summary>
		/// Resolved on first use rather than in the constructor, so building this service does not
		/// build the provider.
		/// </summary>
		private readonly Lazy<IApplicationServiceProvider> _applicationServiceProviderLazy;
		private readonly Lazy<IInteropAppLaunchedEventListener> _interopAppLaunchedEventListener;
		private readonly Lazy<IInteropAppInstancesRepository> _interopAppInstancesRepository;

		public AppLaunchServiceImpl(
			Lazy<IApplicationServiceProvider> applicationServiceProviderLazy,
			Lazy<IInteropAppLaunchedEventListener> interopAppLaunchedEventListener,
			Lazy<IInteropAppInstancesRepository> interopAppInstancesRepository)
		{
			this._applicationServiceProviderLazy = applicationServiceProviderLazy;
			this._interopAppLaunchedEventListener = interopAppLaunchedEventListener;
			_interopAppInstancesRepository = interopAppInstancesRepository;
		}

		private static readonly ILogger Log = LogManager.GetLogger<AppLaunchServiceImpl>();

		/// <summary>
		/// The consumer key comes from the instances repository using the caller's instance and
		/// application ids, and falls back to "PlexusBroker" when the repository returns null.
		/// </summary>
		public async Task<LaunchAppResponse> LaunchApp(LaunchAppRequest request, MethodCallContext context)
		{
			Log.Info("Handling LaunchApp request {0} from {{{1}}}", request, context);
			
			// appKey provided by Synapse service might mismatch with the actual consumer appKey in case of the pm-internal plugin
			var consumerAppKey = this._interopAppInstancesRepository.Value.GetAppKeyForPlexusInteropId(
				context.ConsumerApplicationInstanceId, context.ConsumerApplicationId) ?? "PlexusBroker";
			
			// Empty location and parameter strings become null, and a non-positive size becomes
			// null. For example, Width 0 gives width null, while Width 800 gives 800, so proto
			// defaults are not passed on as real values.
			var responseMsg = await this._applicationServiceProviderLazy.Value.LaunchApplication(
				new ApplicationLaunchRequestDto(
					request.AppKey,
					consumerAppKey,
					AppLaunchModeConverter.Convert(request.AppLaunchMode),
					string.IsNullOrEmpty(request.AppLocationName) ? null : request.AppLocationName,
					string.IsNullOrEmpty(request.AppParameters) ? null : request.AppParameters,
					request.AppEnvironmentVariables,
					areaId: null,
					isTopmost: request.IsTopmost,
					width: request.Width > 0 ? (int?)request.Width : null,
					height: request.Height > 0 ? (int?)request.Height : null),
				InteropRequestSource.Plexus).ConfigureAwait(false);

			// The event is raised only for a new instance, so a launch that returns an existing
			// instance raises no event.
			if (responseMsg.IsNewInstanceLaunched)
			{
				this._interopAppLaunchedEventListener.Value.FireEvent(request.AppKey, responseMsg, context);
			}

			// PlexusAppInstanceId is always filled in, because the helper falls back to Hi and Lo
			// of zero when no id is found.
			var response = new LaunchAppResponse
			{
				AppInstanceId = responseMsg.ApplicationInstanceId,
				IsNewAppInstanceLaunched = responseMsg.IsNewInstanceLaunched,
				PlexusAppInstanceId = GetPlexusAppInstanceId(responseMsg),
			};
			// Pairs with a null key or value are logged and skipped, because a protobuf map field
			// throws on null keys and values. The other pairs are still copied.
			if (responseMsg.EnvironmentVariables != null)
			{
				foreach (var pair in responseMsg.EnvironmentVariables)
				{
					if (pair.Key == null)
					{
						Log.Warn("Synapse launch response message for " + request.AppKey + " returned EnvironmentVariables with null key record");
						continue;
					}
					if (pair.Value == null)
					{
						Log.Warn("Synapse launch response message for " + request.AppKey + " returned EnvironmentVariables with null value for key " + pair.Key);
						continue;
					}
					response.AppInstanceEnvironmentVariables.Add(pair.Key, pair.Value);
				}
			}
			else
			{
				// With no environment variables, the response is still returned, just without any
				// instance environment variables.
				Log.Warn("Synapse launch response message for " + request.AppKey + " returned null EnvironmentVariables");
			}

			Log.Info("Handled LaunchApp request {0} from {{{1}}}: {2}", request, context, response);
			return response;
		}

		/// <summary>
		/// Reads the id from the launch response's environment variables through the helper and
		/// copies its Hi and Lo halves into the generated UniqueId type.
		/// </summary>
		private static Generated.Interop.UniqueId GetPlexusAppInstanceId(ApplicationLaunchResponseDto responseMsg)
		{
			var id = InteropApplicationLauncherHelper.GetPlexusAppInstanceIdSafe(responseMsg.EnvironmentVariables);
			if (id != null)
			{
				return new Generated.Interop.UniqueId { Hi = id.Value.Hi, Lo = id.Value.Lo };
			}

			return new Generated.Interop.UniqueId { Hi = 0UL, Lo = 0UL };
		}

		public async Task<GetAvailableAppsResponse> GetAvailableApps(Empty request, MethodCallContext context)
		{
			Log.Info("Handling GetAvailableApps request {0} from {{{1}}}", request, context);

			// The provider's app keys are copied as they are into the repeated AvailableAppKeys
			// field, with no filtering or sorting.
			string[] availableAppKeys = await this._applicationServiceProviderLazy.Value.GetAvailableApplications().ConfigureAwait(false);
			var response = new GetAvailableAppsResponse();
			
			response.AvailableAppKeys.AddRange(availableAppKeys);

			Log.Info("Handled GetAvailableApps request {0} from {{{1}}}: {2}", request, context, response);
			return response;
		}
	}
}
