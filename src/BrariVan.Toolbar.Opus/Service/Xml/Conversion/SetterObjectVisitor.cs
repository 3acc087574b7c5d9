/*
 * Builds a model setter from one setter DTO, and after Accept the Setter property holds the result
 * of the last Visit. The typed setters share two helpers. CreateConverter chains an optional
 * pattern validation with an optional converter DTO chain. CreateSetter decides whether the value
 * comes from an intent key, a default, or both. Reference-typed defaults count as present when not
 * null, while value-typed ones rely on the DTO's DefaultValueSpecified flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrariVan.Toolbar.Opus.Service.Contracts;
using BrariVan.Toolbar.Opus.Service.Contracts.Converters;
using BrariVan.Toolbar.Opus.Service.Contracts.Setters;
using BrariVan.Toolbar.Opus.Service.Model.Converters;
using BrariVan.Toolbar.Intents.Service.Xml.IntentsMap;

namespace BrariVan.Toolbar.Opus.Service.Xml.Conversion {

    internal sealed class SetterObjectVisitor : ISetterObjectVisitor {
        public ISetter Setter { get; private set; }


        #region Methods

        public void Visit(StringSetter dto) {

            IConverter converter = CreateConverter(dto.Item, dto.Pattern);

            ISetterSource<string> source = CreateSetter(dto.IntentKey, dto.DefaultValue != null, dto.DefaultValue);

            Setter = new Model.Setters.StringSetter(dto.FieldName, source, converter);
        }


        public void Visit(IntegerSetter dto) {

            IConverter converter = CreateConverter(dto.Item, dto.Pattern);

            // Value types cannot be null, so the DefaultValueSpecified flag decides whether
            // DefaultValue is used. When the flag is false, the default is ignored even if it is
            // set.
            ISetterSource<Int32> source = CreateSetter(dto.IntentKey, dto.DefaultValueSpecified, dto.DefaultValue);

            Setter = new Model.Setters.IntegerSetter(dto.FieldName, source, converter);
        }

        public void Visit(LongSetter dto) {

            IConverter converter = CreateConverter(dto.Item, dto.Pattern);

            ISetterSource<Int64> source = CreateSetter(dto.IntentKey, dto.DefaultValueSpecified, dto.DefaultValue);

            Setter = new Model.Setters.LongSetter(dto.FieldName, source, converter);
        }

        public void Visit(ByteSetter dto) {

            IConverter converter = CreateConverter(dto.Item, dto.Pattern);

            ISetterSource<Byte> source = CreateSetter(dto.IntentKey, dto.DefaultValueSpecified, dto.DefaultValue);

            Setter = new Model.Setters.ByteSetter(dto.FieldName, source, converter);
        }

        public void Visit(DoubleSetter dto) {

            IConverter converter = CreateConverter(dto.Item, dto.Pattern);

            ISetterSource<double> source = CreateSetter(dto.IntentKey, dto.DefaultValueSpecified, dto.DefaultValue);

            Setter = new Model.Setters.DoubleSetter(dto.FieldName, source, converter);
        }

        public void Visit(DateTimeSetter dto) {

            IConverter converter = CreateConverter(dto.Item, dto.Pattern);

            ISetterSource<DateTime> source = CreateSetter(dto.IntentKey, dto.DefaultValueSpecified, dto.DefaultValue);

            Setter = new Model.Setters.DateTimeSetter(dto.FieldName, source, converter, dto.Format);
        }

        public void Visit(BooleanSetter dto) {

            IConverter converter = CreateConverter(dto.Item, dto.Pattern);

            ISetterSource<bool> source = CreateSetter(dto.IntentKey, dto.DefaultValueSpecified, dto.DefaultValue);

            Setter = new Model.Setters.BooleanSetter(dto.FieldName, source, converter);
        }


        public void Visit(CollectionSetter dto) {

            ((ISetterObject)dto.Item).Accept(this);

            // The item setter is built first by visiting dto.Item, which sets Setter. It is then
            // read back and wrapped, so nested collections build from the inside out.
            Setter = new Model.Setters.CollectionSetter(dto.FieldName, dto.IntentKey, dto.ItemKey, Setter);

        }

        public void Visit(EnumSetter dto) {
            // ToDictionary throws ArgumentException if two items share an IntentValue, so intent
            // values must be unique within one enum setter.
            Dictionary<string, string> enumerations = dto.Items.ToDictionary(x => x.IntentValue, y => y.EntryName);

            IConverter converter = CreateConverter(dto.Item, dto.Pattern);

            ISetterSource<string> source = CreateSetter(dto.IntentKey, dto.DefaultValue != null, dto.DefaultValue);

            Setter = new Model.Setters.EnumSetter(dto.FieldName, source, converter, enumerations);
        }

        public void Visit(MessageSetter dto) {

            // Message setters carry no source or converter, only the field name.
            Setter = new Model.Setters.MessageSetter(dto.FieldName);

        }

        public void Visit(BlobSetter dto) {

            IConverter converter = CreateConverter(dto.Item, dto.Pattern);

            byte[] defaultValue = null;
            if (dto.DefaultValue != null) {
                // The blob default is Base64 text, and invalid Base64 throws FormatException while
                // the map is being converted.
                defaultValue = Convert.FromBase64String(dto.DefaultValue);

            }

            ISetterSource<byte[]> source = CreateSetter(dto.IntentKey, defaultValue != null, defaultValue);

            Setter = new Model.Setters.BlobSetter(dto.FieldName, source, converter);
        }

        #endregion

        #region Implementation

        private static IConverter CreateConverter(object converterDto, string pattern) {

            var converters = new List<IConverter>();

            // The validation converter goes in before the DTO chain, and the result is always a
            // composite, even when both are absent.
            if (pattern != null) {
                converters.Add(new Model.Converters.ValidationConverter(pattern));
            }

            if (converterDto != null) {

                IConverterObject converterObject = (IConverterObject) converterDto;

                IConverterObjectVisitor visitor = new ConverterObjectVisitor();

                converterObject.Accept(visitor);

                converters.Add(visitor.Converter);
            }

            return new Model.Converters.CompositeConverter(converters);
        }

        /// <summary>
        /// A non-empty intent key with a default gives a source that falls back to the default, and
        /// a key alone gives a source that needs the intent value. A default alone gives a fixed
        /// value, and neither one throws.
        /// </summary>
        private static ISetterSource<TValue> CreateSetter<TValue>(string intentKey, bool hasDefaultValue, TValue defaultValue = default(TValue)) {
            if (!string.IsNullOrEmpty(intentKey)) {

                if (!hasDefaultValue) {
                    return new Model.Setters.SetterSource<TValue>(intentKey);
                }
                return new Model.Setters.SetterSource<TValue>(intentKey, defaultValue);
            }
            if (hasDefaultValue) {
                return new Model.Setters.SetterSource<TValue>(defaultValue);
            }
            throw new OpusException("Cannot deduct setter source: neither IntentKey nor DefaultValue is specified");
        }

        #endregion
    }

}
