/*
 * Chains converters into one: Convert feeds the value through each converter in enumeration order,
 * and each converter receives the previous output.
 */
using System.Collections.Generic;
using System.Linq;
using BrariVan.Toolbar.Opus.Service.Contracts.Converters;

namespace BrariVan.Toolbar.Opus.Service.Model.Converters
{
    // ReSharper disable once UnusedType.Global
    internal class CompositeConverter: IConverter
    {
        private readonly IEnumerable<IConverter> _converters;

        /// <summary>
        /// With no converters, Aggregate returns the input unchanged, so this instance acts as an
        /// identity converter.
        /// </summary>
        public CompositeConverter()
        {
            _converters = Enumerable.Empty<IConverter>();
        }

        public CompositeConverter(IEnumerable<IConverter> converters)
        {
            _converters = converters;
        }

        public string Convert(string value)
        {
            // With converters A then B, the result is B.Convert(A.Convert(value)).
            return _converters.Aggregate(value, (current, converter) => converter.Convert(current));
        }
    }
}
