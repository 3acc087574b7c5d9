/*
 * Enums carrying ProtoContract and ProtoEnum attributes for the handshake: the payload types used
 * while negotiating a protocol version, and the available serialization kinds. The Value in each
 * ProtoEnum attribute fixes that member's wire number, so changing a Value changes what is written
 * and read.
 */
using DB.ProtoBuf;

namespace BrariVan.Synapse.Messaging.Handshake
{
    [ProtoContract(Name = "HandshakePayloadType")]
    internal enum HandshakePayloadType
    {
        [ProtoEnum(Value = 0, Name = "ServerGreetingMessageType")]
        ServerGreetingMessageType,

        [ProtoEnum(Value = 1, Name = "ClientProtocolVersionMessageType")]
        ClientProtocolVersionMessageType,

        [ProtoEnum(Value = 2, Name = "VersionAcceptedMessageType")]
        VersionAcceptedMessageType,

        [ProtoEnum(Value = 3, Name = "VersionNotAcceptedMessageType")]
        VersionNotAcceptedMessageType,

        [ProtoEnum(Value = 4, Name = "ServerFaultedMessageType")]
        ServerFaultedMessageType
	}

    /// <summary>
    /// No explicit C# values are assigned, so Json through CefJson get the implicit values 0 to 3,
    /// which match their ProtoEnum values.
    /// </summary>
    [ProtoContract(Name = "SerializationKind")]
    internal enum SerializationKind
    {
        [ProtoEnum(Value = 0, Name = "Json")]
        Json,

        [ProtoEnum(Value = 1, Name = "VerboseJson")]
        VerboseJson,

        [ProtoEnum(Value = 2, Name = "Binary")]
        Binary,

        [ProtoEnum(Value = 3, Name = "CefJson")]
        CefJson
	}
}
