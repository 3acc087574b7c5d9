/*
 * Serializes a dictionary of named values into protobuf wire bytes by walking a message described
 * in metadata with a field visitor. Write wraps the requested message in a synthetic root field
 * and visits it. Each message visit looks up that message's fields, numbers them by position and
 * writes a tag before dispatching to the matching Visit overload. The value being encoded, the
 * output stream and the coded writer live in instance fields. Nested messages and packed
 * collections swap these fields out and restore them, so calls on one instance must not overlap.
 * Absent values fall back to the field's default or a zero-like value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrariVan.Synapse.Model.Attributes;
using BrariVan.Synapse.Model.Entities;
using BrariVan.Synapse.Model.Fields;
using BrariVan.Synapse.Model.References;
using BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge.Metadata;
using BrariVan.Synapse.Model.Visitors;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using static Google.Protobuf.WireFormat;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge.Marshalling
{
    internal sealed class ProtobufMessageWriter
        : IFieldVisitor
    {
        private readonly SynapseMetadataDictionaryProvider _synapseMetadataDictionaryProvider;
        private readonly ProtobufWireTypeMapper _protoWireTypeMapper = new ProtobufWireTypeMapper();
        private CodedOutputStream _writer;
        private MemoryStream _stream;
        /// <summary>
        /// Holds the value the next Visit encodes; null means no value was supplied for that field.
        /// </summary>
        private dynamic _data;

        public ProtobufMessageWriter(SynapseMetadataDictionaryProvider synapseMetadataDictionaryProvider)
        {
            _synapseMetadataDictionaryProvider = synapseMetadataDictionaryProvider;
        }

        public byte[] Write(IMessageReference messageReference, IReadOnlyDictionary<string, object> data)
        {
            // The whole dictionary becomes the current value, so the root message visit reads its
            // fields from it.
            _data = data;

            using (_stream = new MemoryStream())
            using (_writer = new CodedOutputStream(_stream))
            {
                // Visit(IMessageField) recognizes the name "SerializationRoot" and skips the
                // length prefix, so the output is the bare message body.
                new MessageField("SerializationRoot", "", new IFieldAttribute[0], messageReference)
                    .Accept(this);
                // CodedOutputStream buffers internally, so it must be flushed before the stream's
                // bytes are read.
                _writer.Flush();
                return _stream.ToArray();
            }
        }

        public void Visit(IBooleanField field)
        {
            if (_data != null)
                _writer.WriteBool((bool) _data);
            else if (field.HasDefaultValue)
                _writer.WriteBool(field.DefaultValue);
            else
                _writer.WriteBool(false);
        }

        public void Visit(IDoubleField field)
        {
            if (_data != null)
                _writer.WriteDouble((double) _data);
            else if (field.HasDefaultValue)
                _writer.WriteDouble(field.DefaultValue);
            else
                _writer.WriteDouble(0);
        }

        public void Visit(IIntegerField field)
        {
            if (_data != null)
                _writer.WriteInt32((int) _data);
            else if (field.HasDefaultValue)
                _writer.WriteInt32(field.DefaultValue);
            else
                _writer.WriteInt32(0);
        }

        public void Visit(ILongField field)
        {
            if (_data != null)
                _writer.WriteInt64((long) _data);
            else if (field.HasDefaultValue)
                _writer.WriteInt64(field.DefaultValue);
            else
                _writer.WriteInt64(0L);
        }

        /// <summary>
        /// A byte is widened and written as an int32 varint.
        /// </summary>
        public void Visit(IByteField field)
        {
            if (_data != null)
                _writer.WriteInt32((byte) _data);
            else if (field.HasDefaultValue)
                _writer.WriteInt32(field.DefaultValue);
            else
                _writer.WriteInt32(0);
        }

        public void Visit(IStringField field)
        {
            if (_data != null)
                _writer.WriteString((string) _data);
            else if (field.HasDefaultValue)
                _writer.WriteString(field.DefaultValue);
            else
                _writer.WriteString(string.Empty);
        }

        public void Visit(IEnumField field)
        {
            if (_data != null)
            {
                _writer.WriteInt32((int) _data);
                return;
            }

            if (field.HasDefaultValue)
            {
                var enumeration = _synapseMetadataDictionaryProvider.Current
                    .GetEnumeration(field.Enumeration, _synapseMetadataDictionaryProvider.Current.SuperUser);
                // If no entry name matches the default, the first entry is used; First throws if
                // the enumeration has no entries.
                var defaultValue = enumeration.Entries.FirstOrDefault(x => x.Name.Equals(field.DefaultValue)) ??
                                   enumeration.Entries.First();
                // Entry values are shifted down by one, so an entry whose Value is 3 is written as
                // 2.
                _writer.WriteInt32(defaultValue.Value - 1);
                return;
            }

            var firstEntry = _synapseMetadataDictionaryProvider.Current
                .GetEnumeration(field.Enumeration, _synapseMetadataDictionaryProvider.Current.SuperUser)
                .Entries.First();
            _writer.WriteInt32(firstEntry.Value - 1);
        }

        public void Visit(IMessageField field)
        {
            // Non-null data must be a dictionary, or this cast throws; null becomes an empty
            // dictionary, so every field takes its default.
            var fieldsProvider = (IReadOnlyDictionary<string, object>) _data ?? new Dictionary<string, object>();

            var currentMetadata = _synapseMetadataDictionaryProvider.Current;
            var message = currentMetadata.GetMessage(field.Message, currentMetadata.SuperUser);

            if (message == null)
                throw new InvalidOperationException($"Cannot find synapse message {field.Message} in metadata");

            using (var messageStream = new MemoryStream())
            using (var messageWriter = new CodedOutputStream(messageStream))
            {
                // The nested body goes to its own buffer, so its length is known before it is
                // copied after the parent's length prefix.
                var previousMessageWriter = _writer;
                var previousDataStream = _stream;

                _writer = messageWriter;
                _stream = messageStream;

                // Field numbers are positional: the first field in message.Fields is 1, the second
                // is 2, and so on. Reordering the metadata changes the wire numbers.
                int fieldNumber = 0;
                foreach (var messageField in message.Fields)
                {
                    fieldNumber++;
                    // A missing key sets the value to null, which makes the visitor use the
                    // field's default.
                    _data = fieldsProvider.TryGetValue(messageField.Name, out var data) ? data : default(dynamic);
                    if (messageField is ICollectionField innerField)
                    {
                        // Collections write their own tags, so no tag is written here.
                        WriteRepeatedField(innerField.Entry, fieldNumber);
                        continue;
                    }

                    var wireType = _protoWireTypeMapper.Map(messageField);
                    _writer.WriteTag(fieldNumber, wireType);
                    messageField.Accept(this);
                }

                _writer.Flush();
                // After the flush, Position is the body size. For example, a single bool field set
                // to true gives a tag byte and a value byte, so the length is 2.
                if (!field.Name.Equals("SerializationRoot"))
                    previousMessageWriter.WriteLength((int) _writer.Position);
                // The parent's buffered tag and length must reach its stream before the body is
                // copied into that stream directly, or the bytes would come out of order.
                previousMessageWriter.Flush();
                _stream.Seek(0, SeekOrigin.Begin);
                _stream.CopyTo(previousDataStream);
                // Restores the parent writer so that the caller's remaining fields go to the outer
                // buffer.
                _writer = previousMessageWriter;
                _stream = previousDataStream;
            }
        }

        private void WriteRepeatedField(IField field, int fieldNum)
        {
            // It's needed to be sure it is cannot be a null
            var data = (_data as System.Collections.IEnumerable)?.Cast<object>() ?? new object[0];
            // Entries that the mapper classifies as length-delimited are written unpacked, with
            // one tag per element; all other entries are packed into one length-delimited block.
            if (_protoWireTypeMapper.Map(field) == WireType.LengthDelimited)
            {
                foreach (var d in data)
                {
                    _writer.WriteTag(fieldNum, WireType.LengthDelimited);
                    _data = d;
                    field.Accept(this);
                }

                return;
            }

            // In packed form there is one tag followed by the total byte length of all the
            // elements. Three ints 1, 2 and 3 each take one varint byte, so the length is 3. An
            // empty collection still writes the tag and a length of 0.
            _writer.WriteTag(fieldNum, WireType.LengthDelimited);
            using (var fieldStream = new MemoryStream())
            using (var fieldWriter = new CodedOutputStream(fieldStream))
            {
                var previousFieldWriter = _writer;
                var previousDataStream = _stream;

                _writer = fieldWriter;
                _stream = fieldStream;

                foreach (var d in data)
                {
                    _data = d;
                    field.Accept(this);
                }

                _writer.Flush();
                previousFieldWriter.WriteLength((int) _writer.Position);
                previousFieldWriter.Flush();
                _stream.Seek(0, SeekOrigin.Begin);
                _stream.CopyTo(previousDataStream);
                _writer = previousFieldWriter;
                _stream = previousDataStream;
            }
        }

        /// <summary>
        /// A collection whose entry is itself a collection reaches this overload through
        /// WriteRepeatedField and throws.
        /// </summary>
        public void Visit(ICollectionField field)
        {
            // Should never be executed because it is a special case of repeated fields
            throw new InvalidOperationException("Execution shouldn't reach this place");
        }

        public void Visit(IDateTimeField field)
        {
            DateTime value;
            if (_data != null)
                value = (DateTime) _data;
            else if (field.HasDefaultValue)
                value = field.DefaultValue;
            else
                value = new DateTime(0, DateTimeKind.Utc);

            // Timestamp.FromDateTime accepts only UTC-kind values, so local times are converted
            // first.
            if (value.Kind == DateTimeKind.Local)
                value = value.ToUniversalTime();

            var timestamp = Timestamp.FromDateTime(value);
            // WriteMessage writes a length prefix followed by the Timestamp's fields, which
            // matches a length-delimited tag.
            _writer.WriteMessage(timestamp);
        }

        public void Visit(IBlobField field)
        {
            // ByteString.CopyFrom copies the array, so later changes to the source array do not
            // affect the output.
            if (_data != null)
                _writer.WriteBytes(ByteString.CopyFrom((byte[]) _data));
            else if (field.HasDefaultValue)
                _writer.WriteBytes(ByteString.CopyFrom(field.DefaultValue));
            else
                _writer.WriteBytes(ByteString.Empty);
        }
    }
}
