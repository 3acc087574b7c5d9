/*
 * Exposes the cog menu's item view models.
 */
using System.Collections.Generic;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.Settings
{
    public interface ICogMenuViewModel
    {
        IEnumerable<ICogMenuItemViewModel> CogMenuItems { get; }
    }
}
