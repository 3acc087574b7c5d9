/*
 * Converts actions between the XML repository class and the model entity in both directions. Names
 * and message references go through the name helpers. Attributes go through visitors: an XML
 * attribute object accepts a visitor that builds the model attribute, and a model attribute
 * accepts one that builds the XML object.
 */
using System;
using System.Linq;
using BrariVan.Synapse.Model.Attributes;
using BrariVan.Synapse.Model.Entities;
using BrariVan.Synapse.Model.Xml.Helpers;
using BrariVan.Synapse.Model.Xml.MetadataRepository;
using BrariVan.Synapse.Model.Xml.Visitors;

namespace BrariVan.Synapse.Model.Xml.Extensions
{
    public static class ActionExtensions
    {
        public static IAction Convert(this MetadataRepository.Action action)
        {
            // Unlike message attributes, action attributes (obsolete, timeout, streaming, launch
            // behaviour) are carried over: the broker reads them.
            var attributes = action.Attributes == null
                                 ? Enumerable.Empty<IActionAttribute>()
                                 : action.Attributes.Select(ConvertAttribute).ToArray();

            // A missing description becomes an empty string and a missing attribute list an empty
            // sequence; absent input or output messages stay null through the name helper.
            return new Entities.Action(new References.NameReference(action.Name, CommonNameHelper.ConvertVersion(action.Version)),
                                       action.Description ?? String.Empty,
                                       MetadataRepositoryNameHelper.Convert(action.InputMessage),
                                       MetadataRepositoryNameHelper.Convert(action.OutputMessage),
                                       attributes);
        }

        public static MetadataRepository.Action Convert(this IAction action)
        {
            // The version goes back to text through CommonNameHelper, matching the string Version
            // of the XML class.
            return new MetadataRepository.Action
                       {
                           Name = action.Name.Name,
                           Version = CommonNameHelper.ConvertVersion(action.Name.Version),
                           Description = action.Description,
                           InputMessage = MetadataRepositoryNameHelper.Convert(action.InputMessage),
                           OutputMessage = MetadataRepositoryNameHelper.Convert(action.OutputMessage),
                           Attributes = action.Attributes.Select(ConvertAttribute).ToArray()
                       };
        }

        private static IActionAttribute ConvertAttribute(object attribute)
        {
            // A new visitor per attribute holds its result; the casts throw InvalidCastException
            // if the object is not an IAttributeObject or the result is not an IActionAttribute.
            var visitor = new AttributeObjectConverter();
            ((IAttributeObject) attribute).Accept(visitor);
            return (IActionAttribute) visitor.Result;
        }

        private static object ConvertAttribute(IActionAttribute attribute)
        {
            // For model attributes the compiler chooses this overload over the object one, because
            // IActionAttribute is the more specific parameter type.
            var visitor = new AttributeConverter();
            attribute.Accept(visitor);
            return visitor.Result;
        }
    }
}
