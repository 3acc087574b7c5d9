/*
 * Defines the field elements that a repository message is built from. FieldObject gives every
 * field a name and a description, and routes the public IFieldObject.Accept to an internal
 * abstract Accept that each type overrides by calling the visitor overload for itself. Most fields
 * add a typed, optional default. Message fields refer to other messages and collection fields
 * contain another field, so a visitor may recurse through nested definitions.
 */
using System;
using System.Xml.Serialization;

namespace BrariVan.Synapse.Model.Xml.MetadataRepository
{
    [Serializable]
    [XmlType(Namespace = MetadataRepository.SchemaNamespace)]
    public abstract class FieldObject : IFieldObject
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Description { get; set; }

        /// <summary>
        /// Explicit, so it can only be called through IFieldObject; because the target member is
        /// internal and abstract, only this assembly can define concrete field types.
        /// </summary>
        void IFieldObject.Accept(Fields.IFieldObjectVisitor visitor)
        {
            Accept(visitor);
        }

        internal abstract void Accept(Fields.IFieldObjectVisitor visitor);
    }

    [Serializable]
    [XmlType(Namespace = MetadataRepository.SchemaNamespace)]
    public class BooleanField : FieldObject
    {
        [XmlAttribute]
        public bool DefaultValue { get; set; }

        /// <summary>
        /// This follows XmlSerializer's Specified pattern: DefaultValue is written only when this
        /// is true, and this becomes true when the attribute is read, so a default of false stays
        /// distinct from having no default.
        /// </summary>
        [XmlIgnore]
        public bool DefaultValueSpecified { get; set; }

        internal override void Accept(Fields.IFieldObjectVisitor visitor) { visitor.Visit(this); }
    }

    [Serializable]
    [XmlType(Namespace = MetadataRepository.SchemaNamespace)]
    public class IntegerField : FieldObject
    {
        [XmlAttribute]
        public int DefaultValue { get; set; }

        /// <summary>
        /// Same pattern: without a DefaultValue attribute, DefaultValue reads as 0 and this as
        /// false.
        /// </summary>
        [XmlIgnore]
        public bool DefaultValueSpecified { get; set; }

        internal override void Accept(Fields.IFieldObjectVisitor visitor) { visitor.Visit(this); }
    }

    [Serializable]
    [XmlType(Namespace = MetadataRepository.SchemaNamespace)]
    public class LongField : FieldObject
    {
        [XmlAttribute]
        public long DefaultValue { get; set; }

        [XmlIgnore]
        public bool DefaultValueSpecified { get; set; }

        internal override void Accept(Fields.IFieldObjectVisitor visitor) { visitor.Visit(this); }
    }

    [Serializable]
    [XmlType(Namespace = MetadataRepository.SchemaNamespace)]
    public class ByteField : FieldObject
    {
        /// <summary>
        /// An unsigned byte, so the attribute must hold a value from 0 to 255 or reading fails.
        /// </summary>
        [XmlAttribute]
        public byte DefaultValue { get; set; }

        [XmlIgnore]
        public bool DefaultValueSpecified { get; set; }

        internal override void Accept(Fields.IFieldObjectVisitor visitor) { visitor.Visit(this); }
    }

    [Serializable]
    [XmlType(Namespace = MetadataRepository.SchemaNamespace)]
    public class DoubleField : FieldObject
    {
        [XmlAttribute]
        public double DefaultValue { get; set; }

        [XmlIgnore]
        public bool DefaultValueSpecified { get; set; }

        internal override void Accept(Fields.IFieldObjectVisitor visitor) { visitor.Visit(this); }
    }

    [Serializable]
    [XmlType(Namespace = MetadataRepository.SchemaNamespace)]
    public class DateTimeField : FieldObject
    {
        /// <summary>
        /// Read and written in the xs:dateTime form that XmlSerializer uses for DateTime.
        /// </summary>
        [XmlAttribute]
        public DateTime DefaultValue { get; set; }

        [XmlIgnore]
        public bool DefaultValueSpecified { get; set; }

        internal override void Accept(Fields.IFieldObjectVisitor visitor) { visitor.Visit(this); }
    }

    [Serializable]
    [XmlType(Namespace = MetadataRepository.SchemaNamespace)]
    public class BlobField : FieldObject
    {
        /// <summary>
        /// Carries no default value, only the shared name and description.
        /// </summary>
        internal override void Accept(Fields.IFieldObjectVisitor visitor) { visitor.Visit(this); }
    }

    [Serializable]
    [XmlType(Namespace = MetadataRepository.SchemaNamespace)]
    public class StringField : FieldObject
    {
        /// <summary>
        /// A reference type needs no Specified flag, because an absent attribute leaves it null.
        /// </summary>
        [XmlAttribute]
        public string DefaultValue { get; set; }

        internal override void Accept(Fields.IFieldObjectVisitor visitor) { visitor.Visit(this); }
    }

    [Serializable]
    [XmlType(Namespace = MetadataRepository.SchemaNamespace)]
    public class EnumField : FieldObject
    {
        /// <summary>
        /// A child element that names the enumeration by full name and version; the default stays
        /// as text.
        /// </summary>
        public EnumerationReference EnumerationReference { get; set; }

        [XmlAttribute]
        public string DefaultValue { get; set; }

        internal override void Accept(Fields.IFieldObjectVisitor visitor) { visitor.Visit(this); }
    }

    [Serializable]
    [XmlType(Namespace = MetadataRepository.SchemaNamespace)]
    public class MessageField : FieldObject
    {
        /// <summary>
        /// Refers to another message by full name and version, which is how messages nest.
        /// </summary>
        public MessageReference MessageReference { get; set; }

        internal override void Accept(Fields.IFieldObjectVisitor visitor) { visitor.Visit(this); }
    }

    /// <summary>
    /// A collection's item is one field element of any type.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = MetadataRepository.SchemaNamespace)]
    public class CollectionField : FieldObject
    {
        /// <summary>
        /// The element name picks the item's type when reading, and the item's type picks the name
        /// when writing, so an IntegerField child yields an IntegerField item and a CollectionField
        /// child yields a collection of collections. This list matches Message.Items, so a new
        /// field type must be added to both.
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
        public object Item { get; set; }

        internal override void Accept(Fields.IFieldObjectVisitor visitor) { visitor.Visit(this); }
    }
}
