/*
 * Shared base for view models, adding nothing beyond property-change notification.
 */
using BrariVan.Toolbar.Foundation.UI.Common;

namespace BrariVan.Toolbar.Foundation.UI
{
    public abstract class ViewModelBase : NotifyPropertyChanged
    {
    }
}
