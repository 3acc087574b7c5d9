using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.UI.Shutdown;

namespace BrariVan.Toolbar.Lite.UI
{
    /// <summary>
    /// Lite keeps no layout for its next launch: nothing is preselected and nothing is stored.
    /// </summary>
    internal sealed class NoOpNextApplicationLaunchSettingProvider : IApplicationLaunchSettingProvider
    {
        public Task<LayoutSelection?> GetPreselectedLayoutToLoad()
        {
            return Task.FromResult<LayoutSelection?>(null);
        }

        public Task PreselectLayoutForNextLaunch(LayoutSelection layoutSelection)
        {
            return TaskHelper.CompletedTask;
        }

        public Task<string> GetPreselectedLayoutIdToLoad()
        {
            return Task.FromResult<string>(null);
        }

        public Task PreselectLayoutIdForNextLaunch(string layoutId)
        {
            return TaskHelper.CompletedTask;
        }
    }
}
