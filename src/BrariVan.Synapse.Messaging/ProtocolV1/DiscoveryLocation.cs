/*
 * Protobuf-contract enum naming where discovery looks: nowhere, locally, remotely, or everywhere.
 * Its wire values are fixed at 0 to 3.
 */
using DB.ProtoBuf;

// ReSharper disable InconsistentNaming
namespace BrariVan.Synapse.Messaging.ProtocolV1
{
    [ProtoContract(Name = "DiscoveryLocation")]
    internal enum DiscoveryLocation
    {
        [ProtoEnum(Name = "None", Value = 0)]
        None = 0,

        [ProtoEnum(Name = "Local", Value = 1)]
        Local = 1,

        [ProtoEnum(Name = "Remote", Value = 2)]
        Remote = 2,

        [ProtoEnum(Name = "All", Value = 3)]
        All = 3
    }
}
// ReSharper restore InconsistentNaming
