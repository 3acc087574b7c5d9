/*
 * Keeps the pinned order of windows, where a window's pin state lives on its running DTO, its
 * saved DTO, or both. State is read from the running copy first and written to every copy present.
 * Order values are spaced by a fixed step, so a move usually changes one window's order, either
 * beyond the ends or at the midpoint between its neighbours. When neighbours leave no gap, every
 * pinned window is renumbered. In-memory DTOs change synchronously and are returned to the caller.
 * Saved copies are pushed to the repository in fire-and-forget thread-pool tasks whose failures
 * are only logged.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Logging;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.Foundation;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage
{
	[ManualRegistration]
	internal class FavoriteWindowsController : IFavoriteWindowsController
	{
		/// <summary>
		/// The spacing leaves room to insert between neighbours without renumbering: 256 and 512
		/// leave 384 as a midpoint.
		/// </summary>
		private const int PinnedOrderStep = 256;
		private readonly IStorableWindowRepository _storableWindowRepository;
		private static readonly ILog Log = LogManager.GetLogger<FavoriteWindowsController>();

		public FavoriteWindowsController(IStorableWindowRepository storableWindowRepository)
		{
			_storableWindowRepository = storableWindowRepository;
		}

		/// <summary>
		/// Returns null for an unknown id. Returns the existing state, with nothing persisted, when
		/// the window is already pinned. Otherwise the window gets a new state one step above the
		/// highest current order.
		/// </summary>
		public PinnedDto PinWindow(IDictionary<UiKey, StorableWindow> storableWindows, UiKey windowId)
		{
			Log.Info($"Trying to pin window '{windowId}'");

			if (!storableWindows.TryGetValue(windowId, out var storableWindow))
			{
				Log.Warn($"Cannot find unknown window: [id: {windowId};]");
				return null;
			}

			var cr = GetWindowPinnedState(storableWindow);
			if (cr != null)
			{
				Log.Info($"Window '{windowId}' already pinned");
				return cr;
			}
		
			// DefaultIfEmpty yields a single 0 when nothing is pinned, so the first pinned window
			// gets 256. Existing orders 256 and 768 give 1024.
			var ordersOfTheAlreadyPinned = storableWindows.Values
                .Select(GetWindowPinnedState)
				.Where(pinnedState => pinnedState != null)
                .Select(pinnedState => pinnedState.Order)
                .DefaultIfEmpty();

			var pinnedState = new PinnedDto
			{
                Order = ordersOfTheAlreadyPinned.Max() + PinnedOrderStep
			};
			// The DTOs are changed before the save is scheduled, so the background update writes
			// the new state.
			SetWindowPinnedState(storableWindow, pinnedState);

			var targetInfo = storableWindow.Saved == null ?
				$"Pinned not saved window ('{windowId}'). Updated only winnow running state" :
				$"Pinned window has saved state ('{windowId}'). Immediately push saved state update";
			Log.Info(targetInfo);

			// Only a window with a saved copy is written to the repository. A running-only window
			// changes in memory alone.
			if (storableWindow.Saved != null)
			{
				TaskHelper.IgnoreAwait(
					TaskHelper.ScheduleOnThreadPool(async () =>
						{
							await _storableWindowRepository.UpdateSavedWindowDto(storableWindow);
						}),
					Log, $"Failed update pinned state for saved window '{windowId}'"
				);
			}

			return pinnedState;
		}

		/// <summary>
		/// Returns null when the window has no pin state. Otherwise it clears the state on both
		/// copies and returns the same instance it was given.
		/// </summary>
		public StorableWindow UnpinWindow(UiKey windowId, StorableWindow storableWindow)
		{
			Log.Info($"Trying to unpin window '{windowId}'");

			if (GetWindowPinnedState(storableWindow) == null)
			{
				Log.Info($"Window '{windowId}' already unpinned");
				return null;
			}

			SetWindowPinnedState(storableWindow, null);

			var targetInfo = storableWindow.Saved == null ?
				$"Unpinned not saved window ('{windowId}'). Updated only winnow running state" :
				$"Unpinned window has saved state ('{windowId}'). Immediately push saved state update";
			Log.Info(targetInfo);

			if (storableWindow.Saved != null)
			{
				TaskHelper.IgnoreAwait(
					TaskHelper.ScheduleOnThreadPool(async () =>
						{
							await _storableWindowRepository.UpdateSavedWindowDto(storableWindow);
						}),
					Log, $"Failed update pinned state for saved window '{windowId}'"
				);
			}

			return storableWindow;
		}

		/// <summary>
		/// Moves the window to the given index among pinned windows sorted by order, pinning it
		/// first if it was unpinned. The result holds only the windows whose order was reassigned:
		/// one entry, or all pinned windows after a full renumber. It is empty when the id is
		/// unknown or the window is already at that index.
		/// </summary>
		public Dictionary<UiKey, PinnedDto> ChangeWindowPinnedOrder(IDictionary<UiKey, StorableWindow> storableWindows,
			UiKey windowId, int newPinnedIndex)
		{
		    if (!storableWindows.TryGetValue(windowId, out var storableWindowRunningWindow))
		    {
		        Log.Warn($"Cannot find unknown window: [id: {windowId};]");
		        return new Dictionary<UiKey, PinnedDto>();
		    }

		    // A snapshot of the pinned windows in ascending order, including the moved window if
		    // it is already pinned.
		    var pinnedWindowsList = storableWindows
                .Select(kvp =>new PinnedInfo(kvp.Key, kvp.Value, GetWindowPinnedState(kvp.Value)))
		        .Where(item => item.Pinned != null)
                .OrderBy(item => item.Pinned.Order).ToList();

            var savedWindowsToUpdate = new List<StorableWindow>();
		    var reorderedWindows = new Dictionary<UiKey, PinnedDto>();

            // Reads the saved order before SetWindowPinnedState overwrites it, so a saved copy is
            // queued for persistence only when its order really changes.
            var updatePinnedOrder = new System.Action<StorableWindow, int, UiKey>((storableWindow, newPinnedOrder, id) =>
		    {
		        var pinnedState = new PinnedDto() {Order = newPinnedOrder};
		        
		        // Add throws on a duplicate id. Each path assigns any window at most once per
		        // call.
		        reorderedWindows.Add(id, pinnedState);
		        
                if (storableWindow.Saved != null)
		        {
		            if (storableWindow.Saved.Dto.Pinned?.Order != newPinnedOrder)
		            {
		                savedWindowsToUpdate.Add(storableWindow);
		            }
		        }

		        SetWindowPinnedState(storableWindow, pinnedState);
		    });

		    var pinnedCountIncludingWindowToChangePosition = pinnedWindowsList.Count;
			Log.Info($"Found {pinnedCountIncludingWindowToChangePosition} pinned windows");

            // An unpinned target is not in the list but will take a slot, so the count used for
            // clamping and end detection grows by one.
            if (GetWindowPinnedState(storableWindowRunningWindow) == null)
            {
                Log.Info("Trying to change pinned order for unpinned window. It will be pinned");
                pinnedCountIncludingWindowToChangePosition++;
            }

            // Clamps the index into range. With 3 pinned windows and an unpinned target the count
            // is 4, so index 10 becomes 3 (last) and -2 becomes 0.
            if (newPinnedIndex < 0)
            {
                newPinnedIndex = 0;
            }
            else if (newPinnedIndex >= pinnedCountIncludingWindowToChangePosition)
            {
                newPinnedIndex = pinnedCountIncludingWindowToChangePosition - 1;
            }

            // Removing the moved window leaves only the others, so the index now names an
            // insertion point among them. A window already at the requested index returns early
            // and schedules no save.
            for (var i = 0; i < pinnedWindowsList.Count; i++)
            {
                if (pinnedWindowsList[i].WindowId == windowId)
                {
                    if (i == newPinnedIndex)
                    {
                        Log.Info($"Window '{windowId}' already pinned at index {newPinnedIndex}. No changes required");
                        return new Dictionary<UiKey, PinnedDto>();
                    }

                    pinnedWindowsList.RemoveAt(i);
                    break;
                }
            }

            // Front position: one step below the smallest remaining order. With no others,
            // DefaultIfEmpty gives 0, so the order is -256, which means orders can go negative.
            if (newPinnedIndex == 0)
            {
                var newPinnedOrder = pinnedWindowsList.Select(w => w.Pinned.Order).DefaultIfEmpty()
	                                     .Min() - PinnedOrderStep;
                updatePinnedOrder(storableWindowRunningWindow, newPinnedOrder, windowId);
            }
            else if (newPinnedIndex == pinnedCountIncludingWindowToChangePosition - 1)
            {
                // End position: one step above the largest remaining order. Remaining orders 256
                // and 512 give 768.
                var newPinnedOrder = pinnedWindowsList.Select(w => w.Pinned.Order).DefaultIfEmpty()
	                                     .Max() + PinnedOrderStep;
                updatePinnedOrder(storableWindowRunningWindow, newPinnedOrder, windowId);
            }
            else
            {
                // Because the moved window was removed, these are its new neighbours at the
                // insertion point.
                var before = pinnedWindowsList[newPinnedIndex - 1];
                var after = pinnedWindowsList[newPinnedIndex];

                // An integer midpoint strictly between the neighbours needs a gap above 1. 256 and
                // 512 give 384, while 384 and 385 leave no room.
                if (after.Pinned.Order - before.Pinned.Order > 1)
                {
                    var middle = (after.Pinned.Order + before.Pinned.Order) / 2;
                    updatePinnedOrder(storableWindowRunningWindow, middle, windowId);
                }
                else
                {
                    // The placeholder's null state is never read, since updatePinnedOrder uses
                    // only the window, order and id. The renumber then assigns 0, 256, 512 and so
                    // on in list order.
                    pinnedWindowsList.Insert(newPinnedIndex, new PinnedInfo(windowId, storableWindowRunningWindow, null));

                    Log.Info($"Pinned items list require full order update. Reordering {pinnedWindowsList.Count} items");
                    var newPinOrder = 0;
                    foreach (var window in pinnedWindowsList)
                    {
                        updatePinnedOrder(window.StorableWindow, newPinOrder, window.WindowId);
                        newPinOrder += PinnedOrderStep;
                    }
                }
            }

			// Scheduled even when nothing needs saving. The call returns before the write
			// finishes.
			TaskHelper.IgnoreAwait(
				TaskHelper.ScheduleOnThreadPool(async () =>
					{
						Log.Info($"Update {savedWindowsToUpdate.Count} saved windows on pinned window reordering");
						await _storableWindowRepository.BulkUpdateSavedWindowDtos(savedWindowsToUpdate);
					}),
				Log, $"Failed update pinned states on pinned window reordering for window '{windowId}'"
			);

            return reorderedWindows;
        }

		/// <summary>
		/// Both copies receive the same PinnedDto instance, so they share one object afterwards.
		/// </summary>
		private void SetWindowPinnedState(StorableWindow storableWindow, PinnedDto pinnedState)
		{
			if (storableWindow.Running != null)
			{
				storableWindow.Running.Dto.Pinned = pinnedState;
			}
			if (storableWindow.Saved != null)
			{
				storableWindow.Saved.Dto.Pinned = pinnedState;
			}
		}

		/// <summary>
		/// A window counts as pinned if either copy has state. The running copy wins when both do.
		/// </summary>
		private PinnedDto GetWindowPinnedState(StorableWindow storableWindow)
		{
			return (storableWindow.Running?.Dto.Pinned ?? storableWindow.Saved?.Dto.Pinned);
		}

		/// <summary>
		/// Holds the pin state captured at snapshot time. It is not refreshed when orders are
		/// reassigned.
		/// </summary>
		private class PinnedInfo
		{
			public UiKey WindowId { get; }
			public StorableWindow StorableWindow { get; }
			public PinnedDto Pinned { get; }

			public PinnedInfo(UiKey windowId, StorableWindow storableWindow, PinnedDto pinned)
			{
				WindowId = windowId;
				StorableWindow = storableWindow;
				Pinned = pinned;
			}
		}
	}
}
