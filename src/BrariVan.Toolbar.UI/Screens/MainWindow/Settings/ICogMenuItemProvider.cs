/*
 * Supplies the cog menu's items as a sequence of item view models.
 */
using System.Collections.Generic;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.Settings
{
    public interface ICogMenuItemProvider
    {
        IEnumerable<ICogMenuItemViewModel> GetItems();
    }
}
