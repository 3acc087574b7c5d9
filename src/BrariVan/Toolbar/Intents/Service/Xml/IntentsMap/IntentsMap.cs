namespace BrariVan.Toolbar.Intents.Service.Xml.IntentsMap {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="BrariVan.Toolbar.Opus.Service")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="BrariVan.Toolbar.Opus.Service", IsNullable=false)]
    public partial class IntentsMap {
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Action")]
        public Action[] Items {
            get; set;
        }

        public IntentsMap() {
            this.Items = new Action[0];
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="BrariVan.Toolbar.Opus.Service")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="BrariVan.Toolbar.Opus.Service", IsNullable=false)]
    public partial class BlobSetter : BaseSetter, BrariVan.Toolbar.Opus.Service.Xml.Conversion.ISetterObject {
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DefaultValue {
            get; set;
        }

        void BrariVan.Toolbar.Opus.Service.Xml.Conversion.ISetterObject.Accept(BrariVan.Toolbar.Opus.Service.Xml.Conversion.ISetterObjectVisitor visitor) {
            visitor.Visit(this);
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="BrariVan.Toolbar.Opus.Service")]
    public abstract partial class BaseConverter : BrariVan.Toolbar.Opus.Service.Xml.Conversion.IConverterObject {
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ConcatConverter", typeof(ConcatConverter))]
        [System.Xml.Serialization.XmlElementAttribute("SubstringConverter", typeof(SubstringConverter))]
        public BaseConverter Item {
            get; set;
        }

        void BrariVan.Toolbar.Opus.Service.Xml.Conversion.IConverterObject.Accept(BrariVan.Toolbar.Opus.Service.Xml.Conversion.IConverterObjectVisitor visitor) {
            visitor.Visit(this);
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="BrariVan.Toolbar.Opus.Service")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="BrariVan.Toolbar.Opus.Service", IsNullable=false)]
    public partial class BooleanSetter : BaseSetter, BrariVan.Toolbar.Opus.Service.Xml.Conversion.ISetterObject {
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool DefaultValue {
            get; set;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DefaultValueSpecified {
            get; set;
        }

        void BrariVan.Toolbar.Opus.Service.Xml.Conversion.ISetterObject.Accept(BrariVan.Toolbar.Opus.Service.Xml.Conversion.ISetterObjectVisitor visitor) {
            visitor.Visit(this);
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="BrariVan.Toolbar.Opus.Service")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="BrariVan.Toolbar.Opus.Service", IsNullable=false)]
    public partial class ByteSetter : BaseSetter, BrariVan.Toolbar.Opus.Service.Xml.Conversion.ISetterObject {
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte DefaultValue {
            get; set;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DefaultValueSpecified {
            get; set;
        }

        void BrariVan.Toolbar.Opus.Service.Xml.Conversion.ISetterObject.Accept(BrariVan.Toolbar.Opus.Service.Xml.Conversion.ISetterObjectVisitor visitor) {
            visitor.Visit(this);
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="BrariVan.Toolbar.Opus.Service")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="BrariVan.Toolbar.Opus.Service", IsNullable=false)]
    public partial class CollectionSetter : BrariVan.Toolbar.Opus.Service.Xml.Conversion.ISetterObject {
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("BlobSetter", typeof(BlobSetter))]
        [System.Xml.Serialization.XmlElementAttribute("BooleanSetter", typeof(BooleanSetter))]
        [System.Xml.Serialization.XmlElementAttribute("ByteSetter", typeof(ByteSetter))]
        [System.Xml.Serialization.XmlElementAttribute("CollectionSetter", typeof(CollectionSetter))]
        [System.Xml.Serialization.XmlElementAttribute("DateTimeSetter", typeof(DateTimeSetter))]
        [System.Xml.Serialization.XmlElementAttribute("DoubleSetter", typeof(DoubleSetter))]
        [System.Xml.Serialization.XmlElementAttribute("EnumSetter", typeof(EnumSetter))]
        [System.Xml.Serialization.XmlElementAttribute("IntegerSetter", typeof(IntegerSetter))]
        [System.Xml.Serialization.XmlElementAttribute("LongSetter", typeof(LongSetter))]
        [System.Xml.Serialization.XmlElementAttribute("MessageSetter", typeof(MessageSetter))]
        [System.Xml.Serialization.XmlElementAttribute("StringSetter", typeof(StringSetter))]
        public object Item {
            get; set;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FieldName {
            get; set;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string IntentKey {
            get; set;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ItemKey {
            get; set;
        }

        void BrariVan.Toolbar.Opus.Service.Xml.Conversion.ISetterObject.Accept(BrariVan.Toolbar.Opus.Service.Xml.Conversion.ISetterObjectVisitor visitor) {
            visitor.Visit(this);
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="BrariVan.Toolbar.Opus.Service")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="BrariVan.Toolbar.Opus.Service", IsNullable=false)]
    public partial class DateTimeSetter : BaseSetter, BrariVan.Toolbar.Opus.Service.Xml.Conversion.ISetterObject {
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public System.DateTime DefaultValue {
            get; set;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DefaultValueSpecified {
            get; set;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Format {
            get; set;
        }

        void BrariVan.Toolbar.Opus.Service.Xml.Conversion.ISetterObject.Accept(BrariVan.Toolbar.Opus.Service.Xml.Conversion.ISetterObjectVisitor visitor) {
            visitor.Visit(this);
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="BrariVan.Toolbar.Opus.Service")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="BrariVan.Toolbar.Opus.Service", IsNullable=false)]
    public partial class DoubleSetter : BaseSetter, BrariVan.Toolbar.Opus.Service.Xml.Conversion.ISetterObject {
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double DefaultValue {
            get; set;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DefaultValueSpecified {
            get; set;
        }

        void BrariVan.Toolbar.Opus.Service.Xml.Conversion.ISetterObject.Accept(BrariVan.Toolbar.Opus.Service.Xml.Conversion.ISetterObjectVisitor visitor) {
            visitor.Visit(this);
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="BrariVan.Toolbar.Opus.Service")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="BrariVan.Toolbar.Opus.Service", IsNullable=false)]
    public partial class EnumSetter : BaseSetter, BrariVan.Toolbar.Opus.Service.Xml.Conversion.ISetterObject {
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("EnumEntry")]
        public EnumSetterEnumEntry[] Items {
            get; set;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DefaultValue {
            get; set;
        }

        void BrariVan.Toolbar.Opus.Service.Xml.Conversion.ISetterObject.Accept(BrariVan.Toolbar.Opus.Service.Xml.Conversion.ISetterObjectVisitor visitor) {
            visitor.Visit(this);
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="BrariVan.Toolbar.Opus.Service")]
    public partial class EnumSetterEnumEntry {
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string IntentValue {
            get; set;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string EntryName {
            get; set;
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="BrariVan.Toolbar.Opus.Service")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="BrariVan.Toolbar.Opus.Service", IsNullable=false)]
    public partial class IntegerSetter : BaseSetter, BrariVan.Toolbar.Opus.Service.Xml.Conversion.ISetterObject {
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int DefaultValue {
            get; set;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DefaultValueSpecified {
            get; set;
        }

        void BrariVan.Toolbar.Opus.Service.Xml.Conversion.ISetterObject.Accept(BrariVan.Toolbar.Opus.Service.Xml.Conversion.ISetterObjectVisitor visitor) {
            visitor.Visit(this);
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="BrariVan.Toolbar.Opus.Service")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="BrariVan.Toolbar.Opus.Service", IsNullable=false)]
    public partial class LongSetter : BaseSetter, BrariVan.Toolbar.Opus.Service.Xml.Conversion.ISetterObject {
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public long DefaultValue {
            get; set;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DefaultValueSpecified {
            get; set;
        }

        void BrariVan.Toolbar.Opus.Service.Xml.Conversion.ISetterObject.Accept(BrariVan.Toolbar.Opus.Service.Xml.Conversion.ISetterObjectVisitor visitor) {
            visitor.Visit(this);
        }
    }


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="BrariVan.Toolbar.Opus.Service")]
    public abstract partial class BaseSetter {
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ConcatConverter", typeof(ConcatConverter))]
        [System.Xml.Serialization.XmlElementAttribute("SubstringConverter", typeof(SubstringConverter))]
        public BaseConverter Item {
            get; set;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FieldName {
            get; set;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string IntentKey {
            get; set;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Pattern {
            get; set;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="BrariVan.Toolbar.Opus.Service")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="BrariVan.Toolbar.Opus.Service", IsNullable=false)]
    public partial class ConcatConverter : BaseConverter, BrariVan.Toolbar.Opus.Service.Xml.Conversion.IConverterObject {

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Prefix {
            get; set;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Suffix {
            get; set;
        }

        void BrariVan.Toolbar.Opus.Service.Xml.Conversion.IConverterObject.Accept(BrariVan.Toolbar.Opus.Service.Xml.Conversion.IConverterObjectVisitor visitor) {
            visitor.Visit(this);
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="BrariVan.Toolbar.Opus.Service")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="BrariVan.Toolbar.Opus.Service", IsNullable=false)]
    public partial class SubstringConverter : BaseConverter, BrariVan.Toolbar.Opus.Service.Xml.Conversion.IConverterObject {

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string Start {
            get; set;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="positiveInteger")]
        public string Length {
            get; set;
        }

        void BrariVan.Toolbar.Opus.Service.Xml.Conversion.IConverterObject.Accept(BrariVan.Toolbar.Opus.Service.Xml.Conversion.IConverterObjectVisitor visitor) {
            visitor.Visit(this);
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="BrariVan.Toolbar.Opus.Service")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="BrariVan.Toolbar.Opus.Service", IsNullable=false)]
    public partial class MessageSetter : BrariVan.Toolbar.Opus.Service.Xml.Conversion.ISetterObject {

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FieldName {
            get; set;
        }

        void BrariVan.Toolbar.Opus.Service.Xml.Conversion.ISetterObject.Accept(BrariVan.Toolbar.Opus.Service.Xml.Conversion.ISetterObjectVisitor visitor) {
            visitor.Visit(this);
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="BrariVan.Toolbar.Opus.Service")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="BrariVan.Toolbar.Opus.Service", IsNullable=false)]
    public partial class StringSetter : BaseSetter, BrariVan.Toolbar.Opus.Service.Xml.Conversion.ISetterObject {

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DefaultValue {
            get; set;
        }

        void BrariVan.Toolbar.Opus.Service.Xml.Conversion.ISetterObject.Accept(BrariVan.Toolbar.Opus.Service.Xml.Conversion.ISetterObjectVisitor visitor) {
            visitor.Visit(this);
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="BrariVan.Toolbar.Opus.Service")]
    public abstract partial class BaseReference {

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FullName {
            get; set;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="positiveInteger")]
        public string Version {
            get; set;
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="BrariVan.Toolbar.Opus.Service")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="BrariVan.Toolbar.Opus.Service", IsNullable=false)]
    public partial class ApplicationReference : BaseReference {
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="BrariVan.Toolbar.Opus.Service")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="BrariVan.Toolbar.Opus.Service", IsNullable=false)]
    public partial class MessageReference : BaseReference {
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="BrariVan.Toolbar.Opus.Service")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="BrariVan.Toolbar.Opus.Service", IsNullable=false)]
    public partial class ActionReference : BaseReference {
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="BrariVan.Toolbar.Opus.Service")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="BrariVan.Toolbar.Opus.Service", IsNullable=false)]
    public partial class Message {

        /// <remarks/>
        public MessageReference MessageReference {
            get; set;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("BlobSetter", typeof(BlobSetter), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("BooleanSetter", typeof(BooleanSetter), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("ByteSetter", typeof(ByteSetter), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("CollectionSetter", typeof(CollectionSetter), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("DateTimeSetter", typeof(DateTimeSetter), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("DoubleSetter", typeof(DoubleSetter), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("EnumSetter", typeof(EnumSetter), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("IntegerSetter", typeof(IntegerSetter), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("LongSetter", typeof(LongSetter), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("MessageSetter", typeof(MessageSetter), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("StringSetter", typeof(StringSetter), IsNullable=false)]
        public object[] Setters {
            get; set;
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="BrariVan.Toolbar.Opus.Service")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="BrariVan.Toolbar.Opus.Service", IsNullable=false)]
    public partial class Action {

        /// <remarks/>
        public ActionReference ActionReference {
            get; set;
        }

        /// <remarks/>
        public ApplicationReference ApplicationReference {
            get; set;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Message", IsNullable=false)]
        public Message[] Messages {
            get; set;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Description {
            get; set;
        }
    }
}
