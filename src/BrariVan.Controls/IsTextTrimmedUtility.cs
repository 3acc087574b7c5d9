/*
 * Decides whether a TextBlock is actually cutting off its text. It measures the full text with the
 * block's own font settings and compares that width with the space left inside its horizontal
 * padding.
 */
namespace BrariVan.Controls
{
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    public static class IsTextTrimmedUtility
    {
        private const double Epsilon = 1.53E-06;

        public static bool IsTextTrimmed(this TextBlock textBlock)
        {
            // Without trimming, the text is never reported as trimmed, even if it overflows.
            if (textBlock.TextTrimming == TextTrimming.None)
            {
                return false;
            }

            var formattingMode = TextOptions.GetTextFormattingMode(textBlock);
            var typeface = new Typeface(textBlock.FontFamily, textBlock.FontStyle, textBlock.FontWeight, textBlock.FontStretch);
            // No MaxTextWidth is set, so formattedText.Width is the unwrapped width of the text.
            var formattedText = new FormattedText(textBlock.Text, CultureInfo.CurrentCulture, textBlock.FlowDirection, typeface, textBlock.FontSize, textBlock.Foreground, new NumberSubstitution(), formattingMode);

            double widthToFitText = GetWidthToFitText(textBlock);

            // When rendering snaps to pixels, both widths are truncated to integers, so 100.7
            // available and 100.2 needed compare as 100 < 100, which means not trimmed. Otherwise
            // a small tolerance keeps rounding noise from counting as trimming.
            return textBlock.SnapsToDevicePixels || textBlock.UseLayoutRounding || formattingMode == TextFormattingMode.Display ?
                (int)widthToFitText < (int)formattedText.Width :
                LessThan(widthToFitText, formattedText.Width);
        }

        private static double GetWidthToFitText(TextBlock textBlock)
        {
            return textBlock.ActualWidth - (textBlock.Padding.Left + textBlock.Padding.Right);
        }

        private static bool LessThan(double value1, double value2)
        {
            return value1 < value2 && !AreClose(value1, value2);
        }

        private static bool AreClose(double value1, double value2)
        {
            // A NaN or infinite value is close only when CompareTo reports equality, as with two
            // NaNs or two infinities of the same sign.
            if (IsNonreal(value1) || IsNonreal(value2))
            {
                return value1.CompareTo(value2) == 0;
            }

            if (value1 == value2)
            {
                return true;
            }

            var pow = value1 - value2;
            return pow < Epsilon && pow > -Epsilon;
        }

        private static bool IsNonreal(double value)
        {
            return double.IsNaN(value) || double.IsInfinity(value);
        }
    }
}
