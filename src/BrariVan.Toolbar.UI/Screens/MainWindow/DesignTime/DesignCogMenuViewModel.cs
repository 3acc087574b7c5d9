/*
 * Design-time cog menu that gives the designer five fixed menu entries so the menu layout can be
 * previewed, the fourth of them in bold.
 */
using System.Collections.Generic;
using BrariVan.Toolbar.UI.Screens.MainWindow.Settings;
using BrariVan.Toolbar.Foundation.UI.Common;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.DesignTime
{
    public class DesignCogMenuViewModel : NotifyPropertyChanged, ICogMenuViewModel
    {
        public DesignCogMenuViewModel()
        {
        }

        public IEnumerable<ICogMenuItemViewModel> CogMenuItems
        {
            get
            {
                // Because the getter is an iterator, every enumeration by a binding creates new
                // item instances instead of reusing earlier ones.
                yield return new DesignCogMenuItemViewModel("Item 1", false);
                yield return new DesignCogMenuItemViewModel("Item 2", false);
                yield return new DesignCogMenuItemViewModel("Item 3", false);
                // Only this entry is bold, which shows the bold and normal item styles side by
                // side.
                yield return new DesignCogMenuItemViewModel("Item 4", true);
                yield return new DesignCogMenuItemViewModel("Item 5", false);
            }
        }
    }
}
