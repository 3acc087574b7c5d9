/*
 * Splits the HTML-decoded item name around case-insensitive occurrences of the search text and
 * keeps the pieces as tokens, each flagged as a match or not, for highlighting.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Web;
using BrariVan.Toolbar.Foundation.UI.Common;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.SearchAutoComplete
{
    public class SearchBoxResultViewModel : NotifyPropertyChanged
    {
        public SearchBoxResultViewModel(string searchText, SearchItemDto searchItemDto)
        {
            Item = searchItemDto;
            // The capture group makes Regex.Split keep the matched text in its output: searching
            // "foo" in "Foo bar foo" gives "", "Foo", " bar ", "foo", "".
            string pattern = "(" + System.Text.RegularExpressions.Regex.Escape(searchText) + ")";
            var matchSplitter =
                from s in System.Text.RegularExpressions.Regex.Split(HttpUtility.HtmlDecode(searchItemDto.Name),pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase)
                where !string.IsNullOrEmpty(s)
                select new TokenViewModel(s, string.Compare(s, searchText, StringComparison.OrdinalIgnoreCase) == 0);
            FormattedText = new ObservableCollection<TokenViewModel>(matchSplitter);
        }

        public ObservableCollection<TokenViewModel> FormattedText { get; }

        public SearchItemDto Item { get; }
    }
}
