/*
 * A menu element that exposes a collection of child menu elements.
 */
namespace GarlaTro.UI.Contracts.Modularity.Controllers.Menu
{
    public interface IHaveChildrenMenuElement : IMenuElement
    {
        IMenuChildrenCollection Children { get; }
    }
}
