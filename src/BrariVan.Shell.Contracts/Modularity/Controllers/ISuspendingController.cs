namespace BrariVan.Shell.Contracts.Modularity.Controllers
{
    using GarlaTro.UI.Contracts.Modularity.ComponentParts;

    /// <summary>
    /// Controller over a component's suspended state: the members of its suspending part, reached through the component.
    /// </summary>
    public interface ISuspendingController : IController, ISuspendingComponentPart
    {
    }
}
