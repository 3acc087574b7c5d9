/*
 * Converts between text and arrays of SpeechBubblePlacement values. ConvertFrom splits the text on
 * the allowed separators and parses each entry into one enum value, keeping input order and any
 * duplicates. ConvertTo joins an array's values with a single space. That space is also a parse
 * separator, so ConvertFrom can split the output again. The standard values offer each enum value
 * by itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using BrariVan.Common;
using BrariVan.Common.Helpers.Internal;
using BrariVan.Toolbar.Foundation.UI.Framework.SpeechBubble;

namespace BrariVan.Controls.SpeechBubble
{
    /// <summary>
    /// This parses text such as "Top, Corners;Left". Space, comma, semicolon and tab all separate
    /// values, and empty entries are dropped, so blank text gives an empty array.
    /// </summary>
    public class SpeechBubblePlacementConverter : TypeConverter
    {
        const string ToStringConversionSeparator = " ";
        static readonly char[] AllowedSeparators = {' ', ',', ';', '\t'};
        /// <summary>
        /// Built once when the type is initialized, and shared by every GetStandardValues call.
        /// </summary>
        static readonly SpeechBubblePlacement[][] DefaultValues = EnumValuesGetterAssistant<Enum>.GetAll<SpeechBubblePlacement>().Select(placement => new[]{ placement }).ToArray();

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Only string sources are parsed here. Other source types get the base converter's
            // answer.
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
            // ToArray runs every parse at once, so one unknown entry throws and no partial array
            // is returned. For example, "Top, Bogus" parses Top and then throws on Bogus.
            if (value is string text)
                return GetValues(text).Select(ParseTextValue).ToArray();
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            Guard.IsNotNull(destinationType);
            // A value that is not a placement array goes to the base converter unchanged. For
            // example, an array of Top and Left becomes the text "Top Left".
            if (value is SpeechBubblePlacement[] typedValue && CanConvertTo(context, destinationType))
                return string.Join(ToStringConversionSeparator, typedValue);
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Returning true lets a property editor call GetStandardValues to list the choices.
        /// </summary>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // Each standard value is a one-element array, one per enum value, including the group
            // values.
            return new StandardValuesCollection(DefaultValues);
        }

        static IEnumerable<string> GetValues(string text)
        {
            return text.Split(AllowedSeparators, StringSplitOptions.RemoveEmptyEntries);
        }

        static SpeechBubblePlacement ParseTextValue(string textValue)
        {
            // Matching is case-insensitive, and Enum.TryParse also accepts numeric text.
            if (Enum.TryParse(textValue, true, out SpeechBubblePlacement placement))
                return placement;
            
            var errorMessage = new StringBuilder();
            errorMessage.AppendLine($"Specified value is not SpeechArrowPlacement: {textValue}");
            errorMessage.AppendLine($"Available SpeechArrowPlacement literals:");
            errorMessage.AppendLine(string.Join(", ", EnumValuesGetterAssistant<Enum>.GetAll<SpeechBubblePlacement>()));
            // An unknown name throws, and the message lists every valid name.
            throw new InvalidOperationException(errorMessage.ToString());
        }
    }
}
