/*
 * Contract that asynchronously picks which desktop layout to load and returns a
 * LayoutSelectionResult.
 */
using BrariVan.Toolbar.Foundation;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces
{
    public interface IDesktopLayoutSelector
    {
        Task<LayoutSelectionResult> SelectLayoutToLoad();
    }
}
