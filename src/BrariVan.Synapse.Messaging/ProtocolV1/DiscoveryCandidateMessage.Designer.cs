using scg = global::System.Collections.Generic;

namespace BrariVan.Synapse.Messaging.ProtocolV1 {
  
  #region Messages
  [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
  [global::System.Serializable]
  [global::DB.ProtoBuf.ProtoContractAttribute(Name=@"DiscoveryCandidateMessage")]
  internal class DiscoveryCandidateMessage : global::DB.ProtoBuf.IExtensible {
    public DiscoveryCandidateMessage(BrokerReference broker, string machineName, ApplicationReferenceMessage application, ActionReferenceMessage action, MessageReferenceMessage input, MessageReferenceMessage output, bool isStream, int timeout, scg::IEnumerable<int> instances) {
      this.Broker = broker;
      this.MachineName = machineName;
      this.Application = application;
      this.Action = action;
      this.InputMessage = input;
      this.OutputMessage = output;
      this.IsStream = isStream;
      this.TimeoutMs = timeout;
      _Instances.AddRange(instances);
    }

    public DiscoveryCandidateMessage() {
    }


    [global::DB.ProtoBuf.ProtoMemberAttribute(1, IsRequired = true, Name=@"Application", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
    public ApplicationReferenceMessage Application { get; set; }
    [global::DB.ProtoBuf.ProtoMemberAttribute(2, IsRequired = true, Name=@"Action", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
    public ActionReferenceMessage Action { get; set; }
    [global::DB.ProtoBuf.ProtoMemberAttribute(3, IsRequired = true, Name=@"InputMessage", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
    public MessageReferenceMessage InputMessage { get; set; }
    [global::DB.ProtoBuf.ProtoMemberAttribute(4, IsRequired = true, Name=@"OutputMessage", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
    public MessageReferenceMessage OutputMessage { get; set; }
    [global::DB.ProtoBuf.ProtoMemberAttribute(5, IsRequired = true, Name=@"IsStream", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
    public bool IsStream { get; set; }
    [global::DB.ProtoBuf.ProtoMemberAttribute(6, IsRequired = true, Name=@"TimeoutMs", DataFormat = global::DB.ProtoBuf.DataFormat.TwosComplement)]
    public int TimeoutMs { get; set; }
    private readonly scg::List<int> _Instances = new scg::List<int>();
    [global::DB.ProtoBuf.ProtoMemberAttribute(7, Name=@"Instances", DataFormat = global::DB.ProtoBuf.DataFormat.TwosComplement)]
    public scg::List<int> Instances {
      get { return _Instances; }
    }
  
    [global::DB.ProtoBuf.ProtoMemberAttribute(8, IsRequired = false, Name=@"Broker", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(default(string))]
    public BrokerReference Broker { get; set; }

    [global::DB.ProtoBuf.ProtoMemberAttribute(9, IsRequired = false, Name=@"MachineName", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string MachineName { get; set; } = "";

    private global::DB.ProtoBuf.IExtension extensionObject;

    global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);

    public override bool Equals(object obj) {
      if (obj == null) return false;
      if (ReferenceEquals(this, obj)) return true;
      if (obj.GetType() != typeof(DiscoveryCandidateMessage)) return false;
      return Equals((DiscoveryCandidateMessage) obj);
    }

    public bool Equals(DiscoveryCandidateMessage other) {
      if (ReferenceEquals(null, other)) return false;
      if (ReferenceEquals(this, other)) return true;
      return object.Equals(other.Application, Application) && object.Equals(other.Action, Action) && object.Equals(other.InputMessage, InputMessage) && object.Equals(other.OutputMessage, OutputMessage) && other.IsStream.Equals(IsStream) && other.TimeoutMs.Equals(TimeoutMs) && DB.ProtoBuf.Common.SequenceEqualHelper.SequentialCompare(other.Instances, Instances) && object.Equals(other.Broker, Broker) && object.Equals(other.MachineName, MachineName);
    }

    public override int GetHashCode() {
      int hash = DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(Application);
      hash = DB.ProtoBuf.Common.HashCodeHelper.Combine(hash, DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(Action));
      hash = DB.ProtoBuf.Common.HashCodeHelper.Combine(hash, DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(InputMessage));
      hash = DB.ProtoBuf.Common.HashCodeHelper.Combine(hash, DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(OutputMessage));
      hash = DB.ProtoBuf.Common.HashCodeHelper.Combine(hash, DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(IsStream));
      hash = DB.ProtoBuf.Common.HashCodeHelper.Combine(hash, DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(TimeoutMs));
      hash = DB.ProtoBuf.Common.HashCodeHelper.Combine(hash, DB.ProtoBuf.Common.HashCodeHelper.GetCollectionHashCode(Instances));
      hash = DB.ProtoBuf.Common.HashCodeHelper.Combine(hash, DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(Broker));
      hash = DB.ProtoBuf.Common.HashCodeHelper.Combine(hash, DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(MachineName));
      return hash;
    }

  }

}

#endregion
