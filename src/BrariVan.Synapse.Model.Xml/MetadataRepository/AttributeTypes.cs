/*
 * Defines the action attribute elements of the repository XML. Each type implements
 * IAttributeObject explicitly and passes itself to the visitor overload for its own type, so a
 * converter gets per-type handling without type tests. Accept can only be called through the
 * interface, which is why ActionExtensions casts to it.
 */
using System;
using System.Xml.Serialization;

namespace BrariVan.Synapse.Model.Xml.MetadataRepository
{
    [Serializable]
    [XmlType(Namespace = MetadataRepository.SchemaNamespace)]
    public class ActionObsoleteAttribute : IAttributeObject
    {
        [XmlAttribute]
        public string Message { get; set; }

        void IAttributeObject.Accept(IAttributeObjectVisitor visitor)
        {
            visitor.Visit(this);
        }
    }

    [Serializable]
    [XmlType(Namespace = MetadataRepository.SchemaNamespace)]
    public class ActionTimeoutAttribute : IAttributeObject
    {
        /// <summary>
        /// The timeout is kept as text, and this class does not parse it.
        /// </summary>
        [XmlAttribute]
        public string TimeoutMs { get; set; }

        void IAttributeObject.Accept(IAttributeObjectVisitor visitor)
        {
            visitor.Visit(this);
        }
    }

    [Serializable]
    [XmlType(Namespace = MetadataRepository.SchemaNamespace)]
    public class StreamingActionAttribute : IAttributeObject
    {
        void IAttributeObject.Accept(IAttributeObjectVisitor visitor)
        {
            visitor.Visit(this);
        }
    }

    [Serializable]
    [XmlType(Namespace = MetadataRepository.SchemaNamespace)]
    public class LaunchBehaviourAttribute : IAttributeObject
    {
        /// <summary>
        /// Written as an attribute holding the enum member's name, which is how XmlSerializer
        /// writes enums.
        /// </summary>
        [XmlAttribute]
        public LaunchBehaviour LaunchBehaviour { get; set; }

        void IAttributeObject.Accept(IAttributeObjectVisitor visitor)
        {
            visitor.Visit(this);
        }
    }

    /// <summary>
    /// Stands in a namespace as its list of application references (see MetadataRepositoryNamespaceListNamespace).
    /// </summary>
    public class PrivateNamespaceAttribute : IAttributeObject
    {
        public ApplicationReference[] ApplicationReference { get; set; }

        void IAttributeObject.Accept(IAttributeObjectVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
