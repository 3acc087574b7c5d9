/*
 * Drives the quick-search box: each change of the search text runs a synchronous app search, fills
 * SearchResult and preselects the first hit, or shows an error or "No Search Results" message in
 * the popup. A shared sequence counter goes up with each query and again when a result is
 * processed. A pass drops its results if another pass has started since. Processing a result
 * clears the text, then either launches the app on the thread pool or shows its info page, and
 * analytics events are queued for found and unfound apps.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web.IntegratedApps;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.SearchAutoComplete
{
	[ManualRegistration]
	public class SearchBoxViewModel : SearchBoxViewModelBase
	{
	    private readonly Func<IIntegratedAppLaunchService> _integratedAppLauncherFactory;
	    private readonly IAppsCache _appsCache;
	    private readonly ILaunchService _launchService;
	    private readonly IAppSearch _appSearch;
	    private readonly IAutopushAnalyticServiceClient _autopushAnalyticServiceClient;
	    private readonly string _errorOccurredErrorMessage;
	    /// <summary>
	    /// Number of the newest autocomplete pass; raised by each query and by ProcessSearchResult,
	    /// and read by SequenceChanged.
	    /// </summary>
	    private int _autoCompleteSequence;

	    private static readonly ILog Log = LogManager.GetLogger<SearchBoxViewModel>();

	    public SearchBoxViewModel(
	        Func<IIntegratedAppLaunchService> integratedAppLauncherFactory,
	        IAppsCache appsCache,
	        ILaunchService launchService,
	        IAppSearch appSearch,
	        IAutopushAnalyticServiceClient autopushAnalyticServiceClient)
	    {
	        Argument.RequireNotNull(integratedAppLauncherFactory, "integratedAppLauncherFactory");
	        Argument.RequireNotNull(appsCache, "appsCache");
	        Argument.RequireNotNull(launchService, "launchService");
	        Argument.RequireNotNull(appSearch, "appSearch");

            _appsCache = appsCache;
	        _launchService = launchService;
	        _appSearch = appSearch;
	        _autopushAnalyticServiceClient = autopushAnalyticServiceClient;
	        _integratedAppLauncherFactory = integratedAppLauncherFactory;
	        SearchResult = new System.Collections.ObjectModel.ObservableCollection<SearchBoxResultViewModel>();
	        IsSearching = false;
	        // Shown only when the search call throws; the empty-result message is set inline
	        // instead.
	        _errorOccurredErrorMessage = "An error occurred while performing your search";
	    }

	    public override void PerformAutoCompleteSearch(string query)
	    {
            Argument.RequireNotNull(query, "query");

            // State is reset before anything else, so stale results and errors never stay on
            // screen, even for a blank query.
            ErrorMessage = null;
            SearchResult.Clear();
            SelectedBoxResult = null;
	        AutoCompletePopupOpen = false;

            // For example, this pass takes 5; if a later pass raises the counter to 6, this pass
            // sees the mismatch and returns without touching the results.
            var thisSequence = Interlocked.Increment(ref _autoCompleteSequence);

            // A blank or whitespace query ends here with the popup closed and no search run.
            if (string.IsNullOrWhiteSpace(query))
            {
                IsSearching = false;
                return;
            }
            
            if (SequenceChanged(thisSequence)) return;
            IsSearching = true;

	        SearchItemDto[] items;
	        try
	        {
	            // The search runs on the calling thread and may throw. A failure is logged and the
	            // generic message is shown with the popup open.
	            items = _appSearch.Search(query, 10, false);
	        }
	        catch (Exception e)
	        {
	            Log.Warn("An error occurred while performing auto completion search", e);
	            ErrorMessage = _errorOccurredErrorMessage;
                IsSearching = false;
	            AutoCompletePopupOpen = true;
	            return;
	        }
	        
            // Checked again after the search, because a newer query may have started while it ran;
            // results for a superseded query are thrown away.
            if (SequenceChanged(thisSequence)) return;

            // An empty result still opens the popup so the message is visible, and it queues an
            // "App not Found" event carrying the raw query.
            if (items.Any() == false)
            {
                ErrorMessage = "No Search Results";
                IsSearching = false;
                AutoCompletePopupOpen = true;
                
                _autopushAnalyticServiceClient.EnqueueEventPublish(
                    FeatureUsageEvent.Create(
                        FeatureCategories.QuickSearch, 
                        "App not Found", 
                        "Application", 
                        query, 
                        null,
                        null));

                return;
            }

            AutoCompletePopupOpen = true;

	        foreach (var item in items)
	        {
	            SearchResult.Add(new SearchBoxResultViewModel(query, item));
	        }

            // The first hit is preselected, so PerformSearch has a target without the user moving
            // through the list.
            SelectedBoxResult = SearchResult.FirstOrDefault();

	        IsSearching = false;
	    }

        /// <summary>
        /// Does nothing unless there is both text and a selected result.
        /// </summary>
        public async Task PerformSearch()
        {
            if (string.IsNullOrWhiteSpace(SearchText))
            {
                // early exit if text is not valid
                return;
            }

            if (SelectedBoxResult == null)
            {
                // early exit if there are no results to display
                return;
            }

            Log.Info("Autocomplete item is selected. Executing action related to that item.");

            var tempResult = SelectedBoxResult;
            // The selection is copied first because clearing the text runs a new autocomplete
            // pass, which empties SearchResult and clears SelectedBoxResult.
            SearchText = string.Empty;
            await ProcessSearchResult(tempResult);
        }

        /// <summary>
        /// Raising the counter makes any pass still in flight discard its results instead of
        /// reopening the popup over the launch.
        /// </summary>
        public override Task ProcessSearchResult(SearchBoxResultViewModel searchBoxResultViewModel)
        {
            AutoCompletePopupOpen = false;
            _autoCompleteSequence += 1;
            return LaunchApplication(searchBoxResultViewModel.Item);
        }

        /// <summary>
        /// Launch is tried first, then the info view. If neither flag is set, or an exception is
        /// caught, control falls through to the "unsuccessful" log line.
        /// </summary>
        private async Task LaunchApplication(SearchItemDto item)
	    {
            Log.InfoFormat("User is launching application '{0}' from auto complete box", item.AppKey);
	        try
            {
                var app = _appsCache.GetApp(item.AppKey);
                if (app.AllowLaunch)
                {
                    // The launch runs on the thread pool so the UI thread is not blocked. The "App
                    // Found" event is queued only after it returns.
                    await TaskHelper.RunOnThreadPool(() => _launchService.LaunchAppWithErrorHandling(app, new LaunchParameters(LaunchReferrer.Search)));
                    Log.InfoFormat("Application '{0}' was launched from auto complete box", item.AppKey);
                                        
                    _autopushAnalyticServiceClient.EnqueueEventPublish(
                        FeatureUsageEvent.Create(
                            FeatureCategories.QuickSearch, 
                            "App Found", 
                            "Application", 
                            item.AppKey, 
                            null,
                            null));
                    return;
	            }

                if (app.AllowView)
                {
                    // Launch application information
                    await TaskHelper.RunOnThreadPool(() => _integratedAppLauncherFactory().LaunchAppInfo(LaunchReferrer.Search, app)).ConfigureAwait(false);
                    Log.InfoFormat("Application details were shown for '{0}' from auto complete box", item.AppKey);
                    return;
                }

            } catch (Exception exception)
            {
                Log.ErrorFormat("Exception happened during launching app {0}", exception, item.Name);
            }

            // Reached only when the app allows neither launch nor view, or when an exception was
            // caught.
            Log.InfoFormat("Launch of application '{0}' was unsuccessful", item.AppKey);
	    }

        /// <summary>
        /// True when a newer pass or a processed result has moved the counter past the value this
        /// pass took.
        /// </summary>
        private bool SequenceChanged(long currentSequence)
        {
            return currentSequence != _autoCompleteSequence;
        }
    }
}
