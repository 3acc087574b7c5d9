/*
 * Shows a TextBlock's own text as its tooltip, but only when that text is cut off on screen.
 * Turning the attached flag on installs a ToolTip whose content is bound to Text and hooks
 * ToolTipOpening. The opening handler cancels the tooltip whenever IsTextTrimmedUtility reports
 * that the text fits. Turning the flag off removes both.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace BrariVan.Controls
{
    public class AutoTooltip
    {
        public static readonly DependencyProperty AutoTooltipProperty =
            DependencyProperty.RegisterAttached(
                "AutoTooltip",
                typeof(bool),
                typeof(AutoTooltip),
                new PropertyMetadata(false, OnAutoTooltipPropertyChanged));

        public static bool GetAutoTooltip(DependencyObject obj)
        {
            return (bool) obj.GetValue(AutoTooltipProperty);
        }
        public static void SetAutoTooltip(DependencyObject obj, bool value)
        {
            obj.SetValue(AutoTooltipProperty, value);
        }

        private static void OnAutoTooltipPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The cast throws InvalidCastException if the flag is attached to anything but a
            // TextBlock.
            var textBlock = (TextBlock) d;
            // WPF calls this only when the value actually changes, so setting true twice does not
            // subscribe the handler twice.
            if (e.NewValue.Equals(true))
            {
                var tooltip = new ToolTip();
                var binding = new Binding
                {
                    Source = textBlock,
                    Path = new PropertyPath(TextBlock.TextProperty.Name)
                };

                // Binding to Text keeps the tooltip current when the text changes after setup.
                tooltip.SetBinding(ContentControl.ContentProperty, binding);
                ToolTipService.SetToolTip(textBlock, tooltip);

                textBlock.ToolTipOpening += OnToolTipOpening;
            }
            else
            {
                textBlock.ClearValue(ToolTipService.ToolTipProperty);
                textBlock.ToolTipOpening -= OnToolTipOpening;
            }
        }

        private static void OnToolTipOpening(object sender, ToolTipEventArgs toolTipEventArgs)
        {
            var textBlock = (TextBlock) sender;
            if (!IsTextTrimmedUtility.IsTextTrimmed(textBlock))
            {
                // Marking the event handled stops the tooltip from opening for text that fits.
                toolTipEventArgs.Handled = true;
            }
        }
    }
}
