namespace BrariVan.Shell.Contracts.Modularity.Controllers
{
    using GarlaTro.UI.Contracts.Modularity.ComponentParts;

    /// <summary>
    /// Controller over a component's activation: the members of its activation part, reached through the component.
    /// </summary>
    public interface IActivationController : IController, IActivationComponentPart
    {
    }
}
