/*
 * Defines the descriptor holder for a set of window-related protobuf types and the
 * ScreenRectanglePosition message, which holds two optional ScreenPointPosition sub-messages.
 * BaseWindowTypesReflection's static constructor parses the embedded file descriptor against the
 * Timestamp and interop options descriptors. It registers one enum, WindowState, plus seven
 * message types with their parsers and property names; two of those entries also name a oneof.
 * ScreenRectanglePosition reads its descriptor as message type 0 of that file. Its copy, equality,
 * hashing, encoding and merge methods all treat a null sub-message as absent.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using scg = global::System.Collections.Generic;
namespace Generated.BrariVan {
/// <summary>Holder for reflection information generated from db/autobahn/base_window_types.proto</summary>
public static class BaseWindowTypesReflection {

  #region Descriptor
  /// <summary>File descriptor for db/autobahn/base_window_types.proto</summary>
  public static pb::Reflection.FileDescriptor Descriptor {
    get { return descriptor; }
  }
  /// <summary>
  /// Assigned once in the static constructor and returned by Descriptor.
  /// </summary>
  private static pb::Reflection.FileDescriptor descriptor;

  static BaseWindowTypesReflection() {
    byte[] descriptorData = global::System.Convert.FromBase64String(
        string.Concat(
          "CiNkYi9hdXRvYmFobi9iYXNlX3dpbmRvd190eXBlcy5wcm90bxILZGIuYXV0",
          "b2JhaG4aH2dvb2dsZS9wcm90b2J1Zi90aW1lc3RhbXAucHJvdG8aFWludGVy",
          "b3Avb3B0aW9ucy5wcm90byK8AQoXU2NyZWVuUmVjdGFuZ2xlUG9zaXRpb24S",
          "OQoPdG9wX2xlZnRfY29ybmVyGAEgASgLMiAuZGIuYXV0b2JhaG4uU2NyZWVu",
          "UG9pbnRQb3NpdGlvbhI9ChNib3R0b21fcmlnaHRfY29ybmVyGAIgASgLMiAu",
          "ZGIuYXV0b2JhaG4uU2NyZWVuUG9pbnRQb3NpdGlvbjonktsEI2RiLmF1dG9i",
          "YWhuLlNjcmVlblJlY3RhbmdsZVBvc2l0aW9uIpUBCh9PcHRpb25hbFNjcmVl",
          "blJlY3RhbmdsZVBvc2l0aW9uEjUKBXZhbHVlGAEgASgLMiQuZGIuYXV0b2Jh",
          "aG4uU2NyZWVuUmVjdGFuZ2xlUG9zaXRpb25IADovktsEK2RiLmF1dG9iYWhu",
          "Lk9wdGlvbmFsU2NyZWVuUmVjdGFuZ2xlUG9zaXRpb25CCgoIcG9zaXRpb24i",
          "UAoTU2NyZWVuUG9pbnRQb3NpdGlvbhIJCgF4GAEgASgFEgkKAXkYAiABKAU6",
          "I5LbBB9kYi5hdXRvYmFobi5TY3JlZW5Qb2ludFBvc2l0aW9uIjsKBFNpemUS",
          "DQoFd2lkdGgYASABKAESDgoGaGVpZ2h0GAIgASgBOhSS2wQQZGIuYXV0b2Jh",
          "aG4uU2l6ZSJwChFPcHRpb25hbFRpbWVzdGFtcBIrCgV2YWx1ZRgBIAEoCzIa",
          "Lmdvb2dsZS5wcm90b2J1Zi5UaW1lc3RhbXBIADohktsEHWRiLmF1dG9iYWhu",
          "Lk9wdGlvbmFsVGltZXN0YW1wQgsKCXRpbWVzdGFtcCIzCghXaW5kb3dJZBIN",
          "CgV2YWx1ZRgBIAEoCToYktsEFGRiLmF1dG9iYWhuLldpbmRvd0lkIi8KBkFy",
          "ZWFJZBINCgV2YWx1ZRgBIAEoCToWktsEEmRiLmF1dG9iYWhuLkFyZWFJZCo3",
          "CgtXaW5kb3dTdGF0ZRIKCgZOb3JtYWwQABINCglNaW5pbWl6ZWQQARINCglN",
          "YXhpbWl6ZWQQAkIYqgIVR2VuZXJhdGVkLkRiLkF1dG9iYWhuYgZwcm90bzM="));
    // The order of the message entries matters, because each message's Descriptor property looks
    // up MessageTypes by index; ScreenRectanglePosition uses index 0.
    descriptor = pb::Reflection.FileDescriptor.FromGeneratedCode(descriptorData,
        new pb::Reflection.FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, global::Generated.Interop.OptionsReflection.Descriptor, },
        new pb::Reflection.GeneratedClrTypeInfo(new[] {typeof(global::Generated.BrariVan.WindowState), }, new pb::Reflection.GeneratedClrTypeInfo[] {
            new pb::Reflection.GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.ScreenRectanglePosition), global::Generated.BrariVan.ScreenRectanglePosition.Parser, new[]{ "TopLeftCorner", "BottomRightCorner" }, null, null, null),
            new pb::Reflection.GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.OptionalScreenRectanglePosition), global::Generated.BrariVan.OptionalScreenRectanglePosition.Parser, new[]{ "Value" }, new[]{ "Position" }, null, null),
            new pb::Reflection.GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.ScreenPointPosition), global::Generated.BrariVan.ScreenPointPosition.Parser, new[]{ "X", "Y" }, null, null, null),
            new pb::Reflection.GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.Size), global::Generated.BrariVan.Size.Parser, new[]{ "Width", "Height" }, null, null, null),
            new pb::Reflection.GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.OptionalTimestamp), global::Generated.BrariVan.OptionalTimestamp.Parser, new[]{ "Value" }, new[]{ "Timestamp" }, null, null),
            new pb::Reflection.GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.WindowId), global::Generated.BrariVan.WindowId.Parser, new[]{ "Value" }, null, null, null),
            new pb::Reflection.GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.AreaId), global::Generated.BrariVan.AreaId.Parser, new[]{ "Value" }, null, null, null)
          }));
  }
  #endregion

}
#region Messages
/// <summary>
///Represents a position of screen rectangle
/// </summary>
public sealed class ScreenRectanglePosition : pb::IMessage<ScreenRectanglePosition> {
  /// <summary>
  /// Creates an empty message that MergeFrom then fills from the wire.
  /// </summary>
  private static readonly pb::MessageParser<ScreenRectanglePosition> _parser = new pb::MessageParser<ScreenRectanglePosition>(() => new ScreenRectanglePosition());
  private pb::UnknownFieldSet _unknownFields;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pb::MessageParser<ScreenRectanglePosition> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pb::Reflection.MessageDescriptor Descriptor {
    get { return global::Generated.BrariVan.BaseWindowTypesReflection.Descriptor.MessageTypes[0]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  pb::Reflection.MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public ScreenRectanglePosition() {
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public ScreenRectanglePosition(ScreenRectanglePosition other) : this() {
    // Sub-messages are deep-copied with Clone, so editing the copy's corners leaves the original
    // untouched; a null corner stays null.
    TopLeftCorner = other.topLeftCorner_ != null ? other.TopLeftCorner.Clone() : null;
    BottomRightCorner = other.bottomRightCorner_ != null ? other.BottomRightCorner.Clone() : null;
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public ScreenRectanglePosition Clone() {
    return new ScreenRectanglePosition(this);
  }

  /// <summary>Field number for the "top_left_corner" field.</summary>
  public const int TopLeftCornerFieldNumber = 1;
  /// <summary>
  /// Null means the field is unset. No instance is created until a setter or MergeFrom supplies
  /// one.
  /// </summary>
  private global::Generated.BrariVan.ScreenPointPosition topLeftCorner_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::Generated.BrariVan.ScreenPointPosition TopLeftCorner {
    get { return topLeftCorner_; }
    set {
      // Accepts null without a check; assigning null clears the field.
      topLeftCorner_ = value;
    }
  }

  /// <summary>Field number for the "bottom_right_corner" field.</summary>
  public const int BottomRightCornerFieldNumber = 2;
  private global::Generated.BrariVan.ScreenPointPosition bottomRightCorner_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::Generated.BrariVan.ScreenPointPosition BottomRightCorner {
    get { return bottomRightCorner_; }
    set {
      bottomRightCorner_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override bool Equals(object other) {
    return Equals(other as ScreenRectanglePosition);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool Equals(ScreenRectanglePosition other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // object.Equals handles null on either side and otherwise calls ScreenPointPosition's Equals,
    // so corners compare by content rather than by reference.
    if (!object.Equals(TopLeftCorner, other.TopLeftCorner)) return false;
    if (!object.Equals(BottomRightCorner, other.BottomRightCorner)) return false;
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override int GetHashCode() {
    int hash = 1;
    // A null corner contributes nothing, so a message with both corners unset and no unknown
    // fields hashes to 1.
    if (topLeftCorner_ != null) hash ^= TopLeftCorner.GetHashCode();
    if (bottomRightCorner_ != null) hash ^= BottomRightCorner.GetHashCode();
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
    if (topLeftCorner_ != null) {
      // 10 is field 1, length-delimited: (1 << 3) | 2. The 18 below is field 2: (2 << 3) | 2.
      // WriteMessage writes the length prefix and then the sub-message.
      output.WriteRawTag(10);
      output.WriteMessage(TopLeftCorner);
    }
    if (bottomRightCorner_ != null) {
      output.WriteRawTag(18);
      output.WriteMessage(BottomRightCorner);
    }
    if (_unknownFields != null) {
      _unknownFields.WriteTo(output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int CalculateSize() {
    int size = 0;
    if (topLeftCorner_ != null) {
      // The 1 is the tag byte. ComputeMessageSize includes the sub-message's length prefix as well
      // as its body.
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(TopLeftCorner);
    }
    if (bottomRightCorner_ != null) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(BottomRightCorner);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(ScreenRectanglePosition other) {
    if (other == null) {
      return;
    }
    // A corner present in other is merged field by field rather than replacing this side's corner.
    // If this side has none, an empty one is created first as the merge target, so nothing is
    // shared with other.
    if (other.topLeftCorner_ != null) {
      if (topLeftCorner_ == null) {
        topLeftCorner_ = new global::Generated.BrariVan.ScreenPointPosition();
      }
      TopLeftCorner.MergeFrom(other.TopLeftCorner);
    }
    if (other.bottomRightCorner_ != null) {
      if (bottomRightCorner_ == null) {
        bottomRightCorner_ = new global::Generated.BrariVan.ScreenPointPosition();
      }
      BottomRightCorner.MergeFrom(other.BottomRightCorner);
    }
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(pb::CodedInputStream input) {
    uint tag;
    // ReadTag returns 0 at the end of input, which ends the loop.
    while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
        default:
          // Unrecognized tags are kept in _unknownFields, so WriteTo writes them back out.
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
          break;
        case 10: {
          // If field 1 repeats on the wire, the later occurrence merges into the existing corner
          // instead of replacing it; field 2 below works the same way.
          if (topLeftCorner_ == null) {
            topLeftCorner_ = new global::Generated.BrariVan.ScreenPointPosition();
          }
          input.ReadMessage(topLeftCorner_);
          break;
        }
        case 18: {
          if (bottomRightCorner_ == null) {
            bottomRightCorner_ = new global::Generated.BrariVan.ScreenPointPosition();
          }
          input.ReadMessage(bottomRightCorner_);
          break;
        }
      }
    }
  }

}

#endregion
}
#endregion Designer generated code
