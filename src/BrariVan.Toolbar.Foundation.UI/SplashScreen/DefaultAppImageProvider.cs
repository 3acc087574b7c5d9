/*
 * Passes through AppImageViewModel's static presets; every read builds a fresh instance.
 */
namespace BrariVan.Toolbar.Foundation.UI.SplashScreen
{
    internal sealed class DefaultAppImageProvider : IDefaultAppImageProvider
    {
        public AppImageViewModel DefaultGray => AppImageViewModel.DefaultGray;

        public AppImageViewModel Default => AppImageViewModel.Default;
    }
}
