/*
 * Carries one signed 64-bit Epoch value. Equality and hashing depend on that number alone.
 */
using global::System;
using global::System.Collections.Generic;
using global::DB.ProtoBuf;
using global::DB.ProtoBuf.Common;

namespace BrariVan.Synapse.Messaging.ProtocolV1
{

    [global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name="HeartbeatMessage")]
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal class HeartbeatMessage : global::DB.ProtoBuf.IExtensible
    {
  		/// <summary>
  		/// ZigZag maps n to 2n when non-negative and to -2n-1 when negative, so Epoch 3 is written
  		/// as 6 and -3 as 5, keeping negative values short.
  		/// </summary>
  		private long _Epoch;
  		[global::DB.ProtoBuf.ProtoMemberAttribute(1, IsRequired = true, Name="Epoch", DataFormat = global::DB.ProtoBuf.DataFormat.ZigZag)]
  		public long Epoch
  		{
  			get { return this._Epoch; }
  			set { this._Epoch = value; }
  		}


        private global::DB.ProtoBuf.IExtension extensionObject;
	
		public HeartbeatMessage() {}

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (object.ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != typeof(HeartbeatMessage))
            {
                return false;
            }

            return this.Equals((HeartbeatMessage) obj);
        }

        public bool Equals(HeartbeatMessage other)
        {
            if (other == null)
            {
                return false;
            }

            if (object.ReferenceEquals(this, other))
            {
                return true;
            }

            // Only Epoch is compared; heartbeats differing only in undeclared extension fields are
            // equal.
            return other._Epoch == this._Epoch;
        }

        public override int GetHashCode()
        {
            return HashCodeHelper.GetHashCode(this._Epoch);
        }
        
        #region Implementation of IExtensible<HeartbeatMessage>
		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
         }
		#endregion
    }
}
