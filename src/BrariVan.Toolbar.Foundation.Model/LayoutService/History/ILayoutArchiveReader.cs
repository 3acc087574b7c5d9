/*
 * Lists the archived versions stored for a layout, which is identified by its UI key.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;

namespace BrariVan.Toolbar.Foundation.Model.LayoutService.History
{
    public interface ILayoutArchiveReader
    {
        Task<IEnumerable<LayoutArchiveVersionDto>> GetVersions(UiKey layoutId);
    }
}
