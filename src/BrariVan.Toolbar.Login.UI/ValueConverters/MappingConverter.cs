/*
 * Maps one bound value to another through a list of key/value pairs set in XAML. It maps forward
 * from key to value, or back from value to key when the converter parameter is the string
 * "Reverse". Input with no match yields DefaultValue.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Markup;

namespace  BrariVan.Toolbar.Login.UI.ValueConverters
{
    [ContentProperty("Mappings")]
    public class MappingConverter : IValueConverter
    {
        public const string Reverse = "Reverse";

        public ICollection<Mapping> Mappings { get; set; } = new List<Mapping>();

        public object DefaultValue { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            object convertedObject;

            // The first matching pair wins, so later duplicates are ignored, and a pair whose
            // result is null also falls through to DefaultValue. Example: {Key=true,
            // Value="Visible"} turns true into "Visible", and with parameter "Reverse" it turns
            // "Visible" back into true.
            if (!Equals(Reverse, parameter))
            {
                convertedObject = Mappings?.FirstOrDefault(mapping => Equals(mapping.Key, value))?.Value;
                

                if (convertedObject == null)
                {
                    return DefaultValue;
                }
            }
            else
            {
                convertedObject = Mappings?.FirstOrDefault(mapping => Equals(mapping.Value, value))?.Key;

                if (convertedObject == null)
                {
                    convertedObject = DefaultValue;
                }
            }

            return convertedObject;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class Mapping
    {
        public object Key { get; set; }
        public object Value { get; set; }
    }
}
