/*
 * Adds a Resized event carrying ResizedEventArgs to the base controller contract.
 */
namespace BrariVan.Shell.Contracts.Modularity.Controllers
{
    using System;

    public interface IResizingController : IController
    {
        event EventHandler<ResizedEventArgs> Resized;
    }
}
