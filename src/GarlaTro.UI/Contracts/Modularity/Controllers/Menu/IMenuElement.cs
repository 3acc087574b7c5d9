/*
 * Common shape of every menu entry: a read-only key, a settable title and an untyped settable
 * icon.
 */
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.UI.Contracts.Modularity.Controllers.Menu
{
    public interface IMenuElement
    {
        UiKey Key { get; }
        string Title { get; set; }
        object Icon { get; set; }
    }
}
