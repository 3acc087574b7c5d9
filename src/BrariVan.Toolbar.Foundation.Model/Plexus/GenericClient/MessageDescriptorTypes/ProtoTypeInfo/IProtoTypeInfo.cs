/*
 * Describes one protobuf type for coding without a fixed schema. It decodes from an IDecodeContext
 * into a JToken, encodes a JToken into an IEncodeContext, and reports its wire type and default
 * token.
 */
using Google.Protobuf;
using static Google.Protobuf.WireFormat;
using Newtonsoft.Json.Linq;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.GenericClient.MessageDescriptorTypes.ProtoTypeInfo
{
	public interface IProtoTypeInfo
	{
		string FullName { get; }
		JToken Decode(IDecodeContext reader);
		void Encode(JToken source, IEncodeContext target);

		WireType WireType { get; }
		bool IsMessageType { get; }
		JToken DefaultToken { get; }
	}
}
