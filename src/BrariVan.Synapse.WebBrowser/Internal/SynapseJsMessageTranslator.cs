/*
 * Translates messages between JSON and the binary format by walking a message's field tree with a
 * visitor. Each direction wraps the message reference in a root MessageField with no attributes
 * and has it accept a visitor that reads one form and writes the other, resolving nested
 * definitions through the metadata service. Any failure is rethrown as an
 * InvalidOperationException that names the message reference.
 */
using System;
using System.IO;

using Common.Logging;

using BrariVan.Synapse.Model.Attributes;
using BrariVan.Synapse.Model.Fields;
using BrariVan.Synapse.Model.References;
using BrariVan.Synapse.Serialization.Binary;

using Newtonsoft.Json.Linq;

namespace BrariVan.Synapse.WebBrowser.Internal
{
	sealed class SynapseJsMessageTranslator : ISynapseJsMessageTranslator
	{
		private static readonly ILog Log = LogManager.GetLogger(typeof(SynapseJsMessageTranslator));

		private readonly ISynapseJsMetadataService _metadataService;

		public SynapseJsMessageTranslator(ISynapseJsMetadataService metadataService)
		{
			_metadataService = metadataService;
		}

		public byte[] Convert(JObject jsonMessage, IMessageReference messageReference)
		{
			Log.InfoFormat("Converting message '{0}' from json to binary", messageReference);
			try
			{
				using (var binaryStream = new MemoryStream())
				{
					var message = new MessageField("root", "root", new IFieldAttribute[0], messageReference);
					using (var visitor = new JsonToBinaryTranslationFieldVisitor(jsonMessage, new BinaryFieldWriter(binaryStream), _metadataService))
					{
						message.Accept(visitor);
					}
					// Read after the inner using block ends, so the visitor's disposal has already
					// run before the bytes are copied out.
					return binaryStream.ToArray();
				}
			}
			catch (Exception ex)
			{
				throw new InvalidOperationException($"Failed to convert message '{messageReference}' from json to binary", ex);
			}
		}

		public JObject Convert(byte[] binaryMessage, IMessageReference messageReference)
		{
			Log.InfoFormat("Converting message '{0}' from binary to json", messageReference);
			try
			{
				using (var memoryStream = new MemoryStream(binaryMessage))
				{
					var visitor = new BinaryToJsonTranslationFieldVisitor(new BinaryFieldReader(memoryStream), _metadataService);
					var fields = new MessageField("root", "root", new IFieldAttribute[0], messageReference);
					fields.Accept(visitor);
					// The cast expects the root to produce a JSON object; any other token type
					// throws and is wrapped below.
					return (JObject)visitor.Output;
				}
			}
			catch (Exception ex)
			{
				throw new InvalidOperationException($"Failed to convert message '{messageReference}' from binary to json", ex);
			}
		}
	}
}
