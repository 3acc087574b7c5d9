/*
 * Layouts panel state: visibility, search term, a no-results flag, the searchable collection of
 * layout items and a command to create a layout.
 */
using System.Windows.Input;
using BrariVan.Toolbar.Foundation.UI.Framework;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.Layouts
{
    public interface ILayoutsViewModel
    {
        bool IsShown { get; set; }
        string SearchTerm { get; set; }
        bool NoSearchResults { get; set; }
        SearchableCollection<ILayoutItemViewModel> Layouts { get; }
        ICommand CreateLayoutCommand { get; }
    }
}
