using System.Diagnostics.CodeAnalysis;

using DB.ProtoBuf;

// ReSharper disable InconsistentNaming
namespace BrariVan.Synapse.Messaging.MultiMachine
{
    /// <summary>
    /// Protobuf discriminator for inter-host messages. Its values go on the wire, so existing
    /// numbers must stay fixed.
    /// </summary>
    [ProtoContract(Name = "MultiMachineMessageType")]
    internal enum MultiMachineMessageType
    {
        /// <summary>
        ///     Inter-host invocation request/response message.
        /// </summary>
        [ProtoEnum(Name = "InvocationMessage", Value = 0)]
        InvocationMessage = 0,

        /// <summary>
        ///     Inter-host broker info message.
        /// </summary>
        [ProtoEnum(Name = "BrokerInfoMessage", Value = 1)]
        BrokerInfoMessage = 1
    }
}
// ReSharper restore InconsistentNaming
