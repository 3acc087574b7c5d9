/*
 * Keeps the layouts panel's searchable list in step with a stream of layout snapshots and
 * publishes panel usage analytics. Each snapshot is scheduled onto the main context and reconciled
 * in place by UpdateCollection, so existing item view models are updated and moved rather than
 * rebuilt. The filter is then refreshed and NoSearchResults recomputed. SearchTerm drives
 * filtering through Layouts and reports "Layout not Found" when nothing matches. New items receive
 * SendFoundAnalyticsIfNeeded as their before-switch handler, so opening a layout during a search
 * reports "Layout Found". Dispose ends the stream subscription.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Common.Logging;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.Foundation.UI.Common;
using BrariVan.Toolbar.Foundation.UI.Framework;
using System.Reactive.Linq;
using BrariVan.Toolbar.Foundation.UI.Services.Analytic;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.Layouts
{
    [BrariVan.Toolbar.Foundation.ManualRegistration]
    internal class LayoutsViewModel : NotifyPropertyChanged, ILayoutsViewModel, IDisposable
    {
        private static readonly ILog Log = LogManager.GetLogger<LayoutsViewModel>();
        private readonly IDisposable _layoutStreamSubscription;
        private readonly ILayoutActionsController _layoutActionsController;
        private readonly IAutopushAnalyticServiceClient _autopushAnalyticServiceClient;
        private readonly IActionWithAnalyticFactory _actionWithAnalyticFactory;

        private bool _noSearchResults;
        private bool _isShown;
        private string _searchTerm = "";

        public LayoutsViewModel(
            ILayoutsViewStreamProvider layoutStreamProvider, 
            ILayoutActionsController layoutActionsController, 
            IAutopushAnalyticServiceClient autopushAnalyticServiceClient, 
            IActionWithAnalyticFactory actionWithAnalyticFactory)
        {
            _layoutActionsController = layoutActionsController;
            _layoutStreamSubscription = layoutStreamProvider.LayoutsViewStream.Subscribe(ListenLayoutStream);
            _autopushAnalyticServiceClient = autopushAnalyticServiceClient;
            _actionWithAnalyticFactory = actionWithAnalyticFactory;
            
            // The search filter matches against each item's Title.
            Layouts = new SearchableCollection<ILayoutItemViewModel>(l => l.Title);
            UpdateNoSearchResultsFlag();
            // Creating a new layout reports a "New" event against the "Layouts Panel" object.
            CreateLayoutCommand = new DelegateCommand(actionWithAnalyticFactory.WrapActionWithAnalyticReport(() => _layoutActionsController.SwitchToNewLayout(),
                () => FeatureUsageEvent.Create(FeatureCategories.Layouts, action: "New",
                    @object: "Layouts Panel"), AnalyticType.Private));
        }

        public bool IsShown
        {
            get { return _isShown; }
            set
            {
                if (value == _isShown) return;
                _isShown = value;
                
                // The opening event is sent only on a false-to-true change, not on repeated sets
                // to true or on hiding.
                if (value)
                {
                    SendPanelOpeningAnalytics();
                }
                
                OnPropertyChanged(nameof(IsShown));
            }
        }

        public string SearchTerm
        {
            get { return _searchTerm; }
            set
            {
                if (value == _searchTerm) return;
                _searchTerm = value;
                // Order matters: the filter is applied first, then the flag is recomputed from the
                // filtered result, and only then does SendNotFoundAnalyticsIfNeeded read that
                // fresh flag.
                Layouts.UpdateSearchTerm(value);
                UpdateNoSearchResultsFlag();
                SendNotFoundAnalyticsIfNeeded();
                OnPropertyChanged(nameof(SearchTerm));
            }
        }

        public bool NoSearchResults
        {
            get { return _noSearchResults; }
            set
            {
                if (value == _noSearchResults) return;
                _noSearchResults = value;
                OnPropertyChanged(nameof(NoSearchResults));
            }
        }

        public ICommand CreateLayoutCommand { get; }
        public SearchableCollection<ILayoutItemViewModel> Layouts { get; }

        private void ListenLayoutStream(LayoutStreamItem[] layoutStreamUnit)
        {
            // The scheduled task is not awaited, so the stream callback returns immediately and
            // all collection changes happen on the main context.
            TaskHelper.IgnoreAwait(TaskHelper.ScheduleInMainContext(() =>
            {
                var sourceCollection = Layouts.CollectionView;
                UpdateCollection(sourceCollection, layoutStreamUnit);
                Layouts.RefreshFilter();
                UpdateNoSearchResultsFlag();
            }));
        }

        /// <summary>
        /// Items missing from newState are removed first. Then each position i is made to hold
        /// newState[i], either by moving an existing item there or by inserting a new one. Example:
        /// [A,B,C] with new [C,A,D] removes B to give [A,C], moves C to 0 to give [C,A], keeps A at
        /// 1, and inserts D at 2 to give [C,A,D].
        /// </summary>
        private void UpdateCollection(ObservableCollection<ILayoutItemViewModel> sourceCollection, LayoutStreamItem[] newState)
        {
            var incomingIds = newState.Select(w => w.Id).ToHashSet();
            
            foreach (var item in sourceCollection.Where(item => !incomingIds.Contains(item.Id)).ToArray())
            {
                sourceCollection.Remove(item);
            }

            for (int i = 0; i < newState.Length; i++)
            {
                var layoutStreamItem = newState[i];
                var index = -1;
                // The search starts at i because positions 0 to i-1 already match newState and
                // must not be disturbed.
                for (int j = i; j < sourceCollection.Count; j++)
                {
                    if (sourceCollection[j].Id == layoutStreamItem.Id)
                    {
                        index = j;
                        break;
                    }
                }

                if (index < 0)
                {
                    sourceCollection.Insert(i, new LayoutItemViewModel(_layoutActionsController, _actionWithAnalyticFactory,
                        SendFoundAnalyticsIfNeeded, layoutStreamItem.Id, layoutStreamItem.Name, 
                        layoutStreamItem.IsCurrent, layoutStreamItem.ViewsCountRunning, layoutStreamItem.ViewsCountTotal));
                }
                else
                {
                    var item = sourceCollection[index];
                    // Existing items are updated in place, so their menus and commands survive
                    // across snapshots.
                    item.UpdateViewsCount(layoutStreamItem.ViewsCountRunning, layoutStreamItem.ViewsCountTotal);
                    item.IsCurrent = layoutStreamItem.IsCurrent;
                    item.Title = layoutStreamItem.Name;
                    
                    // When the match is already at position i, no Move is raised.
                    if (sourceCollection[i].Id != layoutStreamItem.Id)
                    {
                        sourceCollection.Move(index, i);
                    }
                }
            }
        }

        private void UpdateNoSearchResultsFlag()
        {
            // An empty list with no search term is not reported as a failed search.
            NoSearchResults = Layouts.IsEmpty && !string.IsNullOrEmpty(_searchTerm);
        }

        /// <summary>
        /// Runs just before an item switches layouts, and reports the active search term as context
        /// only when a search is in progress.
        /// </summary>
        private void SendFoundAnalyticsIfNeeded()
        {
            if (!string.IsNullOrEmpty(_searchTerm))
            {
                _autopushAnalyticServiceClient.EnqueueEventPublish(FeatureUsageEvent.Create(FeatureCategories.Layouts, 
                    action: "Layout Found", @object: "Layouts Panel", context: _searchTerm));
            }
        }

        private void SendNotFoundAnalyticsIfNeeded()
        {
            if (NoSearchResults)
            {
                _autopushAnalyticServiceClient.EnqueueEventPublish(FeatureUsageEvent.Create(FeatureCategories.Layouts, 
                    action: "Layout not Found", @object: "Layouts Panel", context: _searchTerm));
            }
        }

        private void SendPanelOpeningAnalytics()
        {
            _autopushAnalyticServiceClient.EnqueueEventPublish(FeatureUsageEvent.Create(FeatureCategories.Layouts,
                action: "Open", @object: "Layouts Panel"));
        }

        public void Dispose()
        {
            _layoutStreamSubscription.Dispose();
        }
    }
}
