/*
 * Converts window layouts in both directions between the toolbar's window DTOs and the generated
 * protobuf messages. Inbound, a WindowInfo is walked down its tree of docking and tab areas into
 * DockingAreaDto and TabsAreaDto nodes. Along the way each tab's app key, inner layout, context
 * ids and tags are moved into an AreaInfoMapping, keyed by freshly generated area ids. Outbound,
 * ConvertSafe turns a stream unit of stored windows into a response. It rebuilds an
 * AreaInfoMapping from each layout item so tabs get their data back, and for running windows it
 * also attaches interop app ids and instance ids.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.Foundation.Model.RunningApplication.AppTagging;
using BrariVan.Toolbar.Foundation.Time;
using BrariVan.Toolbar.Foundation.Workspaces;
using BrariVan.Shell.Contracts.Modularity;
using Generated.BrariVan;
using Generated.Interop;
using Google.Protobuf.WellKnownTypes;
using Plexus;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;
using Orientation = Generated.BrariVan.Orientation;
using Size = System.Windows.Size;
using UniqueId = Generated.Interop.UniqueId;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.ToolbarPlexusApi
{
	/// <summary>
	/// Stateless apart from its injected services, so one instance can be used for any number of
	/// conversions.
	/// </summary>
	[ManualRegistration]
	internal class PerWindowLayoutConvertor : IPerWindowLayoutConverter
	{
		private static readonly ILogger Log = LogManager.GetLogger<PerWindowLayoutConvertor>();
		/// <summary>
		/// One shared instance is returned for every missing layout item, so mutating it would
		/// change every response that contains it.
		/// </summary>
		public static readonly OptionalWindowInfo EmptyWindowInfo = new OptionalWindowInfo();

		/// <summary>
		/// Resolved only when a running window's tab needs an interop instance id.
		/// </summary>
		private readonly Lazy<IAppInstanceIdsMap> _appInstanceIdsMapProvider;
		/// <summary>
		/// Used for default tab titles and interop app ids; resolved on first use.
		/// </summary>
		private readonly Lazy<IAppsCache> _appCacheProvider;
		private readonly IPlexusContextStorage _plexusContextStorage;

		public PerWindowLayoutConvertor(
			Lazy<IAppInstanceIdsMap> appInstanceIdsMapProvider,
			Lazy<IAppsCache> appCacheProvider,
			IPlexusContextStorage plexusContextStorage)
		{
			_appInstanceIdsMapProvider = appInstanceIdsMapProvider;
			_appCacheProvider = appCacheProvider;
			_plexusContextStorage = plexusContextStorage;
		}

		#region AppLauncher conversion

		/// <summary>
		/// The side dictionaries are filled while the window tree is converted, so they are read
		/// only after that call returns. App keys, inner layouts and tags are handed over as the
		/// same dictionary instances. Only context ids are resolved through the context storage
		/// into arrays.
		/// </summary>
		public WindowLayoutItem Convert(WindowInfo windowItem)
		{
			var infoMapping = AreaInfoMapping.CreateEmpty();
			var windowDto = Convert(windowItem, infoMapping);

			return new WindowLayoutItem
			{
				AreaToAppKeyMapping = infoMapping.AppKeys,
				AreaToInnerLayoutMapping = infoMapping.InnerLayouts,
				AreaToContextsMapping = infoMapping.ContextIds.ToDictionary(
					kvp => kvp.Key,
					kvp => kvp.Value
						.Select(id => _plexusContextStorage.GetContext(id))
						.ToArray()),
				AreaToTagsMapping = infoMapping.AppTags,
				Dto = windowDto
			};
		}

		#endregion

		#region Plexus-Toolbar API: PerWindowLayout conversion
		/// <summary>
		/// Any exception is logged and turned into null, so callers must handle a null response.
		/// The stopwatch only feeds the debug log.
		/// </summary>
		public PerWindowLayoutResponse ConvertSafe(PerWindowLayoutStreamUnit state)
		{
			try
			{
				var stopwatch = Stopwatch.StartNew();
				Log.Debug("Started to create new PerWindowLayoutResponse");
				var result = Convert(state);
				stopwatch.Stop();
				Log.Debug($"Finished to create PerWindowLayoutResponse in {stopwatch.Elapsed}");

				return result;
			}
			catch (Exception exception)
			{
				Log.Warn(exception, "Caught exception during creation of PerWindowLayoutResponse");
				return null;
			}
		}

		/// <summary>
		/// Size is settled in order. A position rectangle gives the location and absolute size,
		/// e.g. corners (100,50) and (900,650) give 800x600. An explicit Size whose sides both
		/// exceed 0.1 overrides that. If neither applied, 800x600 is used.
		/// </summary>
		private WindowDto Convert(WindowInfo windowInfo, AreaInfoMapping areaInfoMapping)
		{
			var dto = new WindowDto
			{
				WindowId = Convert(windowInfo.WindowId),
				WindowState = Convert(windowInfo.WindowState),
				IsActive = windowInfo.IsActive,
				IsChanged = windowInfo.IsChanged,
				IsTitleOverriden = windowInfo.IsTitleOverriden,
				Title = windowInfo.Title,
				Pinned = Convert(windowInfo.Pinned),
				PartsHolder = Convert(windowInfo.Area, areaInfoMapping),
				Size = Size.Empty,
				IsTopmost = windowInfo.IsTopmost,
			};

			if (windowInfo.WindowPosition != null && windowInfo.WindowPosition.PositionCase == OptionalScreenRectanglePosition.PositionOneofCase.Value)
			{
				var topLeft = windowInfo.WindowPosition.Value.TopLeftCorner;
				var bottomRight = windowInfo.WindowPosition.Value.BottomRightCorner;

				dto.Location = new Point(topLeft.X, topLeft.Y);
				dto.Size = new Size(Math.Abs(bottomRight.X - topLeft.X), Math.Abs(bottomRight.Y - topLeft.Y));
			}

			if (windowInfo.Size != null && Math.Abs(windowInfo.Size.Width) > 0.1 && Math.Abs(windowInfo.Size.Height) > 0.1)
			{
				dto.Size = Convert(windowInfo.Size);
			}

			// A zero-area rectangle yields 0x0, which is not Size.Empty, so only a window with
			// neither a position nor a usable size reaches the default.
			if (dto.Size == Size.Empty)
			{
				//Fixed size value must be set explicitly
				dto.Size = new Size(800, 600);
			}

			return dto;
		}

		/// <summary>
		/// A null or empty id gets a new GUID key, so converting the same id-less window twice
		/// gives two different ids.
		/// </summary>
		private UiKey Convert(WindowId windowId)
		{
			if (windowId == null || string.IsNullOrEmpty(windowId.Value))
			{
				return UiKey.Create(Guid.NewGuid());
			}

			return UiKey.Create(windowId.Value);
		}

		/// <summary>
		/// Dockables of any other subtype produce an Area with only the proportional size set.
		/// </summary>
		private Generated.BrariVan.Area Convert(DockableDto dockableDto, bool isRunning, AreaInfoMapping areaInfoMapping)
		{
			var area = new Generated.BrariVan.Area
			{
				ProportionalSize = Convert(dockableDto.ProportionalSize)
			};

			if (dockableDto is DockingAreaDto)
			{
				area.DockableArea = Convert((DockingAreaDto)dockableDto, isRunning, areaInfoMapping);
			}
			else if (dockableDto is TabsAreaDto)
			{
				area.TabsArea = Convert((TabsAreaDto)dockableDto, isRunning, areaInfoMapping);
			}

			return area;
		}

		/// <summary>
		/// Every node gets a new DockableId. A missing or near-zero proportional size falls back to
		/// 1x1.
		/// </summary>
		private DockableDto Convert(Generated.BrariVan.Area windowInfoArea, AreaInfoMapping areaInfoMapping)
		{
			DockableDto dockableDto;
			if (windowInfoArea.ContentCase == Generated.BrariVan.Area.ContentOneofCase.DockableArea)
			{
				dockableDto = Convert(windowInfoArea.DockableArea, areaInfoMapping);
			}
			else if (windowInfoArea.ContentCase == Generated.BrariVan.Area.ContentOneofCase.TabsArea)
			{
				dockableDto = Convert(windowInfoArea.TabsArea, areaInfoMapping);
			}
			else
			{
				// Not caught in Convert(WindowInfo), so a malformed area aborts the whole window
				// conversion.
				throw new Exception("Area must contain dockableArea or TabArea");
			}

			dockableDto.ProportionalSize = Convert(windowInfoArea.ProportionalSize, new Size(1, 1));
			dockableDto.DockableId = UiKey.Create(Guid.NewGuid());

			return dockableDto;
		}

		/// <summary>
		/// Recurses through the area overload, passing the same mapping so nested tabs are filled
		/// from it.
		/// </summary>
		private DockingArea Convert(DockingAreaDto dockingAreaDto, bool isRunning, AreaInfoMapping areaInfoMapping)
		{
			var dockingArea = new DockingArea
			{
				SplitsOrientation = Convert(dockingAreaDto.SplitsOrientation),
				Areas =
				{
					dockingAreaDto.Dockables.Select(dto => Convert(dto, isRunning, areaInfoMapping))
				}
			};

			return dockingArea;
		}

		/// <summary>
		/// Children keep their order. Each child is converted with the shared mapping, so all tabs
		/// in the window land in one set of dictionaries.
		/// </summary>
		private DockableDto Convert(DockingArea dockingArea, AreaInfoMapping areaInfoMapping)
		{
			var dockingAreaDto = new DockingAreaDto
			{
				SplitsOrientation = Convert(dockingArea.SplitsOrientation),
				Dockables = dockingArea.Areas
					.Select<Generated.BrariVan.Area, DockableDto>(area => Convert(area, areaInfoMapping))
					.ToArray()
			};

			return dockingAreaDto;
		}

		private TabsArea Convert(TabsAreaDto tabsAreaDto, bool isRunning, AreaInfoMapping areaInfoMapping)
		{
			var tabsArea = new TabsArea
			{
				Tabs =
				{
					tabsAreaDto.Tabs.Select(dto => Convert(dto, isRunning, areaInfoMapping))
				}
			};

			return tabsArea;
		}

		/// <summary>
		/// Tab order is preserved in the resulting array.
		/// </summary>
		private TabsAreaDto Convert(TabsArea tabsArea, AreaInfoMapping areaInfoMapping)
		{
			var tabsAreaDto = new TabsAreaDto
			{
				Tabs = tabsArea.Tabs
					.Select(tab => Convert(tab, areaInfoMapping))
					.ToArray()
			};

			return tabsAreaDto;
		}

		/// <summary>
		/// Looks up all per-tab data by the area id's string form. Any entry missing from the
		/// mapping becomes an empty value instead of failing.
		/// </summary>
		private Tab Convert(TabDto tabDto, bool isRunning, AreaInfoMapping areaInfoMapping)
		{
			var areaUid = tabDto.AreaId.ToString();
			areaInfoMapping.AppKeys.TryGetValue(areaUid, out var appKey);

			string title = tabDto.Title;
			if (tabDto.Title == null)
			{
				if (!string.IsNullOrEmpty(appKey))
				{
					Log.Debug($"Tab Title is null for {areaUid} ({appKey}). Please check tab builder code on the '{appKey}' app side");
				}
				else
				{
					Log.Debug($"Tab Title is null for {areaUid}. Also there is invalid tab to appkey mapping se we can't detect the app with issue");
				}

				// A null title is logged and then sent as an empty string.
				title = "";
			}

			var tab = new Tab
			{
				AreaId = ConvertToAreaId(tabDto.AreaId),
				Title = title,
				IsTitleOverriden = tabDto.IsTitleOverriden,
				IsActive = tabDto.IsActive,
				IsSelected = tabDto.IsSelected,
				AppKey = appKey ?? string.Empty,
				AppTags = { areaInfoMapping.AppTags.TryGetValue(areaUid, out var appTags) ? appTags : Enumerable.Empty<string>() },
				ContextIds = {areaInfoMapping.ContextIds.TryGetValue(areaUid, out var contextIds) ? contextIds : Enumerable.Empty<string>()},
				PlexusInteropInfo = GetPlexusInfo(isRunning, appKey, tabDto.AreaId)
			};

			// An empty stored layout counts as none and the content is cleared.
			if (areaInfoMapping.InnerLayouts.TryGetValue(areaUid, out var innerLayout) && !String.IsNullOrEmpty(innerLayout))
			{
				tab.Content = innerLayout;
			}
			else
			{
				tab.ClearLayout();
			}

			return tab;
		}

		/// <summary>
		/// Tabs without an app key throw. Each tab gets a new area id built from the app key plus a
		/// GUID, so the four mapping entries written below never overwrite an existing tab's data.
		/// </summary>
		private TabDto Convert(Tab tab, AreaInfoMapping areaInfoMapping)
		{
			if (string.IsNullOrEmpty(tab.AppKey))
			{
				throw new Exception("AppKey is not specified");
			}

			var areaUid = UiKey.Create(tab.AppKey + "-" + Guid.NewGuid());

			var areaId = areaUid.ToString();

			var tabDto = new TabDto
			{
				AreaId = areaUid,
				Title = GetTabTitle(tab.Title, tab.AppKey),
				IsTitleOverriden = tab.IsTitleOverriden && !String.IsNullOrEmpty(tab.Title),
				IsActive = tab.IsActive,
				IsSelected = tab.IsSelected,
			};

			areaInfoMapping.AppKeys[areaId] = tab.AppKey;
			areaInfoMapping.InnerLayouts[areaId] = tab.Content;
			areaInfoMapping.ContextIds[areaId] = tab.ContextIds.ToImmutableHashSet();
			areaInfoMapping.AppTags[areaId] = tab.AppTags.ToImmutableHashSet();

			return tabDto;
		}

		/// <summary>
		/// The fallback is the cached app's display name, then the app key itself.
		/// </summary>
		private string GetTabTitle(string tabTitle, string tabAppKey)
		{
			return String.IsNullOrEmpty(tabTitle)
				? _appCacheProvider.Value.GetAppOrNull(tabAppKey)?.DisplayName ?? tabAppKey
				: tabTitle;
		}

		/// <summary>
		/// An empty or null area id gets a new GUID key.
		/// </summary>
		private UiKey Convert(AreaId areaId)
		{
			if (string.IsNullOrEmpty(areaId?.Value))
			{
				return UiKey.Create(Guid.NewGuid());
			}

			return UiKey.Create(areaId.Value);
		}

		/// <summary>
		/// Returns an empty info unless three things hold: the window is running, the app has
		/// interop ids, and an instance id is known for this area.
		/// </summary>
		private AppInstancePlexusInteropInfo GetPlexusInfo(bool isRunning, string appKey, UiKey areaId)
		{
			if (!isRunning ||
				!TryGetPlexusAppIds(appKey, out var appIds) ||
				!_appInstanceIdsMapProvider.Value.TryGetValue(areaId, out var appInstanceId))
			{
				return new AppInstancePlexusInteropInfo();
			}

			return new AppInstancePlexusInteropInfo
			{
				AppIds = { appIds },
				AppInstanceId = Convert(appInstanceId)
			};
		}

		/// <summary>
		/// Copies the two halves of the id field by field between the two UniqueId types.
		/// </summary>
		private static UniqueId Convert(global::Plexus.UniqueId plexusAppInstanceId)
		{
			var appInstanceId = new UniqueId();
			appInstanceId.Hi = plexusAppInstanceId.Hi;
			appInstanceId.Lo = plexusAppInstanceId.Lo;
			return appInstanceId;
		}

		/// <summary>
		/// Succeeds only for a cached app with interop enabled and at least one id. The app's own
		/// array is returned.
		/// </summary>
		private bool TryGetPlexusAppIds(string appKey, out string[] appIds)
		{
			if (!string.IsNullOrEmpty(appKey))
			{
				var app = _appCacheProvider.Value.GetAppOrNull(appKey);

				if (app != null && app.InteropDetails.PlexusInteropEnabled && app.InteropDetails.PlexusIds.Length > 0)
				{
					appIds = app.InteropDetails.PlexusIds;
					return true;
				}
			}

			appIds = null;
			return false;
		}

		/// <summary>
		/// Orientations other than horizontal and vertical throw.
		/// </summary>
		private static Orientation Convert(System.Windows.Controls.Orientation orientation)
		{
			switch (orientation)
			{
				case System.Windows.Controls.Orientation.Horizontal:
					return Orientation.Horizontal;
				case System.Windows.Controls.Orientation.Vertical:
					return Orientation.Vertical;
				default:
					throw new ArgumentOutOfRangeException(nameof(orientation), orientation, null);
			}
		}

		private System.Windows.Controls.Orientation Convert(Orientation orientation)
		{
			switch (orientation)
			{
				case Orientation.Horizontal:
					return System.Windows.Controls.Orientation.Horizontal;
				case Orientation.Vertical:
					return System.Windows.Controls.Orientation.Vertical;
				default:
					throw new ArgumentOutOfRangeException(nameof(orientation), orientation, null);
			}
		}

		/// <summary>
		/// Timestamp.FromDateTime accepts only UTC DateTimes. Any other kind throws, and
		/// ConvertSafe then returns null.
		/// </summary>
		private static OptionalTimestamp Convert(DateTime? dateTime)
		{
			return dateTime.HasValue ? new OptionalTimestamp { Value = Timestamp.FromDateTime(dateTime.Value) } : new OptionalTimestamp();
		}

		/// <summary>
		/// A null pin yields a message with no pin case set. The inverse conversion reads that back
		/// as null.
		/// </summary>
		private static Generated.BrariVan.Pinned Convert(PinnedDto pinned)
		{
			if (pinned is null)
			{
				return new Generated.BrariVan.Pinned();
			}

			return new Generated.BrariVan.Pinned { Order = pinned.Order };
		}

		/// <summary>
		/// Treats both a null message and an unset pin case as not pinned.
		/// </summary>
		private PinnedDto Convert(Generated.BrariVan.Pinned pinned)
		{
			if (pinned is null || pinned.PinnedCase == Generated.BrariVan.Pinned.PinnedOneofCase.None)
				return null;

			return new PinnedDto { Order = pinned.Order };
		}

		private static OptionalTimestamp Convert(long? epochTimestamp)
		{
			return epochTimestamp.HasValue ? new OptionalTimestamp { Value = Convert(epochTimestamp.Value) } : new OptionalTimestamp();
		}

		/// <summary>
		/// The value is read as seconds since the Unix epoch.
		/// </summary>
		private static Timestamp Convert(long epochTimestamp)
		{
			return Timestamp.FromDateTime(UnixTimeConverter.DateTimeFromUnixTimestampSeconds(epochTimestamp));
		}

		/// <summary>
		/// Window states outside normal, minimized and maximized throw, in either direction.
		/// </summary>
		private static Generated.BrariVan.WindowState Convert(System.Windows.WindowState windowState)
		{
			switch (windowState)
			{
				case System.Windows.WindowState.Normal:
					return Generated.BrariVan.WindowState.Normal;
				case System.Windows.WindowState.Minimized:
					return Generated.BrariVan.WindowState.Minimized;
				case System.Windows.WindowState.Maximized:
					return Generated.BrariVan.WindowState.Maximized;
				default:
					throw new ArgumentOutOfRangeException(nameof(windowState), windowState, null);
			}
		}

		private System.Windows.WindowState Convert(Generated.BrariVan.WindowState windowState)
		{
			switch (windowState)
			{
				case Generated.BrariVan.WindowState.Normal:
					return System.Windows.WindowState.Normal;
				case Generated.BrariVan.WindowState.Minimized:
					return System.Windows.WindowState.Minimized;
				case Generated.BrariVan.WindowState.Maximized:
					return System.Windows.WindowState.Maximized;
				default:
					throw new ArgumentOutOfRangeException(nameof(windowState), windowState, null);
			}
		}

		private static OptionalScreenRectanglePosition Convert(Point? location, Size size)
		{
			return location.HasValue ? new OptionalScreenRectanglePosition { Value = Convert(location.Value, size) } : new OptionalScreenRectanglePosition();
		}

		/// <summary>
		/// The bottom-right corner is location plus size, e.g. (100,50) plus 800x600 gives
		/// (900,650).
		/// </summary>
		private static ScreenRectanglePosition Convert(Point location, Size size)
		{
			return new ScreenRectanglePosition { TopLeftCorner = Convert(location), BottomRightCorner = Convert(location + (Vector)size) };
		}

		private static ScreenPointPosition Convert(Point location)
		{
			// Coordinates are truncated toward zero by the int cast.
			return new ScreenPointPosition { X = (int)location.X, Y = (int)location.Y };
		}

		private static Generated.BrariVan.Size Convert(Size size)
		{
			return new Generated.BrariVan.Size { Height = size.Height, Width = size.Width };
		}

		/// <summary>
		/// Null, or both sides below 0.01, counts as no size and returns the default or Size.Empty.
		/// This threshold is smaller than the 0.1 check used when reading window sizes.
		/// </summary>
		private Size Convert(Generated.BrariVan.Size size, Size? defaultSize = null)
		{
			if (size == null || (Math.Abs(size.Height) < 0.01 && Math.Abs(size.Width) < 0.01))
			{
				return defaultSize ?? Size.Empty;
			}

			return new Size(size.Width, size.Height);
		}

		/// <summary>
		/// An empty key leaves the message's value unset.
		/// </summary>
		private static AreaId ConvertToAreaId(UiKey uiKey)
		{
			return uiKey.IsEmpty ? new AreaId() : new AreaId { Value = uiKey.ToString() };
		}

		private static WindowId ConvertToWindowId(UiKey uiKey)
		{
			return uiKey.IsEmpty ? new WindowId() : new WindowId { Value = uiKey.ToString() };
		}

		/// <summary>
		/// Four dictionaries keyed by the area id's string form. Because the fields hold
		/// references, copies of this struct share the same dictionaries, so writes through any
		/// copy are visible to the others.
		/// </summary>
		private struct AreaInfoMapping
		{
			public readonly IDictionary<string, string> AppKeys;
			public readonly IDictionary<string, string> InnerLayouts;
			public readonly IDictionary<string, IImmutableSet<string>> ContextIds;
			public readonly IDictionary<string, IImmutableSet<string>> AppTags;

			private AreaInfoMapping(IDictionary<string, string> appKeys, IDictionary<string, string> innerLayouts, IDictionary<string, IImmutableSet<string>> contextIds, IDictionary<string, IImmutableSet<string>> appTags)
			{
				AppKeys = appKeys;
				InnerLayouts = innerLayouts;
				ContextIds = contextIds;
				AppTags = appTags;
			}

			public static AreaInfoMapping CreateEmpty()
			{
				return new AreaInfoMapping(
					new Dictionary<string, string>(),
					new Dictionary<string, string>(),
					new Dictionary<string, IImmutableSet<string>>(),
					new Dictionary<string, IImmutableSet<string>>());
			}

			/// <summary>
			/// App keys, inner layouts and tags reuse the layout item's own dictionaries. Only
			/// contexts are rebuilt into sets of context ids.
			/// </summary>
			public static AreaInfoMapping CreateFrom(IWindowLayoutItem layoutItem)
			{
				return new AreaInfoMapping(
					layoutItem.AreaToAppKeyMapping,
					layoutItem.AreaToInnerLayoutMapping,
					layoutItem.AreaToContextsMapping
						.ToDictionary(kvp => kvp.Key, kvp => (IImmutableSet<string>)kvp.Value
						.Select(x => x.Id)
						.ToImmutableHashSet()),
					layoutItem.AreaToTagsMapping);
			}
		}

		/// <summary>
		/// Each stream item is converted, and null results are dropped from the response.
		/// </summary>
		private Generated.BrariVan.PerWindowLayoutResponse Convert(PerWindowLayoutStreamUnit state)
		{
			return new Generated.BrariVan.PerWindowLayoutResponse
			{
				Windows =
				{
					state.WindowLayoutItems
						.Select(Convert)
						.Where(window => window != null)
				}
			};
		}

		/// <summary>
		/// The running side is flagged so its tabs may carry interop info. The saved side never
		/// does.
		/// </summary>
		private Generated.BrariVan.StorableWindow Convert(IStorableWindow<IWindowLayoutItem> storableWindow)
		{
			return new Generated.BrariVan.StorableWindow
			{
				Running = ConvertOptional(storableWindow.Running, true),
				Saved = ConvertOptional(storableWindow.Saved, false),
			};
		}

		/// <summary>
		/// A missing item maps to the shared empty info instead of null.
		/// </summary>
		private OptionalWindowInfo ConvertOptional(IWindowLayoutItem windowLayoutItem, bool isRunning)
		{
			if (windowLayoutItem == null)
			{
				return EmptyWindowInfo;
			}

			return new OptionalWindowInfo { Info = Convert(windowLayoutItem, isRunning) };
		}

		/// <summary>
		/// The window position is rebuilt from the stored location and size, so a null location
		/// leaves it unset. Tab data comes from a mapping built over this item's dictionaries.
		/// </summary>
		private WindowInfo Convert(IWindowLayoutItem layoutItem, bool isRunning)
		{
			var dto = layoutItem.Dto;

			return new WindowInfo
			{
				WindowId = ConvertToWindowId(dto.WindowId),
				Size = Convert(dto.Size),
				WindowPosition = Convert(dto.Location, dto.Size),
				IsChanged = dto.IsChanged,
				WindowState = Convert(dto.WindowState),
				IsActive = dto.IsActive,
				Area = Convert(dto.PartsHolder, isRunning, AreaInfoMapping.CreateFrom(layoutItem)),
				Title = dto.Title,
				IsTitleOverriden = dto.IsTitleOverriden,
				IsUnloaded = dto.IsUnloaded,
				UpdatedOn = Convert(layoutItem.UpdatedOn),
				OpenedOn = Convert(dto.OpenedOnEpochTimestamp),
				Pinned = Convert(dto.Pinned),
				UnloadedOn = Convert(dto.UnloadedOnEpochTimestamp),
				IsTopmost = dto.IsTopmost
			};
		}

		#endregion
	}
}
