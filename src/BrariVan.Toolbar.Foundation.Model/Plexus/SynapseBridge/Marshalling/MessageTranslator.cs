/*
 * Converts message bytes between the Plexus protobuf encoding and the Synapse encoding. Each
 * direction decodes the bytes into a field-name dictionary with one reader, then re-encodes that
 * dictionary with the matching writer. Both reader and writer draw on the shared metadata
 * provider. The message map resolves names between the two sides, and an unmapped name raises
 * InvalidOperationException before any bytes are read.
 */
using System;
using BrariVan.Synapse.Model.References;
using BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge.Metadata;
using Plexus;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge.Marshalling
{
    internal sealed class MessageTranslator
    {
        private static readonly ILogger Log = LogManager.GetLogger<MessageTranslator>();

        private readonly SynapseMetadataDictionaryProvider _synapseMetadataDictionaryProvider;
        private readonly SynapseMessageMap _synapseMessageMap;

        public MessageTranslator(
            SynapseMetadataDictionaryProvider synapseMetadataDictionaryProvider,
            SynapseMessageMap synapseMessageMap)
        {
            _synapseMetadataDictionaryProvider = synapseMetadataDictionaryProvider;
            _synapseMessageMap = synapseMessageMap;
        }

        public byte[] TranslatePlexusToSynapse(
            IMessageReference messageReference,
            byte[] plexusMessageBytes)
        {
            // Readers keep per-read state in fields, so a new one is built for every call.
            var reader = new ProtobufMessageReader(_synapseMetadataDictionaryProvider);
            var message = reader.Read(messageReference, plexusMessageBytes);

            var writer = new SynapseMessageWriter(_synapseMetadataDictionaryProvider);
            return writer.Write(messageReference, message);
        }

        public byte[] TranslatePlexusToSynapse(
            string plexusMessageName,
            byte[] plexusMessageBytes)
        {
            if (!_synapseMessageMap.TryGetByPlexusName(plexusMessageName, out var mapping))
            {
                throw new InvalidOperationException("Cannot find mapping for plexus message " + plexusMessageName);
            }

            // Resolves the Plexus name to its mapped Synapse name and translates under that name.
            return TranslatePlexusToSynapse(mapping.SynapseName, plexusMessageBytes);
        }

        public byte[] TranslateSynapseToPlexus(
            IMessageReference synapseMessageReference,
            byte[] synapseMessageBytes)
        {
            // The mapping only confirms that the Synapse message is mapped; the translation itself
            // uses the Synapse reference for both reading and writing.
            if (!_synapseMessageMap.TryGetBySynapseName(synapseMessageReference, out var mapping))
            {
                throw new InvalidOperationException($"Cannot find mapping for synapse message {synapseMessageReference}");
            }

            var reader = new SynapseMessageReader(_synapseMetadataDictionaryProvider);
            var message = reader.Read(synapseMessageReference, synapseMessageBytes);

            var writer = new ProtobufMessageWriter(_synapseMetadataDictionaryProvider);
            return writer.Write(synapseMessageReference, message);
        }
    }
}
