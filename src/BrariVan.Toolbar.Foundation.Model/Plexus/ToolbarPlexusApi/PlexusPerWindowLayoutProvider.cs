/*
 * Serves per-window layout snapshots and streams, trimmed to what a request asks for. Responses
 * start from the whole layout provider's current layout or its stream, and each window is kept or
 * dropped by the id filter. The running and saved sides are then chosen by the state filter, and
 * tab content is kept, replaced by a hash, or cleared by the inner layout type. Trimming works on
 * clones, so the layout held by the whole provider is left untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Generated.BrariVan;
using Google.Protobuf;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.ToolbarPlexusApi
{
	[ManualRegistration]
	internal class PlexusPerWindowLayoutProvider : IPlexusPerWindowLayoutProvider
	{
		private readonly Lazy<IWholePerWindowLayoutProvider> _wholePerWindowLayoutProvider;

		public PlexusPerWindowLayoutProvider(Lazy<IWholePerWindowLayoutProvider> wholePerWindowLayoutProvider)
		{
			_wholePerWindowLayoutProvider = wholePerWindowLayoutProvider;
		}

		public IObservable<PerWindowLayoutResponse> GetLayoutObservable(PerWindowLayoutRequest request)
		{
			// This request asks for all windows, both sides and full content, so the unfiltered
			// stream is returned without the DistinctUntilChanged step.
			if (request.WindowStateFilter == WindowStateType.RunningAndSaved && request.IncludeWindowsIdsFilter.Count == 0 && request.InnerLayoutRequestType == IncludeInnerLayoutType.Content)
			{
				return _wholePerWindowLayoutProvider.Value.GetLayoutStream();
			}
			var windowFilter = GetWindowFilter(request.IncludeWindowsIdsFilter);
			// Generated protobuf messages compare by value, so DistinctUntilChanged suppresses
			// updates whose trimmed result did not change. For example, an update that touches
			// only windows outside the id filter is dropped.
			return _wholePerWindowLayoutProvider.Value.GetLayoutStream().Select((PerWindowLayoutResponse response) => FilterResponse(response, windowFilter, request.WindowStateFilter, request.InnerLayoutRequestType))
				.DistinctUntilChanged();
		}

		public Task<PerWindowLayoutResponse> GetLayout(PerWindowLayoutRequest request)
		{
			PerWindowLayoutResponse result = FilterResponse(_wholePerWindowLayoutProvider.Value.GetCurrentLayout(), GetWindowFilter(request.IncludeWindowsIdsFilter), request.WindowStateFilter, request.InnerLayoutRequestType);
			return Task.FromResult(result);
		}

		private PerWindowLayoutResponse FilterResponse(PerWindowLayoutResponse response, Func<WindowId, bool> windowFilter, WindowStateType stateFilter, IncludeInnerLayoutType innerLayoutType)
		{
			return new PerWindowLayoutResponse
			{
				Windows = { from window in response.Windows.Where(delegate(StorableWindow window)
					{
						WindowId windowId = GetWindowId(window);
						return windowFilter(windowId);
					})
					select FilterWindows(window, stateFilter, innerLayoutType) into window
					where window != null
					select window }
			};
		}

		private Func<WindowId, bool> GetWindowFilter(IReadOnlyCollection<WindowId> windowIds)
		{
			// An empty id list means every window passes. Otherwise windows without any id never
			// pass.
			if (windowIds.Count == 0)
			{
				return (WindowId _) => true;
			}
			HashSet<WindowId> windowIdsForFiltration = windowIds.ToHashSet();
			return (WindowId id) => id != null && windowIdsForFiltration.Contains(id);
		}

		private WindowId GetWindowId(StorableWindow window)
		{
			// The running side's id wins; the saved id is used only when the running side has no
			// info.
			return window.Running?.Info?.WindowId ?? window.Saved?.Info?.WindowId;
		}

		private StorableWindow FilterWindows(StorableWindow window, WindowStateType stateFilter, IncludeInnerLayoutType innerLayoutType)
		{
			switch (stateFilter)
			{
			case WindowStateType.OnlyRunning:
				// For OnlyRunning, OnlySaved and RunningOrSaved the unused side is replaced by the empty info; a
				// window with no info on the requested side is dropped.
				if (window.Running.WindowCase == OptionalWindowInfo.WindowOneofCase.Info)
				{
					return new StorableWindow
					{
						Running = FilterInnerLayout(window.Running, innerLayoutType),
						Saved = PerWindowLayoutConvertor.EmptyWindowInfo
					};
				}
				return null;
			case WindowStateType.OnlySaved:
				if (window.Saved.WindowCase == OptionalWindowInfo.WindowOneofCase.Info)
				{
					return new StorableWindow
					{
						Saved = FilterInnerLayout(window.Saved, innerLayoutType),
						Running = PerWindowLayoutConvertor.EmptyWindowInfo
					};
				}
				return null;
			// RunningOrSaved means running if present, else saved; a window never comes back with both sides
			// filled.
			case WindowStateType.RunningOrSaved:
				if (window.Running.WindowCase == OptionalWindowInfo.WindowOneofCase.Info)
				{
					return new StorableWindow
					{
						Running = FilterInnerLayout(window.Running, innerLayoutType),
						Saved = PerWindowLayoutConvertor.EmptyWindowInfo
					};
				}
				if (window.Saved.WindowCase == OptionalWindowInfo.WindowOneofCase.Info)
				{
					return new StorableWindow
					{
						Running = PerWindowLayoutConvertor.EmptyWindowInfo,
						Saved = FilterInnerLayout(window.Saved, innerLayoutType)
					};
				}
				return null;
			// RunningAndSaved keeps both sides as they are, only trimming inner layout.
			case WindowStateType.RunningAndSaved:
				return new StorableWindow
				{
					Saved = FilterInnerLayout(window.Saved, innerLayoutType),
					Running = FilterInnerLayout(window.Running, innerLayoutType)
				};
			default:
				throw new ArgumentOutOfRangeException("stateFilter", stateFilter, null);
			}
		}

		private OptionalWindowInfo FilterInnerLayout(OptionalWindowInfo windowInfo, IncludeInnerLayoutType requestInnerLayoutRequestType)
		{
			// In Content mode, or when this side has no info, the same instance is returned. Every
			// other case clones first, because the tab edits below would otherwise change the
			// provider's layout.
			if (requestInnerLayoutRequestType == IncludeInnerLayoutType.Content || windowInfo.WindowCase == OptionalWindowInfo.WindowOneofCase.None)
			{
				return windowInfo;
			}
			OptionalWindowInfo optionalWindowInfo = windowInfo.Clone();
			foreach (Tab tab in GetTabs(optionalWindowInfo.Info.Area))
			{
				// In HashCode mode, tabs holding content get a hash and other tabs have their
				// layout cleared. Any other mode clears every tab's layout.
				if (requestInnerLayoutRequestType == IncludeInnerLayoutType.HashCode)
				{
					if (tab.LayoutCase != Tab.LayoutOneofCase.Content || tab.Content == null)
					{
						tab.ClearLayout();
					}
					else
					{
						tab.HashCode = GetInnerLayoutHashCode(tab.Content);
					}
				}
				else
				{
					tab.ClearLayout();
				}
			}
			return optionalWindowInfo;
		}

		private ByteString GetInnerLayoutHashCode(string tabContent)
		{
			// Empty content gives an empty hash. Any other content gives the four bytes of its int
			// hash in machine byte order.
			if (string.Equals(tabContent, string.Empty))
			{
				return ByteString.Empty;
			}
			return ByteString.CopyFrom(BitConverter.GetBytes(tabContent.GetHashCode()));
		}

		private IEnumerable<Tab> GetTabs(Area area)
		{
			// Walks the area tree depth first. A tabs area yields its tabs, and a dockable area
			// recurses into its child areas in order. Any other case, including an unset one,
			// throws; because this is an iterator, that happens only while enumerating.
			if (area.ContentCase == Area.ContentOneofCase.TabsArea)
			{
				foreach (Tab tab in area.TabsArea.Tabs)
				{
					yield return tab;
				}
				yield break;
			}
			if (area.ContentCase != Area.ContentOneofCase.DockableArea)
			{
				throw new ArgumentOutOfRangeException("ContentCase", area.ContentCase, "Unexpected area content case");
			}
			foreach (Area nestedArea in area.DockableArea.Areas)
			{
				foreach (Tab tab in GetTabs(nestedArea))
				{
					yield return tab;
				}
			}
		}
	}
}
