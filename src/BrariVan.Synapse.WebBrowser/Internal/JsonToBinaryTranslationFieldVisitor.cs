/*
 * Translates a JSON token tree into a binary field stream by walking metadata field definitions as
 * a visitor. The visitor keeps one current token in _curToken, and message and collection visits
 * set it to each child token before calling Accept on the child field, so every Visit reads the
 * token its parent placed there. Scalar visits go through ReadScalar, which substitutes the
 * metadata default when the token is missing and otherwise parses it with a per-type function,
 * then write the result to the BinaryFieldWriter. Errors in nested fields are rewrapped with the
 * field name or item index, giving a chain of inner exceptions down to the failing value. Dispose
 * flushes the writer.
 */
using System;
using System.Linq;
using Common.Logging;
using BrariVan.Synapse.Model.Entities;
using BrariVan.Synapse.Model.Fields;
using BrariVan.Synapse.Model.Visitors;
using BrariVan.Synapse.Serialization.Binary;
using BrariVan.Synapse.WebBrowser.Internal.JsonSerialization;
using Newtonsoft.Json.Linq;

namespace BrariVan.Synapse.WebBrowser.Internal
{
    internal sealed partial class JsonToBinaryTranslationFieldVisitor : IFieldVisitor, IDisposable
    {
        private static readonly ILog Log = LogManager.GetLogger<JsonToBinaryTranslationFieldVisitor>();

        /// <summary>
        /// The token the next Visit reads; null means the property was absent from its JSON object.
        /// Nested visits overwrite it, so a caller must assign it immediately before each Accept,
        /// as the message and collection visits do.
        /// </summary>
        private JToken _curToken;
        private readonly BinaryFieldWriter _output;

        private readonly ISynapseJsMetadataService _metadataService;

        public JsonToBinaryTranslationFieldVisitor(JToken input, BinaryFieldWriter output,
            ISynapseJsMetadataService metadataService)
        {
            _curToken = input;
            _output = output;
            _metadataService = metadataService;
        }

        public void Visit(IBooleanField field)
        {
            _output.Write(ReadScalar<IBooleanField, bool>(_curToken, field, field.DefaultValue));
        }

        public void Visit(IDoubleField field)
        {
            _output.Write(ReadScalar<IDoubleField, double>(_curToken, field, field.DefaultValue));
        }

        public void Visit(IIntegerField field)
        {
            _output.Write(ReadScalar<IIntegerField, int>(_curToken, field, field.DefaultValue));
        }

        public void Visit(ILongField field)
        {
            _output.Write(ReadScalar(_curToken, field, ParseLongToken, field.DefaultValue));
        }

        public void Visit(IByteField field)
        {
            _output.Write(ReadScalar<IByteField, byte>(_curToken, field, field.DefaultValue));
        }

        public void Visit(IStringField field)
        {
            _output.Write(ReadScalar(_curToken, field, ParseStringToken, field.DefaultValue));
        }

        public void Visit(IEnumField field)
        {
            // The JSON carries the entry name, not its number; the name is matched exactly against
            // the enumeration's entries and the entry's integer Value is written, e.g. a name
            // whose entry has Value 2 writes the int 2. A missing token uses the default name,
            // which goes through the same lookup.
            string enumerationEntryName = ReadScalar<IEnumField, string>(_curToken, field, field.DefaultValue);
            IEnumerationEntry entry =
                _metadataService.GetEnumeration(field.Enumeration).Entries.FirstOrDefault(x =>
                    string.Equals(x.Name, enumerationEntryName, StringComparison.InvariantCulture));
            if (entry == null)
                throw new InvalidOperationException($"Name '{enumerationEntryName}' is not declared in metadata");
            int enumValue = entry.Value;
            _output.Write(enumValue);
        }

        public void Visit(IMessageField messageField)
        {
            TraceLog(messageField);

            if (_curToken == null)
                throw new NotSupportedException("Field was not provided");
            // A JSON null is a token of type Null rather than a JObject, so an explicit null fails
            // here with "'Object' type expected, but 'Null' provided", while an absent property
            // fails on the check above.
            if (!(_curToken is JObject argument))
                throw new NotSupportedException($"'Object' type expected, but '{_curToken.Type}' provided");

            IMessage message = _metadataService.GetMessage(messageField.Message);
            if (message == null)
                throw new InvalidOperationException($"Type '{messageField.Message}' is not declared in metadata");

            // Fields are written in metadata declaration order, whatever the order of properties
            // in the JSON; JSON properties with no matching metadata field are never read.
            foreach (IField field in message.Fields)
            {
                string fieldName = JsonFieldNameHelper.Normalize(field.Name);
                // GetValue returns null for a missing key, which makes a scalar field fall back to
                // its default and a message or collection field throw.
                JToken value = argument.GetValue(fieldName);
                _curToken = value;

                try
                {
                    field.Accept(this);
                }
                catch (Exception ex)
                {
                    throw new InvalidOperationException(
                        $"Unable to translate field '{field.Name}' of type '{field.GetType().Name}' in message '{messageField.Message}'",
                        ex);
                }
            }
        }

