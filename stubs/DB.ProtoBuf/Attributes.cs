// Stand-in for the maker's protobuf serializer DB.ProtoBuf: the attributes that describe a message.
// Serializer reads them and describes each type to protobuf-net's runtime type model.
using System;

namespace DB.ProtoBuf
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum, AllowMultiple = false, Inherited = false)]
    public sealed class ProtoContractAttribute : Attribute
    {
        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class ProtoMemberAttribute : Attribute
    {
        public ProtoMemberAttribute(int tag)
        {
            Tag = tag;
        }

        public int Tag { get; private set; }

        public string Name { get; set; }

        public DataFormat DataFormat { get; set; }

        public bool IsRequired { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class ProtoEnumAttribute : Attribute
    {
        private int _value;

        public string Name { get; set; }

        public int Value
        {
            get { return _value; }
            set { _value = value; HasValue = true; }
        }

        internal bool HasValue { get; private set; }
    }

    /// <summary>How a value is written on the wire; the numbers are protobuf-net's.</summary>
    public enum DataFormat
    {
        Default = 0,
        ZigZag = 1,
        TwosComplement = 2,
        FixedSize = 3
    }
}
