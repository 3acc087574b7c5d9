/*
 * Assigns each protocol message kind a fixed numeric code that ProtoBuf writes on the wire, so the
 * code a message carries decides how it is read. Codes are grouped in bands by purpose:
 * authentication in the tens, point-to-point invocation in the thirties, discovery in the forties,
 * streaming in the fifties, and heartbeat and fault at 98 and 99.
 */
using DB.ProtoBuf;

namespace BrariVan.Synapse.Messaging.ProtocolV1
{
    /// <summary>
    /// The explicit contract name and each ProtoEnum Name and Value set the serialized form apart
    /// from the C# identifiers, so changing a Value changes the code that peers see.
    /// </summary>
    [ProtoContract(Name = "PayloadMessageType")]
    internal enum PayloadMessageType
    {
        #region Authentication messages 10-19

        [ProtoEnum(Name = "CredentialMessageType", Value = 10)]
        CredentialMessageType = 10,

        [ProtoEnum(Name = "AuthenticationSucceededMessageType", Value = 11)]
        AuthenticationSucceededMessageType = 11,

        [ProtoEnum(Name = "ReadyMessageType", Value = 12)]
        ReadyMessageType = 12,

        #endregion

        #region Point-to-Point messages 30-39

        [ProtoEnum(Name = "ActionInvocationRequestMessageType", Value = 30)]
        ActionInvocationRequestMessageType = 30,

        [ProtoEnum(Name = "ActionInvocationResponseMessageType", Value = 31)]
        ActionInvocationResponseMessageType = 31,


        #endregion

        #region Discovery messages 40-49

        [ProtoEnum(Name = "DiscoverByApplicationRequestMessageType", Value = 40)]
        DiscoverByApplicationRequestMessageType = 40,

        [ProtoEnum(Name = "DiscoverByParametersRequestMessageType", Value = 41)]
        DiscoverByParametersRequestMessageType = 41,

        [ProtoEnum(Name = "DiscoverByActionRequestMessageType", Value = 42)]
        DiscoverByActionRequestMessageType = 42,

        [ProtoEnum(Name = "DiscoveryResponseMessageType", Value = 43)]
        DiscoveryResponseMessageType = 43,


        #endregion

        #region Streaming messages 50-60

        /// <summary>
        /// The streaming band is declared as 50-60, but only 50 through 56 are taken, which leaves
        /// 57-60 free.
        /// </summary>
        [ProtoEnum(Name = "StreamingRequestMessageType", Value = 50)]
        StreamingRequestMessageType = 50,

        [ProtoEnum(Name = "StreamingSubscriptionMessageType", Value = 51)]
        StreamingSubscriptionMessageType = 51,

        [ProtoEnum(Name = "StreamingSubscriptionReadyMessageType", Value = 52)]
        StreamingSubscriptionReadyMessageType = 52,

        [ProtoEnum(Name = "StreamingCompleteMessageType", Value = 53)]
        StreamingCompleteMessageType = 53,

        [ProtoEnum(Name = "StreamingDisposeMessageType", Value = 54)]
        StreamingDisposeMessageType = 54,

        [ProtoEnum(Name = "StreamingDataMessageType", Value = 55)]
        StreamingDataMessageType = 55,

        [ProtoEnum(Name = "StreamingDataProcessedMessageType", Value = 56)]
        StreamingDataProcessedMessageType = 56,

        #endregion

        #region 90s messages

        /// <summary>
        /// Heartbeat and fault sit apart at 98 and 99, outside the purpose bands above.
        /// </summary>
        [ProtoEnum(Name = "HeartbeatMessageType", Value = 98)]
        HeartbeatMessageType = 98,

        [ProtoEnum(Name = "FaultMessageType", Value = 99)]
        FaultMessageType = 99

        #endregion
    }

}
