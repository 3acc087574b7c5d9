/*
 * Protobuf enum contracts for the handshake. Each member carries an explicit wire name and value,
 * so renaming a member does not change the encoding, but changing a Value does.
 * HandshakePayloadType tags the handshake messages. SerializationKind lists the four serialization
 * formats that can be named.
 */
using BrariVan.Synapse.Messaging.ProtocolV1;
using DB.ProtoBuf;

namespace BrariVan.Synapse.Messaging.Handshake
{
    /// <summary>
    /// Zero is ServerGreetingMessageType, so an unset enum field decodes as the greeting type.
    /// </summary>
    [ProtoContract(Name = @"HandshakePayloadType")]
    internal enum HandshakePayloadType
    {
        [ProtoEnum(Name = @"ServerGreetingMessageType", Value = 0)]
        ServerGreetingMessageType = 0,

        [ProtoEnum(Name = @"ClientProtocolVersionMessageType", Value = 1)]
        ClientProtocolVersionMessageType = 1,

        [ProtoEnum(Name = @"VersionAcceptedMessageType", Value = 2)]
        VersionAcceptedMessageType = 2,

        [ProtoEnum(Name = @"VersionNotAcceptedMessageType", Value = 3)]
        VersionNotAcceptedMessageType = 3,

        [ProtoEnum(Name = @"ServerFaultedMessageType", Value = 4)]
        ServerFaultedMessageType = 4
    }

    [ProtoContract(Name = @"SerializationKind")]
    internal enum SerializationKind
    {
        [ProtoEnum(Name = @"Json", Value = 0)]
        Json = 0,

        [ProtoEnum(Name = @"VerboseJson", Value = 1)]
        VerboseJson = 1,

        [ProtoEnum(Name = @"Binary", Value = 2)]
        Binary = 2,

        [ProtoEnum(Name = @"CefJson", Value = 3)]
        CefJson = 3
    }
}
