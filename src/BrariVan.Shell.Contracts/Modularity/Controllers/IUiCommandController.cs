namespace BrariVan.Shell.Contracts.Modularity.Controllers
{
    /// <summary>
    /// Controller of a command component (a menu or toolbar entry) that carries its command.
    /// </summary>
    public interface IUiCommandController : ICommandController
    {
    }
}
