/*
 * Protobuf-contract enum of fault kinds carried in fault messages. Values run from 1 to 4 with no
 * member for 0, and BaseInvocationContext uses TargetTimeout when an invocation times out.
 */
using DB.ProtoBuf;

// ReSharper disable InconsistentNaming
namespace BrariVan.Synapse.Messaging.ProtocolV1
{
    [ProtoContract(Name = "FaultType")]
    internal enum FaultType
    {
        [ProtoEnum(Name = "InternalError", Value = 1)]
        InternalError = 1,

        [ProtoEnum(Name = "RequestTargetUnavailable", Value = 2)]
        RequestTargetUnavailable = 2,

        [ProtoEnum(Name = "TargetDisconnected", Value = 3)]
        TargetDisconnected = 3,

        [ProtoEnum(Name = "TargetTimeout", Value = 4)]
        TargetTimeout = 4
    }
}
// ReSharper restore InconsistentNaming
