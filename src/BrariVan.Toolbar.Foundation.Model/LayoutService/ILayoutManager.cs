/*
 * A preferences manager, with its lifecycle, that also reports whether the layout roams.
 */
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Model.PreferencesService;

namespace BrariVan.Toolbar.Foundation.Model.LayoutService
{
    public interface ILayoutManager : IPreferencesManager, IPreferencesManagerLifecycle
    {
        Task<bool> IsRoamingLayout();
    }
}
