/*
 * Decodes protobuf bytes into nested dictionaries keyed by Synapse field name, using the Synapse
 * metadata for a message reference to interpret each field number. Read wraps the root in a
 * MessageField and walks it as a field visitor. Each Visit method reads one value from the shared
 * CodedInputStream and leaves it in _result, which the caller picks up at once. Nested messages
 * narrow _limit to their length-prefixed span and restore it afterwards, so the stream position
 * and _limit together mark where the current message ends. Reads on one instance must not overlap,
 * since they share these fields.
 */
using System;
using System.Collections.Generic;
using BrariVan.Synapse.Model.Attributes;
using BrariVan.Synapse.Model.Fields;
using BrariVan.Synapse.Model.References;
using BrariVan.Synapse.Model.Visitors;
using BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge.Metadata;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge.Marshalling
{
    internal sealed class ProtobufMessageReader : IFieldVisitor
    {
        private readonly SynapseMetadataDictionaryProvider _synapseMetadataDictionaryProvider;

        /// <summary>
        /// Set only by Read; every Visit method assumes it is non-null.
        /// </summary>
        private CodedInputStream? _reader;
        private object? _result;
        private readonly ProtobufWireTypeMapper _protoWireTypeMapper = new ProtobufWireTypeMapper();

        /// <summary>
        /// Absolute stream position where the current message ends; long.MaxValue for the root,
        /// which stops instead at tag 0 or end of input.
        /// </summary>
        private long _limit = long.MaxValue;

        public ProtobufMessageReader(SynapseMetadataDictionaryProvider synapseMetadataDictionaryProvider)
        {
            _synapseMetadataDictionaryProvider = synapseMetadataDictionaryProvider;
        }
        
        public IReadOnlyDictionary<string, object> Read(IMessageReference messageReference, byte[] bytes)
        {
            using var reader = _reader = new CodedInputStream(bytes);
            var messageField = new MessageField("Root", "", Array.Empty<IFieldAttribute>(), messageReference);
            // Reset on each call, because an exception inside a nested message would otherwise
            // leave a narrowed limit from the previous read.
            _limit = long.MaxValue;
            messageField.Accept(this);
            return (IReadOnlyDictionary<string, object>)_result!;
        }

        public void Visit(IBooleanField field)
        {
            _result = _reader!.ReadBool();
        }

        public void Visit(IDoubleField field)
        {
            _result = _reader!.ReadDouble();
        }

        public void Visit(IIntegerField field)
        {
            _result = _reader!.ReadInt32();
        }

        public void Visit(ILongField field)
        {
            _result = _reader!.ReadInt64();
        }
        
        public void Visit(IByteField field)
        {
            // Bytes travel as varint int32 and the cast keeps the low 8 bits, e.g. 300 becomes 44.
            _result = (byte)_reader!.ReadInt32();
        }

        public void Visit(IStringField field)
        {
            _result = _reader!.ReadString();
        }

        public void Visit(IEnumField field)
        {
            // Enums come back as their numeric value, not as names.
            _result = _reader!.ReadInt32();
        }

        public void Visit(IMessageField field)
        {
            var result = new Dictionary<string, object?>();

            var message = _synapseMetadataDictionaryProvider.Current.GetMessage(field.Message, _synapseMetadataDictionaryProvider.Current.SuperUser);

            if (message == null) {
                throw new InvalidOperationException($"Cannot find message {field.Message} in Synapse metadata. " +
                    $"Please check mapping PlexusMessageMap.xml and ensure the message is defined in MetadataRepository.xml.");
            }

            // Build lookup from field number (1-based index within message) to field
            var fieldByNumber = new Dictionary<int, IField>();
            // Field numbers are positional: the third field in metadata order is expected under
            // protobuf field number 3, so reordering the metadata fields changes which wire
            // numbers map where.
            var fieldIndex = 0;
            foreach (var f in message.Fields)
            {
                fieldIndex++;
                fieldByNumber[fieldIndex] = f;
            }

            // Read until we reach the limit or end of stream (tag 0).
            while (_reader!.Position < _limit)
            {
                var tag = _reader.ReadTag();
                // ReadTag returns 0 once the input is exhausted.
                if (tag == 0) break; // End of message/stream
                var protoFieldNumber = WireFormat.GetTagFieldNumber(tag);

                if (!fieldByNumber.TryGetValue(protoFieldNumber, out var targetField))
                {
                    // Unknown field numbers are skipped along with their value bytes.
                    _reader.SkipLastField();
                    continue;
                }

                var isPacked = false;
                IField protoField;
                // Entries whose wire type is not length-delimited (numbers, bools, enums) arrive
                // packed in one length-delimited block; strings, blobs and messages arrive one per
                // tag, and isPacked marks that case so each occurrence is appended to a list.
                if (targetField is ICollectionField collectionField)
                {
                    protoField = collectionField.Entry;

                    if (_protoWireTypeMapper.Map(protoField) != WireFormat.WireType.LengthDelimited)
                    {
                        ReadPackedCollectionField(protoField, tag);
                        // A later packed block for the same field replaces the earlier list
                        // instead of merging with it.
                        result[targetField.Name] = _result;
                        continue;
                    }
                    isPacked = true;
                }
                else
                {
                    protoField = targetField;
                }

                if (protoField is IMessageField)
                {
                    var oldLimit = _limit;
                    // E.g. length 5 read at position 10 gives limit 15; the nested Visit reads
                    // tags until position 15, then the outer limit is restored.
                    var length = _reader.ReadLength();
                    _limit = _reader.Position + length;
                    protoField.Accept(this);
                    _limit = oldLimit;
                }
                else
                {
                    protoField.Accept(this);
                }

                if (isPacked)
                {
                    if (!result.TryGetValue(targetField.Name, out var value))
                    {
                        value = new List<object?>();
                    }
                    ((List<object?>)value!).Add(_result);
                    result[targetField.Name] = value;
                }
                else
                {
                    // A plain field seen more than once keeps only its last value.
                    result[targetField.Name] = _result;
                }
            }
            _result = result;
        }

        /// <summary>
        /// Reads a length prefix, then entries until the block ends; e.g. a block of length 3
        /// holding varints 1, 2, 3 yields the list [1, 2, 3].
        /// </summary>
        private void ReadPackedCollectionField(IField field, uint tag)
        {
            var result = new List<object?>();

            var length = _reader!.ReadLength();
            var limit = _reader.Position + length;
            while (_reader.Position < limit)
            {
                field.Accept(this);
                result.Add(_result);
            }

            _result = result;
        }

        public void Visit(ICollectionField field)
        {
            // Collection fields are decoded inside Visit(IMessageField) and are never dispatched
            // here.
            throw new InvalidOperationException("Execution shouldn't reach this place");
        }

        public void Visit(IDateTimeField field)
        {
            var timestamp = new Timestamp();
            _reader!.ReadMessage(timestamp);
            // The Timestamp is read as a length-delimited message and returned as a UTC DateTime.
            _result = timestamp.ToDateTime().ToUniversalTime();
        }

        public void Visit(IBlobField field)
        {
            // An absent byte string yields an empty array rather than null.
            _result = _reader!.ReadBytes()?.ToByteArray() ?? new byte[0];
        }
    }
}
