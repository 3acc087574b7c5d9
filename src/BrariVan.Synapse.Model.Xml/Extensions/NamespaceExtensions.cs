/*
 * Converts namespaces between the model and the XML DTO, including their actions, messages,
 * enumerations and the private-namespace attribute; null converts to null either way. The DTO
 * keeps that attribute only as its ApplicationReference array. The model-to-DTO path therefore
 * unwraps it, and the reverse path wraps the array in a new PrivateNamespaceAttribute before
 * handing it to the attribute visitors. The two private ConvertNamespaceAttribute overloads are
 * chosen by argument type: an INamespaceAttribute goes to a DTO object, and an object comes back
 * as a model attribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrariVan.Synapse.Model.Aggregation;
using BrariVan.Synapse.Model.Attributes;
using BrariVan.Synapse.Model.Entities;
using BrariVan.Synapse.Model.Xml.MetadataRepository;
using BrariVan.Synapse.Model.Xml.Serialization;
using BrariVan.Synapse.Model.Xml.Visitors;

namespace BrariVan.Synapse.Model.Xml.Extensions
{
    public static class NamespaceExtensions
    {
        public static MetadataRepositoryNamespaceListNamespace Convert(this INamespace @namespace)
        {
            if (@namespace == null)
            {
                return null;
            }

            var namespaceAttributes = @namespace.Attributes;
            // Only the first attribute is read; any others are dropped, and with none the DTO
            // field stays null.
            var attribute = namespaceAttributes.FirstOrDefault();
            MetadataRepository.ApplicationReference[] tempValue = null;

            if (attribute != null)
            {
                // The converted attribute must be a PrivateNamespaceAttribute DTO, or this cast
                // throws InvalidCastException.
                var privateNamespaceAttribute = (MetadataRepository.PrivateNamespaceAttribute)ConvertNamespaceAttribute(attribute);
                tempValue = privateNamespaceAttribute.ApplicationReference;
            }

            var convertedNamespace = new MetadataRepositoryNamespaceListNamespace
            {
                Description = @namespace.Description,
                FullName = @namespace.Name,
                Actions = @namespace.Actions.Select(x => x.Convert()).ToArray(),
                Messages = @namespace.Messages.Select(x => x.Convert()).ToArray(),
                Enumerations = @namespace.Enumerations.Select(x => x.Convert()).ToArray(),
                PrivateNamespaceAttribute = tempValue
            }; 

            return convertedNamespace;
        }

        public static INamespace Convert(this MetadataRepositoryNamespaceListNamespace @namespace)
        {
            if (@namespace == null)
            {
                return null;
            }

            MetadataRepository.PrivateNamespaceAttribute attribute = null;
            if (@namespace.PrivateNamespaceAttribute != null)
            {
                attribute = new MetadataRepository.PrivateNamespaceAttribute {ApplicationReference = @namespace.PrivateNamespaceAttribute};
            }

            // Missing DTO arrays become empty sequences; the others stay deferred projections.
            var actions = @namespace.Actions == null ? Enumerable.Empty<IAction>() : @namespace.Actions.Select(x => x.Convert());
            var messages = @namespace.Messages == null ? Enumerable.Empty<IMessage>() : @namespace.Messages.Select(x => x.Convert());
            var enumerations = @namespace.Enumerations == null ? Enumerable.Empty<IEnumeration>() : @namespace.Enumerations.Select(x => x.Convert());
            // The IEnumerable cast gives both branches of the conditional a common type, and the
            // (object) cast picks the DTO-to-model overload.
            var attributes = @namespace.PrivateNamespaceAttribute == null ?
                (IEnumerable<INamespaceAttribute>)Enumerable.Empty<INamespaceAttribute>() :
                new[] { ConvertNamespaceAttribute((object)attribute) };
            return new Namespace(@namespace.FullName, @namespace.Description ?? string.Empty,
                actions, messages, enumerations, attributes);
        }

        /// <summary>
        /// Null gives null; otherwise AttributeConverter builds the matching DTO object.
        /// </summary>
        private static object ConvertNamespaceAttribute(INamespaceAttribute attribute)
        {
            if (attribute == null)
            {
                return null;
            }

            var visitor = new AttributeConverter();
            attribute.Accept(visitor);
            return visitor.Result;
        }

        /// <summary>
        /// Input that is not an IAttributeObject throws InvalidCastException at the cast, null
        /// throws ArgumentException, and the visitor's result must be an INamespaceAttribute.
        /// </summary>
        private static INamespaceAttribute ConvertNamespaceAttribute(object attribute)
        {
            IAttributeObject attributeObject = (IAttributeObject) attribute;
            if (attributeObject == null)
            {
                throw new ArgumentException("attribute");
            }

            var visitor = new AttributeObjectConverter();
            attributeObject.Accept(visitor);
            return (INamespaceAttribute) visitor.Result;
        }
    }
}
