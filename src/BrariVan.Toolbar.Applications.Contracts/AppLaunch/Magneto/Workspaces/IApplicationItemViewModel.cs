/*
 * One application's key, display name and WPF bitmap icon, for layout lists.
 */
using System.Windows.Media.Imaging;

namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces
{
    public interface IApplicationItemViewModel
    {
        string AppKey { get; }

        string ApplicationName { get; }

        BitmapImage ApplicationIcon { get; }
    }
}