        public void Visit(ICollectionField field)
        {
            TraceLog(field);

            if (_curToken == null)
                throw new NotSupportedException("Field was not provided");
            if (!(_curToken is JArray jArray))
                throw new NotSupportedException($"'Array' type expected, but '{_curToken.Type}' provided");

            IField innerType = field.Entry;

            int count = 0;
            // count is captured by the callback and raised only after an item succeeds, so it
            // equals the index of the failing item: if the third item throws, the message says
            // item 2.
            _output.WriteCollection(jArray, token =>
            {
                _curToken = token;

                try
                {
                    innerType.Accept(this);
                }
                catch (Exception ex)
                {
                    throw new InvalidOperationException(
                        $"Unable to translate item {count} of type '{innerType.GetType().Name}' in collection", ex);
                }

                ++count;
            });
        }

        public void Visit(IDateTimeField field)
        {
            _output.Write(ReadScalar(_curToken, field, ParseDateTimeToken, field.DefaultValue));
        }

        public void Visit(IBlobField field)
        {
            _output.Write(ReadScalar<IBlobField, byte[]>(_curToken, field, field.DefaultValue));
        }

        private static void TraceLog(IField field)
        {
            Log.TraceFormat("Translating field '{0}' of type '{1}'", field.Name, field.GetType().Name);
        }

        /// <summary>
        /// Three JSON shapes are accepted: an object deserialized into DateTimeDto, an integer read
        /// as Unix milliseconds in UTC (0 becomes the Unix epoch), or a Date token that the JSON
        /// reader has already parsed; anything else, including plain strings, throws.
        /// </summary>
        private static DateTime ParseDateTimeToken(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    var dto = token.ToObject<DateTimeDto>();
                    return dto.DateTime;
                case JTokenType.Integer:
                    //Milliseconds unix UTC
                    long ms = token.ToObject<long>();
                    return DateTimeOffset.FromUnixTimeMilliseconds(ms).UtcDateTime;
                case JTokenType.Date:
                    return token.ToObject<DateTime>();
                default:
                    throw new NotSupportedException(
                        $"'Date', 'Object' or 'Integer' types expected, but '{token.Type}' provided");
            }
        }

        /// <summary>
        /// Shorthand for scalars whose JSON value converts directly to T, using ParseStandardToken
        /// as the parser.
        /// </summary>
        private static T ReadScalar<TField, T>(JToken valueToken, TField field, T defaultValue)
            where TField : IScalarField
        {
            return ReadScalar(valueToken, field, ParseStandardToken<T>, defaultValue);
        }

        /// <summary>
        /// A field missing from the JSON takes its metadata default; without one it is an error.
        /// </summary>
        private static T ReadScalar<TField, T>(JToken valueToken, TField field, Func<JToken, T> parse, T defaultValue)
            where TField : IScalarField
        {
            TraceLog(field);

            // Only a missing token (null reference) reaches this branch; an explicit JSON null is
            // a token and goes on to the parser.
            if (valueToken == null)
            {
                if (field.HasDefaultValue)
                    return defaultValue;
                throw new NotSupportedException("Field was not provided");
            }

            return parse(valueToken);
        }

        /// <summary>
        /// Conversion is left to Newtonsoft's ToObject&lt;T&gt;, so for example an integer 3 reads
        /// as 3.0 for a double field; an explicit null is rejected rather than converted.
        /// </summary>
        private static T ParseStandardToken<T>(JToken valueToken)
        {
            if (valueToken.Type == JTokenType.Null)
                throw new NotSupportedException("Null values are not supported");
            return valueToken.ToObject<T>();
        }

        private static string ParseStringToken(JToken valueToken)
        {
            // Strings are the one scalar where an explicit JSON null is accepted and passed on to
            // the writer as a null string.
            return valueToken.Type == JTokenType.Null ? null : valueToken.ToObject<string>();
        }

        /// <summary>
        /// Longs accept an Integer token or a String holding digits, so "123" and 123 both yield
        /// 123; long.Parse throws on text that is not a number or overflows a long.
        /// </summary>
        private static long ParseLongToken(JToken valueToken)
        {
            switch (valueToken.Type)
            {
                case JTokenType.Null:
                    throw new NotSupportedException("Null values are not supported");
                case JTokenType.Integer:
                    return valueToken.ToObject<long>();
                case JTokenType.String:
                    return long.Parse(valueToken.ToObject<string>());
                default:
                    throw new NotSupportedException(
                        $"Json token of type {valueToken.Type} cannot be parsed as long");
            }
        }

        /// <summary>
        /// Dispose only flushes the writer and does not dispose it, so the writer stays owned by
        /// whoever supplied it.
        /// </summary>
        public void Dispose()
        {
            _output.Flush();
        }
    }
}
