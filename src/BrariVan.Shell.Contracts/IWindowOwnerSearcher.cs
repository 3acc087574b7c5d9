/*
 * Finds window owners: the top-level owner, the owner for message windows, or the owner for given
 * content.
 */
using System.Windows;

namespace BrariVan.Shell.Contracts
{
    public interface IWindowOwnerSearcher
    {
        IOwner GetTopLevelOwner();
        IOwner GetMessageWindowOwner();

        IOwner GetOwnerForContent(DependencyObject content);
    }
}
