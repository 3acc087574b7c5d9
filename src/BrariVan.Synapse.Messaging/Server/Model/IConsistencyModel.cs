/*
 * Checks traffic against metadata. It checks a message's data against its reference and
 * serialization info, resolves a target action's metadata for a source and target application, and
 * ensures that an application is enabled and that an action supports streaming.
 */
using BrariVan.Synapse.Model.Entities;
using BrariVan.Synapse.Model.References;
using BrariVan.Synapse.Serialization;

namespace BrariVan.Synapse.Messaging.Server.Model
{
    internal interface IConsistencyModel
    {
        void CheckMessage(IApplicationReference reference, IMessageReference messageReference,
            SerializationInfo serializationInfo, byte[] data);

        IAction GetTargetActionMetadata(IApplicationReference sourceApplication, IApplicationReference targetApplication,
            IActionReference action);

        void EnsureApplicationEnabled(IApplicationReference application);

        void EnsureStreaming(IAction action);
    }
}
