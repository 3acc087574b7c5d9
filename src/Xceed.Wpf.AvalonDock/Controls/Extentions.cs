/*
 * Provides tree-walking helpers over WPF's logical and visual trees.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Xceed.Wpf.AvalonDock.Controls
{
    public static class Extentions
    {
        /// <summary>
        /// Depth-first and pre-order: it yields each matching child and then that child's matching
        /// descendants. A null start yields nothing, and the start object itself is never yielded.
        /// </summary>
        public static IEnumerable<T> FindLogicalChildren<T>(this DependencyObject depObj)
            where T : DependencyObject
        {
            if (depObj != null)
                foreach (DependencyObject child in LogicalTreeHelper.GetChildren(depObj).OfType<DependencyObject>())
				{
					if (child is T typedChild)
						yield return typedChild;

					foreach (T childOfChild in child.FindLogicalChildren<T>())
                        yield return childOfChild;
                }
		}

		/// <summary>
		/// Starts at the parent, so the object itself is never returned. It returns null when no
		/// ancestor of type T exists.
		/// </summary>
		public static T FindVisualAncestor<T>(this DependencyObject dependencyObject)
            where T: class
        {
            DependencyObject target = dependencyObject;

            do
                target = VisualTreeHelper.GetParent(target);
            while (target != null && target is T == false);

            return target as T;
        }

        /// <summary>
        /// At each step it uses the visual parent for Visual or Visual3D nodes and the logical
        /// parent otherwise, so it can cross into logical-only content. It returns the last
        /// non-null node, which is null only for a null start.
        /// </summary>
        public static DependencyObject FindVisualTreeRoot(this DependencyObject initial)
        {
            var current = initial;
            DependencyObject result = initial;
            while (current != null)
            {
                result = current;
                if (current is Visual == true || current is Visual3D == true)
                    current = VisualTreeHelper.GetParent(current);
                else
                    current = LogicalTreeHelper.GetParent(current);
            }
            return result;
        }
    }

}
