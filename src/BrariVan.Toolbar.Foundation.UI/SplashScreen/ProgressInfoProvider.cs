/*
 * Supplies the progress description for the two toolbar startup modes. Both use the same fixed
 * application name, the version read from the version provider at call time, and a gray default
 * icon. They differ only in their progress type, which selects the planned steps.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.UI.SplashScreen.Progress;

namespace BrariVan.Toolbar.Foundation.UI.SplashScreen
{
    internal class ProgressInfoProvider : IProgressInfoProvider
    {
        private const string LanriTiaApplicationName = "LanriTia";

        private readonly IToolbarVersionProvider _toolbarVersionProvider;

        public ProgressInfoProvider(IToolbarVersionProvider toolbarVersionProvider)
        {
            _toolbarVersionProvider = toolbarVersionProvider;
        }

        public ProgressInfo GetToolbarStartupProgressInfo()
        {
            return GetStartupProgressInfo(ProgressType.ToolbarStartup);
        }

        public ProgressInfo GetLiteStartupProgressInfo()
        {
            return GetStartupProgressInfo(ProgressType.ToolbarLiteStartup);
        }
        
        private ProgressInfo GetStartupProgressInfo(ProgressType toolbarStartup)
        {
            string version = _toolbarVersionProvider.Version;
            // DefaultGray builds a new view model on each read, so every call gets its own icon
            // instance.
            AppImageViewModel applicationIcon = AppImageViewModel.DefaultGray;
            return new ProgressInfo(LanriTiaApplicationName, version, applicationIcon, toolbarStartup);
        }
    }
}
