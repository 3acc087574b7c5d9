using System.Diagnostics.CodeAnalysis;

using DB.ProtoBuf;

// ReSharper disable InconsistentNaming
namespace BrariVan.Synapse.Messaging.Handshake
{
    /// <summary>
    ///     Available serialization kinds.
    /// </summary>
    [ProtoContract(Name = "SerializationKind")]
    internal enum SerializationKind
    {
        /// <summary>
        ///     Java Script Object Notation.
        /// </summary>
        [ProtoEnum(Name = "Json", Value = 0)]
        Json = 0,

        /// <summary>
        /// The numeric values in this file are part of the protobuf wire contract. Changing or
        /// reusing a number breaks peers that already send or expect it.
        /// </summary>
        [ProtoEnum(Name = "VerboseJson", Value = 1)]
        VerboseJson = 1,

        /// <summary>
        ///     Binary serialisation using protobuf-net.
        /// </summary>
        [ProtoEnum(Name = "Binary", Value = 2)]
        Binary = 2,

        [ProtoEnum(Name = "CefJson", Value = 3)]
        CefJson = 3
    }

    /// <summary>
    ///     Message of the handshake protocol exchanged between client and server within the data frame payload.
    /// </summary>
    [ProtoContract(Name = "HandshakePayloadType")]
    internal enum HandshakePayloadType
    {
        /// <summary>
        /// Handshake message kinds, numbered from zero with the server greeting. A new kind needs a
        /// new, unused value.
        /// </summary>
        [ProtoEnum(Name = "ServerGreetingMessageType", Value = 0)]
        ServerGreetingMessageType = 0,

        [ProtoEnum(Name = "ClientProtocolVersionMessageType", Value = 1)]
        ClientProtocolVersionMessageType = 1,

        [ProtoEnum(Name = "VersionAcceptedMessageType", Value = 2)]
        VersionAcceptedMessageType = 2,

        [ProtoEnum(Name = "VersionNotAcceptedMessageType", Value = 3)]
        VersionNotAcceptedMessageType = 3,

        [ProtoEnum(Name = "ServerFaultedMessageType", Value = 4)]
        ServerFaultedMessageType = 4
    }
}
// ReSharper restore InconsistentNaming
