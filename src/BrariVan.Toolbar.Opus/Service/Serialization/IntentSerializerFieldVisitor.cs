/*
 * Serializes intent data into binary form by walking field metadata. For each visited field, it
 * reads the matching value from the intent field reader and writes it with the binary writer.
 * Message and collection fields instead open a disposable scope from the reader and visit their
 * inner fields recursively inside it. As a result, nested reads and writes happen within that
 * scope in the same order as the metadata lists the fields.
 */
using System.Linq;
using BrariVan.Toolbar.Opus.Service.Contracts;
using BrariVan.Synapse.Model.Fields;
using BrariVan.Synapse.Model.Visitors;
using BrariVan.Synapse.Serialization.Binary;

namespace BrariVan.Toolbar.Opus.Service.Serialization
{
    internal sealed class IntentSerializerFieldVisitor : IFieldVisitor
    {
        private readonly IIntentFieldReader _intentFieldReader;
        private readonly BinaryFieldWriter _binaryFieldWriter;
        private readonly IMetadataService _metadataService;

        public IntentSerializerFieldVisitor(IIntentFieldReader intentFieldReader, BinaryFieldWriter binaryFieldWriter, IMetadataService metadataService)
        {
            _intentFieldReader = intentFieldReader;
            _binaryFieldWriter = binaryFieldWriter;
            _metadataService = metadataService;
        }

        public void Visit(IBooleanField field)
        {
            _binaryFieldWriter.Write(_intentFieldReader.Read(field));
        }

        public void Visit(IDoubleField field)
        {
            _binaryFieldWriter.Write(_intentFieldReader.Read(field));
        }

        public void Visit(IIntegerField field)
        {
            _binaryFieldWriter.Write(_intentFieldReader.Read(field));
        }

        public void Visit(ILongField field)
        {
            _binaryFieldWriter.Write(_intentFieldReader.Read(field));
        }

        public void Visit(IByteField field)
        {
            _binaryFieldWriter.Write(_intentFieldReader.Read(field));
        }

        public void Visit(IStringField field)
        {
            _binaryFieldWriter.Write(_intentFieldReader.Read(field));
        }

        public void Visit(IEnumField field)
        {
            _binaryFieldWriter.Write(_intentFieldReader.Read(field));
        }

        public void Visit(IMessageField field)
        {
            // The scope is disposed only after every field of the message has been visited. The
            // message's fields come from the current metadata dictionary, looked up with that
            // dictionary's SuperUser value.
            using (_intentFieldReader.Read(field))
            {
                var message = _metadataService.CurrentMetadataDictionary.GetMessage(field.Message, _metadataService.CurrentMetadataDictionary.SuperUser);
                foreach (var complexField in message.Fields)
                {
                    complexField.Accept(this);
                }
            }
        }

        public void Visit(ICollectionField field)
        {
            // The reader reports how many values the intent holds, and the entry field is repeated
            // that many times. Three values therefore write a collection of three entries, each
            // serialized by visiting the same entry field inside the scope.
            using (_intentFieldReader.Read(field, out var intentKeyValuesCount))
            {
                var entry = field.Entry;
                _binaryFieldWriter.WriteCollection(Enumerable.Repeat(entry, intentKeyValuesCount), s => s.Accept(this));
            }
        }

        public void Visit(IDateTimeField field)
        {
            _binaryFieldWriter.Write(_intentFieldReader.Read(field));
        }

        public void Visit(IBlobField field)
        {
            _binaryFieldWriter.Write(_intentFieldReader.Read(field));
        }
    }
}
