using System;
using System.Windows.Media.Imaging;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.LayoutSelection
{
    /// <summary>
    /// One app of a layout list; its icon is fetched when the view first shows it (null for an app
    /// the apps cache doesn't know).
    /// </summary>
    internal class ApplicationItemViewModel : IApplicationItemViewModel
    {
        private readonly Lazy<BitmapImage> _icon;

        public ApplicationItemViewModel(string appKey, string applicationName, Func<BitmapImage> iconProvider)
        {
            AppKey = appKey;
            ApplicationName = applicationName;
            _icon = new Lazy<BitmapImage>(() => iconProvider?.Invoke());
        }

        public string AppKey { get; }

        public string ApplicationName { get; }

        public BitmapImage ApplicationIcon => _icon.Value;
    }
}
