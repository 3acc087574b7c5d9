using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Foundation;

namespace BrariVan.Toolbar.Lite.UI
{
    /// <summary>
    /// Lite offers no layout choice: the running layout is kept.
    /// </summary>
    internal sealed class NoOpDesktopLayoutSelector : IDesktopLayoutSelector
    {
        public Task<LayoutSelectionResult> SelectLayoutToLoad()
        {
            return Task.FromResult(new LayoutSelectionResult(LayoutSelection.Running));
        }
    }
}
