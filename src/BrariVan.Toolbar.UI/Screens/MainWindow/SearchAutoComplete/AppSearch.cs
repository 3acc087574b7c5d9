using System;
using System.Collections.Generic;
using System.Linq;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.Foundation.UI.Framework;
using BrariVan.Toolbar.Foundation.UI.SplashScreen;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.SearchAutoComplete
{
    /// <summary>
    /// Searches the user's apps by display name and keywords for the search box and the favourites
    /// picker. Toolbar components are never offered.
    /// </summary>
    internal class AppSearch : IAppSearch
    {
        private readonly IAppsCache _appsCache;

        public AppSearch(IAppsCache appsCache)
        {
            _appsCache = appsCache;
        }

        public SearchItemDto[] Search(string query, int maxResults, bool allowEmptySearch = false)
        {
            return Match(_appsCache.AllApps, query, maxResults, allowEmptySearch)
                .Select(app => new SearchItemDto
                {
                    Name = app.DisplayName,
                    AppKey = app.AppKey,
                    AppId = app.AppId,
                    AppImageViewModel = GetImage(app)
                })
                .ToArray();
        }

        private static AppImageViewModel GetImage(IToolbarApp app)
        {
            var image = app.ImageData?.GetBitmapImage();
            return image == null ? AppImageViewModel.Default : new AppImageViewModel(image, image);
        }

        /// <summary>
        /// Every word of the query must start a word of the display name or a keyword (case
        /// ignored). Names starting with the whole query come first, then the rest; each group is
        /// ordered by name. An empty query matches nothing unless allowEmptySearch is set, then all.
        /// </summary>
        internal static IEnumerable<IToolbarApp> Match(IEnumerable<IToolbarApp> apps, string query, int maxResults, bool allowEmptySearch)
        {
            var words = (query ?? string.Empty).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 && !allowEmptySearch)
            {
                return Enumerable.Empty<IToolbarApp>();
            }

            var trimmedQuery = string.Join(" ", words);
            return apps
                .Where(app => !app.IsToolbarComponent && !string.IsNullOrEmpty(app.DisplayName))
                .Where(app =>
                {
                    var appWords = (app.DisplayName + " " + app.Keywords).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                    return words.All(word => appWords.Any(appWord => appWord.StartsWith(word, StringComparison.OrdinalIgnoreCase)));
                })
                .OrderBy(app => app.DisplayName.StartsWith(trimmedQuery, StringComparison.OrdinalIgnoreCase) ? 0 : 1)
                .ThenBy(app => app.DisplayName, StringComparer.OrdinalIgnoreCase)
                .Take(maxResults);
        }
    }
}
