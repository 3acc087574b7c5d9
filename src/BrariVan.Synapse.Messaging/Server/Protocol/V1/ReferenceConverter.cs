/*
 * Provides extension methods that map each wire reference message to its model reference and back,
 * with one pair per reference kind: action, message and application. Both directions carry the
 * same three values, namespace, name and version.
 */
using BrariVan.Synapse.Messaging.ProtocolV1;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.Messaging.Server.Protocol.V1
{
    /// <summary>
    /// Converts the wire references (namespace, name, version) to the model references and back.
    /// </summary>
    internal static class ReferenceConverter
    {
        /// <summary>
        /// Builds the model reference from the message's namespace and a name reference that pairs
        /// name with version; the message's fields are used as they are.
        /// </summary>
        public static IActionReference Convert(this ActionReferenceMessage dto)
        {
            return new ActionReference(dto.Namespace, new NameReference(dto.Name, dto.Version));
        }

        public static IMessageReference Convert(this MessageReferenceMessage dto)
        {
            return new MessageReference(dto.Namespace, new NameReference(dto.Name, dto.Version));
        }

        public static IApplicationReference Convert(this ApplicationReferenceMessage dto)
        {
            return new ApplicationReference(dto.Namespace, new NameReference(dto.Name, dto.Version));
        }

        /// <summary>
        /// Flattens the model reference's nested name into the message's separate name and version
        /// fields.
        /// </summary>
        public static ActionReferenceMessage Convert(this IActionReference reference)
        {
            return new ActionReferenceMessage(reference.Namespace, reference.Name.Name, reference.Name.Version);
        }

        public static MessageReferenceMessage Convert(this IMessageReference reference)
        {
            return new MessageReferenceMessage(reference.Namespace, reference.Name.Name, reference.Name.Version);
        }

        public static ApplicationReferenceMessage Convert(this IApplicationReference reference)
        {
            return new ApplicationReferenceMessage(reference.Namespace, reference.Name.Name, reference.Name.Version);
        }
    }
}
