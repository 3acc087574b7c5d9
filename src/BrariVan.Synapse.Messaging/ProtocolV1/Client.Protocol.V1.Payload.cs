/*
 * Protobuf enum contracts for version 1 payloads: discovery scope, fault kinds and the message
 * type tag. Every member pins its wire name and numeric value through ProtoEnum, so the numbers,
 * not the member order, define compatibility. PayloadMessageType groups its values by feature: 10
 * to 12 for authentication, 30 to 31 for action invocation, 40 to 43 for discovery, 50 to 56 for
 * streaming, and 98 and 99 for heartbeat and fault.
 */
using System;
using DB.ProtoBuf;

// ReSharper disable RedundantNameQualifier
namespace BrariVan.Synapse.Messaging.ProtocolV1
{
    [ProtoContract(Name = @"DiscoveryLocation")]
    internal enum DiscoveryLocation
    {
        [ProtoEnum(Name = @"None", Value = 0)]
        None = 0,

        [ProtoEnum(Name = @"Local", Value = 1)]
        Local = 1,

        [ProtoEnum(Name = @"Remote", Value = 2)]
        Remote = 2,

        /// <summary>
        /// Numerically 3 equals Local (1) combined with Remote (2), but the enum is not marked
        /// Flags.
        /// </summary>
        [ProtoEnum(Name = @"All", Value = 3)]
        All = 3
    }

    /// <summary>
    /// No member has value 0, so default(FaultType) is not a named member.
    /// </summary>
    [ProtoContract(Name = @"FaultType")]
    internal enum FaultType
    {
        [ProtoEnum(Name = @"InternalError", Value = 1)]
        InternalError = 1,

        [ProtoEnum(Name = @"RequestTargetUnavailable", Value = 2)]
        RequestTargetUnavailable = 2,
            
        [ProtoEnum(Name = @"TargetDisconnected", Value = 3)]
        TargetDisconnected = 3,
            
        [ProtoEnum(Name = @"TargetTimeout", Value = 4)]
        TargetTimeout = 4
    }

    [ProtoContract(Name = @"PayloadMessageType")]
    internal enum PayloadMessageType
    {
        // Authentication
        [ProtoEnum(Name = @"CredentialMessageType", Value = 10)]
        CredentialMessageType = 10,

        [ProtoEnum(Name = @"AuthenticationSucceededMessageType", Value = 11)]
        AuthenticationSucceededMessageType = 11,

        [ProtoEnum(Name = @"ReadyMessageType", Value = 12)]
        ReadyMessageType = 12,

        // Synapse Actions
        [ProtoEnum(Name = @"ActionInvocationRequestMessageType", Value = 30)]
        ActionInvocationRequestMessageType = 30,

        [ProtoEnum(Name = @"ActionInvocationResponseMessageType", Value = 31)]
        ActionInvocationResponseMessageType = 31,

        // Synapse Action Discovery
        [ProtoEnum(Name = @"DiscoverByApplicationRequestMessageType", Value = 40)]
        DiscoverByApplicationRequestMessageType = 40,

        /// <summary>
        /// Discovery requests use 40 to 42, and their response uses the single type 43.
        /// </summary>
        [ProtoEnum(Name = @"DiscoverByParametersRequestMessageType", Value = 41)]
        DiscoverByParametersRequestMessageType = 41,

        [ProtoEnum(Name = @"DiscoverByActionRequestMessageType", Value = 42)]
        DiscoverByActionRequestMessageType = 42,

        [ProtoEnum(Name = @"DiscoveryResponseMessageType", Value = 43)]
        DiscoveryResponseMessageType = 43,

        // Streaming
        [ProtoEnum(Name = @"StreamingRequestMessageType", Value = 50)]
        StreamingRequestMessageType = 50,

        [ProtoEnum(Name = @"StreamingSubscriptionMessageType", Value = 51)]
        StreamingSubscriptionMessageType = 51,

        [ProtoEnum(Name = @"StreamingSubscriptionReadyMessageType", Value = 52)]
        StreamingSubscriptionReadyMessageType = 52,

        [ProtoEnum(Name = @"StreamingCompleteMessageType", Value = 53)]
        StreamingCompleteMessageType = 53,

        [ProtoEnum(Name = @"StreamingDisposeMessageType", Value = 54)]
        StreamingDisposeMessageType = 54,

        [ProtoEnum(Name = @"StreamingDataMessageType", Value = 55)]
        StreamingDataMessageType = 55,
            
        [ProtoEnum(Name = @"StreamingDataProcessedMessageType", Value = 56)]
        StreamingDataProcessedMessageType = 56,

        // Other messages
        [ProtoEnum(Name = @"HeartbeatMessageType", Value = 98)]
        HeartbeatMessageType = 98,
            
        [ProtoEnum(Name = @"FaultMessageType", Value = 99)]
        FaultMessageType = 99
    }
}
