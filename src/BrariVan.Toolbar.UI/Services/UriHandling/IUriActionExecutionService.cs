/*
 * Executes the action for a URI string asynchronously, handling errors itself.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.UI.Services.UriHandling
{
    internal interface IUriActionExecutionService
    {
        Task ExecuteUriActionAndHandleErrors(string uriString);
    }
}
