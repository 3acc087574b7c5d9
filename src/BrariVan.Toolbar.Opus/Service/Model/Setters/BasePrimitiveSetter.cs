/*
 * Base for setters of a single typed value: it carries the value source and the converter, and
 * turns a string into TOutput. Cast uses Convert.ChangeType with the invariant culture, so "1.5"
 * parses as 1.5 regardless of machine locale. Any failure is rethrown as OpusException naming the
 * value, the field and the target type.
 */
using System;
using System.Globalization;
using BrariVan.Toolbar.Opus.Service.Contracts;
using BrariVan.Toolbar.Opus.Service.Contracts.Converters;
using BrariVan.Toolbar.Opus.Service.Contracts.Setters;

namespace BrariVan.Toolbar.Opus.Service.Model.Setters
{
    internal abstract class BasePrimitiveSetter<TOutput>: BaseSetter, IPrimitiveSetter<TOutput>
    {
        protected BasePrimitiveSetter(string fieldName, ISetterSource<TOutput> source, IConverter converter): base(fieldName)
        {
            Source = source;
            Converter = converter;
        }

        public ISetterSource<TOutput> Source { get; private set; }

        public IConverter Converter { get; private set; }

        public virtual TOutput Cast(string value)
        {
            var targetType = typeof(TOutput);
            try
            {
                return (TOutput)Convert.ChangeType(value, targetType, CultureInfo.InvariantCulture);
            }
            catch (Exception exception)
            {
                throw new OpusException($"Cannot cast value {value} for field {FieldName}:{targetType.Name}", exception);
            }
        }
    }
}
