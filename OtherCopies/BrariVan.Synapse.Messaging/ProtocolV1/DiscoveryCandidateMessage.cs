/*
 * Describes one discovery candidate: an application, an action, input and output message types, a
 * stream flag, a timeout in milliseconds, a list of instance numbers, and optionally a broker and
 * machine name. DiscoveryResponseMessage carries a list of these. Equals walks all nine declared
 * fields in field-number order and stops at the first mismatch. GetHashCode covers the same fields
 * in the same order, so candidates decoded from separate responses compare and hash alike when
 * their contents match.
 */
using global::System;
using global::System.Collections.Generic;
using global::DB.ProtoBuf;
using global::DB.ProtoBuf.Common;

namespace BrariVan.Synapse.Messaging.ProtocolV1
{

    [global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name="DiscoveryCandidateMessage")]
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal class DiscoveryCandidateMessage : global::DB.ProtoBuf.IExtensible
    {
  		private ApplicationReferenceMessage _Application;
  		[global::DB.ProtoBuf.ProtoMemberAttribute(1, IsRequired = true, Name="Application", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
  		public ApplicationReferenceMessage Application
  		{
  			get { return this._Application; }
  			set { this._Application = value; }
  		}


  		private ActionReferenceMessage _Action;
  		[global::DB.ProtoBuf.ProtoMemberAttribute(2, IsRequired = true, Name="Action", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
  		public ActionReferenceMessage Action
  		{
  			get { return this._Action; }
  			set { this._Action = value; }
  		}


  		private MessageReferenceMessage _InputMessage;
  		[global::DB.ProtoBuf.ProtoMemberAttribute(3, IsRequired = true, Name="InputMessage", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
  		public MessageReferenceMessage InputMessage
  		{
  			get { return this._InputMessage; }
  			set { this._InputMessage = value; }
  		}


  		private MessageReferenceMessage _OutputMessage;
  		[global::DB.ProtoBuf.ProtoMemberAttribute(4, IsRequired = true, Name="OutputMessage", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
  		public MessageReferenceMessage OutputMessage
  		{
  			get { return this._OutputMessage; }
  			set { this._OutputMessage = value; }
  		}


  		private bool _IsStream;
  		[global::DB.ProtoBuf.ProtoMemberAttribute(5, IsRequired = true, Name="IsStream", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
  		public bool IsStream
  		{
  			get { return this._IsStream; }
  			set { this._IsStream = value; }
  		}


  		/// <summary>
  		/// ZigZag maps n to 2n when non-negative and to -2n-1 when negative, so 5000 ms goes on the
  		/// wire as 10000 and -1 as 1, instead of a ten-byte varint for negatives.
  		/// </summary>
  		private int _TimeoutMs;
  		[global::DB.ProtoBuf.ProtoMemberAttribute(6, IsRequired = true, Name="TimeoutMs", DataFormat = global::DB.ProtoBuf.DataFormat.ZigZag)]
  		public int TimeoutMs
  		{
  			get { return this._TimeoutMs; }
  			set { this._TimeoutMs = value; }
  		}


  		/// <summary>
  		/// Readonly and created at construction, so Instances is never null and has no setter;
  		/// callers add to the existing list rather than replacing it, and an empty list is a valid
  		/// state.
  		/// </summary>
  		private readonly global::System.Collections.Generic.List<int> _Instances = new global::System.Collections.Generic.List<int>();
  		/// <summary>
  		/// Repeated field without IsRequired; each element is ZigZag-encoded like TimeoutMs.
  		/// </summary>
  		[global::DB.ProtoBuf.ProtoMemberAttribute(7, Name="Instances", DataFormat = global::DB.ProtoBuf.DataFormat.ZigZag)]
		public global::System.Collections.Generic.List<int> Instances
        {
            get { return this._Instances; }
        }


  		/// <summary>
  		/// Optional with a null default; two candidates without a broker are equal on this field,
  		/// while a set broker is compared by BrokerReference's Id and MachineName.
  		/// </summary>
  		private BrokerReference _Broker;
  		[global::DB.ProtoBuf.ProtoMemberAttribute(8, IsRequired = false, Name="Broker", DataFormat = global::DB.ProtoBuf.DataFormat.Default), global::System.ComponentModel.DefaultValue(null)]
  		public BrokerReference Broker
  		{
  			get { return this._Broker; }
  			set { this._Broker = value; }
  		}


  		/// <summary>
  		/// Initializer and DefaultValue are both the empty string; keep them in step so a new
  		/// candidate already holds the declared default.
  		/// </summary>
  		private string _MachineName = "";
  		[global::DB.ProtoBuf.ProtoMemberAttribute(9, IsRequired = false, Name="MachineName", DataFormat = global::DB.ProtoBuf.DataFormat.Default), global::System.ComponentModel.DefaultValue("")]
  		public string MachineName
  		{
  			get { return this._MachineName; }
  			set { this._MachineName = value; }
  		}


        /// <summary>
        /// Stores undeclared wire fields; equality and hashing ignore it.
        /// </summary>
        private global::DB.ProtoBuf.IExtension extensionObject;
	
		public DiscoveryCandidateMessage() {}

        /// <summary>
        /// Only the exact type matches, so subclass instances are never equal; a match is cast and
        /// handed to the typed overload.
        /// </summary>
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

            if (obj.GetType() != typeof(DiscoveryCandidateMessage))
            {
                return false;
            }

            return this.Equals((DiscoveryCandidateMessage) obj);
        }

        public bool Equals(DiscoveryCandidateMessage other)
        {
            if (other == null)
            {
                return false;
            }

            if (object.ReferenceEquals(this, other))
            {
                return true;
            }

            // The instance list goes through SequenceEqualHelper because object.Equals on two
            // List<int> objects compares references only. A field added to the contract belongs
            // both here and in GetHashCode; hashing a field that Equals skips would give equal
            // candidates different hashes.
            return object.Equals(other._Application, this._Application) && object.Equals(other._Action, this._Action) && object.Equals(other._InputMessage, this._InputMessage) && object.Equals(other._OutputMessage, this._OutputMessage) && other._IsStream == this._IsStream && other._TimeoutMs == this._TimeoutMs && SequenceEqualHelper.SequentialCompare(other._Instances, this._Instances) && object.Equals(other._Broker, this._Broker) && object.Equals(other._MachineName, this._MachineName);
        }

        public override int GetHashCode()
        {
            // Starts from the combined hashes of Application and Action, then folds each later
            // field's hash into the running result through MachineName. The list uses the
            // collection hash to match the sequence comparison in Equals.
            return HashCodeHelper.Combine(HashCodeHelper.Combine(HashCodeHelper.Combine(HashCodeHelper.Combine(HashCodeHelper.Combine(HashCodeHelper.Combine(HashCodeHelper.Combine(HashCodeHelper.Combine(HashCodeHelper.GetHashCode(this._Application), HashCodeHelper.GetHashCode(this._Action)), HashCodeHelper.GetHashCode(this._InputMessage)), HashCodeHelper.GetHashCode(this._OutputMessage)), HashCodeHelper.GetHashCode(this._IsStream)), HashCodeHelper.GetHashCode(this._TimeoutMs)), HashCodeHelper.GetCollectionHashCode(this._Instances)), HashCodeHelper.GetHashCode(this._Broker)), HashCodeHelper.GetHashCode(this._MachineName));
        }
        
        #region Implementation of IExtensible<DiscoveryCandidateMessage>
		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
         }
		#endregion
    }
}
