/*
 * Serializes a message into bytes. It looks up the message definition in the current metadata
 * dictionary, then lets a field visitor pull each value from the intent field reader and write it
 * with a BinaryFieldWriter. Fields are written in the order the definition lists them, into a
 * MemoryStream whose contents are returned.
 */
using System.IO;
using System.Linq;
using BrariVan.Toolbar.Opus.Service.Contracts;
using BrariVan.Synapse.Model.Fields;
using BrariVan.Synapse.Model.References;
using BrariVan.Synapse.Serialization.Binary;

namespace BrariVan.Toolbar.Opus.Service.Serialization {
    internal sealed class IntentSerializer : IIntentSerializer {
        #region ctors

        public IntentSerializer(IMetadataService metadataService) {
            _metadataService = metadataService;
        }

        #endregion

        #region Methods

        public byte[] Serialize(IMessageReference messageReference, IIntentFieldReader intentFieldReader) {

            using (var stream = new MemoryStream()) {
                // The definition is looked up as the dictionary's SuperUser.
                BrariVan.Synapse.Model.Entities.IMessage message = _metadataService.CurrentMetadataDictionary.GetMessage(messageReference, _metadataService.CurrentMetadataDictionary.SuperUser);

                var binaryFieldWriter =  new BinaryFieldWriter(stream);

                var visitor = new IntentSerializerFieldVisitor(intentFieldReader, binaryFieldWriter, _metadataService);

                foreach (IField field in message.Fields) {
                    field.Accept(visitor);

                }

                stream.Flush();
                return stream.ToArray();
            }

        }

        #endregion

        #region Implementation

        private readonly IMetadataService _metadataService;

        #endregion
    }

}
