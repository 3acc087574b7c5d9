/*
 * An immutable unit of multi-machine traffic: a raw payload addressed from one application
 * instance to another, which the router uses to pick and feed the matching connection.
 */
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.Messaging.Server.MultiMachine
{
    internal sealed class MultiMachineInvocationMessage
    {
        public MultiMachineInvocationMessage(IApplicationInstanceReference source, IApplicationInstanceReference target, byte[] message)
        {
            Source = source;
            Target = target;
            Message = message;
        }

        public IApplicationInstanceReference Source { get; private set; }

        public IApplicationInstanceReference Target { get; private set; }

        public byte[] Message { get; private set; }

        public override string ToString()
        {
            // Reports the payload's length rather than its bytes.
            return $"Source: {Source}, Target: {Target}, Length: {Message.Length}";
        }
    }
}
