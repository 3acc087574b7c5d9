using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media;
using BrariVan.Common;
using GarlaTro.UI.WinAPI;

namespace GarlaTro.UI.Utility
{
    /// <summary>
    /// Helper methods for working with WPF views.
    /// </summary>
    public static class ViewUtilities
    {
        /// <summary>
        /// Returns the window or null if this object is not a DependencyObject or has not been 
        /// attached to a window yet.
        /// </summary>
        /// <param name="dependencyObject">The DependencyObject.</param>
        /// <returns>The window.</returns>
        public static Window GetWindow(this DependencyObject dependencyObject)
        {
            // Try to get the window directly from the DependencyObject.
            var window = Window.GetWindow(dependencyObject);
            // Window.GetWindow returns null when the object's tree is not rooted in a Window, for
            // example content hosted in a popup. In that case the parent chain is walked instead.
            if (window == null)
            {
                // Only FrameworkElements can use this fallback, because the walk needs Parent and
                // TemplatedParent.
                var frameworkElement = dependencyObject as FrameworkElement;
                if (frameworkElement != null)
                {
                    DependencyObject parent;
                    if (frameworkElement.TryFindParentInVisualTree(wn => wn is Window, out parent))

                    {
                        return (Window)parent;
                    }
                }
            }

            return window;
        }

        /// <summary>
        /// Returns the on-screen rectangle occupied by a given target visual.
        /// </summary>
        /// <param name="targetVisual">The target visual</param>
        public static Rect GetScreenRect(FrameworkElement targetVisual)
        {
            Guard.ArgumentIsNotNull(targetVisual, "targetVisual");

            // A visual that is not connected to a presentation source has no root and no screen
            // position, so the source is required.
            var source = PresentationSource.FromVisual(targetVisual);
            Guard.IsNotNull(source);


            var rootVisual = source.RootVisual;

            // Using the full ActualWidth and ActualHeight here will most likely be wrong,
            // because it will exceed the clipping bounds, i.e. it may include hidden areas.

            // Point 0,0
            var topLeftTransform = targetVisual.TransformToAncestor(rootVisual);
            // The Rect constructor that takes two points orders them, so a flipping transform
            // still gives a non-negative size.
            var rect = new Rect(
                topLeftTransform.Transform(new Point(0, 0)),
                topLeftTransform.Transform(new Point(targetVisual.ActualWidth, targetVisual.ActualHeight)));

            // Clip the rectangle by the bounds of every FrameworkElement ancestor up to the root,
            // so parts that are scrolled or clipped away are left out. If an ancestor does not
            // overlap, Intersect leaves Rect.Empty.
            var visualParent = VisualTreeHelper.GetParent(targetVisual);
            while (visualParent != null)
            {
                var parentFrameworkElement = visualParent as FrameworkElement;
                if (parentFrameworkElement != null)
                {
                    // Source figure that constrains this visual.
                    var constrainTransform = parentFrameworkElement.TransformToAncestor(rootVisual);
                    var parentTopLeft = constrainTransform.Transform(new Point(0, 0));
                    var parentBottomRight = constrainTransform.Transform(
                        new Point(parentFrameworkElement.ActualWidth, parentFrameworkElement.ActualHeight));
                    var parentRect = new Rect(parentTopLeft, parentBottomRight);
                    rect.Intersect(parentRect);
                }

                visualParent = VisualTreeHelper.GetParent(visualParent);
            }

            if (rect.IsEmpty)
            {
                return Rect.Empty;
            }

            // PointToScreen converts root coordinates to screen pixels and applies the DPI scaling
            // of the source.
            return new Rect(
                rootVisual.PointToScreen(rect.TopLeft),
                rootVisual.PointToScreen(rect.BottomRight));
        }

        /// <summary>
        /// Returns if the specified Popup is the parent of the specified FrameworkElement; otherwise, false.
        /// </summary>
        /// <param name="self">Popup to check for being a parent in VisualTree</param>
        /// <param name="element">FrameworkElement to use as initial point of search.</param>
        /// <returns>
        /// True is <paramref name="self"/> is the parent of specified <paramref name="element"/>.
        /// False otherwise.
        /// </returns>
        public static bool IsParentOf(this Popup self, FrameworkElement element)
        {
            DependencyObject resultParent;

            // Each step finds the nearest enclosing Popup. If it is not self, the search continues
            // from that popup's PlacementTarget, because popup content sits in its own tree apart
            // from the element that opened it. This is how nested popups are recognised. A null
            // element finds no parent and gives false.
            while (element.TryFindParentInVisualTree(par => par is Popup, out resultParent))
            {
                var popup = (Popup)resultParent;

                if (Equals(self, popup))
                {
                    return true;
                }

                var popupTarget = popup.PlacementTarget as FrameworkElement;
                if (popupTarget == null)
                {
                    // A popup that is placed against something other than a FrameworkElement ends
                    // the chain.
                    return false;
                }

                element = popupTarget;
            }

            return false;
        }

        /// <summary>
        /// Tries to find the first parent (ancestor) of the specified element in the visual tree
        /// using the Parent, TemplatedParent and VisualTreeHelper.GetParent elements.. 
        /// </summary>
        /// <param name="child">The framework element to use as the starting point for the search.</param>
        /// <param name="parentCheck">Predicate to decide if this is the right parent, can not be null</param>
        /// <param name="parent">The found parent or null.</param>
        /// <returns>True if a match has been found and the out parameter contains the result, false otherwise.</returns>
        public static bool TryFindParentInVisualTree(this FrameworkElement child, Func<DependencyObject, bool> parentCheck, out DependencyObject parent)
        {
            Guard.ArgumentIsNotNull(parentCheck, "parentCheck");

            // Get the child's parent using normal, logical search.
            var parentFrameworkElement = child;
            // The start element itself is never tested; only its ancestors are.
            parent = null;
            while (parentFrameworkElement != null && parent == null)
            {
                // Parent is preferred, then TemplatedParent, then the visual parent. An ancestor
                // that is not a FrameworkElement becomes null here and ends the search without a
                // match.
                parentFrameworkElement =
                    (parentFrameworkElement.Parent ??
                     parentFrameworkElement.TemplatedParent ??
                     VisualTreeHelper.GetParent(parentFrameworkElement)) as FrameworkElement;

                if (parentFrameworkElement != null && parentCheck(parentFrameworkElement))
                {
                    parent = parentFrameworkElement;
                }
            }

            return parent != null;
        }

        /// <summary>
        /// Disables the Input Method Editor, required for Japanese or Chinese input for XP only.
        /// </summary>
        public static void ImmDisableIme()
        {
            // Version numbers below 6 are the systems before Vista. On later systems this method
            // does nothing.
            if (Environment.OSVersion.Version.Major < 6)
            {
                WinApi.ImmDisableIME(-1);
            }
        }
    }
}
