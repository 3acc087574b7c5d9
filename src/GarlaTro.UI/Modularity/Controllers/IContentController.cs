/*
 * Tries to give out the controller's content as a requested reference type, returning whether it
 * succeeded.
 */
using BrariVan.Shell.Contracts.Modularity.Controllers;

namespace GarlaTro.UI.Modularity.Controllers
{
    public interface IContentController : IController
    {
        bool TryGetContent<TContent>(out TContent content) where TContent : class;
    }
}
