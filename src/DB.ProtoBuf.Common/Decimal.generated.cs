/*
 * Defines a protobuf message that holds a decimal as three unsigned words: a 64-bit lo, a 32-bit
 * hi and a 32-bit signScale. All three are varint-encoded. Equality and hashing compare the stored
 * words exactly, not a numeric value. The type has no conversion of its own to or from
 * System.Decimal, and its extension data, kept through IExtensible, plays no part in equality.
 */
using System.ComponentModel;
using DB.ProtoBuf;


namespace DB.ProtoBuf.Common
{
    [global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name=@"Decimal")]
    public class Decimal : IExtensible
    {
        public Decimal() {}
        
        private ulong _lo;
        /// <summary>
        /// TwosComplement on an unsigned field is a plain varint, so a large lo can take up to ten
        /// bytes on the wire.
        /// </summary>
        [global::DB.ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"lo", DataFormat = global::DB.ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(ulong))]
        public ulong lo
        {
            get { return _lo; }
            set { _lo = value; }
        }
        private uint _hi;
        [global::DB.ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"hi", DataFormat = global::DB.ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(uint))]
        public uint hi
        {
            get { return _hi; }
            set { _hi = value; }
        }
        private uint _signScale;
        [global::DB.ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"signScale", DataFormat = global::DB.ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(uint))]
        public uint signScale
        {
            get { return _signScale; }
            set { _signScale = value; }
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            // Only the exact Decimal type can compare equal; subclasses are rejected here.
            if (obj.GetType() != typeof (Decimal))
                return false;

            return Equals((Decimal) obj);
        }
  
        public bool Equals(Decimal other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // All three words must match; extension data is ignored.
            return other._lo == _lo  && other._hi == _hi  && other._signScale == _signScale;
        }

        public override int GetHashCode()
        {
            // The hash nests as ((hash(lo) * 31 + hash(hi)) * 31) + hash(signScale); an all-zero
            // message hashes to 0 because defaults contribute 0.
            return HashCodeHelper.Combine(HashCodeHelper.Combine(HashCodeHelper.GetHashCode(_lo), HashCodeHelper.GetHashCode(_hi) ), HashCodeHelper.GetHashCode(_signScale) );
        }

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
            => Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        private IExtension extensionObject;
    }
  
}
