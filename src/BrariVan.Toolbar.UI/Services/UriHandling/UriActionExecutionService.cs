/*
 * Executes one direct-link URI. The local path picks an action and the query string supplies its
 * arguments; the handlers launch an app, add an app to the user's list, open the shared-layout
 * dialog or make a unary call through a generic Plexus client. Missing required parameters, a
 * malformed JSON payload and unknown actions all end in InvalidOperationException. The public
 * entry point catches every exception, so callers never see a failure. Each service is obtained
 * from its factory at the point of use.
 */
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.Model.MyApps;
using BrariVan.Toolbar.Foundation.Model.Plexus.GenericClient;
using BrariVan.Toolbar.Foundation.UI.UserMessageService;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Specialized;
using System.Threading.Tasks;
using System.Web;

namespace BrariVan.Toolbar.UI.Services.UriHandling
{
	internal class UriActionExecutionService : IUriActionExecutionService
	{
		private static readonly ILog Log = LogManager.GetLogger<UriActionExecutionService>();

		private readonly Func<ILaunchService> _launchServiceFactory;
		private readonly Func<IMyAppsServiceClient> _myAppsServiceClientFactory;
		private readonly Func<IAppsSyncService> _appsSyncServiceFactory;
		private readonly Func<IUserMessageService> _userMessageServiceFactory;
		private readonly Func<IAcceptSharedLayoutDialogService> _acceptSharedLayoutDialogServiceFactory;
		private readonly Func<IAutopushAnalyticServiceClient> _autopushAnalyticServiceClientFactory;
		private readonly IGenericPlexusClientFactory _genericPlexusClientFactory;

		public UriActionExecutionService(
			Func<ILaunchService> launchServiceFactory,
			Func<IMyAppsServiceClient> myAppsServiceClientFactory,
			Func<IAppsSyncService> appsSyncServiceFactory,
			Func<IUserMessageService> userMessageServiceFactory,
			Func<IAcceptSharedLayoutDialogService> acceptSharedLayoutDialogServiceFactory,
			Func<IAutopushAnalyticServiceClient> autopushAnalyticServiceClientFactory,
			IGenericPlexusClientFactory genericPlexusClientFactory)
		{
			_launchServiceFactory = launchServiceFactory;
			_myAppsServiceClientFactory = myAppsServiceClientFactory;
			_userMessageServiceFactory = userMessageServiceFactory;
			_appsSyncServiceFactory = appsSyncServiceFactory;
			_acceptSharedLayoutDialogServiceFactory = acceptSharedLayoutDialogServiceFactory;
			_autopushAnalyticServiceClientFactory = autopushAnalyticServiceClientFactory;
			_genericPlexusClientFactory = genericPlexusClientFactory;
		}

		/// <summary>
		/// Failures from ExecuteUriAction do not propagate. The exception is logged, queued as a
		/// feature-failure event under the UriHandling category with its full text, and shown to
		/// the user with the original URI string.
		/// </summary>
		public async Task ExecuteUriActionAndHandleErrors(string uriString)
		{
			Log.InfoFormat("Handling uri '{0}'", uriString);

			try
			{
				await ExecuteUriAction(uriString);
			}
			catch (Exception ex)
			{
				Log.ErrorFormat("Exception while handling uri '{0}'", ex, uriString);
				_autopushAnalyticServiceClientFactory()
					.EnqueueEventPublish(FeatureFailureEvent.Create(
						FeatureCategories.UriHandling,
						"Execute",
						"UriAction",
						ex.ToString()));

				_userMessageServiceFactory().ShowAndForget(UserMessageType.ErrorOnUriHandling, uriString);
			}
		}

		private async Task ExecuteUriAction(string uriString)
		{
			// A string that cannot be parsed throws UriFormatException here, and the catch above
			// handles it like any other failure.
			var uri = new Uri(uriString);

			// Only LocalPath is compared, so the query string never affects which action runs. A
			// path that differs from every constant, for example by a leading slash, falls through
			// to the unknown-operation exception.
			var operation = uri.LocalPath;

			if (String.Equals(operation, DirectLinkActions.LaunchToolbar, StringComparison.InvariantCultureIgnoreCase))
			{
				Log.InfoFormat("Uri '{0}' successfully parsed. Toolbar has been started.", uri);
			}
			else if (String.Equals(operation, DirectLinkActions.LaunchApp, StringComparison.InvariantCultureIgnoreCase))
			{
				await LaunchApp(uri);
			}
			else if (String.Equals(operation, DirectLinkActions.AddtoMyApps, StringComparison.InvariantCultureIgnoreCase))
			{
				await AddToMyApps(uri);
			}
			else if (String.Equals(operation, DirectLinkActions.Sharelayout, StringComparison.InvariantCultureIgnoreCase))
			{
				await ShareLayout(uri);
			}
			else if (String.Equals(operation, DirectLinkActions.Plexus, StringComparison.InvariantCultureIgnoreCase))
			{
				await InvokePlexusAction(uri);
			}
			else
			{
				throw new InvalidOperationException(String.Format("Unknown operation: '{0}'", operation));
			}
		}

