/*
 * Gives access to a menu's root element, from which the menu's element tree is reached.
 */
namespace GarlaTro.UI.Contracts.Modularity.Controllers.Menu
{
    public interface IMenuController
    {
        IHaveChildrenMenuElement Root { get; }
    }
}
