using System;
using System.Collections;
using System.Globalization;
using System.Windows.Data;
using BrariVan.Common;

namespace BrariVan.Controls.Converters
{
    /// <summary>
    /// Converter finds value by key in MappingDictonary
    /// </summary>
    public sealed class DictionaryObjectConverter : IValueConverter
    {
        /// <summary>
        /// Gets or sets default value
        /// </summary>
        /// <remarks>
        /// if key doesn't exist in the MappingDictionary, converter will return value of this
        /// property
        /// </remarks>
        public object? DefaultValue { get; set; }

        /// <summary>
        /// Gets or sets dictionary 
        /// </summary>
        /// <remarks>
        /// it's possible to use whatever objects for key and values
        /// converter is using the converted value for key
        /// </remarks>
        public Hashtable? MappingDictionary { get; set; }

        /// <inheritdoc/>
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // The dictionary must be set before the first conversion, or this throws.
            Guard.IsNotNull(MappingDictionary, () => "MappingDictionary should be initialized");

            // A null value never reaches the Hashtable, which would throw on a null key; a missing
            // key and a key mapped to null both give DefaultValue.
            return value != null ? MappingDictionary[value] ?? DefaultValue : DefaultValue;
        }

        /// <inheritdoc/>
        public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // One-way only: a value cannot be mapped back to its key.
            throw new NotSupportedException(); 
        }
    }
}
