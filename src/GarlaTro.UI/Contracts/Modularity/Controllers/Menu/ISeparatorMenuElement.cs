namespace GarlaTro.UI.Contracts.Modularity.Controllers.Menu
{
    /// <summary>
    /// Menu element that separates groups of elements.
    /// </summary>
    public interface ISeparatorMenuElement : IMenuElement
    {
    }
}
