#pragma warning disable 1591
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Generated.BrariVan.Alerts {

  /// <summary>
  /// Progress report for one toast: which toast it concerns, what kind of update it is, and, only
  /// when the ExecutedActionId branch of the oneof is set, which action was run.
  /// </summary>
  public sealed class ToastUpdate : pb::IMessage<ToastUpdate> {
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<ToastUpdate> Parser { get { return _parser; } }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // The index is this message's position among the message types of the descriptor file
      // (AlertsDisplayServiceMessages.cs), so reordering the messages in the schema changes it.
      get { return global::Generated.BrariVan.Alerts.AlertsDisplayServiceReflection.Descriptor.MessageTypes[3]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    private static readonly pb::MessageParser<ToastUpdate> _parser = new pb::MessageParser<ToastUpdate>(() => new ToastUpdate());
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ToastUpdate() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ToastUpdate(ToastUpdate other) : this() {
      toastId_ = other.toastId_;
      updateType_ = other.updateType_;
      switch (other.UpdateDetailsCase) {
        case UpdateDetailsOneofCase.ExecutedActionId:
          ExecutedActionId = other.ExecutedActionId;
          break;
      }

      // Fields this build does not know are cloned too, so a copy re-serializes them rather than
      // dropping them.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ToastUpdate Clone() {
      return new ToastUpdate(this);
    }

    /// <summary>Field number for the "toastId" field.</summary>
    public const int ToastIdFieldNumber = 1;
    /// <summary>
    /// This is never null. The setter rejects null, and an absent field reads as "".
    /// </summary>
    private string toastId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string ToastId {
      get { return toastId_; }
      set {
        toastId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "updateType" field.</summary>
    public const int UpdateTypeFieldNumber = 2;
    /// <summary>
    /// Zero is the proto3 default. It is never written on the wire, so a receiver cannot tell zero
    /// from unset.
    /// </summary>
    private global::Generated.BrariVan.Alerts.ToastUpdateType updateType_ = 0;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Generated.BrariVan.Alerts.ToastUpdateType UpdateType {
      get { return updateType_; }
      set {
        updateType_ = value;
      }
    }

    /// <summary>Field number for the "executedActionId" field.</summary>
    public const int ExecutedActionIdFieldNumber = 3;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string ExecutedActionId {
      // Returns "" both when nothing is set and when it is set to "". Check UpdateDetailsCase to
      // tell those apart.
      get { return updateDetailsCase_ == UpdateDetailsOneofCase.ExecutedActionId ? (string) updateDetails_ : ""; }
      set {
        // Assigning any non-null value, even "", selects this oneof case. That value is then
        // serialized, because the write checks the case and not the length.
        updateDetails_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
        updateDetailsCase_ = UpdateDetailsOneofCase.ExecutedActionId;
      }
    }

    private object updateDetails_;
    /// <summary>Enum of possible cases for the "updateDetails" oneof.</summary>
    public enum UpdateDetailsOneofCase {
      None = 0,
      ExecutedActionId = 3,
    }
    private UpdateDetailsOneofCase updateDetailsCase_ = UpdateDetailsOneofCase.None;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public UpdateDetailsOneofCase UpdateDetailsCase {
      get { return updateDetailsCase_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void ClearUpdateDetails() {
      updateDetailsCase_ = UpdateDetailsOneofCase.None;
      updateDetails_ = null;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as ToastUpdate);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(ToastUpdate other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (ToastId != other.ToastId) return false;
      if (UpdateType != other.UpdateType) return false;
      // Comparing the value alone would treat unset and set-to-empty as equal, so the case is
      // compared next.
      if (ExecutedActionId != other.ExecutedActionId) return false;
      if (UpdateDetailsCase != other.UpdateDetailsCase) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      if (ToastId.Length != 0) hash ^= ToastId.GetHashCode();
      if (UpdateType != 0) hash ^= UpdateType.GetHashCode();
      if (updateDetailsCase_ == UpdateDetailsOneofCase.ExecutedActionId) hash ^= ExecutedActionId.GetHashCode();
      // The case is mixed in so that unset and set-to-empty hash differently.
      hash ^= (int) updateDetailsCase_;
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      // Tag 10 is field 1 with wire type 2, length-delimited: (1 << 3) | 2.
      if (ToastId.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(ToastId);
      }
      if (UpdateType != 0) {
        // Tag 16 is field 2 with wire type 0, varint: (2 << 3) | 0.
        output.WriteRawTag(16);
        output.WriteEnum((int) UpdateType);
      }
      if (updateDetailsCase_ == UpdateDetailsOneofCase.ExecutedActionId) {
        // Tag 26 is field 3, length-delimited: (3 << 3) | 2. It is written whenever the case is
        // set, including for "".
        output.WriteRawTag(26);
        output.WriteString(ExecutedActionId);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (ToastId.Length != 0) {
        // The 1 is the one-byte tag, which works because every field number is below 16. For
        // example, ToastId "abc" takes 1 + 1 length byte + 3 = 5 bytes.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ToastId);
      }
      if (UpdateType != 0) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) UpdateType);
      }
      if (updateDetailsCase_ == UpdateDetailsOneofCase.ExecutedActionId) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ExecutedActionId);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(ToastUpdate other) {
      // Merging null leaves this message unchanged.
      if (other == null) {
        return;
      }
      // Empty or zero values in the source never overwrite this message, so a merge cannot clear
      // ToastId or UpdateType.
      if (other.ToastId.Length != 0) {
        ToastId = other.ToastId;
      }
      if (other.UpdateType != 0) {
        UpdateType = other.UpdateType;
      }
      // The oneof is overwritten only when the source has it set. Otherwise the current value
      // stays.
      switch (other.UpdateDetailsCase) {
        case UpdateDetailsOneofCase.ExecutedActionId:
          ExecutedActionId = other.ExecutedActionId;
          break;
      }

      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Unrecognized tags are kept, so a later WriteTo reproduces them.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            ToastId = input.ReadString();
            break;
          }
          case 16: {
            // The raw number is cast without a range check, so an enum value this build does not
            // know is kept as its number.
            updateType_ = (global::Generated.BrariVan.Alerts.ToastUpdateType) input.ReadEnum();
            break;
          }
          case 26: {
            // If tag 26 appears more than once, the last value wins.
            ExecutedActionId = input.ReadString();
            break;
          }
        }
      }
    }

  }

}

#endregion Designer generated code
