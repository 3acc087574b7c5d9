using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace BrariVan.Synapse.Model.Xml.ServiceMap
{
    /// <remarks />
    [Serializable]
    [GeneratedCode("xsd", "4.0.30319.17929")]
    [XmlType(AnonymousType = true, Namespace = "BrariVan.Synapse.ServiceMapSchema")]
    public enum ServiceMapEntriesServiceMapEntryApplicationType
    {
        /// <remarks />
        DesktopApp,
        /// <remarks />
        DesktopService,
        /// <remarks />
        BackendService,
    }
}
