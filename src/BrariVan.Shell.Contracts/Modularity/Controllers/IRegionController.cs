namespace BrariVan.Shell.Contracts.Modularity.Controllers
{
    /// <summary>
    /// Controller of a region component, the container that other components are placed in.
    /// </summary>
    public interface IRegionController : IController
    {
    }
}
