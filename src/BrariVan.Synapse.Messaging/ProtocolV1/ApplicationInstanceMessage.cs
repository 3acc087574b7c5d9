/*
 * Names one running instance of an application: the application reference, an instance number and,
 * optionally, the broker it is attached to. ActionInvocationRequestMessage uses this type as its
 * originator. Equality is by value and reaches into the nested references through their own
 * Equals. Two separately built instances with equal application, number and broker therefore
 * compare equal.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using DB.ProtoBuf;

namespace BrariVan.Synapse.Messaging.ProtocolV1
{
    [ExcludeFromCodeCoverage]
    [Serializable, 
	ProtoContract(Name=@"ApplicationInstanceMessage")]
    internal class ApplicationInstanceMessage : IExtensible
    {
		/// <summary>
		/// The constructor assigns the properties in a different order from its parameters. The
		/// order has no effect, because each setter only stores its value.
		/// </summary>
		public ApplicationInstanceMessage(ApplicationReferenceMessage application, int instance, BrokerReference brokerReference)
		{
		    this.ApplicationInstance = instance;
		    this.ApplicationReference = application;
		    this.Broker = brokerReference;
		}

        public ApplicationInstanceMessage()
        {
        }
		
        private ApplicationReferenceMessage _ApplicationReference;
        [ProtoMember(1, IsRequired = true, Name=@"ApplicationReference", DataFormat = DataFormat.Default)]
        public ApplicationReferenceMessage ApplicationReference
        {
            get { return this._ApplicationReference; }
            set { this._ApplicationReference = value; }
        }
        
        private int _ApplicationInstance;
        /// <summary>
        /// The instance number is required and written as a plain varint, so an instance number of
        /// 0 is still sent.
        /// </summary>
        [ProtoMember(2, IsRequired = true, Name=@"ApplicationInstance", DataFormat = DataFormat.TwosComplement)]
        public int ApplicationInstance
        {
            get { return this._ApplicationInstance; }
            set { this._ApplicationInstance = value; }
        }
        
        private BrokerReference _Broker;
        /// <summary>
        /// Optional broker. With DefaultValue(null), a null broker is not written, and one absent
        /// from the stream reads back as null.
        /// </summary>
        [ProtoMember(3, IsRequired = false, Name = @"Broker", DataFormat = DataFormat.Default)]
        [DefaultValue(null)]
        public BrokerReference Broker
        {
            get { return this._Broker; }
            set { this._Broker = value; }
        }
        
        #region protocol buffer scaffolding

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            // Exact-type test, so a derived instance never matches.
            if (obj.GetType() != typeof(ApplicationInstanceMessage))
                return false;
            
            return Equals((ApplicationInstanceMessage)obj);
        }
        
        public bool Equals(ApplicationInstanceMessage other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;
            return
                object.Equals(other._ApplicationReference, this._ApplicationReference) && other._ApplicationInstance == this._ApplicationInstance && object.Equals(other._Broker, this._Broker);
        }
        
        public override int GetHashCode()
        {
            // Hashes the application reference and instance number together, then folds in the
            // broker, mirroring Equals.
            return global::DB.ProtoBuf.Common.HashCodeHelper.Combine(global::DB.ProtoBuf.Common.HashCodeHelper.Combine(global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(this._ApplicationReference), global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(this._ApplicationInstance)), global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(this._Broker));
        }
        
        /// <summary>
        /// Keeps unknown stream fields. It is passed by ref so a holder the helper creates stays
        /// with this instance, and it is left out of Equals and GetHashCode.
        /// </summary>
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing); }
        
        #endregion
    }
    
}
