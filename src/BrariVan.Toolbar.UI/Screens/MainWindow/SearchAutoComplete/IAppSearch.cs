/*
 * Searches apps by a query with a result limit; allowEmptySearch defaults to false.
 */
namespace BrariVan.Toolbar.UI.Screens.MainWindow.SearchAutoComplete
{
    public interface IAppSearch
    {
        SearchItemDto[] Search(string query, int maxResults, bool allowEmptySearch = false);
    }
}
