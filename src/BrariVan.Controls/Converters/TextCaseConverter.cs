using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace BrariVan.Controls.Converters
{
    /// <summary>
    /// Converter from <see paramref="value"/> which is instance of <see cref="String"/> to <see cref="String"/> with 
    /// <see cref="CharacterCasing.Lower"/>, or <see cref="CharacterCasing.Upper"/>, or without any changing (i.e. <see cref="CharacterCasing.Normal"/>) representation
    /// </summary>
    internal sealed class TextCaseConverter : IValueConverter
    {
        #region Construction

        /// <summary>
        /// Initializes new instance of type <see cref="TextCaseConverter"/> with <see cref="Case"/> default value
        /// </summary>
        public TextCaseConverter()
        {
            // Upper is used unless Case is set otherwise.
            this.Case = CharacterCasing.Upper;
        }

        #endregion Construction

        #region Public Properties

        public CharacterCasing Case { get; set; }

        #endregion Public Properties

        #region Interface Implementations

        public Object Convert (Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // Resolving [value]
            String resolvedValue = value as String;
            // Checking whether the resolved [value] is null or empty
            if (!String.IsNullOrEmpty (resolvedValue))
            {
                switch (this.Case)
                {
                    // ToLower and ToUpper use the current thread culture, not the culture passed
                    // in by the binding.
                    case CharacterCasing.Lower: { return resolvedValue.ToLower(); }
                    case CharacterCasing.Upper: { return resolvedValue.ToUpper(); }
                    // Normal and any other value return the text unchanged.
                    default: { return resolvedValue; }
                }
            }
            // Null, empty and non-string values all give an empty string, never null.
            return String.Empty;
        }

        public Object ConvertBack (Object value, Type targetType, Object parameter, CultureInfo culture) { throw new NotSupportedException(); }

        #endregion Interface Implementations
    }
}
