/*
 * Holds a two-field message, a string plugin id and a boolean flag, and reads and writes it in
 * protocol buffer wire format with Google.Protobuf. Both fields follow the rule that a default
 * value (empty string, false) means "not set": such values are skipped when writing, sizing,
 * hashing and merging. As a result, a message with both fields at their defaults serializes to
 * nothing but its unknown fields. Unrecognised input is kept in _unknownFields and written back
 * out.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Generated.BrariVan.Pandora {

  /// <summary>
  /// Sets Pandora window to fullscreen.
  /// </summary>
  public sealed class PandoraFullScreenCommand : pb::IMessage<PandoraFullScreenCommand> {
    /// <summary>
    /// Parsing creates an empty instance and merges the stream into it through
    /// MergeFrom(CodedInputStream).
    /// </summary>
    private static readonly pb::MessageParser<PandoraFullScreenCommand> _parser = new pb::MessageParser<PandoraFullScreenCommand>(() => new PandoraFullScreenCommand());
    [global::System.Diagnostics.DebuggerNonUserCode]
    public static pb::MessageParser<PandoraFullScreenCommand> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public static pbr::MessageDescriptor Descriptor {
      // Index 1 relies on this type being second in the list of message types registered in
      // PandoraReflection.
      get { return global::Generated.BrariVan.Pandora.PandoraReflection.Descriptor.MessageTypes[1]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCode]
    public PandoraFullScreenCommand() {
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public PandoraFullScreenCommand(PandoraFullScreenCommand other) : this() {
      // Plain assignment is enough because a string cannot be changed in place and a bool is a
      // value type.
      pluginId_ = other.pluginId_;
      isPandoraTopMost_ = other.isPandoraTopMost_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public PandoraFullScreenCommand Clone() {
      return new PandoraFullScreenCommand(this);
    }

    /// <summary>Field number for the "plugin_id" field.</summary>
    public const int PluginIdFieldNumber = 1;
    /// <summary>
    /// Starts as an empty string and the setter refuses null, so PluginId.Length can be read
    /// anywhere without a null check.
    /// </summary>
    private string pluginId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCode]
    public string PluginId {
      get { return pluginId_; }
      set {
        // Assigning null throws instead of storing it, and this also applies to values merged or
        // parsed through this property.
        pluginId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "is_pandora_top_most" field.</summary>
    public const int IsPandoraTopMostFieldNumber = 2;
    private bool isPandoraTopMost_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public bool IsPandoraTopMost {
      get { return isPandoraTopMost_; }
      set {
        isPandoraTopMost_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public override bool Equals(object other) {
      return Equals(other as PandoraFullScreenCommand);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public bool Equals(PandoraFullScreenCommand other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Strings compare by content here, so two instances with the same id text are equal.
      if (PluginId != other.PluginId) return false;
      if (IsPandoraTopMost != other.IsPandoraTopMost) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public override int GetHashCode() {
      int hash = 1;
      // Default values add nothing; an instance with an empty id, false flag and no unknown fields
      // hashes to 1.
      if (PluginId.Length != 0) hash ^= PluginId.GetHashCode();
      if (IsPandoraTopMost != false) hash ^= IsPandoraTopMost.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public void WriteTo(pb::CodedOutputStream output) {
      if (PluginId.Length != 0) {
        // Tag 10 is field 1 (1 << 3 = 8) with wire type 2 for a length-delimited string.
        output.WriteRawTag(10);
        output.WriteString(PluginId);
      }
      if (IsPandoraTopMost != false) {
        // Tag 16 is field 2 (2 << 3 = 16) with wire type 0 for a varint; false is never written,
        // so a reader sees an absent field and keeps its default.
        output.WriteRawTag(16);
        output.WriteBool(IsPandoraTopMost);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public int CalculateSize() {
      int size = 0;
      if (PluginId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(PluginId);
      }
      if (IsPandoraTopMost != false) {
        // One byte for the tag and one for the value, since a bool is encoded as the single varint
        // byte 1.
        size += 1 + 1;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public void MergeFrom(PandoraFullScreenCommand other) {
      if (other == null) {
        return;
      }
      // Only non-default values are copied, so a merge can never reset this instance's id to empty
      // or its flag from true to false; merging {"", false} into {"a", true} leaves {"a", true}.
      if (other.PluginId.Length != 0) {
        PluginId = other.PluginId;
      }
      if (other.IsPandoraTopMost != false) {
        IsPandoraTopMost = other.IsPandoraTopMost;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            // Unrecognised tags, including these field numbers with an unexpected wire type, are
            // kept rather than dropped.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            // A later occurrence of the same field in the stream overwrites an earlier one, unlike
            // the sub-message fields of PandoraCommand, which merge.
            PluginId = input.ReadString();
            break;
          }
          case 16: {
            IsPandoraTopMost = input.ReadBool();
            break;
          }
        }
      }
    }

  }

}

#endregion Designer generated code
