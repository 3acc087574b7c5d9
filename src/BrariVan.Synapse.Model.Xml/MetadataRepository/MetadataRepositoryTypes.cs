/*
 * Maps the repository XML onto classes for XmlSerializer. The root holds one namespace list; each
 * namespace holds wrapped arrays of private-namespace application references, actions, messages
 * and enumerations. Entity names and versions are text attributes. Messages hold the field types
 * directly as children, and actions hold the attribute types inside a wrapper element.
 */
using System;
using System.Xml.Serialization;

namespace BrariVan.Synapse.Model.Xml.MetadataRepository
{
    /// <summary>
    /// Root of MetadataRepository.xml: the list of namespaces (schema: Resources.MetadataRepositorySchema).
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = SchemaNamespace)]
    [XmlRoot(Namespace = SchemaNamespace, IsNullable = false)]
    public class MetadataRepository
    {
        /// <summary>
        /// Every XmlType and XmlRoot here uses this namespace, so a document written under another
        /// namespace does not deserialize into these classes.
        /// </summary>
        public const string SchemaNamespace = "BrariVan.Synapse.MetadataRepositorySchema";

        [XmlElement("NamespaceList")]
        public MetadataRepositoryNamespaceList Item { get; set; }
    }

    [Serializable]
    [XmlType(AnonymousType = true, Namespace = MetadataRepository.SchemaNamespace)]
    public class MetadataRepositoryNamespaceList
    {
        /// <summary>
        /// Repeated Namespace elements sit directly under NamespaceList, with no wrapper element.
        /// </summary>
        [XmlElement("Namespace")]
        public MetadataRepositoryNamespaceListNamespace[] Namespace { get; set; }
    }

    [Serializable]
    [XmlType(AnonymousType = true, Namespace = MetadataRepository.SchemaNamespace)]
    public class MetadataRepositoryNamespaceListNamespace
    {
        /// <summary>
        /// XmlArrayItem creates a wrapper element named after the property, here
        /// PrivateNamespaceAttribute, that holds ApplicationReference elements; with IsNullable
        /// false, the items are not written with xsi:nil.
        /// </summary>
        [XmlArrayItem("ApplicationReference", IsNullable = false)]
        public ApplicationReference[] PrivateNamespaceAttribute { get; set; }

        /// <summary>
        /// The same pattern gives an Actions wrapper with Action children, and the same holds for
        /// Messages and Enumerations below.
        /// </summary>
        [XmlArrayItem("Action", IsNullable = false)]
        public Action[] Actions { get; set; }

        [XmlArrayItem("Message", IsNullable = false)]
        public Message[] Messages { get; set; }

        [XmlArrayItem("Enumeration", IsNullable = false)]
        public Enumeration[] Enumerations { get; set; }

        [XmlAttribute]
        public string FullName { get; set; }

        [XmlAttribute]
        public string Description { get; set; }
    }

    /// <summary>
    /// Reference to an entity by its full name (namespace and name) and version.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = MetadataRepository.SchemaNamespace)]
    public class EntityReference
    {
        /// <summary>
        /// The name helpers turn this full name into namespace and name and back, joining the two
        /// parts with a dot.
        /// </summary>
        [XmlAttribute]
        public string FullName { get; set; }

        /// <summary>
        /// The version is text here; CommonNameHelper converts it on the way to and from the model.
        /// </summary>
        [XmlAttribute]
        public string Version { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = MetadataRepository.SchemaNamespace)]
    public class ApplicationReference : EntityReference
    {
    }

    [Serializable]
    [XmlType(Namespace = MetadataRepository.SchemaNamespace)]
    public class MessageReference : EntityReference
    {
    }

    [Serializable]
    [XmlType(Namespace = MetadataRepository.SchemaNamespace)]
    public class EnumerationReference : EntityReference
    {
    }

    [Serializable]
    [XmlType(Namespace = MetadataRepository.SchemaNamespace)]
    public class Action
    {
        /// <summary>
        /// May be absent, which gives null; MetadataRepositoryNameHelper passes that through as a
        /// null model reference.
        /// </summary>
        public MessageReference InputMessage { get; set; }

        public MessageReference OutputMessage { get; set; }

        /// <summary>
        /// The wrapper is the Attributes element, and each child's element name picks the attribute
        /// class that is created; an object of any other type cannot be written.
        /// </summary>
        [XmlArrayItem("ActionObsoleteAttribute", typeof(ActionObsoleteAttribute), IsNullable = false)]
        [XmlArrayItem("ActionTimeoutAttribute", typeof(ActionTimeoutAttribute), IsNullable = false)]
        [XmlArrayItem("StreamingActionAttribute", typeof(StreamingActionAttribute), IsNullable = false)]
        [XmlArrayItem("LaunchBehaviourAttribute", typeof(LaunchBehaviourAttribute), IsNullable = false)]
        public object[] Attributes { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Version { get; set; }

        [XmlAttribute]
        public string Description { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = MetadataRepository.SchemaNamespace)]
    public class Message
    {
        /// <summary>
        /// Fields sit directly under Message with no wrapper, in document order, with one element
        /// name per field type.
        /// </summary>
        [XmlElement("BooleanField", typeof(BooleanField))]
        [XmlElement("IntegerField", typeof(IntegerField))]
        [XmlElement("LongField", typeof(LongField))]
        [XmlElement("ByteField", typeof(ByteField))]
        [XmlElement("BlobField", typeof(BlobField))]
        [XmlElement("StringField", typeof(StringField))]
        [XmlElement("DoubleField", typeof(DoubleField))]
        [XmlElement("DateTimeField", typeof(DateTimeField))]
        [XmlElement("MessageField", typeof(MessageField))]
        [XmlElement("EnumField", typeof(EnumField))]
        [XmlElement("CollectionField", typeof(CollectionField))]
        public object[] Items { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Version { get; set; }

        [XmlAttribute]
        public string Description { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = MetadataRepository.SchemaNamespace)]
    public class Enumeration
    {
        /// <summary>
        /// Entries repeat directly under the Enumeration element.
        /// </summary>
        [XmlElement("EnumerationEntry")]
        public EnumerationEnumerationEntry[] EnumerationEntry { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Version { get; set; }

        [XmlAttribute]
        public string Description { get; set; }
    }

    [Serializable]
    [XmlType(AnonymousType = true, Namespace = MetadataRepository.SchemaNamespace)]
    public class EnumerationEnumerationEntry
    {
        [XmlAttribute]
        public string Name { get; set; }

        /// <summary>
        /// The entry value is stored as text.
        /// </summary>
        [XmlAttribute]
        public string Value { get; set; }

        [XmlAttribute]
        public string Description { get; set; }
    }
}
