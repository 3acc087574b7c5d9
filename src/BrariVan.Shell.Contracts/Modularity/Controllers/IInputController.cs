namespace BrariVan.Shell.Contracts.Modularity.Controllers
{
    using GarlaTro.UI.Contracts.Modularity.ComponentParts;

    /// <summary>
    /// Controller over a component's keyboard input: the members of its input part, reached through the component.
    /// </summary>
    public interface IInputController : IController, IInputComponentPart
    {
    }
}
