using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace BrariVan.Toolbar.DataAccess.Http.AuthenticationService
{
    /// <remarks />
    [GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.w3.org/2000/09/xmldsig#", IncludeInSchema=(false))]
    public enum ItemsChoiceType2
    {

        /// <remarks />
        [XmlEnumAttribute("##any:")]
        Item,

        /// <remarks />
        KeyName,

        /// <remarks />
        KeyValue,

        /// <remarks />
        MgmtData,

        /// <remarks />
        PGPData,

        /// <remarks />
        RetrievalMethod,

        /// <remarks />
        SPKIData,

        /// <remarks />
        X509Data,
    }
}
