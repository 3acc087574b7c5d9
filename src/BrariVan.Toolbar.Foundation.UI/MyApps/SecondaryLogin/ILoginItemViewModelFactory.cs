/*
 * Wraps a secondary login item in a view model that can be displayed and used for launching.
 */
using BrariVan.Toolbar.Foundation.Model.SecondaryLogins;

namespace BrariVan.Toolbar.Foundation.UI.MyApps.SecondaryLogin
{
    public interface ILoginItemViewModelFactory
    {
        ILoginItemViewModel Create(ILoginItem loginItem);
    }
}
