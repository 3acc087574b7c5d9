/*
 * Attached property that lets a binding supply one Inline as a TextBlock's whole content, since
 * TextBlock.Inlines is not a dependency property.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace BrariVan.Toolbar.Foundation.UI
{
    public class TextBlockHelper
    {
        public static readonly DependencyProperty BindInlineProperty =
            DependencyProperty.RegisterAttached("BindInline", typeof(Inline), typeof(TextBlockHelper),
                new PropertyMetadata(InlineChanged));

        /// <summary>
        /// Every change clears the existing inlines first, so a null value leaves the TextBlock
        /// empty; d must be a TextBlock or the cast throws.
        /// </summary>
        private static void InlineChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TextBlock) d).Inlines.Clear();
            if (e.NewValue != null)
            {
                ((TextBlock) d).Inlines.Add((Inline) e.NewValue);
            }
        }

        public static Inline GetBindInline(TextBlock element)
        {
            return (Inline) element.GetValue(BindInlineProperty);
        }

        public static void SetBindInline(TextBlock element, Span value)
        {
            element.SetValue(BindInlineProperty, value);
        }
    }
}
