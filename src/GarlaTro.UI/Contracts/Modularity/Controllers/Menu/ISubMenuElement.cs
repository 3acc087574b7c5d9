namespace GarlaTro.UI.Contracts.Modularity.Controllers.Menu
{
    /// <summary>
    /// Menu element that opens a nested menu of its children.
    /// </summary>
    public interface ISubMenuElement : IHaveChildrenMenuElement
    {
    }
}
