/*
 * Defines a protobuf message for a duration: a signed 64-bit count in a unit chosen from its
 * nested TimeSpanScale enum. The count is ZigZag-encoded and the unit is a varint. Equality and
 * hashing use both fields and ignore the extension data, which the DB.ProtoBuf library keeps in a
 * private field created on request through IExtensible.
 */
using System.ComponentModel;
using DB.ProtoBuf;


namespace DB.ProtoBuf.Common
{
    [global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name=@"TimeSpan")]
    public class TimeSpan : IExtensible
    {
        public TimeSpan() {}
        
        private long _value;
        /// <summary>
        /// ZigZag keeps negative durations compact: -1 is written as 1 and 1 as 2, instead of a
        /// ten-byte two's-complement varint.
        /// </summary>
        [global::DB.ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"value", DataFormat = global::DB.ProtoBuf.DataFormat.ZigZag)]
        [global::System.ComponentModel.DefaultValue(default(long))]
        public long value
        {
            get { return _value; }
            set { _value = value; }
        }
        private TimeSpan.TimeSpanScale _scale;
        /// <summary>
        /// The declared default DAYS (0) matches the field's initial value, so a new instance
        /// starts in the default state and the optional field can be omitted when it holds DAYS.
        /// </summary>
        [global::DB.ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"scale", DataFormat = global::DB.ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(TimeSpan.TimeSpanScale.DAYS)]
        public TimeSpan.TimeSpanScale scale
        {
            get { return _scale; }
            set { _scale = value; }
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            // The exact type test means an instance of a derived class never equals a TimeSpan.
            if (obj.GetType() != typeof (TimeSpan))
                return false;

            return Equals((TimeSpan) obj);
        }
  
        public bool Equals(TimeSpan other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // The same count in different units, such as 1 DAYS and 1 HOURS, is unequal; no unit
            // conversion is done.
            return other._value == _value  && other._scale == _scale;
        }

        public override int GetHashCode()
        {
            // The hash is hash(value) * 31 + hash(scale); for example, value 2 with HOURS gives 2
            // * 31 + 1 = 63.
            return HashCodeHelper.Combine(HashCodeHelper.GetHashCode(_value), HashCodeHelper.GetHashCode(_scale) );
        }

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
            => Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        /// <summary>
        /// This field is excluded from Equals and GetHashCode, so extension data never affects
        /// equality.
        /// </summary>
        private IExtension extensionObject;

        [global::DB.ProtoBuf.ProtoContract(Name=@"TimeSpanScale")]
        public enum TimeSpanScale
        {
            
            [global::DB.ProtoBuf.ProtoEnum(Name=@"DAYS", Value=0)]
            DAYS = 0,
            
            [global::DB.ProtoBuf.ProtoEnum(Name=@"HOURS", Value=1)]
            HOURS = 1,
            
            [global::DB.ProtoBuf.ProtoEnum(Name=@"MINUTES", Value=2)]
            MINUTES = 2,
            
            [global::DB.ProtoBuf.ProtoEnum(Name=@"SECONDS", Value=3)]
            SECONDS = 3,
            
            [global::DB.ProtoBuf.ProtoEnum(Name=@"MILLISECONDS", Value=4)]
            MILLISECONDS = 4,
            
            [global::DB.ProtoBuf.ProtoEnum(Name=@"TICKS", Value=5)]
            TICKS = 5,
            
            [global::DB.ProtoBuf.ProtoEnum(Name=@"MINMAX", Value=15)]
            MINMAX = 15
        }
    }
  
}
