/*
 * Describes the ServiceMap.xml document as classes for XmlSerializer. The root holds one
 * ServiceMapEntries element, which lists one entry per application. Each entry carries an
 * application reference, the actions it exports, and its imported actions grouped under
 * application references. Every type is bound to the schema namespace, so elements outside that
 * namespace are not matched on read.
 */
using System;
using System.Xml.Serialization;

namespace BrariVan.Synapse.Model.Xml.ServiceMap
{
    /// <summary>
    /// Root of ServiceMap.xml: which application exports and imports which actions (schema: Resources.ServiceMapSchema).
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = SchemaNamespace)]
    [XmlRoot(Namespace = SchemaNamespace, IsNullable = false)]
    public class ServiceMap
    {
        public const string SchemaNamespace = "BrariVan.Synapse.ServiceMapSchema";

        /// <summary>
        /// XmlSerializer maps this to a single ServiceMapEntries child element.
        /// </summary>
        [XmlElement("ServiceMapEntries")]
        public ServiceMapEntries Item { get; set; }
    }

    [Serializable]
    [XmlType(AnonymousType = true, Namespace = ServiceMap.SchemaNamespace)]
    public class ServiceMapEntries
    {
        /// <summary>
        /// Entries appear as repeated ServiceMapEntry elements directly inside ServiceMapEntries,
        /// with no wrapper element of their own.
        /// </summary>
        [XmlElement("ServiceMapEntry")]
        public ServiceMapEntriesServiceMapEntry[] Items { get; set; }
    }

    [Serializable]
    [XmlType(AnonymousType = true, Namespace = ServiceMap.SchemaNamespace)]
    public class ServiceMapEntriesServiceMapEntry
    {
        public ApplicationReference ApplicationReference { get; set; }

        /// <summary>
        /// Read and written as an ExportedActions wrapper element holding ActionReference children;
        /// null entries are not allowed.
        /// </summary>
        [XmlArrayItem("ActionReference", IsNullable = false)]
        public ActionReference[] ExportedActions { get; set; }

        [XmlArrayItem("ServiceActionEntry", IsNullable = false)]
        public ServiceActionEntry[] ImportedActions { get; set; }

        [XmlAttribute]
        public ServiceMapEntriesServiceMapEntryApplicationType ApplicationType { get; set; }

        /// <summary>
        /// XmlSerializer's Specified pattern: the ApplicationType attribute is written only when
        /// this is true, and reading sets it true only when the attribute is present.
        /// </summary>
        [XmlIgnore]
        public bool ApplicationTypeSpecified { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = ServiceMap.SchemaNamespace)]
    public class ServiceActionEntry
    {
        /// <summary>
        /// The application under which the Actions of this ImportedActions entry are grouped.
        /// </summary>
        public ApplicationReference ApplicationReference { get; set; }

        [XmlArrayItem("ActionReference", IsNullable = false)]
        public ActionReference[] Actions { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = ServiceMap.SchemaNamespace)]
    public class ApplicationReference
    {
        [XmlAttribute]
        public string FullName { get; set; }

        [XmlAttribute]
        public string Version { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = ServiceMap.SchemaNamespace)]
    public class ActionReference
    {
        [XmlAttribute]
        public string FullName { get; set; }

        [XmlAttribute]
        public string Version { get; set; }
    }
}
