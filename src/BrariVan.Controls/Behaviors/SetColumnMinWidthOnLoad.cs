/*
 * Sets a DataGrid column's MinWidth to the width of the first two characters of a header TextBlock
 * plus WidthOffset. This happens when the TextBlock loads. The text is measured with the
 * TextBlock's own font settings.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Microsoft.Xaml.Behaviors;

namespace BrariVan.Controls.Behaviors
{
    /// <summary>
    /// Resizes the containing column to minimum 2 characters width when loaded
    /// </summary>
    internal class SetColumnMinWidthOnLoad : Behavior<TextBlock>
    {
        /// <summary>
        /// Extra width added to the measured text; as a double it defaults to 0.
        /// </summary>
        public static readonly DependencyProperty WidthOffsetProperty =
            DependencyProperty.Register(nameof(WidthOffset), typeof(double),
                typeof(SetColumnMinWidthOnLoad));

        public double WidthOffset
        {
            get => (double)GetValue(WidthOffsetProperty);
            set => SetValue(WidthOffsetProperty, value);
        }

        protected override void OnAttached()
        {
            AssociatedObject.Loaded += AssociatedObjectOnLoaded;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.Loaded -= AssociatedObjectOnLoaded;
        }

        private void AssociatedObjectOnLoaded(object sender, RoutedEventArgs e)
        {
            // Text shorter than two characters leaves the column unchanged, so the Substring below
            // always has two characters to take.
            if (string.IsNullOrEmpty(AssociatedObject.Text) || AssociatedObject.Text.Length < 2)
            {
                return;
            }

            var formattedText = new FormattedText(
                AssociatedObject.Text.Substring(0, 2),
                CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                new Typeface(
                    AssociatedObject.FontFamily,
                    AssociatedObject.FontStyle,
                    AssociatedObject.FontWeight,
                    AssociatedObject.FontStretch),
                AssociatedObject.FontSize,
                AssociatedObject.Foreground)
            { Trimming = AssociatedObject.TextTrimming };

            // Example: if the two characters measure 14.5 and WidthOffset is 8, MinWidth becomes
            // 22.5. Without a DataGridColumnHeader ancestor nothing is set, and each further
            // Loaded event measures again.
            if (ViewUtilities.TryFindParent(AssociatedObject, out DataGridColumnHeader columnHeader))
            {
                columnHeader.Column.MinWidth = formattedText.Width + WidthOffset;
            }
        }
    }
}
