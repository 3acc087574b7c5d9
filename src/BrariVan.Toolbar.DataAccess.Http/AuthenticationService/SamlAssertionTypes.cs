// The SAML 2.0 assertion types (urn:oasis:names:tc:SAML:2.0:assertion) that SamlAssertionParser reads
// through XmlSerializer, in the form xsd.exe gives them (ItemsChoiceType2.cs beside this file is another
// of that set); only the elements and attributes the parser reads are declared.
using System;
using System.Xml.Serialization;

namespace BrariVan.Toolbar.DataAccess.Http.AuthenticationService
{
    /// <summary>
    /// Root element Assertion. XmlSerializer fills only the children and attributes declared here
    /// and skips anything else in the document.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "urn:oasis:names:tc:SAML:2.0:assertion")]
    [XmlRoot("Assertion", Namespace = "urn:oasis:names:tc:SAML:2.0:assertion", IsNullable = false)]
    public class AssertionType
    {
        public NameIDType Issuer { get; set; }

        public SubjectType Subject { get; set; }

        public ConditionsType Conditions { get; set; }

        /// <summary>
        /// Statements of either kind land in one array in document order. The element name decides
        /// whether an entry is an AttributeStatementType or an AuthnStatementType, so readers must
        /// test each entry's type.
        /// </summary>
        [XmlElement("AttributeStatement", typeof(AttributeStatementType))]
        [XmlElement("AuthnStatement", typeof(AuthnStatementType))]
        public object[] Items { get; set; }

        [XmlAttribute]
        public string Version { get; set; }

        /// <summary>
        /// Declared as an XML ID, which the serializer carries as a plain string.
        /// </summary>
        [XmlAttribute(DataType = "ID")]
        public string ID { get; set; }

        /// <summary>
        /// Parsed by XmlSerializer as xs:dateTime; a missing attribute leaves the default DateTime.
        /// </summary>
        [XmlAttribute]
        public DateTime IssueInstant { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "urn:oasis:names:tc:SAML:2.0:assertion")]
    public class NameIDType
    {
        [XmlAttribute]
        public string Format { get; set; }

        /// <summary>
        /// The element's text, e.g. the issuer or subject name, goes here, with Format taken from
        /// its attribute.
        /// </summary>
        [XmlText]
        public string Value { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "urn:oasis:names:tc:SAML:2.0:assertion")]
    public class SubjectType
    {
        /// <summary>
        /// NameID and SubjectConfirmation children are collected in document order; an entry's
        /// runtime type tells which element it came from.
        /// </summary>
        [XmlElement("NameID", typeof(NameIDType))]
        [XmlElement("SubjectConfirmation", typeof(SubjectConfirmationType))]
        public object[] Items { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "urn:oasis:names:tc:SAML:2.0:assertion")]
    public class SubjectConfirmationType
    {
        [XmlAttribute(DataType = "anyURI")]
        public string Method { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "urn:oasis:names:tc:SAML:2.0:assertion")]
    public class ConditionsType
    {
        [XmlAttribute]
        public DateTime NotBefore { get; set; }

        /// <summary>
        /// Specified pattern: this is true only when NotBefore was present, so a default NotBefore
        /// can be told from a missing one. NotOnOrAfterSpecified works the same way.
        /// </summary>
        [XmlIgnore]
        public bool NotBeforeSpecified { get; set; }

        [XmlAttribute]
        public DateTime NotOnOrAfter { get; set; }

        [XmlIgnore]
        public bool NotOnOrAfterSpecified { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "urn:oasis:names:tc:SAML:2.0:assertion")]
    public class AuthnStatementType
    {
        public AuthnContextType AuthnContext { get; set; }

        [XmlAttribute]
        public DateTime AuthnInstant { get; set; }

        [XmlAttribute]
        public string SessionIndex { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "urn:oasis:names:tc:SAML:2.0:assertion")]
    public class AuthnContextType
    {
        /// <summary>
        /// Both choices are strings, so the element name cannot be recovered from the value; the
        /// serializer records it in ItemsElementName instead.
        /// </summary>
        [XmlElement("AuthnContextClassRef", typeof(string), DataType = "anyURI")]
        [XmlElement("AuthnContextDeclRef", typeof(string), DataType = "anyURI")]
        [XmlChoiceIdentifier("ItemsElementName")]
        public object[] Items { get; set; }

        /// <summary>
        /// Runs parallel to Items: entry i names the element that Items[i] came from. XmlIgnore
        /// keeps it from being read or written as an element of its own.
        /// </summary>
        [XmlElement("ItemsElementName")]
        [XmlIgnore]
        public ItemsChoiceType5[] ItemsElementName { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "urn:oasis:names:tc:SAML:2.0:assertion", IncludeInSchema = false)]
    public enum ItemsChoiceType5
    {
        /// <summary>
        /// Member names must match the element names in the XmlElement attributes on Items, because
        /// the serializer pairs them by name.
        /// </summary>
        AuthnContextClassRef,
        AuthnContextDeclRef,
    }

    [Serializable]
    [XmlType(Namespace = "urn:oasis:names:tc:SAML:2.0:assertion")]
    public class AttributeStatementType
    {
        [XmlElement("Attribute", typeof(AttributeType))]
        public object[] Items { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "urn:oasis:names:tc:SAML:2.0:assertion")]
    public class AttributeType
    {
        /// <summary>
        /// One entry per AttributeValue element; IsNullable lets an xsi:nil value come back as a
        /// null entry.
        /// </summary>
        [XmlElement("AttributeValue", IsNullable = true)]
        public object[] AttributeValue { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute(DataType = "anyURI")]
        public string NameFormat { get; set; }
    }
}
