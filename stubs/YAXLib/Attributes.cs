// Stand-in for the YAXLib library: the attributes, enums and custom-serializer interface that the
// settings classes use to say how they are written to XML. YAXSerializer reads them.
using System;
using System.Xml.Linq;

namespace YAXLib
{
    public enum YAXExceptionHandlingPolicies
    {
        ThrowWarningsAndErrors,
        ThrowErrorsOnly,
        DoNotThrow
    }

    public enum YAXExceptionTypes
    {
        Ignore,
        Warning,
        Error
    }

    public enum YAXCollectionSerializationTypes
    {
        /// <summary>Each item is a child element of the collection's element.</summary>
        Recursive,
        /// <summary>All items are written as one text, separated by SeparateBy.</summary>
        Serially
    }

    public enum YAXNodeTypes
    {
        Attribute,
        Element,
        Content
    }

    public interface ICustomSerializer<T>
    {
        void SerializeToAttribute(T objectToSerialize, XAttribute attrToFill);
        void SerializeToElement(T objectToSerialize, XElement elemToFill);
        string SerializeToValue(T objectToSerialize);
        T DeserializeFromAttribute(XAttribute attrib);
        T DeserializeFromElement(XElement element);
        T DeserializeFromValue(string value);
    }

    public class YAXException : Exception
    {
        public YAXException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }

    /// <summary>Marks a type as serializable; its public properties are serialized.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public class YAXSerializableTypeAttribute : Attribute
    {
    }

    /// <summary>The member is written as an attribute of its class's element.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class YAXAttributeForClassAttribute : Attribute
    {
    }

    /// <summary>The name of the element or attribute that stands for the class or member.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Property | AttributeTargets.Field)]
    public class YAXSerializeAsAttribute : Attribute
    {
        public YAXSerializeAsAttribute(string serializeAs)
        {
            SerializeAs = serializeAs;
        }

        public string SerializeAs { get; }
    }

    /// <summary>How a member missing from the XML is treated, and the value it then takes.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class YAXErrorIfMissedAttribute : Attribute
    {
        public YAXErrorIfMissedAttribute(YAXExceptionTypes treatAs)
        {
            TreatAs = treatAs;
        }

        public YAXExceptionTypes TreatAs { get; }

        public object DefaultValue { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class YAXCustomSerializerAttribute : Attribute
    {
        public YAXCustomSerializerAttribute(Type customSerializerType)
        {
            CustomSerializerType = customSerializerType;
        }

        public Type CustomSerializerType { get; }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class YAXCollectionAttribute : Attribute
    {
        public YAXCollectionAttribute(YAXCollectionSerializationTypes serializationType)
        {
            SerializationType = serializationType;
        }

        public YAXCollectionSerializationTypes SerializationType { get; }

        /// <summary>The separator of serially written items.</summary>
        public string SeparateBy { get; set; } = " ";

        /// <summary>Whether white space also separates serially written items.</summary>
        public bool IsWhiteSpaceSeparator { get; set; } = true;

        /// <summary>The element name of each recursively written item.</summary>
        public string EachElementName { get; set; }
    }

    /// <summary>The format string with which the member's value is written and read.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class YAXFormatAttribute : Attribute
    {
        public YAXFormatAttribute(string format)
        {
            Format = format;
        }

        public string Format { get; }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class YAXDictionaryAttribute : Attribute
    {
        public string EachPairName { get; set; }
        public string KeyName { get; set; }
        public string ValueName { get; set; }
        public YAXNodeTypes SerializeKeyAs { get; set; } = YAXNodeTypes.Element;
        public YAXNodeTypes SerializeValueAs { get; set; } = YAXNodeTypes.Element;
    }
}
