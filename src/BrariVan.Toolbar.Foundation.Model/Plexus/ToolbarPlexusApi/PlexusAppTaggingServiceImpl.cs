/*
 * Serves app tagging over Plexus Interop by turning interop requests into calls on the toolbar's
 * tagging service and converting the results into generated protobuf messages. Each request first
 * resolves a toolbar app instance id, either directly or from a Plexus id through the id map. The
 * reply is then built with the Plexus instance id, the app key, the interop app ids from the apps
 * cache, and the tags. Tag changes and app launch or close notifications are merged into one
 * stream of tagging events. That stream is built once, lazily, and shared by every
 * TaggingEventStream call.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.Foundation.Model.RunningApplication.AppTagging;
using BrariVan.Shell.Contracts.Modularity;
using Generated.BrariVan;
using static Generated.BrariVan.ToolbarClient;
using Google.Protobuf.WellKnownTypes;
using Plexus;
using Plexus.Channels;
using Plexus.Interop;
using AppTagsInfo = Generated.BrariVan.AppTagsInfo;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.ToolbarPlexusApi
{
	[ManualRegistration]
	internal class PlexusAppTaggingServiceImpl : IAppTaggingServiceImpl
	{
		private static readonly ILogger Log = LogManager.GetLogger<PlexusAppTaggingServiceImpl>();

		private readonly IAppTaggingService _appTaggingService;

		private readonly IAppInstanceIdsMap _appInstanceIdsMap;

		private readonly IAppStateRepository _appStateRepository;

		private readonly IAppsCache _appsCache;

		/// <summary>
		/// Created on first access by CreateTaggingEventsObservable, so the merged pipeline is
		/// composed once and reused by every stream subscriber.
		/// </summary>
		private readonly Lazy<IObservable<TaggingEvent>> _taggingEventObservable;

		/// <summary>
		/// Lets ChangeAppTag choose add or remove up front and then run it against the resolved
		/// toolbar instance id.
		/// </summary>
		private delegate ChangeAppTagsOperationResult ChangeTags(IAppTaggingService appTaggingService, string toolbarAppInstanceId);

		public PlexusAppTaggingServiceImpl(IAppTaggingService appTaggingService, IAppInstanceIdsMap appInstanceIdsMap, IAppStateRepository appStateRepository, IAppsCache appsCache)
		{
			_appTaggingService = appTaggingService;
			_appInstanceIdsMap = appInstanceIdsMap;
			_appStateRepository = appStateRepository;
			_appsCache = appsCache;
			_taggingEventObservable = new Lazy<IObservable<TaggingEvent>>(CreateTaggingEventsObservable);
		}

		/// <summary>
		/// Unlike GetAllAppTags, this does not skip apps lacking a Plexus id; their
		/// PlexusAppInstanceId is UniqueId.Empty in the reply.
		/// </summary>
		public Task<AppTagsInfo> GetAppTags(AppInstanceIdentifier request, MethodCallContext context)
		{
			string toolbarAppInstanceId = GetToolbarAppInstanceId(request);
			AppTagsInfo appTagsInfo = CollectAppTagsInfo(toolbarAppInstanceId);
			return Task.FromResult(appTagsInfo);
		}

		public Task<ChangeAppTagResponse> ChangeAppTag(ChangeAppTagRequest request, MethodCallContext context)
		{
			// The operation is resolved before the app id, so a request with no operation fails
			// before any id lookup happens.
			ChangeTags changeTags = GetChangeOperationForRequest(request.Operation);
			string toolbarAppInstanceId = GetToolbarAppInstanceId(request.AppId);
			ChangeAppTagsOperationResult changeAppTagsOperationResult = changeTags(_appTaggingService, toolbarAppInstanceId);
			// The returned tags come from the tagging service's own result, so they reflect the
			// state after the add or remove was attempted.
			return Task.FromResult(new ChangeAppTagResponse
			{
				Changed = changeAppTagsOperationResult.AreAppTagsChanged,
				AppTagsInfo = CreateAppTagsInfo(toolbarAppInstanceId, changeAppTagsOperationResult.AppTagsInfo)
			});
		}

		private static ChangeTags GetChangeOperationForRequest(ChangeAppTagOperation request)
		{
			// Each lambda captures the request and reads its tag only when invoked. A missing
			// operation, or an unknown one, throws instead of producing a delegate.
			return request.OperationCase switch
			{
				ChangeAppTagOperation.OperationOneofCase.None => throw new Exception("Operation should be specified"),
				ChangeAppTagOperation.OperationOneofCase.AddTag => (IAppTaggingService service, string appInstanceId) => service.TryAddTag(request.AddTag.Tag, appInstanceId),
				ChangeAppTagOperation.OperationOneofCase.RemoveTag => (IAppTaggingService service, string appInstanceId) => service.TryRemoveTag(request.RemoveTag.Tag, appInstanceId),
				_ => throw new ArgumentOutOfRangeException("OperationCase"),
			};
		}

		public Task<AppTagsInfo> GetCurrentAppTags(Empty request, MethodCallContext context)
		{
			// The caller's own consumer instance id goes through the PlexusAppInstanceId branch of
			// GetToolbarAppInstanceId. The call therefore throws if the caller has no entry in the
			// id map.
			return GetAppTags(new AppInstanceIdentifier
			{
				PlexusAppInstanceId = context.ConsumerApplicationInstanceId.AsGlobalProto()
			}, context);
		}

		public Task<ChangeAppTagResponse> ChangeCurrentAppTag(ChangeAppTagOperation request, MethodCallContext context)
		{
			return ChangeAppTag(new ChangeAppTagRequest
			{
				AppId = new AppInstanceIdentifier
				{
					PlexusAppInstanceId = context.ConsumerApplicationInstanceId.AsGlobalProto()
				},
				Operation = request
			}, context);
		}

		public Task<AppsWithTagsList> GetAllAppsWithTag(SingleTag request, MethodCallContext context)
		{
			IImmutableList<Tuple<string, IImmutableSet<string>>> appsWithTag = _appTaggingService.GetAppsWithTag(request.Tag);
			return Task.FromResult(GetAppsWithTagsList(appsWithTag));
		}

		public Task<AppsWithTagsList> GetAllAppTags(Empty request, MethodCallContext context)
		{
			IImmutableList<Tuple<string, IImmutableSet<string>>> allAppsWithTags = _appTaggingService.GetAllAppsWithTags();
			return Task.FromResult(GetAppsWithTagsList(allAppsWithTags));
		}

		public async Task TaggingEventStream(Empty request, IWritableChannel<TaggingEvent> responseStream, MethodCallContext context)
		{
			// Pipes the shared event sequence into the response channel until the caller's
			// cancellation token fires.
			await _taggingEventObservable.Value.PipeAsync(responseStream, context.CancellationToken);
		}

		private IObservable<TaggingEvent> CreateTaggingEventsObservable()
		{
			// Both sources map to TaggingEvent, and a conversion that fails returns null. The
			// Where drops those nulls, so one bad event does not end the stream.
			return _appTaggingService.TagChangedEvents.Select(FromTagChangedEvent).Merge(_appTaggingService.AppStatusChanged.Select(FromAppStatusChangedEvent)).Where((TaggingEvent changedEvent) => changedEvent != null);
		}

		private TaggingEvent FromTagChangedEvent(TagChangedEvent changedEvent)
		{
			try
			{
				AppTagsInfo appTagsInfo = CreateAppTagsInfo(changedEvent.ToolbarAppInstanceId, changedEvent.AppKey, changedEvent.Tags);
				ChangeAppTagOperation changeAppTagOperation = new ChangeAppTagOperation();
				// A null AddedTag is read as a removal, so the event carries RemovedTag even when
				// that is also null.
				if (changedEvent.AddedTag != null)
				{
					changeAppTagOperation.AddTag = new SingleTag
					{
						Tag = changedEvent.AddedTag
					};
				}
				else
				{
					changeAppTagOperation.RemoveTag = new SingleTag
					{
						Tag = changedEvent.RemovedTag
					};
				}
				return new TaggingEvent
				{
					AppTagsInfo = appTagsInfo,
					AppTagChanged = changeAppTagOperation
				};
			}
			catch (Exception ex)
			{
				Log.Warn($"Caught exception during creating TaggingEvent from TagChangedEvent for app {changedEvent.ToolbarAppInstanceId}. Ignoring it", ex);
				return null;
			}
		}

		private TaggingEvent FromAppStatusChangedEvent(AppStatusChanged appStatusChanged)
		{
			try
			{
				AppTagsInfo appTagsInfo = CreateAppTagsInfo(appStatusChanged.ToolbarAppInstanceId, appStatusChanged.AppKey, appStatusChanged.Tags);
				// IsLaunched true maps to Launched; false maps to Closed.
				AppStatusChangedEvent value = ((!appStatusChanged.IsLaunched) ? AppStatusChangedEvent.Closed : AppStatusChangedEvent.Launched);
				return new TaggingEvent
				{
					AppTagsInfo = appTagsInfo,
					AppStatusChanged = value
				};
			}
			catch (Exception ex)
			{
				Log.Warn($"Caught exception during creating TaggingEvent from AppStatusChanged for app {appStatusChanged.ToolbarAppInstanceId}. Ignoring it", ex);
				return null;
			}
		}

		/// <summary>
		/// Used by both list queries. An app is skipped, with a log entry, when it is no longer
		/// running (GetAppKey throws) or when the id map has no Plexus id for it. For example,
		/// three tagged apps with one closed give a list of two.
		/// </summary>
		private AppsWithTagsList GetAppsWithTagsList(IImmutableList<Tuple<string, IImmutableSet<string>>> appsWithTag)
		{
			List<AppTagsInfo> appTagsInfos = new List<AppTagsInfo>();
			foreach (Tuple<string, IImmutableSet<string>> appWithTags in appsWithTag)
			{
				string toolbarAppInstanceId = appWithTags.Item1;
				try
				{
					string appKey = GetAppKey(toolbarAppInstanceId);
					AppTagsInfo appTagsInfo = CreateAppTagsInfo(toolbarAppInstanceId, appKey, appWithTags.Item2);
					// GetInteropAppInstanceId returns UniqueId.Empty when the map has no entry, so
					// this check is what filters out apps not yet registered with Plexus.
					if (appTagsInfo.PlexusAppInstanceId.AsPlexusUniqueId() == UniqueId.Empty)
					{
						Log.Info("Skipping " + toolbarAppInstanceId + " (" + appKey + ") application in response of GetAllAppsWithTag because PlexusAppInstanceId is not initialized");
						continue;
					}
					appTagsInfos.Add(appTagsInfo);
				}
				catch (Exception ex)
				{
					Log.Warn("Caught exception during attempt to create AppTagsInfo for app " + toolbarAppInstanceId, ex);
				}
			}
			return new AppsWithTagsList
			{
				AppTagsInfo = { appTagsInfos }
			};
		}

		private AppTagsInfo CollectAppTagsInfo(string toolbarAppInstanceId)
		{
			// This is the model-side AppTagsInfo, not the generated message of the same short name
			// aliased at the top.
			BrariVan.Toolbar.Foundation.Model.RunningApplication.AppTagging.AppTagsInfo appTags = _appTaggingService.GetAppTags(toolbarAppInstanceId);
			return CreateAppTagsInfo(toolbarAppInstanceId, appTags);
		}

		private AppTagsInfo CreateAppTagsInfo(string toolbarAppInstanceId, BrariVan.Toolbar.Foundation.Model.RunningApplication.AppTagging.AppTagsInfo appTagsInfo)
		{
			return CreateAppTagsInfo(toolbarAppInstanceId, appTagsInfo.AppKey, appTagsInfo.Tags);
		}

		private AppTagsInfo CreateAppTagsInfo(string toolbarAppInstanceId, string appKey, IImmutableSet<string> tags)
		{
			// AppIds is empty when the cache does not know the app key or the app has no interop
			// details.
			return new AppTagsInfo
			{
				ToolbarAppInstanceId = toolbarAppInstanceId,
				PlexusAppInstanceId = GetInteropAppInstanceId(toolbarAppInstanceId).AsGlobalProto(),
				AppKey = appKey,
				AppIds = { GetAppInteropIds(appKey) },
				Tags = { tags }
			};
		}

		private string GetAppKey(string toolbarAppInstanceId)
		{
			// The app key is taken from the stored launch message, which exists only for running
			// apps; otherwise this throws.
			if (!_appStateRepository.TryGetAppLaunchMessage(toolbarAppInstanceId, out var result))
			{
				throw new Exception("Application with app instance id " + toolbarAppInstanceId + " is not running");
			}
			return result.AppKey;
		}

		private string GetToolbarAppInstanceId(AppInstanceIdentifier request)
		{
			// A Plexus id is mapped back to a toolbar id and throws if no running app has it. An
			// area id and a toolbar id are both used as-is as the toolbar instance id.
			return request.AppIdentifierCase switch
			{
				AppInstanceIdentifier.AppIdentifierOneofCase.None => throw new Exception("App should be specified using plexus app instance id, toolbar app instance id or area id"),
				AppInstanceIdentifier.AppIdentifierOneofCase.PlexusAppInstanceId => _appInstanceIdsMap.TryGetValue(request.PlexusAppInstanceId.AsPlexusUniqueId(), out var toolbarAppInstanceId2) ? toolbarAppInstanceId2.ToString() : throw new Exception($"No running application with {request.PlexusAppInstanceId.AsPlexusUniqueId()} plexus app instance id is found"),
				AppInstanceIdentifier.AppIdentifierOneofCase.AreaId => request.AreaId.Value,
				AppInstanceIdentifier.AppIdentifierOneofCase.ToolbarAppInstanceId => request.ToolbarAppInstanceId,
				_ => throw new ArgumentOutOfRangeException("AppIdentifierCase"),
			};
		}

		private UniqueId GetInteropAppInstanceId(string toolbarAppInstanceId)
		{
			if (_appInstanceIdsMap.TryGetValue(UiKey.Create(toolbarAppInstanceId), out var plexusAppInstanceId))
			{
				return plexusAppInstanceId;
			}
			return UniqueId.Empty;
		}

		private IEnumerable<string> GetAppInteropIds(string appKey)
		{
			return _appsCache.GetAppOrNull(appKey)?.InteropDetails?.PlexusIds ?? Enumerable.Empty<string>();
		}
	}
}
