using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace BrariVan.Controls.Converters
{
    /// <summary>
    /// Converter from the <see cref="Object"/>[] array which is the array of "various parameters of the <see cref="TextBlock"/>" to <see cref="String"/> which is the "trimmed version of the value of the <see cref="TextBlock.Text"/> property"
    /// </summary>
    internal sealed class TextTrimmingConverter : IMultiValueConverter
    {
        #region Interface Implementations

        /// <summary>
        /// values[0] is the text, values[1] is the TextBlock and values[2] is its actual width.
        /// Width left after horizontal padding that is zero or less gives an empty string.
        /// </summary>
        public Object Convert (Object[] values, Type targetType, Object parameter, CultureInfo culture)
        {
            // Checking whether all these values are not UnsetValues
            if (values.All (v => v != DependencyProperty.UnsetValue))
            {
                // Getting the value for the "Text" property of the target TextBlock
                String text = (String)values[0];

                // Checking whether the Text property of the target TextBlock is not null neither it is empty string
                if (!String.IsNullOrEmpty (text))
                {
                    // Getting the target TextBlock
                    TextBlock textBlock = (TextBlock)values[1];

                    // Getting the difference between the ActualWidth of the TextBlock less the horizontal paddings (left, right) of the TextBlock
                    Double width = (Double)values[2] - (textBlock.Padding.Left + textBlock.Padding.Right);
                    // Checking whether the width available for the text to be got in is greater than 0
                    if (width > 0)
                    {
                        // Checking whether the text width is greater than available width and whether the specified "text" is longer than "Ellipses"
                        while ((text.Length > Ellipses.Length) && (GetTextWidth (text, textBlock) > width))
                        // Refreshing the text with the trimmed version of the initial text
                        { text = GetTrimmedText (text); }
                        // Each pass replaces the middle six characters with "...". A 20-character
                        // text takes 7 characters, then "...", then 7, giving 17. The loop stops
                        // once the text fits or is three characters or shorter.
                        return text;
                    }
                    else { return String.Empty; }
                }
            }
            // Any unset input, or null or empty text, yields UnsetValue rather than an empty
            // string.
            return DependencyProperty.UnsetValue;
        }

        public Object[] ConvertBack (Object value, Type[] targetTypes, Object parameter, CultureInfo culture) { throw new NotSupportedException(); }

        #endregion Interface Implementations

        #region Private Static Methods

        /// <summary>
        /// The text is measured as one left-to-right line in the current culture. The TextBlock's
        /// own flow direction and language are ignored.
        /// </summary>
        private static Double GetTextWidth (String text, TextBlock textBlock)
        {
            // Initializing new instance of the type FormattedText with parameters based on given TextBlock properties
            FormattedText formattedText = new FormattedText
                (
                    text,
                    CultureInfo.CurrentCulture, 
                    FlowDirection.LeftToRight,
                    new Typeface
                        (
                            textBlock.FontFamily, 
                            textBlock.FontStyle, 
                            textBlock.FontWeight, 
                            textBlock.FontStretch
                        ),
                    textBlock.FontSize,
                    null
                ) { MaxLineCount = 1 };
            // Returning the width
            return formattedText.Width;
        }

        /// <summary>
        /// For lengths under 6 the Take count is zero or negative, which takes nothing.
        /// </summary>
        private static String GetTrimmedText (String text) { return new String (text.Take (text.Length / 2 - 3).ToArray()) + Ellipses + new String (text.Skip (text.Length / 2 + 3).ToArray()); }

        #endregion Private Static Methods

        private const String Ellipses = "...";
    }
}
