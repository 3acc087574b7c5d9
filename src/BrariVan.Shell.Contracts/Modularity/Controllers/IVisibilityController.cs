namespace BrariVan.Shell.Contracts.Modularity.Controllers
{
    using GarlaTro.UI.Contracts.Modularity.ComponentParts;

    /// <summary>
    /// Controller over a component's visibility: the members of its visibility part, reached through the component.
    /// </summary>
    public interface IVisibilityController : IController, IVisibilityComponentPart
    {
    }
}
