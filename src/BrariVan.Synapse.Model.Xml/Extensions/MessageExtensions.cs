/*
 * Maps messages between the XML DTO and the model entity, turning each field through
 * FieldExtensions; a null message converts to null in both directions.
 */
using System.Linq;
using BrariVan.Synapse.Model.Attributes;
using BrariVan.Synapse.Model.Entities;
using BrariVan.Synapse.Model.Fields;
using BrariVan.Synapse.Model.Xml.Helpers;
using BrariVan.Synapse.Model.Xml.MetadataRepository;

namespace BrariVan.Synapse.Model.Xml.Extensions
{
    public static class MessageExtensions
    {
        public static IMessage Convert(this MetadataRepository.Message message)
        {
            if (message == null)
            {
                return null;
            }

            System.Collections.Generic.IEnumerable<IField> fields;
            // Items holds untyped field DTOs; ToArray converts them all now, so a bad item fails
            // at this call rather than later.
            if (message.Items != null)
            {
                var items = message.Items.Select(x => x.ConvertFieldDto());
                fields = items.ToArray();
            }
            else
            {
                fields = Enumerable.Empty<IField>();

            }

            // The model message always starts with no message attributes, and a null description
            // becomes an empty string.
            return new Entities.Message(new References.NameReference(message.Name, CommonNameHelper.ConvertVersion(message.Version)), message.Description ?? string.Empty, fields, Enumerable.Empty<IMessageAttribute>());
        }

        public static MetadataRepository.Message Convert(this IMessage message)
        {
            if (message == null)
            {
                return null;
            }

            return new MetadataRepository.Message
                       {
                           Name = message.Name.Name,
                           Version = CommonNameHelper.ConvertVersion(message.Name.Version),
                           Description = message.Description,
                           Items = message.Fields.Select(x => x.Convert()).ToArray()
                       };
        }
    }
}
