/*
 * Defines three protobuf messages, each with one or two string fields, and the file descriptor
 * they share. PreferenceServiceReflection decodes an embedded base64 descriptor in its static
 * constructor, links it to the Empty and Options descriptors it depends on, and binds each message
 * class to a position in it. Each class's static Descriptor property then reads its entry by that
 * index. Every message encodes its fields in number order, omits empty strings, keeps unrecognized
 * fields for writing back, and counts them in equality and size. LoadPreferenceResponse and
 * SavePreferenceRequest share the same two fields and code, and differ only in type and descriptor
 * index.
 */
using System;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using Generated.Interop;
using Google.Protobuf.WellKnownTypes;
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
namespace Generated.BrariVan {

  /// <summary>Holder for reflection information generated from db/autobahn/preference_service.proto</summary>
  public static class PreferenceServiceReflection {
    #region Descriptor
    /// <summary>File descriptor for db/autobahn/preference_service.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // The static constructor assigns this field before any access completes, so the getter does
      // not return null.
      get { return descriptor; }
    }
    private static pbr::FileDescriptor descriptor;

    static PreferenceServiceReflection() {
      // The decoded bytes are a serialized file descriptor. Any edit to the string alters or
      // breaks the schema parsed from it.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CiRkYi9hdXRvYmFobi9wcmVmZXJlbmNlX3NlcnZpY2UucHJvdG8SC2RiLmF1",
            "dG9iYWhuGhtnb29nbGUvcHJvdG9idWYvZW1wdHkucHJvdG8aFWludGVyb3Av",
            "b3B0aW9ucy5wcm90byJWChVMb2FkUHJlZmVyZW5jZVJlcXVlc3QSFgoOcHJl",
            "ZmVyZW5jZV9rZXkYASABKAk6JZLbBCFkYi5hdXRvYmFobi5Mb2FkUHJlZmVy",
            "ZW5jZVJlcXVlc3QicQoWTG9hZFByZWZlcmVuY2VSZXNwb25zZRIWCg5wcmVm",
            "ZXJlbmNlX2tleRgBIAEoCRIXCg9wcmVmZXJlbmNlX2RhdGEYAiABKAk6JpLb",
            "BCJkYi5hdXRvYmFobi5Mb2FkUHJlZmVyZW5jZVJlc3BvbnNlIm8KFVNhdmVQ",
            "cmVmZXJlbmNlUmVxdWVzdBIWCg5wcmVmZXJlbmNlX2tleRgBIAEoCRIXCg9w",
            "cmVmZXJlbmNlX2RhdGEYAiABKAk6JZLbBCFkYi5hdXRvYmFobi5TYXZlUHJl",
            "ZmVyZW5jZVJlcXVlc3QywQIKEVByZWZlcmVuY2VTZXJ2aWNlElkKDkxvYWRQ",
            "cmVmZXJlbmNlEiIuZGIuYXV0b2JhaG4uTG9hZFByZWZlcmVuY2VSZXF1ZXN0",
            "GiMuZGIuYXV0b2JhaG4uTG9hZFByZWZlcmVuY2VSZXNwb25zZRJMCg5TYXZl",
            "UHJlZmVyZW5jZRIiLmRiLmF1dG9iYWhuLlNhdmVQcmVmZXJlbmNlUmVxdWVz",
            "dBoWLmdvb2dsZS5wcm90b2J1Zi5FbXB0eRJgChNPblByZWZlcmVuY2VDaGFu",
            "Z2VkEiIuZGIuYXV0b2JhaG4uTG9hZFByZWZlcmVuY2VSZXF1ZXN0GiMuZGIu",
            "YXV0b2JhaG4uTG9hZFByZWZlcmVuY2VSZXNwb25zZTABGiGS2wQdZGIuYXV0",
            "b2JhaG4uUHJlZmVyZW5jZVNlcnZpY2UynwEKHVByZWZlcmVuY2VOb3RpZmlj",
            "YXRpb25TZXJ2aWNlEk8KEU9uUHJlZmVyZW5jZVNhdmVkEiIuZGIuYXV0b2Jh",
            "aG4uTG9hZFByZWZlcmVuY2VSZXF1ZXN0GhYuZ29vZ2xlLnByb3RvYnVmLkVt",
            "cHR5Gi2S2wQpZGIuYXV0b2JhaG4uUHJlZmVyZW5jZU5vdGlmaWNhdGlvblNl",
            "cnZpY2VCGKoCFUdlbmVyYXRlZC5EYi5BdXRvYmFobmIGcHJvdG8z"));
      // FromGeneratedCode builds the descriptor from those bytes and resolves its references
      // against the two dependency descriptors listed. The GeneratedClrTypeInfo array maps each
      // message, in order, to its CLR type, parser and property names. Its three entries must stay
      // in the order matching the indexes 0, 1 and 2 read by the message classes' Descriptor
      // properties.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.EmptyReflection.Descriptor, global::Generated.Interop.OptionsReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.LoadPreferenceRequest), global::Generated.BrariVan.LoadPreferenceRequest.Parser, new[]{ "PreferenceKey" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.LoadPreferenceResponse), global::Generated.BrariVan.LoadPreferenceResponse.Parser, new[]{ "PreferenceKey", "PreferenceData" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.SavePreferenceRequest), global::Generated.BrariVan.SavePreferenceRequest.Parser, new[]{ "PreferenceKey", "PreferenceData" }, null, null, null)
          }));
    }
    #endregion
  }
  #region Messages
  /// <summary>
  /// A message with a single string field, number 1. An empty key is its unset state and is left
  /// off the wire.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed class LoadPreferenceRequest : pb::IMessage<LoadPreferenceRequest> {
    /// <summary>
    /// Collects fields with unhandled tags from parsing; null until one appears.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    public const int PreferenceKeyFieldNumber = 1;
    /// <summary>
    /// A single shared parser whose factory supplies the empty instance each parse starts from.
    /// </summary>
    private readonly static pb::MessageParser<global::Generated.BrariVan.LoadPreferenceRequest> _parser = new pb::MessageParser<global::Generated.BrariVan.LoadPreferenceRequest>(() => new global::Generated.BrariVan.LoadPreferenceRequest());
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pb::MessageParser<global::Generated.BrariVan.LoadPreferenceRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pbr::MessageDescriptor Descriptor {
      // Index 0 matches the first GeneratedClrTypeInfo entry in PreferenceServiceReflection.
      get { return global::Generated.BrariVan.PreferenceServiceReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public LoadPreferenceRequest() {
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public LoadPreferenceRequest(LoadPreferenceRequest other) : this() {
      preferenceKey_ = other.preferenceKey_;
      // The key string is assigned directly, which is enough because C# strings are immutable.
      // Unknown fields go through UnknownFieldSet.Clone.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public LoadPreferenceRequest Clone() {
      return new LoadPreferenceRequest(this);
    }

    private string preferenceKey_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public string PreferenceKey {
      get { return preferenceKey_; }
      set {
        // Rejects null with an exception, so the key is always a string and "" means unset.
        preferenceKey_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override bool Equals(object other) {
      return Equals(other as LoadPreferenceRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public bool Equals(LoadPreferenceRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // C# string != is ordinal and case-sensitive, so keys "Theme" and "theme" make the messages
      // unequal.
      if (PreferenceKey != other.PreferenceKey) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override int GetHashCode() {
      // Starts at 1 and XORs in only non-default parts, so an empty message hashes to 1.
      int hash = 1;
      if (PreferenceKey.Length != 0) hash ^= PreferenceKey.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void WriteTo(pb::CodedOutputStream output) {
      if (PreferenceKey.Length != 0) {
        // Tag 10 is (1 << 3) | 2: field 1, length-delimited.
        output.WriteRawTag(10);
        output.WriteString(PreferenceKey);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int CalculateSize() {
      int size = 0;
      if (PreferenceKey.Length != 0) {
        // ComputeStringSize counts UTF-8 bytes plus a varint length. A 200-character ASCII key
        // needs a 2-byte length, since 200 ≥ 128, giving 1 + 2 + 200 = 203.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(PreferenceKey);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(LoadPreferenceRequest other) {
      if (other == null) {
        return;
      }
      // Only a non-empty key is copied, so merging never resets an existing key to "".
      if (other.PreferenceKey.Length != 0) {
        PreferenceKey = other.PreferenceKey;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // The loop runs until ReadTag returns 0 at the end of the input.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            // Unmatched tags are preserved, so fields this class does not define survive a
            // read-then-write.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            // If tag 10 appears more than once, the last value read is kept.
            PreferenceKey = input.ReadString();
            break;
          }
        }
      }
    }

  }

  /// <summary>
  /// A message with two string fields, key (1) and data (2), each omitted from the encoding when
  /// empty.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed class LoadPreferenceResponse : pb::IMessage<LoadPreferenceResponse> {
    private pb::UnknownFieldSet _unknownFields;
    public const int PreferenceKeyFieldNumber = 1;
    public const int PreferenceDataFieldNumber = 2;
    /// <summary>
    /// The shared parser builds a default instance for each message it reads.
    /// </summary>
    private readonly static pb::MessageParser<global::Generated.BrariVan.LoadPreferenceResponse> _parser = new pb::MessageParser<global::Generated.BrariVan.LoadPreferenceResponse>(() => new global::Generated.BrariVan.LoadPreferenceResponse());
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pb::MessageParser<global::Generated.BrariVan.LoadPreferenceResponse> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pbr::MessageDescriptor Descriptor {
      // Index 1 matches the second GeneratedClrTypeInfo entry in PreferenceServiceReflection.
      get { return global::Generated.BrariVan.PreferenceServiceReflection.Descriptor.MessageTypes[1]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public LoadPreferenceResponse() {
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public LoadPreferenceResponse(LoadPreferenceResponse other) : this() {
      preferenceKey_ = other.preferenceKey_;
      // Both strings are shared with the source, which is enough for immutable strings; the
      // unknown fields are cloned.
      preferenceData_ = other.preferenceData_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public LoadPreferenceResponse Clone() {
      return new LoadPreferenceResponse(this);
    }

    private string preferenceKey_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public string PreferenceKey {
      get { return preferenceKey_; }
      set {
        preferenceKey_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    private string preferenceData_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public string PreferenceData {
      get { return preferenceData_; }
      set {
        // CheckNotNull makes null an error, so the data is "" when unset rather than null.
        preferenceData_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override bool Equals(object other) {
      return Equals(other as LoadPreferenceResponse);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public bool Equals(LoadPreferenceResponse other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (PreferenceKey != other.PreferenceKey) return false;
      // Key and data must both match, along with unknown fields, for two messages to be equal.
      if (PreferenceData != other.PreferenceData) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override int GetHashCode() {
      int hash = 1;
      if (PreferenceKey.Length != 0) hash ^= PreferenceKey.GetHashCode();
      // XOR is symmetric, so key "a" with data "b" and key "b" with data "a" hash the same while
      // being unequal; Equals still tells them apart.
      if (PreferenceData.Length != 0) hash ^= PreferenceData.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void WriteTo(pb::CodedOutputStream output) {
      if (PreferenceKey.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(PreferenceKey);
      }
      if (PreferenceData.Length != 0) {
        // Tag 18 is (2 << 3) | 2: field 2, length-delimited.
        output.WriteRawTag(18);
        output.WriteString(PreferenceData);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int CalculateSize() {
      int size = 0;
      if (PreferenceKey.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(PreferenceKey);
      }
      if (PreferenceData.Length != 0) {
        // With key "k" and empty data, only the key counts: 1 tag + 1 length + 1 byte = 3.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(PreferenceData);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(LoadPreferenceResponse other) {
      if (other == null) {
        return;
      }
      if (other.PreferenceKey.Length != 0) {
        PreferenceKey = other.PreferenceKey;
      }
      if (other.PreferenceData.Length != 0) {
        // Non-empty data from other replaces this data; empty data leaves it as it was.
        PreferenceData = other.PreferenceData;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag yields 0 at the end of the input, which stops parsing.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            // Any tag other than 10 or 18 is kept in _unknownFields.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            PreferenceKey = input.ReadString();
            break;
          }
          case 18: {
            // A later tag 18 overwrites data read earlier.
            PreferenceData = input.ReadString();
            break;
          }
        }
      }
    }

  }

  /// <summary>
  /// Same two fields and encoding as LoadPreferenceResponse, bound to a different descriptor entry.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed class SavePreferenceRequest : pb::IMessage<SavePreferenceRequest> {
    private pb::UnknownFieldSet _unknownFields;
    public const int PreferenceKeyFieldNumber = 1;
    public const int PreferenceDataFieldNumber = 2;
    /// <summary>
    /// The parser's factory gives each parse its own empty instance.
    /// </summary>
    private readonly static pb::MessageParser<global::Generated.BrariVan.SavePreferenceRequest> _parser = new pb::MessageParser<global::Generated.BrariVan.SavePreferenceRequest>(() => new global::Generated.BrariVan.SavePreferenceRequest());
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pb::MessageParser<global::Generated.BrariVan.SavePreferenceRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pbr::MessageDescriptor Descriptor {
      // Index 2 matches the third GeneratedClrTypeInfo entry in PreferenceServiceReflection.
      get { return global::Generated.BrariVan.PreferenceServiceReflection.Descriptor.MessageTypes[2]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public SavePreferenceRequest() {
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public SavePreferenceRequest(SavePreferenceRequest other) : this() {
      preferenceKey_ = other.preferenceKey_;
      // Strings are assigned directly; only the unknown fields go through UnknownFieldSet.Clone.
      preferenceData_ = other.preferenceData_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public SavePreferenceRequest Clone() {
      return new SavePreferenceRequest(this);
    }

    private string preferenceKey_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public string PreferenceKey {
      get { return preferenceKey_; }
      set {
        // Null is rejected, so "" stands for an unset key.
        preferenceKey_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    private string preferenceData_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public string PreferenceData {
      get { return preferenceData_; }
      set {
        preferenceData_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override bool Equals(object other) {
      return Equals(other as SavePreferenceRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public bool Equals(SavePreferenceRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (PreferenceKey != other.PreferenceKey) return false;
      // Data is compared ordinally, like the key, so a difference in case alone makes the messages
      // unequal.
      if (PreferenceData != other.PreferenceData) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override int GetHashCode() {
      int hash = 1;
      if (PreferenceKey.Length != 0) hash ^= PreferenceKey.GetHashCode();
      // Empty data contributes nothing, so its hash matches that of a message whose data was never
      // set.
      if (PreferenceData.Length != 0) hash ^= PreferenceData.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void WriteTo(pb::CodedOutputStream output) {
      if (PreferenceKey.Length != 0) {
        // Field 1 goes before field 2, and both go before unknown fields, mirroring CalculateSize.
        output.WriteRawTag(10);
        output.WriteString(PreferenceKey);
      }
      if (PreferenceData.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(PreferenceData);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int CalculateSize() {
      int size = 0;
      // For key "a" and data "xyz" the total is (1 + 1 + 1) + (1 + 1 + 3) = 8 bytes.
      if (PreferenceKey.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(PreferenceKey);
      }
      if (PreferenceData.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(PreferenceData);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(SavePreferenceRequest other) {
      if (other == null) {
        return;
      }
      if (other.PreferenceKey.Length != 0) {
        PreferenceKey = other.PreferenceKey;
      }
      if (other.PreferenceData.Length != 0) {
        // Empty data in other is not copied, so a merge cannot clear data already set here.
        PreferenceData = other.PreferenceData;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // Reads tags until ReadTag returns 0 at the end of the input.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            // Unmatched tags are merged into _unknownFields, so WriteTo emits them again.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            PreferenceKey = input.ReadString();
            break;
          }
          case 18: {
            // When tag 18 repeats, the last data read wins.
            PreferenceData = input.ReadString();
            break;
          }
        }
      }
    }

  }

  #endregion
}
