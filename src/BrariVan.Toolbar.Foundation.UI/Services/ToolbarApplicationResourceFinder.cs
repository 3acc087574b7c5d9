/*
 * Looks up an image by resource key in the running WPF application's resources; FindResource
 * throws if the key is not found, and the cast throws if the resource is not an ImageSource.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation;

namespace BrariVan.Toolbar.Foundation.UI.Services
{
    [ManualRegistration]
    internal sealed class ToolbarApplicationResourceFinder : IToolbarApplicationResourceFinder
    {
        public ImageSource FindImageResource(string resourceName)
        {
            return (ImageSource)Application.Current.FindResource(resourceName);
        }
    }
}
