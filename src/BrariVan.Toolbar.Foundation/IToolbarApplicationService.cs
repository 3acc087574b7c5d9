/*
 * Single asynchronous Initialize step for a toolbar service.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation
{
    public interface IToolbarApplicationService
    {
        Task Initialize();
    }
}
