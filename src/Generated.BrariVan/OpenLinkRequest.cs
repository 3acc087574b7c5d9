/*
 * Defines a protobuf message with two string fields and an optional nested Size message, and
 * implements its binary encoding. Parser creates empty instances, and MergeFrom(CodedInputStream)
 * fills them tag by tag. WriteTo and CalculateSize walk the same three fields in field-number
 * order and skip empty strings and a null Size, so default values are never written. Fields with
 * tags the class does not handle are kept in _unknownFields, written back out, and counted in
 * Equals, GetHashCode and the size. MergeFrom(OpenLinkRequest) overlays only the fields that are
 * set in another instance, and Clone goes through the copy constructor.
 */
using System;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
namespace Generated.BrariVan {
  #region Messages
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed class OpenLinkRequest : pb::IMessage<OpenLinkRequest> {
    /// <summary>
    /// Holds fields read from input whose tags the switch in MergeFrom does not match. It stays
    /// null until the first such field arrives, which is why every use checks for null.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    public const int UrlFieldNumber = 1;
    public const int TitleFieldNumber = 2;
    public const int SizeFieldNumber = 3;
    /// <summary>
    /// Shared across threads and parses. The factory gives each parse a fresh default instance to
    /// merge into.
    /// </summary>
    private readonly static pb::MessageParser<global::Generated.BrariVan.OpenLinkRequest> _parser = new pb::MessageParser<global::Generated.BrariVan.OpenLinkRequest>(() => new global::Generated.BrariVan.OpenLinkRequest());
    /// <summary>
    /// Backs field 3. Null means absent, whereas the string fields use "" for their unset state.
    /// </summary>
    private global::Generated.BrariVan.Size size_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pb::MessageParser<global::Generated.BrariVan.OpenLinkRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pbr::MessageDescriptor Descriptor {
      // Index 0 ties this type to the first message in PopupReflection's file descriptor, so the
      // index must follow the order of messages there.
      get { return global::Generated.BrariVan.PopupReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public OpenLinkRequest() {
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public OpenLinkRequest(OpenLinkRequest other) : this() {
      url_ = other.url_;
      title_ = other.title_;
      // The copy gets the result of other.Size.Clone() rather than the same reference, and stays
      // null when the source has no Size.
      Size = other.size_ != null ? other.Size.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public OpenLinkRequest Clone() {
      return new OpenLinkRequest(this);
    }

    private string url_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public string Url {
      get { return url_; }
      set {
        // CheckNotNull throws on null, so Url and Title are never null and "" is their unset
        // value.
        url_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    private string title_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public string Title {
      get { return title_; }
      set {
        title_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Generated.BrariVan.Size Size {
      get { return size_; }
      set {
        // The setter has no null check, so assigning null clears field 3 and drops it from the
        // encoding.
        size_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override bool Equals(object other) {
      return Equals(other as OpenLinkRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public bool Equals(OpenLinkRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Url != other.Url) return false;
      if (Title != other.Title) return false;
      // object.Equals treats two null Sizes as equal; otherwise it defers to Size's own Equals.
      if (!object.Equals(Size, other.Size)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override int GetHashCode() {
      // Fields at their default are skipped, so an all-default instance with no unknown fields
      // hashes to 1. This matches Equals, which treats those instances as equal.
      int hash = 1;
      if (Url.Length != 0) hash ^= Url.GetHashCode();
      if (Title.Length != 0) hash ^= Title.GetHashCode();
      if (size_ != null) hash ^= Size.GetHashCode();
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
      if (Url.Length != 0) {
        // Tag 10 is field 1 with wire type 2, which is length-delimited: (1 << 3) | 2. Tags 18 and
        // 26 follow the same rule for fields 2 and 3.
        output.WriteRawTag(10);
        output.WriteString(Url);
      }
      if (Title.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(Title);
      }
      if (size_ != null) {
        output.WriteRawTag(26);
        output.WriteMessage(Size);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int CalculateSize() {
      int size = 0;
      if (Url.Length != 0) {
        // Each field costs one tag byte plus a length-prefixed payload. For Url "abc" that is 1 +
        // (1 length byte + 3) = 5 bytes.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Url);
      }
      if (Title.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Title);
      }
      if (size_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Size);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(OpenLinkRequest other) {
      // A null source leaves this instance unchanged.
      if (other == null) {
        return;
      }
      // Empty strings in other are not copied, so merging can set Url or Title but never clear
      // them.
      if (other.Url.Length != 0) {
        Url = other.Url;
      }
      if (other.Title.Length != 0) {
        Title = other.Title;
      }
      if (other.size_ != null) {
        if (size_ == null) {
          // Size is merged field by field into the existing or a new instance rather than
          // replaced.
          size_ = new global::Generated.BrariVan.Size();
        }
        Size.MergeFrom(other.Size);
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of input, which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            // Any tag not matched below is stored rather than dropped. This includes a known field
            // number arriving with a different wire type, since that yields a different tag.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            // A repeated tag 10 overwrites the earlier value, so the last occurrence wins.
            Url = input.ReadString();
            break;
          }
          case 18: {
            Title = input.ReadString();
            break;
          }
          case 26: {
            // Repeated tag 26 entries all merge into the same Size instead of replacing it.
            if (size_ == null) {
              size_ = new global::Generated.BrariVan.Size();
            }
            input.ReadMessage(size_);
            break;
          }
        }
      }
    }

  }
  #endregion
}
