/*
 * Describes one candidate returned by discovery: its application and action, its input and output
 * message references, a stream flag, an int timeout, a list of instance numbers, an optional
 * broker and a machine name. Six fields are marked required, and the last two are optional with
 * defaults. Equals checks all nine fields and compares the Instances list by content rather than
 * by reference. GetHashCode folds the same nine values in the same order, so candidates can be
 * deduplicated in hash-based collections.
 */
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using DB.ProtoBuf;

namespace BrariVan.Synapse.Messaging.ProtocolV1
{
	[ProtoContract(Name=@"DiscoveryCandidateMessage")]
	[global::System.Serializable, ExcludeFromCodeCoverage]
	internal class DiscoveryCandidateMessage : global::DB.ProtoBuf.IExtensible
	{
		private ApplicationReferenceMessage _Application;
		[global::DB.ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"Application", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
        public ApplicationReferenceMessage Application
		{
			get { return _Application; }
			set { _Application = value; }
		}
		private ActionReferenceMessage _Action;
		[global::DB.ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"Action", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
        public ActionReferenceMessage Action
		{
			get { return _Action; }
			set { _Action = value; }
		}
		private MessageReferenceMessage _InputMessage;
		[global::DB.ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"InputMessage", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
        public MessageReferenceMessage InputMessage
		{
			get { return _InputMessage; }
			set { _InputMessage = value; }
		}
		private MessageReferenceMessage _OutputMessage;
		[global::DB.ProtoBuf.ProtoMember(4, IsRequired = true, Name=@"OutputMessage", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
        public MessageReferenceMessage OutputMessage
		{
			get { return _OutputMessage; }
			set { _OutputMessage = value; }
		}
		private bool _IsStream;
		/// <summary>
		/// With DataFormat.Default, a bool is written as a varint 0 or 1.
		/// </summary>
		[global::DB.ProtoBuf.ProtoMember(5, IsRequired = true, Name=@"IsStream", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
        public bool IsStream
		{
			get { return _IsStream; }
			set { _IsStream = value; }
		}
		private int _TimeoutMs;
		/// <summary>
		/// Plain int with no range check here; a negative value is accepted, and with
		/// TwosComplement it is written as a ten-byte varint.
		/// </summary>
		[global::DB.ProtoBuf.ProtoMember(6, IsRequired = true, Name=@"TimeoutMs", DataFormat = global::DB.ProtoBuf.DataFormat.TwosComplement)]
        public int TimeoutMs
		{
			get { return _TimeoutMs; }
			set { _TimeoutMs = value; }
		}
		/// <summary>
		/// Readonly with only a getter: the list is created once with the message and never
		/// replaced, so callers and the deserializer add to it in place. An empty list is a valid
		/// state.
		/// </summary>
		private readonly List<int> _Instances = new List<int>();
		/// <summary>
		/// Repeated field without IsRequired, so zero instances is allowed on the wire.
		/// </summary>
		[global::DB.ProtoBuf.ProtoMember(7, Name=@"Instances", DataFormat = global::DB.ProtoBuf.DataFormat.TwosComplement)]
        public List<int> Instances
		{
			get { return _Instances; }
		}

		/// <summary>
		/// Broker is optional and starts null; the MachineName below is a separate field from the
		/// broker's own MachineName.
		/// </summary>
		private BrokerReference _Broker = null;
		[global::DB.ProtoBuf.ProtoMember(8, IsRequired = false, Name=@"Broker", DataFormat = global::DB.ProtoBuf.DataFormat.Default), System.ComponentModel.DefaultValue(null)]
		public BrokerReference Broker
		{
			get { return _Broker; }
			set { _Broker = value; }
		}
		private string _MachineName = "";
		[global::DB.ProtoBuf.ProtoMember(9, IsRequired = false, Name=@"MachineName", DataFormat = global::DB.ProtoBuf.DataFormat.Default), System.ComponentModel.DefaultValue("")]
		public string MachineName
		{
			get { return _MachineName; }
			set { _MachineName = value; }
		}

		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			if (ReferenceEquals(this, obj)) return true;
			if (obj.GetType() != typeof (DiscoveryCandidateMessage)) return false;
			return Equals((DiscoveryCandidateMessage) obj);
		}

		public bool Equals(DiscoveryCandidateMessage other)
		{
			if (other == null) return false;
			if (ReferenceEquals(this, other)) return true;
			// List<int>.Equals compares only references, so Instances goes through
			// SequentialCompare instead. The && chain stops at the first field that differs.
			return Equals(other._Application, _Application) && Equals(other._Action, _Action) && Equals(other._InputMessage, _InputMessage) && Equals(other._OutputMessage, _OutputMessage) && other._IsStream == _IsStream && other._TimeoutMs == _TimeoutMs && DB.ProtoBuf.Common.SequenceEqualHelper.SequentialCompare(other._Instances, _Instances) && Equals(other._Broker, _Broker) && Equals(other._MachineName, _MachineName);
		}

		public override int GetHashCode()
		{
			// Eight nested Combine calls fold nine field hashes, innermost first: Application with
			// Action, then InputMessage, OutputMessage, IsStream, TimeoutMs, the Instances
			// collection hash, Broker and MachineName. Any field added to Equals must be added
			// here too.
			return DB.ProtoBuf.Common.HashCodeHelper.Combine(
                DB.ProtoBuf.Common.HashCodeHelper.Combine(
                    DB.ProtoBuf.Common.HashCodeHelper.Combine(
                        DB.ProtoBuf.Common.HashCodeHelper.Combine(
                            DB.ProtoBuf.Common.HashCodeHelper.Combine(
                                    DB.ProtoBuf.Common.HashCodeHelper.Combine(
                                        DB.ProtoBuf.Common.HashCodeHelper.Combine(
                                            DB.ProtoBuf.Common.HashCodeHelper.Combine(
                                                DB.ProtoBuf.Common.HashCodeHelper.GetHashCode<ApplicationReferenceMessage>(_Application),
				                                DB.ProtoBuf.Common.HashCodeHelper.GetHashCode<ActionReferenceMessage>(_Action)),
                                            DB.ProtoBuf.Common.HashCodeHelper.GetHashCode<MessageReferenceMessage>(_InputMessage)),
				                        DB.ProtoBuf.Common.HashCodeHelper.GetHashCode<MessageReferenceMessage>(_OutputMessage)),
				                    DB.ProtoBuf.Common.HashCodeHelper.GetHashCode<bool>(_IsStream)),
				                DB.ProtoBuf.Common.HashCodeHelper.GetHashCode<int>(_TimeoutMs)),
				            DB.ProtoBuf.Common.HashCodeHelper.GetCollectionHashCode(_Instances)),
				        DB.ProtoBuf.Common.HashCodeHelper.GetHashCode<BrokerReference>(_Broker)),
				    DB.ProtoBuf.Common.HashCodeHelper.GetHashCode<string>(_MachineName));
		}
		/// <summary>
		/// Extension data is left out of equality and hashing.
		/// </summary>
		private global::DB.ProtoBuf.IExtension extensionObject;
		global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
}
