/*
 * Defines a Protocol Buffers message that carries a repeated list of AppInfo entries in field 1,
 * together with the usual copy, equality, hashing, sizing, serialization and merge members.
 * Parsing goes through the static Parser, which builds an empty instance and feeds the bytes to
 * MergeFrom(CodedInputStream). WriteTo and CalculateSize walk apps_ with the same codec and then
 * add any unknown fields, so the computed size matches the bytes written. Tags this type does not
 * declare are kept in _unknownFields and written back out, so they survive a read-then-write round
 * trip.
 */
using Google.Protobuf;
using System;
using System.Diagnostics;

namespace Generated.BrariVan {
  public sealed class GetAppListResponse : Google.Protobuf.IMessage<GetAppListResponse> {
    /// <summary>
    /// Stays null until an unrecognised tag is read or merged in, which is why every use below
    /// checks for null first.
    /// </summary>
    private Google.Protobuf.UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static Google.Protobuf.MessageParser<GetAppListResponse> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static Google.Protobuf.Reflection.MessageDescriptor Descriptor {
      // This message is the first message type, index 0, in the reflection descriptor for its
      // file.
      get { return global::Generated.BrariVan.AppManagementServiceReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    Google.Protobuf.Reflection.MessageDescriptor Google.Protobuf.IMessage.Descriptor {
      get { return Descriptor; }
    }

    /// <summary>
    /// The list is never null, and Apps returns this same instance, so callers add to or remove
    /// from it directly.
    /// </summary>
    private readonly Google.Protobuf.Collections.RepeatedField<global::Generated.BrariVan.AppInfo> apps_ = new Google.Protobuf.Collections.RepeatedField<global::Generated.BrariVan.AppInfo>();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public GetAppListResponse() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public GetAppListResponse(GetAppListResponse other) : this() {
      // Cloning gives the copy its own list, so later changes to one list do not show up in the
      // other.
      apps_ = other.apps_.Clone();
      _unknownFields = Google.Protobuf.UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public GetAppListResponse Clone() {
      return new GetAppListResponse(this);
    }

    /// <summary>Field number for the "apps" field.</summary>
    public const int AppsFieldNumber = 1;
    /// <summary>
    /// Tag 10 is field number 1 shifted left by three bits plus wire type 2 (length-delimited): 1 *
    /// 8 + 2 = 10.
    /// </summary>
    private static readonly Google.Protobuf.FieldCodec<global::Generated.BrariVan.AppInfo> _repeated_apps_codec
        = Google.Protobuf.FieldCodec.ForMessage(10, global::Generated.BrariVan.AppInfo.Parser);

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public Google.Protobuf.Collections.RepeatedField<global::Generated.BrariVan.AppInfo> Apps {
      get { return apps_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override bool Equals(object other) {
      return Equals(other as GetAppListResponse);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public bool Equals(GetAppListResponse other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // The lists are equal only when they have the same entries in the same order.
      if(!apps_.Equals(other.apps_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override int GetHashCode() {
      int hash = 1;
      hash ^= apps_.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override string ToString() {
      return Google.Protobuf.JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void WriteTo(Google.Protobuf.CodedOutputStream output) {
      apps_.WriteTo(output, _repeated_apps_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int CalculateSize() {
      int size = 0;
      size += apps_.CalculateSize(_repeated_apps_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(GetAppListResponse other) {
      if (other == null) {
        return;
      }
      // Appends the other message's entries after the existing ones. Merging 2 apps into a message
      // holding 3 gives 5.
      apps_.Add(other.apps_);
      _unknownFields = Google.Protobuf.UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(Google.Protobuf.CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = Google.Protobuf.UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            // Each occurrence of tag 10 appends one more entry, so repeated occurrences build up
            // the list in the order they were read.
            apps_.AddEntriesFrom(input, _repeated_apps_codec);
            break;
          }
        }
      }
    }

    #region Nested types
    private static readonly Google.Protobuf.MessageParser<GetAppListResponse> _parser = new Google.Protobuf.MessageParser<GetAppListResponse>(() => new GetAppListResponse());
    #endregion

  }

}
