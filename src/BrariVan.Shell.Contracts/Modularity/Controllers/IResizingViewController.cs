namespace BrariVan.Shell.Contracts.Modularity.Controllers
{
    /// <summary>
    /// Controller of a view component that also reports its resizing.
    /// </summary>
    public interface IResizingViewController : IViewController, IResizingController
    {
    }
}
