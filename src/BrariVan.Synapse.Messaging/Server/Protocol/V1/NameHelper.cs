/*
 * Maps reference names both ways between protocol messages and model reference types. Inbound,
 * ConvertAny builds a name reference from the name and version and passes it, with the namespace,
 * to a creator for the wanted reference type. Outbound, the namespace and the inner name's name
 * and version are copied into a new protocol message.
 */
using System;
using name=BrariVan.Synapse.Messaging.ProtocolV1;
using refs=BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.Messaging.Server.Protocol.V1
{
    internal static class NameHelper
    {
        public static refs.IApplicationReference Convert(name.ApplicationReferenceMessage reference)
        {
            return ConvertAny(reference.Namespace, reference.Name, reference.Version, (x, y) => new refs.ApplicationReference(x, y));
        }

        public static refs.IActionReference Convert(name.ActionReferenceMessage reference)
        {
            // Nothing from the message fills the action reference's third constructor argument; it
            // is always null here.
            return ConvertAny(reference.Namespace, reference.Name, reference.Version, (x, y) => new refs.ActionReference(x, y, null));
        }

        public static refs.IMessageReference Convert(name.MessageReferenceMessage reference)
        {
            return ConvertAny(reference.Namespace, reference.Name, reference.Version, (x, y) => new refs.MessageReference(x, y));
        }

        public static name.ApplicationReferenceMessage Convert(refs.IApplicationReference reference)
        {
            return new name.ApplicationReferenceMessage { Namespace = reference.Namespace, Name = reference.Name.Name, Version = reference.Name.Version };
        }

        public static name.ActionReferenceMessage Convert(refs.IActionReference reference)
        {
            return new name.ActionReferenceMessage { Namespace = reference.Namespace, Name = reference.Name.Name, Version = reference.Name.Version };
        }

        public static name.MessageReferenceMessage Convert(refs.IMessageReference reference)
        {
            return new name.MessageReferenceMessage { Namespace = reference.Namespace, Name = reference.Name.Name, Version = reference.Name.Version };
        }

        /// <summary>
        /// The shared path for all three inbound conversions; only the creator differs, and its
        /// result must be a strong reference.
        /// </summary>
        private static TReference ConvertAny<TReference>(string @namespace, string name, int version, Func<string, refs.INameReference, TReference> creator) where TReference : refs.IStrongReference
        {
            var referenceName = new refs.NameReference(name, version);
            return creator(@namespace, referenceName);
        }
    }
}
