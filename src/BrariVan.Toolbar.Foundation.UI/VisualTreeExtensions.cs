using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace BrariVan.Toolbar.Foundation.UI
{
    /// <summary>
    /// Walks up the visual tree, as the window button behaviors do to find their window.
    /// </summary>
    public static class VisualTreeExtensions
    {
        /// <summary>
        /// The element's parents, nearest first; the element itself is not included.
        /// </summary>
        public static IEnumerable<DependencyObject> EnumerateVisualAncestors(this DependencyObject element)
        {
            var parent = VisualTreeHelper.GetParent(element);
            while (parent != null)
            {
                yield return parent;
                parent = VisualTreeHelper.GetParent(parent);
            }
        }
    }
}
