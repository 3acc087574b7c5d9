/*
 * Attached Value property for a TextBlock that holds a string of inline XAML markup and rebuilds
 * the TextBlock's inlines from it. A property change and the SetValue helper both route to
 * ChangeValue, which clears the inlines and parses the string inside a Span.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;

namespace BrariVan.Toolbar.Foundation.UI.Behaviors
{
    public static class FormattedText
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.RegisterAttached(
                "Value", typeof(string), typeof(FormattedText),
                new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsMeasure, PropertyChangedCallback));

        private static void PropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            ChangeValue((TextBlock)dependencyObject, (string)dependencyPropertyChangedEventArgs.NewValue);
        }

        public static void SetValue(TextBlock textBlock,string value)
        {
            textBlock.SetValue(ValueProperty, value);
            // The change callback runs only when the value differs, so calling ChangeValue here
            // rebuilds the inlines even when the same string is set again.
            ChangeValue(textBlock, value);
        }

        private static void ChangeValue(TextBlock textBlock, string value)
        {
            textBlock.Inlines.Clear();
            // A null or empty value leaves the TextBlock with no inlines at all.
            if (string.IsNullOrEmpty(value)) return;
            // The Span root carries the WPF presentation namespace, so tags such as <Bold> in the
            // value parse as inline elements. A parse result that is not an Inline is dropped.
            var inline = XamlReader.Parse("<Span xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'>" + value + "</Span>") as Inline;
            if (inline != null)
                textBlock.Inlines.Add(inline);
        }

        public static string GetValue(DependencyObject element)
        {
            return (string)element.GetValue(ValueProperty);
        }
    }
}