		private async Task LaunchApp(Uri uri)
		{
			// ParseQueryString URL-decodes the values. A missing name yields null, which the
			// required-parameter check treats the same as an empty value.
			NameValueCollection parameters = HttpUtility.ParseQueryString(uri.Query);

			var appKey = parameters[DirectLinkParameters.AppKey];
			if (string.IsNullOrEmpty(appKey))
			{
				throw new InvalidOperationException($"'{DirectLinkParameters.AppKey}' parameter is required for '{DirectLinkActions.LaunchApp}' uri command");
			}

			var appParams = parameters[DirectLinkParameters.AppParams];

			// Only the text true, in any letter case, turns this on; yes, 1 or a missing parameter
			// leave it off.
			var needToAddAppToMyApps = String.Equals(parameters["addToMyApps"], "true", StringComparison.InvariantCultureIgnoreCase);

			Log.InfoFormat("Uri '{0}' successfully parsed. Launching app '{1}' with parameters '{2}'", uri, appKey, appParams);

			if (needToAddAppToMyApps)
			{
				Log.InfoFormat("Adding app {0} to 'my apps' because argument 'addToMyApps' specified in query string", appKey);
				// This call is not awaited, so the launch below does not wait for the add and
				// sync. A failure there is only logged and is not shown to the user.
				AddToMyAppsInBackground(appKey);
			}

			// appParams is null when the query leaves it out, and it is passed on unchanged.
			var parameter = new LaunchParameters(
				referrer: LaunchReferrer.UriHandler,
				directLinkParameters: appParams);

			await _launchServiceFactory().LaunchAppWithErrorHandling(appKey, parameter);
		}
		private async Task AddToMyApps(Uri uri)
		{
			NameValueCollection parameters = HttpUtility.ParseQueryString(uri.Query);

			var appKey = parameters[DirectLinkParameters.AppKey];
			if (string.IsNullOrEmpty(appKey))
			{
				throw new InvalidOperationException($"'{DirectLinkParameters.AppKey}' parameter is required for '{DirectLinkActions.AddtoMyApps}' uri command");
			}

			Log.InfoFormat("Uri '{0}' successfully parsed. Adding app '{1}' to 'my apps'", uri, appKey);

			// This call is awaited, unlike on the launchApp path, so a failure to add or sync
			// reaches the outer handler and is shown to the user.
			await AddToMyApps(appKey);
		}

		private async Task ShareLayout(Uri uri)
		{
			NameValueCollection parameters = HttpUtility.ParseQueryString(uri.Query);

			var layoutId = parameters[DirectLinkParameters.LayoutId];
			if (string.IsNullOrEmpty(layoutId))
			{
				throw new InvalidOperationException($"'{DirectLinkParameters.LayoutId}' parameter is required for '{DirectLinkActions.Sharelayout}' uri command");
			}

			Log.InfoFormat("Uri '{0}' successfully parsed. Sharing layout '{1}' to current user", uri, layoutId);

			await _acceptSharedLayoutDialogServiceFactory().ShowDialog(layoutId);
		}

		private async Task InvokePlexusAction(Uri uri)
		{
			NameValueCollection parameters = HttpUtility.ParseQueryString(uri.Query);

			var consumerAppId = parameters[DirectLinkParameters.ConsumerAppId];
			var serviceId = parameters[DirectLinkParameters.ServiceId];
			var methodId = parameters[DirectLinkParameters.MethodId];
			var payload = parameters[DirectLinkParameters.Payload];

			// Do some basic parameter validation
			if (string.IsNullOrEmpty(consumerAppId))
			{
				throw new InvalidOperationException($"'{DirectLinkParameters.ConsumerAppId}' parameter is required for '{DirectLinkActions.Plexus}' uri command");
			}

			if (string.IsNullOrEmpty(serviceId))
			{
				throw new InvalidOperationException($"'{DirectLinkParameters.ServiceId}' parameter is required for '{DirectLinkActions.Plexus}' uri command");
			}

			if (string.IsNullOrEmpty(methodId))
			{
				throw new InvalidOperationException($"'{DirectLinkParameters.MethodId}' parameter is required for '{DirectLinkActions.Plexus}' uri command");
			}

			// The payload is optional. When it is present it is only checked for being parseable
			// JSON, and the original string, not the parsed token, is what gets sent.
			if (!string.IsNullOrEmpty(payload))
			{
				try
				{
					JToken.Parse(payload);
				}
				catch (JsonReaderException)
				{
					throw new InvalidOperationException($"'{DirectLinkParameters.Payload}' parameter for '{DirectLinkActions.Plexus}' uri command must be a well-formed JSON string. Parameter value was: {payload}.");
				}
			}

			// A new client is created and connected for every URI, using the consumer app id from
			// the query.
			var client = await _genericPlexusClientFactory.CreateClient(consumerAppId);

			await client.ConnectAsync();
			// payload is null here when the query did not include it.
			await client.CallUnary(serviceId, methodId, payload, false);
		}

		private void AddToMyAppsInBackground(string appKey)
		{
			// The add runs on the thread pool, and its exceptions are logged with the app key
			// instead of propagating.
			TaskHelper.IgnoreAwait(
				TaskHelper.ScheduleOnThreadPool(() => AddToMyApps(appKey)),
				Log, "Exception while adding app {0} to 'my apps' by custom uri request", appKey);
		}

		private async Task AddToMyApps(string appKey)
		{
			// The sync starts only after the add has completed, and it is skipped if the add
			// throws.
			await _myAppsServiceClientFactory().AddToMyApps(appKey);
			await _appsSyncServiceFactory().SyncApps(true);
		}
	}
}
