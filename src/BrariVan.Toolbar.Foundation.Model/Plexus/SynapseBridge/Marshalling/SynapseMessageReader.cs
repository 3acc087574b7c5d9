/*
 * Decodes a binary message into nested dictionaries and lists, using schema metadata to know which
 * fields to read and in what order. Read wraps the bytes in a reader and visits a synthetic root
 * message field. Each Visit overload reads one value from the shared reader and leaves it in
 * _data. Message and collection visits recurse into their inner fields and collect each child's
 * _data before the next read replaces it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrariVan.Synapse.Model.Fields;
using BrariVan.Synapse.Model.References;
using BrariVan.Synapse.Model.Visitors;
using BrariVan.Synapse.Serialization.Binary;
using BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge.Metadata;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge.Marshalling
{
    internal sealed class SynapseMessageReader : IFieldVisitor
    {
        private readonly SynapseMetadataDictionaryProvider _synapseMetadataDictionaryProvider;
        private BinaryFieldReader _reader = null!;
        /// <summary>
        /// Holds the value decoded by the most recent Visit; it is dynamic so Read can return the
        /// root map as a read-only dictionary.
        /// </summary>
        private dynamic _data = null!;

        public SynapseMessageReader(SynapseMetadataDictionaryProvider synapseMetadataDictionaryProvider)
        {
            _synapseMetadataDictionaryProvider = synapseMetadataDictionaryProvider;
        }

        public IReadOnlyDictionary<string, object> Read(IMessageReference messageReference, byte[] messageBytes)
        {
            using var stream = new MemoryStream(messageBytes);
            _reader = new BinaryFieldReader(stream);
            // A root message field wraps the reference, so the top-level message goes through the
            // same Visit(IMessageField) path as nested ones and leaves a dictionary in _data.
            new MessageField("Root", "", Enumerable.Empty<BrariVan.Synapse.Model.Attributes.IFieldAttribute>(), messageReference).Accept(this);
            return _data;
        }

        public void Visit(IBooleanField field)
        {
            _data = _reader.ReadBoolean();
        }

        public void Visit(IDoubleField field)
        {
            _data = _reader.ReadDouble();
        }

        public void Visit(IIntegerField field)
        {
            _data = _reader.ReadInteger();
        }

        public void Visit(ILongField field)
        {
            _data = _reader.ReadLong();
        }

        public void Visit(IByteField field)
        {
            _data = _reader.ReadByte();
        }

        public void Visit(IStringField field)
        {
            _data = _reader.ReadString();
        }

        public void Visit(IEnumField field)
        {
            // Shifts the value read down by one, so a value of 3 read from the stream becomes 2.
            _data = _reader.ReadEnum() - 1;
        }

        public void Visit(IMessageField field)
        {
            // The message layout comes from the provider's current metadata dictionary, looked up
            // with its SuperUser value.
            var message = _synapseMetadataDictionaryProvider.Current.GetMessage(field.Message, _synapseMetadataDictionaryProvider.Current.SuperUser);

            var map = new Dictionary<string, object>();
            foreach (var innerField in message.Fields)
            {
                // Fields are read in the order listed in the metadata, so this order must match
                // the order in which the bytes were written.
                innerField.Accept(this);
                map[innerField.Name] = _data;
            }

            _data = map;
        }

        public void Visit(ICollectionField field)
        {
            var list = new List<object>();
            // Collections start with an integer count; a count of zero or less leaves the list
            // empty.
            var count = _reader.ReadInteger();
            for (var i = 0; i < count; i++)
            {
                // The entry field describes the element type and is visited once for each element.
                field.Entry.Accept(this);
                list.Add(_data);
            }

            _data = list;
        }

        public void Visit(IDateTimeField field)
        {
            _data = _reader.ReadDateTime();
        }

        public void Visit(IBlobField field)
        {
            _data = _reader.ReadBlob();
        }
    }
}
