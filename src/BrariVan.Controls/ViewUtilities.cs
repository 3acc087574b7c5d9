/*
 * Extension and helper methods for WPF views, in four groups. Two inheritable attached flags,
 * IsSelected and IsActive, let one value set on a container reach its descendants. Layout helpers
 * measure elements, convert their sizes to device pixels, compute layout rectangles and force item
 * containers to be created. Search helpers walk the visual and logical trees up or down, and
 * several delegate to GarlaTro.UI.Utility.ViewUtilities. Two setters, each compiled once on first
 * use, clear a visual's internal parent fields, and the private FieldAccessor builds them from
 * expression trees.
 */
using BrariVan.Common;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media;
using GarlaTro.UI;
using GarlaTro.UI.WinAPI;

namespace BrariVan.Controls
{
    public static class ViewUtilities
    {
        #region IsSelected
        /// <summary>
        /// Registered with Inherits and a default of false, so setting true on a panel makes
        /// GetIsSelected return true for every descendant in the tree unless a descendant sets its
        /// own value.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.RegisterAttached("IsSelected",
                typeof(bool), typeof(ViewUtilities),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));
        public static void SetIsSelected(DependencyObject element, bool value)
        {
            element.SetValue(IsSelectedProperty, value);
        }

        public static bool GetIsSelected(DependencyObject element)
        {
            return (bool)element.GetValue(IsSelectedProperty);
        }
        #endregion IsSelected

        #region IsActive
        /// <summary>
        /// Inherits like IsSelected: a value set on an ancestor applies to all descendants that
        /// have no local value, and false is the default.
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.RegisterAttached("IsActive",
                typeof(bool), typeof(ViewUtilities),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));
        public static void SetIsActive(DependencyObject element, bool value)
        {
            element.SetValue(IsActiveProperty, value);
        }

        public static bool GetIsActive(DependencyObject element)
        {
            return (bool)element.GetValue(IsActiveProperty);
        }
        #endregion IsActive

        #region ExtensionMethods
        #region Layout
        /// <summary>
        /// Gives the view a temporary HwndSource as its presentation source, then measures it
        /// against constraintSize; callers read the result from view.DesiredSize afterwards,
        /// because the source is disposed when the method returns.
        /// </summary>
        public static void DefineDesiredSize<T>([IntroduceNotNullCheck]this T view, Size constraintSize)
            where T : FrameworkElement
        {
            Guard.ArgumentIsNotNull(view, nameof(view));

            try
            {
                // WindowStyle 0 requests a plain host window with no style bits; it only exists so
                // the view is connected to a presentation source during Measure.
                var parameters = new HwndSourceParameters
                {
                    WindowStyle = 0
                };

                using (var source = new HwndSource(parameters))
                {
                    // Manual sizing keeps the host window from resizing itself to the content, so
                    // only the explicit Measure call decides the size.
                    source.SizeToContent = SizeToContent.Manual;
                    Guard.IsNotNull(source);

                    try
                    {
                        source.RootVisual = view;
                        view.Measure(constraintSize);
                    }
                    catch (InvalidOperationException)
                    {
                        // Assigning the RootVisual throws an InvalidOperationException, when there was already a RootVisual assigned before.
                        // I do not know why the assignment fails, as the measure is still done correctly (else UnitTests would definitly not pass).
                    }
                }
            }
            catch (NullReferenceException)
            {
                // Constructing a HwndSource throws a NullReferenceException if we are not running inside WPF.
            }
        }

        /// <summary>
        /// Get <see cref="View"/>'s size in physical pixel.
        /// </summary>
        public static Size GetElementPixelSize(UIElement element)
        {
            // An empty Size is the marker the two-argument overload reads as "use the element's
            // DesiredSize".
            return GetElementPixelSize(element, new Size());
        }

        /// <summary>
        /// Get <see cref="View"/>'s size in physical pixel.
        /// </summary>
        public static Size GetElementPixelSize(UIElement element, Size wpfSize)
        {
            // Converts a WPF size in device-independent units to physical pixels with the
            // presentation source's device transform; for example, at a scale of 1.5, a 100 x 40
            // size becomes 150 x 60.
            Matrix toDevice;
            var source = PresentationSource.FromVisual(element);
            if (source != null)
            {
                toDevice = source.CompositionTarget.TransformToDevice;
            }
            else
            {
                // The temporary HwndSource only supplies the current device transform for an
                // element with no source of its own, and it is disposed right after the matrix is
                // read.
                using (var presentationSource = new HwndSource(new HwndSourceParameters()))
                {
                    // Fix because in situations like window splitting, source == null!
                    toDevice = presentationSource.CompositionTarget.TransformToDevice;
                }
            }

            // Measures with an unbounded constraint only when DesiredSize is still 0 x 0, so an
            // element that has already been measured keeps its existing value.
            if (element.DesiredSize == new Size())
            {
                element.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            }

            return (Size)toDevice.Transform((Vector)(wpfSize == new Size() ? element.DesiredSize : wpfSize));
        }

        /// <summary>
        /// Returns true only if the element and every ancestor in the visual tree are Visible;
        /// Hidden or Collapsed anywhere up the chain gives false, and so does a null element. The
        /// walk ends at the first parent that is not a UIElement.
        /// </summary>
        public static bool IsElementVisible(UIElement? element)
        {
            if (element == null)
            {
                return false;
            }

            do
            {
                if (element.Visibility != Visibility.Visible)
                {
                    return false;
                }

                element = VisualTreeHelper.GetParent(element) as UIElement;
            } while (element != null);

            return true;
        }

        /// <summary>
        /// Returns where the element sits inside its layout slot, in the parent's coordinates, by
        /// applying margins and alignment to the slot rectangle from LayoutInformation.
        /// </summary>
        public static Rect GetLayoutRect(FrameworkElement element)
        {
            double actualWidth = element.ActualWidth;
            double actualHeight = element.ActualHeight;

            // Images and media elements use their explicit Width and Height when they sit directly
            // on a Canvas, falling back to the actual size when those are NaN; anywhere else they
            // use RenderSize.
            if (element is Image || element is MediaElement)
            {
                if (element.Parent?.GetType() == typeof(Canvas))
                {
                    actualWidth = double.IsNaN(element.Width) ? actualWidth : element.Width;
                    actualHeight = double.IsNaN(element.Height) ? actualHeight : element.Height;
                }
                else
                {
                    actualWidth = element.RenderSize.Width;
                    actualHeight = element.RenderSize.Height;
                }
            }

            // A collapsed element takes no space, so both dimensions become 0 while the position
            // is still computed from the slot.
            actualWidth = element.Visibility == Visibility.Collapsed ? 0 : actualWidth;
            actualHeight = element.Visibility == Visibility.Collapsed ? 0 : actualHeight;

            Thickness margin = element.Margin;

            // Get the layout slot
            Rect layoutInformation = LayoutInformation.GetLayoutSlot(element);

            // Alignment still may differ thus we have to check it
            double x = 0;
            double y = 0;

            switch (element.HorizontalAlignment)
            {
                case HorizontalAlignment.Left:
                    x = layoutInformation.Left + margin.Left;
                    break;
                case HorizontalAlignment.Center:
                    // Centers between the inner edges of the slot; with a slot from 0 to 200,
                    // margins of 10 and a width of 50, x = (0 + 10 + 200 - 10) / 2 - 25 = 75.
                    x = (layoutInformation.Left + margin.Left + layoutInformation.Right - margin.Right) / 2.0 - (actualWidth / 2.0);
                    break;
                case HorizontalAlignment.Right:
                    x = layoutInformation.Right - margin.Right - actualWidth;
                    break;
                case HorizontalAlignment.Stretch:
                    // Uses the centered position but never less than the left inner edge; with the
                    // same slot and a width of 200, the centered value is 0, so x becomes 10.
                    x = Math.Max(layoutInformation.Left + margin.Left, (layoutInformation.Left + margin.Left + layoutInformation.Right - margin.Right) / 2.0 - (actualWidth / 2.0));
                    break;
            }

            switch (element.VerticalAlignment)
            {
                case VerticalAlignment.Top:
                    y = layoutInformation.Top + margin.Top;
                    break;
                case VerticalAlignment.Center:
                    y = (layoutInformation.Top + margin.Top + layoutInformation.Bottom - margin.Bottom) / 2.0 - (actualHeight / 2.0);
                    break;
                case VerticalAlignment.Bottom:
                    y = layoutInformation.Bottom - margin.Bottom - actualHeight;
                    break;
                case VerticalAlignment.Stretch:
                    // Same rule as the horizontal Stretch case: the centered y, clamped so it
                    // never goes above the top inner edge.
                    y = Math.Max(layoutInformation.Top + margin.Top, (layoutInformation.Top + margin.Top + layoutInformation.Bottom - margin.Bottom) / 2.0 - (actualHeight / 2.0));
                    break;
            }

            return new Rect(x, y, actualWidth, actualHeight);
        }

        /// <summary>
        /// To be able to change the Visuals of the items themselves
        /// </summary>
        public static IList<TItem> RealizeContainerItems<TItem>(this ItemsControl itemsControl)
            where TItem : UIElement
        {
            // Produces one container per item, in item order, by calling RealizeContainerItem for
            // each index from 0 to Items.Count - 1.
            return Enumerable.Range(0, itemsControl.Items.Count).Select(index => RealizeContainerItem<TItem>(itemsControl, index)).ToList();
        }

        /// <summary>
        /// To be able to change the Visuals of an item
        /// </summary>
        public static TItem RealizeContainerItem<TItem>(this ItemsControl itemsControl, int itemIndex)
            where TItem : UIElement
        {
            // Get the container tracker
            IItemContainerGenerator containerTracker = itemsControl.ItemContainerGenerator;

            // Start tracking from the item's index
            var currentPosition = containerTracker.GeneratorPositionFromIndex(itemIndex);

            // Get the container at this index
            using (containerTracker.StartAt(currentPosition, GeneratorDirection.Forward, true))
            {
                // Ask the tracker to realize a new container item
                var newlyRealized = containerTracker.GenerateNext(out var isNewlyCreated) as UIElement;

                // Is this a brand new container, or a recycled one?
                if (currentPosition.Offset != 0 && newlyRealized is not null && isNewlyCreated)
                {
                    // If this is a brand new container, we need to apply the style
                    // which is targetting the item's type
                    containerTracker.PrepareItemContainer(newlyRealized);
                }

                // Return
                return (TItem)newlyRealized;
            }
        }

        /// <summary>
        /// Clears the visual's internal parent reference through a setter compiled on first use;
        /// the Guard rejects a null visual before the setter runs.
        /// </summary>
        public static void InvalidateVisualParent(this Visual visual)
        {
            Guard.ArgumentIsNotNull(visual, nameof(visual));
            VisualParentSetter.Value(visual, null);
        }

        /// <summary>
        /// Clears the element's internal templated-parent reference in the same way, through its
        /// own compiled setter.
        /// </summary>
        public static void InvalidateTemplatedParent(this FrameworkElement element)
        {
            Guard.ArgumentIsNotNull(element, nameof(element));
            TemplatedParentSetter.Value(element, null);
        }

        /// <summary>
        /// ExecutionAndPublication makes the expression compile run at most once, even when several
        /// threads ask for the setter at the same time.
        /// </summary>
        private static readonly Lazy<Action<Visual, DependencyObject>> VisualParentSetter =
            new Lazy<Action<Visual, DependencyObject>>(
                () => FieldAccessor.GetFieldSetter<Visual, DependencyObject>("_parent"),
                LazyThreadSafetyMode.ExecutionAndPublication);

        private static readonly Lazy<Action<FrameworkElement, DependencyObject>> TemplatedParentSetter =
            new Lazy<Action<FrameworkElement, DependencyObject>>(
                () => FieldAccessor.GetFieldSetter<FrameworkElement, DependencyObject>("_templatedParent"),
                LazyThreadSafetyMode.ExecutionAndPublication);
        #endregion Layout

        /// <summary>
        /// Depth-first, pre-order search that yields every descendant of type T that passes filter,
        /// not including parent itself; each level runs as a nested iterator, so results appear
        /// lazily in document order.
        /// </summary>
        public static IEnumerable<T> FindChildrenOfType<T>(this DependencyObject parent, Predicate<T> filter)
            where T : DependencyObject
        {
            // http://www.codeproject.com/Articles/18114/Recursively-Find-All-Controls-of-Type-T-in-a-String
            var isPopupWithChild = parent is Popup popup && popup.Child != null;
            // A Popup's content is not one of its visual children, so a popup with a Child is
            // treated as having exactly that one child; a popup with no Child falls back to its
            // ordinary visual children.
            var cnt = isPopupWithChild ? 1 : VisualTreeHelper.GetChildrenCount(parent);
            for (var i = 0; i < cnt; i++)
            {
                var child = isPopupWithChild ? ((Popup)parent).Child : VisualTreeHelper.GetChild(parent, i);
                if (child is not null)
                {
                    if (child is T t && filter(t))
                    {
                        yield return t;
                    }

                    foreach (var descendant in child.FindChildrenOfType(filter))
                    {
                        yield return descendant;
                    }
                }
            }
        }

        /// <summary>
        /// Breadth-first counterpart of FindChildrenOfType: results come level by level, every
        /// child is queued whether or not it matches, and a Popup's Child is not reached because
        /// only VisualTreeHelper children are followed.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<T> FindChildrenInVisualTree<T>(
            this DependencyObject parent,
            [DisallowNull] System.Predicate<T> filter) where T : DependencyObject
        {
            Guard.ArgumentIsNotNull(parent, nameof(parent));
            Guard.ArgumentIsNotNull(filter, nameof(filter));

            var treeQueue = new System.Collections.Generic.Queue<DependencyObject>();
            treeQueue.Enqueue(parent);

            while (treeQueue.Count > 0)
            {
                var visualParent = treeQueue.Dequeue();

                var childrenCount = VisualTreeHelper.GetChildrenCount(visualParent);
                for (var i = 0; i < childrenCount; i++)
                {
                    var child = VisualTreeHelper.GetChild(visualParent, i);

                    if (child is not null)
                    {
                        treeQueue.Enqueue(child);

                        if (child is T t && filter(t))
                        {
                            yield return t;
                        }
                    }
                }
            }
        }

        public static IEnumerable<T> FindChildrenOfType<T>(this DependencyObject parent)
            where T : DependencyObject
        {
            // The filter accepts everything, so this returns every descendant of type T in
            // depth-first order.
            return parent.FindChildrenOfType<T>(t => true);
        }

        public static T FindChildOfType<T>(this DependencyObject parent)
            where T : DependencyObject
        {
            // Single throws when there is no match or more than one, so this suits a template that
            // holds exactly one element of type T.
            return FindChildrenOfType<T>(parent).Single();
        }

        public static T FindChildOfType<T>(this DependencyObject parent, string name)
            where T : FrameworkElement
        {
            // Also uses Single, so it throws if no descendant of type T has the name, or if two
            // do.
            return FindChildrenOfType<T>(parent).Single(p => p.Name == name);
        }

        /// <summary>
        /// Breadth-first search that yields the nearest elements of type T along each branch and
        /// does not look inside them; parent is dequeued first, so it is itself returned when it is
        /// already a T.
        /// </summary>
        public static IEnumerable<T> FindChildrenOfTypeNonRecursiveAndStop<T>(
            this DependencyObject parent)
            where T : DependencyObject
        {
            Guard.ArgumentIsNotNull(parent, nameof(parent));

            var queue = new Queue<DependencyObject>();
            queue.Enqueue(parent);

            do
            {
                var current = queue.Dequeue();

                //Is current of Type T then return current, but we dont need to dig deeper since search is non - recursive
                if (current is T currentOfT)
                {
                    yield return currentOfT;
                    // Skips queuing this element's children, so a T nested inside another T is
                    // never yielded.
                    continue;
                }

                //Else add all children of current to queue as they are possible candidates in next iteration
                var childrenCount = VisualTreeHelper.GetChildrenCount(current);
                for (var i = 0; i < childrenCount; i++)
                {
                    var child = VisualTreeHelper.GetChild(current, i);

                    if (child is not null)
                        queue.Enqueue(child);
                }
            } while (queue.Count > 0);
        }

        /// <summary>
        /// Try to get the Window in which the <see cref="View"/> currently resides.
        /// </summary>
        public static Window? GetWindow(DependencyObject dependencyObject)
        {
            // Delegates to the GarlaTro.UI implementation of the same name.
            return GarlaTro.UI.Utility.ViewUtilities.GetWindow(dependencyObject);
        }

        public static bool IsParentOf(this Popup self, FrameworkElement element)
        {
            return GarlaTro.UI.Utility.ViewUtilities.IsParentOf(self, element);
        }

        /// <summary>
        /// A stop condition that is always false means the search runs until it finds a T or runs
        /// out of FrameworkElement ancestors.
        /// </summary>
        public static bool TryFindParent<T>(this FrameworkElement child, out T? parent)
            where T : DependencyObject
        {
            return child.TryFindParent(out parent, (DependencyObject el) => false);
        }

        /// <summary>
        /// Walks up from child, taking the logical Parent when present and otherwise the
        /// TemplatedParent, and returns the first ancestor of type T; child itself is never tested.
        /// </summary>
        public static bool TryFindParent<T>(this FrameworkElement child, out T? parent,
            Func<DependencyObject, bool> searchStopCondition)
            where T : DependencyObject
        {
            FrameworkElement? current = child;
            parent = null;

            while (current is not null && parent is null)
            {
                // The cast ends the walk at the first ancestor that is not a FrameworkElement, and
                // parent stays null in that case.
                current = (current.Parent ?? current.TemplatedParent) as FrameworkElement;

                // The stop condition is checked before the type test, so an ancestor that stops
                // the search is not returned even when it is a T.
                if (current is not null && searchStopCondition(current))
                {
                    break;
                }

                parent = current as T;
            }

            return parent is not null;
        }

        public static bool TryFindParentInVisualTree(this FrameworkElement child,
            Func<DependencyObject, bool> parentCheck, out DependencyObject? parent)
        {
            return GarlaTro.UI.Utility.ViewUtilities.TryFindParentInVisualTree(child, parentCheck, out parent);
        }

        /// <summary>
        /// Follows VisualTreeHelper parents only, starting from child's parent, and returns the
        /// first one of type T.
        /// </summary>
        public static bool TryFindParentInVisualTree<T>(this DependencyObject child, out T? parent)
            where T : DependencyObject
        {
            var parentDependencyObject = child;
            parent = null;

            while (parentDependencyObject is not null && parent == null) // ReSharper disable once AssignNullToNotNullAttribute
            {
                parentDependencyObject = VisualTreeHelper.GetParent(parentDependencyObject);
                parent = parentDependencyObject as T;
            }

            return parent is not null;
        }

        /// <summary>
        /// Same walk as the visual-tree version, but along LogicalTreeHelper parents, so it follows
        /// content and logical ownership instead of the rendered tree.
        /// </summary>
        public static bool TryFindParentInLogicalTree<T>(this DependencyObject child, out T? parent)
            where T : DependencyObject
        {
            var parentDependencyObject = child;
            parent = null;

            while (parentDependencyObject is not null && parent == null) // ReSharper disable once AssignNullToNotNullAttribute
            {
                parentDependencyObject = LogicalTreeHelper.GetParent(parentDependencyObject);
                parent = parentDependencyObject as T;
            }

            return parent is not null;
        }

        public static bool TryFindParentInVisualAndLogicalTree<T>(this DependencyObject child, out T? parent)
            where T : DependencyObject
        {
            var parentDependencyObject = child;
            parent = null;

            while (parentDependencyObject is not null && parent is null)
            {
                // At each step, Visual elements use their visual parent and other objects, such as
                // content elements, use their logical parent, so one walk can move from a
                // non-visual element into the visual tree.
                parentDependencyObject = parentDependencyObject is Visual
                    ? VisualTreeHelper.GetParent(parentDependencyObject)
                    : LogicalTreeHelper.GetParent(parentDependencyObject);

                parent = parentDependencyObject as T;
            }

            return parent is not null;
        }

        /// <summary>
        /// Each pass calls TryFindParent again from the last ancestor found, so the loop visits
        /// every ancestor of type T in order, nearest first, until one has the requested name.
        /// </summary>
        public static bool TryFindParentByName<T>(this FrameworkElement child, string parentName, out T? parent)
            where T : FrameworkElement
        {
            FrameworkElement currentChild = child;
            for (; currentChild.TryFindParent<T>(out parent); currentChild = parent!)
            {
                if (parent is not null
                    && parent.Name == parentName)
                {
                    return true;
                }
            }

            // Reached when no ancestor of type T has the name; parent is reset so the caller never
            // sees the last unmatched ancestor.
            parent = null;

            return false;
        }

        /// <summary>
        /// Returns source itself when it is a T; otherwise it searches upward with no stop
        /// condition.
        /// </summary>
        public static T? TryFindParentOrSelf<T>(object? source) where T : DependencyObject
        {
            return TryFindParentOrSelf<T>(source, el => false);
        }

        public static T? TryFindParentOrSelf<T>(object? source, Func<DependencyObject, bool> searchStopCondition)
            where T : DependencyObject
        {
            if (source is T item)
            {
                return item; // source is parent
            }

            // Objects that are neither a T nor a FrameworkElement cannot be walked by
            // TryFindParent, so they give null.
            if (!(source is FrameworkElement))
            {
                return null; // neither parent nor framework element
            }

            var e = (FrameworkElement)source; // parent is not directly, may via another element.
            return !e.TryFindParent(out T? parent, searchStopCondition)
                ? null
                : // maybe it is two generations down the visual tree
                parent;
        }

        public static void ImmDisableIme()
        {
            // Delegates to the GarlaTro.UI implementation of the same name.
            GarlaTro.UI.Utility.ViewUtilities.ImmDisableIme();
        }

        internal static Rect GetScreenRect(FrameworkElement targetVisual)
        {
            // Delegates to the GarlaTro.UI implementation, keeping the internal entry point in
            // this assembly.
            return GarlaTro.UI.Utility.ViewUtilities.GetScreenRect(targetVisual);
        }
        #endregion

        /// <summary>
        /// Gets the rect of an uielement on the screen and takes DPI-Settings into account.
        /// </summary>
        /// <returns>The Rectangle of the uielement.</returns>
        public static System.Drawing.Rectangle GetRectangle(this UIElement uiElement)
        {
            // A null element gives Rectangle.Empty rather than an exception.
            if (uiElement is not null)
            {
                Size size = uiElement.RenderSize;
                // PointToScreen needs the element to be connected to a presentation source; the
                // resulting screen point then goes through WinApi.DpiDepend.ConvertToDpi.
                var point = uiElement.PointToScreen(new Point(0, 0));

                var pointConverted = WinApi.DpiDepend.ConvertToDpi(point);

                // The position comes from the converted point, while the width and height are
                // RenderSize unchanged; the int casts drop any fractional part.
                return new System.Drawing.Rectangle((int)pointConverted.X, (int)pointConverted.Y, (int)size.Width, (int)size.Height);
            }

            return System.Drawing.Rectangle.Empty;
        }

        private static class FieldAccessor
        {
            /// <summary>
            /// Builds and compiles the lambda (arg, val) =&gt; arg.fieldName = val, so later writes
            /// to the named instance field on TOwner run as an ordinary delegate call.
            /// </summary>
            public static Action<TOwner, TField> GetFieldSetter<TOwner, TField>(string fieldName)
            {
                Guard.ArgumentIsNotNull(fieldName, nameof(fieldName));

                var param = System.Linq.Expressions.Expression.Parameter(typeof(TOwner), "arg");
                var val = System.Linq.Expressions.Expression.Parameter(typeof(TField), "val");

                var field = GetMember(fieldName, param);
                // Rejects a field whose declared type cannot hold a TField, before the assignment
                // expression is built.
                Guard.IsTrue(((FieldInfo)field.Member).FieldType.IsAssignableFrom(typeof(TField)));

                var expr = System.Linq.Expressions.Expression.Assign(field, val);
                var lambda = System.Linq.Expressions.Expression.Lambda(typeof(Action<TOwner, TField>), expr, param, val);
                return (Action<TOwner, TField>)lambda.Compile();
            }

            private static MemberExpression GetMember(string fieldName, ParameterExpression param)
            {
                // Expression.Field throws ArgumentException when TOwner has no field of that name;
                // the catch turns that into a failed Guard, because field is still null there.
                MemberExpression field = null;
                try
                {
                    field = System.Linq.Expressions.Expression.Field(param, fieldName);
                }
                catch (ArgumentException)
                {
                    Guard.IsTrue(field is not null);
                }

                return field;
            }
        }
    }
}
