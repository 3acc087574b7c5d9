/*
 * Keeps two searchable lists of window view models, running and saved, in step with a per-window
 * layout stream subscribed in the constructor. Each stream unit is split and sorted on the thread
 * that delivers it. The lists are then reconciled in place on the main context, so existing item
 * view models and their selection state survive updates. One search term filters both lists, and
 * the NoWindows and NoSearchResults flags are recomputed after each change. Dispose ends the
 * subscription.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LayoutStream;
using BrariVan.Toolbar.Foundation.UI;
using BrariVan.Toolbar.Foundation.UI.Framework;
using BrariVan.Toolbar.Foundation.Workspaces;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.MyWindows.ViewModel
{
    internal class MyWindowsViewModel : ViewModelBase, IMyWindowsViewModel
    {
        private readonly IDisposable _perWindowLayoutStreamSubscription;
        private readonly IWorkspaceManager _workspaceManager;

        private string _searchTerm;
        private bool _noWindows;
        private bool _noSearchResults;
        private bool _isShown;


        public MyWindowsViewModel(IPerWindowLayoutStreamProvider perWindowLayoutStreamProvider, IWorkspaceManager workspaceManager)
        {
            _workspaceManager = workspaceManager;
            // ListenWindowsLayoutStream runs for each unit the stream emits until Dispose releases
            // this subscription.
            _perWindowLayoutStreamSubscription = perWindowLayoutStreamProvider.PerWindowLayoutStream.Subscribe(ListenWindowsLayoutStream);

            this.RunningWindows = new SearchableCollection<IMyWindowViewModel>(w => w.Title);
            this.SavedWindows = new SearchableCollection<IMyWindowViewModel>(w => w.Title);
        }

        public string SearchTerm
        {
            get => _searchTerm;
            set
            {
                if (value == _searchTerm)
                {
                    return;
                }

                _searchTerm = value;
                // Both filters are applied before the flag is recomputed, because
                // UpdateNoSearchResultsFlag reads each collection's IsEmpty.
                this.RunningWindows.UpdateSearchTerm(value);
                this.SavedWindows.UpdateSearchTerm(value);
                UpdateNoSearchResultsFlag();

                this.OnPropertyChanged();
            }
        }

        public SearchableCollection<IMyWindowViewModel> RunningWindows { get; }

        public SearchableCollection<IMyWindowViewModel> SavedWindows { get; }

        public bool IsShown
        {
            get => _isShown;
            set
            {
                if (value == _isShown)
                {
                    return;
                }

                _isShown = value;
                this.OnPropertyChanged();
            }
        }

        public bool NoWindows
        {
            get => _noWindows;
            set
            {
                if (value == _noWindows)
                {
                    return;
                }

                _noWindows = value;
                this.OnPropertyChanged();
            }
        }

        public bool NoSearchResults
        {
            get => _noSearchResults;
            set
            {
                if (value == _noSearchResults)
                {
                    return;
                }

                _noSearchResults = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// For example, with three saved windows and a term that matches none, both lists are empty
        /// and NoWindows is false, so NoSearchResults becomes true. With no windows at all,
        /// NoWindows is true and NoSearchResults stays false, so at most one of the two flags is
        /// ever set.
        /// </summary>
        private void UpdateNoSearchResultsFlag()
        {
            var noSearchResults = this.RunningWindows.IsEmpty && this.SavedWindows.IsEmpty;
            this.NoSearchResults = noSearchResults && !this.NoWindows;
        }

        private void ListenWindowsLayoutStream(PerWindowLayoutStreamUnit layoutStreamUnit)
        {
            // Pinned windows come first, ordered by Order descending. Unpinned ones get
            // int.MinValue and sort after every pinned one, so orders 2, 5 and an unpinned window
            // come out as 5, 2, unpinned. Ties go newest-opened first, then by title.
            var running = layoutStreamUnit.WindowLayoutItems
                .Where(w => w.Running != null)
                .Select(w => w.Running.Dto)
                .OrderByDescending(w => w.Pinned?.Order ?? int.MinValue)
                .ThenByDescending(w => w.OpenedOnEpochTimestamp)
                .ThenBy(w => w.Title)
                .ToArray();

            // Windows that are also running are excluded, so each window appears in only one list.
            var saved = layoutStreamUnit.WindowLayoutItems
                .Where(w => w.Running == null && w.Saved != null)
                .Select(w => w.Saved.Dto)
                .OrderByDescending(w => w.Pinned?.Order ?? int.MinValue)
                .ThenByDescending(w => w.UnloadedOnEpochTimestamp)
                .ThenBy(w => w.Title)
                .ToArray();

            // The collections are bound to the UI, so they are changed only in the scheduled
            // main-context callback; the returned task is deliberately not awaited.
            TaskHelper.IgnoreAwait(TaskHelper.ScheduleInMainContext(
                () =>
                {
                    // NoWindows is set first because UpdateNoSearchResultsFlag reads it at the
                    // end.
                    this.NoWindows = running.Length == 0 && saved.Length == 0;

                    UpdateCollection(this.RunningWindows.CollectionView, running, isActive: true);
                    // The filter is refreshed after reconciling so that newly inserted items are
                    // also matched against the current search term.
                    this.RunningWindows.RefreshFilter();

                    UpdateCollection(this.SavedWindows.CollectionView, saved, isActive: false);
                    this.SavedWindows.RefreshFilter();

                    UpdateNoSearchResultsFlag();
                }));
        }

        /// <summary>
        /// Reconciles the collection in place to match newState's order. After step k, positions
        /// 0..k hold newState[0..k], which is why the lookup starts at newListIndex. Items that are
        /// still present keep their view model instances.
        /// </summary>
        private void UpdateCollection(ObservableCollection<IMyWindowViewModel> sourceCollection, WindowDto[] newState, bool isActive)
        {
            var newIds = newState.Select(w => w.WindowId).ToHashSet();

            // first remove items that are no longer present
            foreach (var itemToRemove in sourceCollection.Where(item => !newIds.Contains(item.Id)).ToArray()) // to array because we modify sourceCollection
            {
                sourceCollection.Remove(itemToRemove);
            }

            // Worked example: collection [A,B,C] and new state [C,A,D]. Removing B gives [A,C]. C
            // is found at 1 and moved to 0, giving [C,A]. A is already at 1. D is not found and is
            // inserted at 2, giving [C,A,D].
            for (var newListIndex = 0; newListIndex < newState.Length; newListIndex++)
            {
                var newItem = newState[newListIndex];
                // find item in list
                var currentListIndex = -1;

                for (var i = newListIndex; i < sourceCollection.Count; i++)
                {
                    if (sourceCollection[i].Id == newItem.WindowId)
                    {
                        currentListIndex = i;
                        break;
                    }
                }

                if (currentListIndex < 0)
                {
                    var viewModel = Convert(newItem, isActive);
                    sourceCollection.Insert(newListIndex, viewModel);
                    continue;
                }

                var old = sourceCollection[currentListIndex];

                // no need to update any properties other than pinned and title; other stuff is not displayed in UI
                old.IsPinned = newItem.Pinned != null;
                old.Title = newItem.Title;


                // Move is issued only when the item is out of place, which avoids needless
                // collection-change notifications.
                if (sourceCollection[newListIndex].Id != newItem.WindowId)
                {
                    sourceCollection.Move(currentListIndex, newListIndex);
                }
            }
        }

        /// <summary>
        /// A window counts as pinned whenever its DTO carries any Pinned value, whatever its Order.
        /// </summary>
        private IMyWindowViewModel Convert(WindowDto dto, bool isActive) =>
            new MyWindowViewModel(
                dto.WindowId,
                dto.Title,
                isActive,
                dto.Pinned != null,
                _workspaceManager);

        public void Dispose()
        {
            _perWindowLayoutStreamSubscription.Dispose();
        }

    }
}
