/*
 * Captures a Binding's converter, converter parameter and converter culture together so they can
 * be applied later.
 */
using System.Globalization;
using System.Windows.Data;
using BrariVan.Common;

namespace BrariVan.Controls.GridBox
{
    internal class ConverterInfo
    {
        internal IValueConverter Converter { get; set; }
        internal CultureInfo CultureInfo { get; set; }
        internal object ConverterParameter { get; set; }

        /// <summary>
        /// Returns null when the binding has no converter, so a null result means no conversion is
        /// needed.
        /// </summary>
        internal static ConverterInfo GetFrom(Binding binding)
        {
            Guard.ArgumentIsNotNull(binding, nameof(binding), null);

            if (binding.Converter == null)
            {
                return null;
            }

            return new ConverterInfo
            {
                Converter = binding.Converter,
                ConverterParameter = binding.ConverterParameter,
                CultureInfo = binding.ConverterCulture
            };
        }
    }
}
