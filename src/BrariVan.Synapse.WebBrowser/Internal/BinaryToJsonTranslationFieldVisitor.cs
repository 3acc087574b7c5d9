/*
 * Turns one binary-encoded value into a Json.NET token by walking field metadata. Each Visit
 * overload reads exactly the value its field type needs from the shared BinaryFieldReader and
 * leaves the result in Output. Message and collection fields reuse this same visitor for their
 * members, so the reader advances strictly in the order the fields are visited, and that order
 * must match how the bytes were written. Enum and message types are resolved through the metadata
 * service. Any failure inside a message or collection is rethrown, wrapped with the field or item
 * that caused it.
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
    internal class BinaryToJsonTranslationFieldVisitor : IFieldVisitor
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(BinaryToJsonTranslationFieldVisitor));

        /// <summary>
        /// The reader is consumed sequentially by every Visit, so visiting fields in a different
        /// order from how they were written misaligns every later read.
        /// </summary>
        private readonly BinaryFieldReader _input;
        private readonly ISynapseJsMetadataService _metadataService;

        public BinaryToJsonTranslationFieldVisitor(BinaryFieldReader input, ISynapseJsMetadataService metadataService)
        {
            _input = input;
            _metadataService = metadataService;
        }

        /// <summary>
        /// Holds only the result of the most recent visit. Callers must read it right after Accept,
        /// because nested visits overwrite it.
        /// </summary>
        public JToken Output { get; private set; }

        public void Visit(IBooleanField field)
        {
            TraceLog(field);
            Output = JToken.FromObject(_input.ReadBoolean());
        }

        public void Visit(IDoubleField field)
        {
            TraceLog(field);
            Output = JToken.FromObject(_input.ReadDouble());
        }

        public void Visit(IIntegerField field)
        {
            TraceLog(field);
            Output = JToken.FromObject(_input.ReadInteger());
        }

        public void Visit(ILongField field)
        {
            TraceLog(field);
            // The long is emitted as a decimal string, so values beyond 2^53, such as
            // 9223372036854775807, reach JSON consumers that parse numbers as doubles without
            // rounding.
            Output = JToken.FromObject(_input.ReadLong().ToString());
        }

        public void Visit(IByteField field)
        {
            TraceLog(field);
            Output = JToken.FromObject(_input.ReadByte());
        }

        public void Visit(IStringField field)
        {
            TraceLog(field);
            var value = _input.ReadString();
            // A null string becomes an explicit JSON null token instead of being passed to
            // FromObject.
            Output = value != null ? JToken.FromObject(value) : JValue.CreateNull();
        }

        public void Visit(IEnumField field)
        {
            TraceLog(field);
            // The value is read before the metadata lookup, so the reader has already advanced
            // when either exception below is thrown.
            var value = _input.ReadEnum();
            var enumeration = _metadataService.GetEnumeration(field.Enumeration);
            if (enumeration == null)
            {
                throw new InvalidOperationException(string.Format("Provided type '{0}' not declared in metadata", field.Enumeration));
            }
                
            var entry = enumeration.Entries.FirstOrDefault(x => value == x.Value);
            if (entry == null)
            {
                throw new InvalidOperationException(string.Format("Provided value '{0}' not declared in metadata for enum '{1}'", value, field.Enumeration));
            }
                
            // The enum is emitted by its declared entry name, not its numeric value; a value
            // matching an entry named Buy yields the JSON string "Buy".
            Output = JToken.FromObject(entry.Name);
        }

        public void Visit(IMessageField field)
        {
            TraceLog(field);
            var message = _metadataService.GetMessage(field.Message);
            if (message == null)
            {
                throw new InvalidOperationException(string.Format("Provided type '{0}' not declared in metadata", field.Message));
            }
            var serialisedMessage = new JObject();
            foreach (var entryField in message.Fields)
            {
                try
                {
                    // The recursive visit reads the next field's bytes and overwrites Output,
                    // which is copied into the object before the next field is visited.
                    entryField.Accept(this);
                }
                catch (Exception e)
                {
                    // Wrapping at each level builds a chain of inner exceptions, so a failure deep
                    // inside nested messages names every enclosing field.
                    throw new InvalidOperationException(
                                                        string.Format(
                                                                      "Unable to translate field '{0}' of type '{1}' in message '{2}'",
                                                                      entryField.Name,
                                                                      entryField.GetType().Name,
                                                                      field.Message),
                                                        e);
                }
                // Keys get a lower-case first letter, so field "Price" becomes "price". A repeated
                // key overwrites the earlier value.
                serialisedMessage[JsonFieldNameHelper.Normalize(entryField.Name)] = Output;
            }

            Output = serialisedMessage;
        }

        public void Visit(ICollectionField field)
        {
            TraceLog(field);
            // Collections are encoded as an integer count followed by that many items. A count of
            // zero or below yields an empty array.
            var count = _input.ReadInteger();
            var array = new JArray();
            // Every item is read through the single Entry field definition.
            var itemField = field.Entry;
            for (int i = 0; i < count; i++)
            {
                try
                {
                    itemField.Accept(this);
                }
                catch (Exception e)
                {
                    throw new InvalidOperationException(
                                                        string.Format(
                                                                      "Unable to translate item {0} of type '{1}' in collection",
                                                                      i,
                                                                      itemField.GetType().Name),
                                                        e);
                }

                array.Add(Output);
            }

            Output = array;
        }

        public void Visit(IDateTimeField field)
        {
            TraceLog(field);
            var dateTime = _input.ReadDateTime();
            // The timestamp is wrapped in DateTimeDto, so its JSON shape follows that type's
            // serialization rather than a bare date value.
            var dto = new DateTimeDto
                      {
                          DateTime = dateTime
                      };
            Output = JToken.FromObject(dto);
        }

        public void Visit(IBlobField field)
        {
            TraceLog(field);
            Output = JToken.FromObject(_input.ReadBlob());
        }

        private static void TraceLog(IField field)
        {
            Log.TraceFormat("Translating field '{0}' of type '{1}'", field.Name, field.GetType().Name);
        }
    }
}
