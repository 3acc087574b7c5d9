namespace BrariVan.Shell.Contracts.Modularity.Controllers
{
    using GarlaTro.UI.Contracts.Modularity.ComponentParts;

    /// <summary>
    /// Controller over a component's selection: the members of its selection part, reached through the component.
    /// </summary>
    public interface ISelectionController : IController, ISelectionComponentPart
    {
    }
}
