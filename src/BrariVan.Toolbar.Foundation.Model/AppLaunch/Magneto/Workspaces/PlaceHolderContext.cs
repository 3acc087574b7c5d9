/*
 * Immutable pair of an area's UI key and its inner layout string, both set once in the constructor
 * and only read afterwards.
 */
using BrariVan.Shell.Contracts.Modularity;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces
{
    public class PlaceHolderContext
    {
        public PlaceHolderContext(UiKey areaId, string innerLayout)
        {
            AreaId = areaId;
            InnerLayout = innerLayout;
        }

        public UiKey AreaId { get;}

        public string InnerLayout { get; }
    }
}
