/*
 * Finds an image resource by name and returns it as a WPF image source.
 */
using System.Windows.Media;

namespace BrariVan.Toolbar.Foundation.UI.Services
{
    public interface IToolbarApplicationResourceFinder
    {
        ImageSource FindImageResource(string resourceName);
    }
}
