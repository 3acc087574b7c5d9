/*
 * Defines a protobuf message that stores a Guid as two 64-bit halves, each written as a fixed
 * 8-byte field. CommonExtensions.Convert maps it to and from System.Guid. Equality and hashing
 * look only at the two halves.
 */
using System.ComponentModel;
using DB.ProtoBuf;


namespace DB.ProtoBuf.Common
{
    [global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name=@"Guid")]
    public class Guid : IExtensible
    {
        public Guid() {}
        
        private ulong _lo;
        /// <summary>
        /// FixedSize always writes exactly 8 bytes, which suits random Guid bits better than a
        /// varint that can grow to ten.
        /// </summary>
        [global::DB.ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"lo", DataFormat = global::DB.ProtoBuf.DataFormat.FixedSize)]
        [global::System.ComponentModel.DefaultValue(default(ulong))]
        public ulong lo
        {
            get { return _lo; }
            set { _lo = value; }
        }
        private ulong _hi;
        [global::DB.ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"hi", DataFormat = global::DB.ProtoBuf.DataFormat.FixedSize)]
        [global::System.ComponentModel.DefaultValue(default(ulong))]
        public ulong hi
        {
            get { return _hi; }
            set { _hi = value; }
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            // Exact type match is required, so subclasses never compare equal.
            if (obj.GetType() != typeof (Guid))
                return false;

            return Equals((Guid) obj);
        }
  
        public bool Equals(Guid other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // Extension data is not compared; two messages with the same halves are equal.
            return other._lo == _lo  && other._hi == _hi;
        }

        public override int GetHashCode()
        {
            // The hash is hash(lo) * 31 + hash(hi), so swapping the two halves usually changes the
            // hash.
            return HashCodeHelper.Combine(HashCodeHelper.GetHashCode(_lo), HashCodeHelper.GetHashCode(_hi) );
        }

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
            => Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        private IExtension extensionObject;
    }
  
}
