namespace BrariVan.Shell.Contracts.Modularity.Controllers
{
    using GarlaTro.UI.Contracts.Modularity.ComponentParts;

    /// <summary>
    /// Controller over a component's title: the members of its title part, reached through the component.
    /// </summary>
    public interface ITitleController : IController, ITitleComponentPart
    {
    }
}
