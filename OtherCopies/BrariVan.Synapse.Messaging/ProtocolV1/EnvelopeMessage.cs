/*
 * Wraps raw payload bytes together with a request id and a PayloadMessageType value, all three
 * required. Equality compares the payload bytes by content rather than by array reference.
 * Envelopes decoded separately with identical data are therefore equal and hash alike.
 */
using global::System;
using global::System.Collections.Generic;
using global::DB.ProtoBuf;
using global::DB.ProtoBuf.Common;

namespace BrariVan.Synapse.Messaging.ProtocolV1
{

    [global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name="EnvelopeMessage")]
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal class EnvelopeMessage : global::DB.ProtoBuf.IExtensible
    {
  		private global::DB.ProtoBuf.Common.Guid _RequestId;
  		/// <summary>
  		/// ProtoMember is the same attribute as the ProtoMemberAttribute used in the other
  		/// contracts; C# lets the Attribute suffix be dropped.
  		/// </summary>
  		[global::DB.ProtoBuf.ProtoMember(1, IsRequired = true, Name="RequestId", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
  		public global::DB.ProtoBuf.Common.Guid RequestId
  		{
  			get { return this._RequestId; }
  			set { this._RequestId = value; }
  		}


  		private PayloadMessageType _PayloadType;
  		/// <summary>
  		/// ZigZag applies to the enum's underlying integer, so a negative enum value stays short on
  		/// the wire.
  		/// </summary>
  		[global::DB.ProtoBuf.ProtoMember(2, IsRequired = true, Name="PayloadType", DataFormat = global::DB.ProtoBuf.DataFormat.ZigZag)]
  		public PayloadMessageType PayloadType
  		{
  			get { return this._PayloadType; }
  			set { this._PayloadType = value; }
  		}


  		/// <summary>
  		/// No initializer, so PayloadData is null until set. The getter hands out the stored array
  		/// itself, so changing its bytes after assignment changes this envelope's equality and
  		/// hash.
  		/// </summary>
  		private byte[] _PayloadData;
  		[global::DB.ProtoBuf.ProtoMember(3, IsRequired = true, Name="PayloadData", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
  		public byte[] PayloadData
  		{
  			get { return this._PayloadData; }
  			set { this._PayloadData = value; }
  		}


        private global::DB.ProtoBuf.IExtension extensionObject;
	
		public EnvelopeMessage() {}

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

            if (obj.GetType() != typeof(EnvelopeMessage))
            {
                return false;
            }

            return this.Equals((EnvelopeMessage) obj);
        }

        public bool Equals(EnvelopeMessage other)
        {
            if (other == null)
            {
                return false;
            }

            if (object.ReferenceEquals(this, other))
            {
                return true;
            }

            // object.Equals on two byte arrays compares references only, so the payload goes
            // through SequenceEqualHelper here and through GetArrayHashCode in GetHashCode to keep
            // the two consistent.
            return object.Equals(other._RequestId, this._RequestId) && other._PayloadType == this._PayloadType && SequenceEqualHelper.SequentialCompare(other._PayloadData, this._PayloadData);
        }

        public override int GetHashCode()
        {
            // Folds the request id hash with the payload type hash, then folds that result with
            // the array hash.
            return HashCodeHelper.Combine(HashCodeHelper.Combine(HashCodeHelper.GetHashCode(this._RequestId), HashCodeHelper.GetHashCode(this._PayloadType)), HashCodeHelper.GetArrayHashCode(this._PayloadData));
        }
        
        #region Implementation of IExtensible<EnvelopeMessage>
		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
         }
		#endregion
    }
}
