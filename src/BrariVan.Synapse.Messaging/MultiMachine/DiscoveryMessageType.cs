using System.Diagnostics.CodeAnalysis;

using DB.ProtoBuf;

// ReSharper disable InconsistentNaming
namespace BrariVan.Synapse.Messaging.MultiMachine
{
    /// <summary>
    /// Application presence events exchanged between brokers. Values are serialised by protobuf, so
    /// they must stay stable, and new kinds need unused numbers.
    /// </summary>
    [ProtoContract(Name = "DiscoveryMessageType")]
    internal enum DiscoveryMessageType
    {
        /// <summary>
        ///     Applicatoin connected message.
        /// </summary>
        [ProtoEnum(Name = "Connected", Value = 0)]
        Connected = 0,

        /// <summary>
        ///     Ping message.
        /// </summary>
        [ProtoEnum(Name = "Ping", Value = 1)]
        Ping = 1,

        /// <summary>
        ///     Connection was updated, e.g. can be QoS changed.
        /// </summary>
        [ProtoEnum(Name = "Update", Value = 2)]
        Update = 2,

        /// <summary>
        ///     Applicatoin disconnected.
        /// </summary>
        [ProtoEnum(Name = "Disconnected", Value = 3)]
        Disconnected = 3
    }
}
// ReSharper restore InconsistentNaming
