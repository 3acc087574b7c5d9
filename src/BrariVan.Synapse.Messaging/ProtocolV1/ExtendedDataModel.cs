/*
 * Protocol enums carrying ProtoContract and ProtoEnum attributes: where discovery looks, the
 * categories of fault, and the numbers for payload message types. Payload numbers fall into
 * blocks: 10 to 12 for credentials, authentication and readiness, 30 and 31 for action invocation,
 * 40 to 43 for discovery, 50 to 56 for streaming, and 98 and 99 for heartbeat and fault. Each
 * explicit C# value equals its ProtoEnum value, so casting a member to int gives the number
 * declared in its attribute.
 */
using DB.ProtoBuf;

namespace BrariVan.Synapse.Messaging.ProtocolV1
{
    /// <summary>
    /// None is 0, so an unassigned DiscoveryLocation is None. All is its own member with value 3
    /// rather than a combination of flags: 1 | 2 also gives 3, but the enum has no Flags attribute.
    /// </summary>
    [ProtoContract(Name = "DiscoveryLocation")]
    internal enum DiscoveryLocation
    {
        [ProtoEnum(Value = 0, Name = "None")]
        None,

        [ProtoEnum(Value = 1, Name = "Local")]
        Local,

        [ProtoEnum(Value = 2, Name = "Remote")]
        Remote,

        [ProtoEnum(Value = 3, Name = "All")]
        All
	}

    /// <summary>
    /// FaultType has no zero member, so a default FaultType of 0 matches none of its named members.
    /// </summary>
    [ProtoContract(Name = "FaultType")]
    internal enum FaultType
    {
        [ProtoEnum(Value = 1, Name = "InternalError")]
        InternalError = 1,

        [ProtoEnum(Value = 2, Name = "RequestTargetUnavailable")]
        RequestTargetUnavailable = 2,

        [ProtoEnum(Value = 3, Name = "TargetDisconnected")]
        TargetDisconnected = 3,

        [ProtoEnum(Value = 4, Name = "TargetTimeout")]
        TargetTimeout = 4
	}

    /// <summary>
    /// The numbering has gaps between blocks, so values such as 13, 32 or 44 match no member.
    /// </summary>
    [ProtoContract(Name = "PayloadMessageType")]
    internal enum PayloadMessageType
    {
        [ProtoEnum(Value = 10, Name = "CredentialMessageType")]
        CredentialMessageType = 10,

        [ProtoEnum(Value = 11, Name = "AuthenticationSucceededMessageType")]
        AuthenticationSucceededMessageType = 11,

        [ProtoEnum(Value = 12, Name = "ReadyMessageType")]
        ReadyMessageType = 12,

        [ProtoEnum(Value = 30, Name = "ActionInvocationRequestMessageType")]
        ActionInvocationRequestMessageType = 30,

        [ProtoEnum(Value = 31, Name = "ActionInvocationResponseMessageType")]
        ActionInvocationResponseMessageType = 31,

        [ProtoEnum(Value = 40, Name = "DiscoverByApplicationRequestMessageType")]
        DiscoverByApplicationRequestMessageType = 40,

        [ProtoEnum(Value = 41, Name = "DiscoverByParametersRequestMessageType")]
        DiscoverByParametersRequestMessageType = 41,

        [ProtoEnum(Value = 42, Name = "DiscoverByActionRequestMessageType")]
        DiscoverByActionRequestMessageType = 42,

        [ProtoEnum(Value = 43, Name = "DiscoveryResponseMessageType")]
        DiscoveryResponseMessageType = 43,

        /// <summary>
        /// The seven streaming types take consecutive values from 50 (StreamingRequestMessageType)
        /// to 56 (StreamingDataProcessedMessageType).
        /// </summary>
        [ProtoEnum(Value = 50, Name = "StreamingRequestMessageType")]
        StreamingRequestMessageType = 50,

        [ProtoEnum(Value = 51, Name = "StreamingSubscriptionMessageType")]
        StreamingSubscriptionMessageType = 51,

        [ProtoEnum(Value = 52, Name = "StreamingSubscriptionReadyMessageType")]
        StreamingSubscriptionReadyMessageType = 52,

        [ProtoEnum(Value = 53, Name = "StreamingCompleteMessageType")]
        StreamingCompleteMessageType = 53,

        [ProtoEnum(Value = 54, Name = "StreamingDisposeMessageType")]
        StreamingDisposeMessageType = 54,

        [ProtoEnum(Value = 55, Name = "StreamingDataMessageType")]
        StreamingDataMessageType = 55,

        [ProtoEnum(Value = 56, Name = "StreamingDataProcessedMessageType")]
        StreamingDataProcessedMessageType = 56,

        [ProtoEnum(Value = 98, Name = "HeartbeatMessageType")]
        HeartbeatMessageType = 98,

        [ProtoEnum(Value = 99, Name = "FaultMessageType")]
        FaultMessageType = 99
	}
}
