/*
 * Builds the rename dialog state for a given secondary login item.
 */
using BrariVan.Toolbar.Foundation.Model.SecondaryLogins;

namespace BrariVan.Toolbar.Foundation.UI.MyApps.SecondaryLogin
{
    public interface IEditLoginItemDialogViewModelFactory
    {
        IEditLoginItemDialogViewModel Create(ILoginItem loginItem);
    }
}
