/*
 * One asynchronous step run while the layout service starts up.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.LayoutService
{
    public interface ILayoutServiceStartupStep
    {
        Task Perform();
    }
}
