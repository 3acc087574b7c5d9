/*
 * Adds attached HorizontalOffset and VerticalOffset properties, so a binding or setter can scroll
 * a ScrollViewer; when either value changes, the viewer's ScrollToHorizontalOffset or
 * ScrollToVerticalOffset is called with the new value. Values flow only from the property into the
 * viewer, and nothing in this class writes the viewer's position back.
 */
using System.Windows;
using System.Windows.Controls;

namespace BrariVan.Controls.ScrollViewer
{
    public static class ScrollViewerBinding
    {
        /// <summary>
        /// The default is 0.0. WPF runs the change callback only when the value really changes, so
        /// setting the same offset again does not scroll back to it.
        /// </summary>
        public static readonly DependencyProperty HorizontalOffsetProperty =
            DependencyProperty.RegisterAttached(
                "HorizontalOffset",
                typeof(double),
                typeof(ScrollViewerBinding),
                new PropertyMetadata(0.0, OnHorizontalOffsetPropertyChanged));


        public static readonly DependencyProperty VerticalOffsetProperty =

            DependencyProperty.RegisterAttached(
                "VerticalOffset",
                typeof(double),
                typeof(ScrollViewerBinding),
                new PropertyMetadata(0.0, OnVerticalOffsetPropertyChanged));

        public static double GetVerticalOffset(DependencyObject depObj)
        {
            return (double) depObj.GetValue(VerticalOffsetProperty);
        }

        public static void SetVerticalOffset(DependencyObject depObj, double value)
        {
            depObj.SetValue(VerticalOffsetProperty, value);
        }

        public static double GetHorizontalOffset(DependencyObject depObj)
        {
            return (double) depObj.GetValue(HorizontalOffsetProperty);
        }

        public static void SetHorizontalOffset(DependencyObject depObj, double value)
        {
            depObj.SetValue(HorizontalOffsetProperty, value);
        }

        /// <summary>
        /// The new value is used as the vertical scroll target.
        /// </summary>
        private static void OnVerticalOffsetPropertyChanged(
            DependencyObject target,
            DependencyPropertyChangedEventArgs e)
        {
            // On any element that is not a ScrollViewer, the value is stored but has no effect.
            if (target is System.Windows.Controls.ScrollViewer scrollViewer)
            {
                scrollViewer.ScrollToVerticalOffset((double)e.NewValue);
            }
        }

        private static void OnHorizontalOffsetPropertyChanged(
            DependencyObject target,
            DependencyPropertyChangedEventArgs e)
        {
            if (target is System.Windows.Controls.ScrollViewer scrollViewer)
            {
                scrollViewer.ScrollToHorizontalOffset((double)e.NewValue);
            }
        }
    }
}
