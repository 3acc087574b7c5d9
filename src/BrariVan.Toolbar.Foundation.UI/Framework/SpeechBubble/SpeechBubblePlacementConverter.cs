/*
 * Converts between text and arrays of SpeechBubblePlacement for designer and markup use. Incoming
 * text is split on spaces, commas, semicolons or tabs, each piece is parsed case-insensitively
 * into an enum value, and any unknown piece throws; outgoing arrays are written as names joined by
 * single spaces, which parse back the same way. Standard values offer each placement as a
 * one-element array.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;

namespace BrariVan.Toolbar.Foundation.UI.Framework.SpeechBubble
{
    public class SpeechBubblePlacementConverter : TypeConverter
    {
        private const string ToStringConversionSeparator = " ";
        private static readonly char[] AllowedSeparators =  {' ', ',', ';', '\t' };
        private static readonly SpeechBubblePlacement[][] DefaultValues;
        private static SpeechBubblePlacement[] _allPlacements;
        
        /// <summary>
        /// Runs once; _allPlacements must be filled first because DefaultValues is built from it.
        /// </summary>
        static SpeechBubblePlacementConverter()
        {
            _allPlacements = Enum.GetValues(typeof(SpeechBubblePlacement)).Cast<SpeechBubblePlacement>().ToArray();
            DefaultValues = _allPlacements.Select(placement => new[] { placement }).ToArray();
        }

        #region Public Overrides

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }

            return base.CanConvertFrom(context, sourceType);

        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                return true;
            }

            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                // Example: text with two valid names separated by ", " yields a two-element array,
                // since empty entries between adjacent separators are dropped; empty or
                // separator-only text yields an empty array.
                return GetValues((string)value)
                    .Select(ParseTextValue)
                    .ToArray();
            }

            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is SpeechBubblePlacement[] && CanConvertTo(context, destinationType))
            {
                return string.Join(ToStringConversionSeparator, (SpeechBubblePlacement[]) value);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(DefaultValues);
        }

        #endregion

        #region Private Methods

        private static System.Collections.Generic.IEnumerable<string> GetValues(string text)
        {
            // RemoveEmptyEntries keeps runs of mixed separators from producing blank pieces that
            // would fail to parse.
            return text.Split(AllowedSeparators, StringSplitOptions.RemoveEmptyEntries);
        }

        private static SpeechBubblePlacement ParseTextValue(string textValue)
        {
            SpeechBubblePlacement result;

            // Enum.TryParse also accepts numeric text, including numbers that match no declared
            // member.
            if (Enum.TryParse(textValue, true, out result))
            {
                return result;
            }

            // The message lists every declared name; the exception ends the whole conversion, so
            // one bad piece rejects the entire string.
            var exceptionBuilder = new StringBuilder();
            exceptionBuilder.AppendLine($"Specified value is not SpeechArrowPlacement: {textValue}");
            exceptionBuilder.AppendLine("Available SpeechArrowPlacement literals:");
            exceptionBuilder.AppendLine(string.Join(", ", _allPlacements));
            throw new InvalidOperationException(exceptionBuilder.ToString());

        }
        #endregion
    }
}
