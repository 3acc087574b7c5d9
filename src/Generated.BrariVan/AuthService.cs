/*
 * Defines the protobuf descriptor holder and the AuthToken message, which carries one string field
 * numbered 1. The static constructor of AuthServiceReflection parses an embedded serialized file
 * descriptor against the Empty and interop options descriptors, and links AuthToken's CLR type,
 * parser and property name to it. AuthToken.Descriptor reads message type 0 from that result.
 * AuthToken encodes through WriteTo and CalculateSize and decodes through
 * MergeFrom(CodedInputStream). Unrecognized fields are kept in _unknownFields, so they survive a
 * parse and re-serialize.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using scg = global::System.Collections.Generic;
namespace Generated.BrariVan {
/// <summary>Holder for reflection information generated from db/autobahn/auth_service.proto</summary>
public static class AuthServiceReflection {

  #region Descriptor
  /// <summary>File descriptor for db/autobahn/auth_service.proto</summary>
  public static pb::Reflection.FileDescriptor Descriptor {
    get { return descriptor; }
  }
  /// <summary>
  /// Set once in the static constructor and returned by Descriptor.
  /// </summary>
  private static pb::Reflection.FileDescriptor descriptor;

  static AuthServiceReflection() {
    byte[] descriptorData = global::System.Convert.FromBase64String(
        string.Concat(
          "Ch5kYi9hdXRvYmFobi9hdXRoX3NlcnZpY2UucHJvdG8SC2RiLmF1dG9iYWhu",
          "Ghtnb29nbGUvcHJvdG9idWYvZW1wdHkucHJvdG8aFWludGVyb3Avb3B0aW9u",
          "cy5wcm90byJBCglBdXRoVG9rZW4SGQoRYXV0aF90b2tlbl9zdHJpbmcYASAB",
          "KAk6GZLbBBVkYi5hdXRvYmFobi5BdXRoVG9rZW4ycgoLQXV0aFNlcnZpY2US",
          "RgoSR2V0QXV0aFRva2VuU3RyZWFtEhYuZ29vZ2xlLnByb3RvYnVmLkVtcHR5",
          "GhYuZGIuYXV0b2JhaG4uQXV0aFRva2VuMAEaG5LbBBdkYi5hdXRvYmFobi5B",
          "dXRoU2VydmljZUIYqgIVR2VuZXJhdGVkLkRiLkF1dG9iYWhuYgZwcm90bzM="));
    // The dependency array and the single type-info entry must line up with the embedded
    // descriptor. The property name AuthTokenString ties field 1 to the C# property.
    descriptor = pb::Reflection.FileDescriptor.FromGeneratedCode(descriptorData,
        new pb::Reflection.FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.EmptyReflection.Descriptor, global::Generated.Interop.OptionsReflection.Descriptor, },
        new pb::Reflection.GeneratedClrTypeInfo(null, new pb::Reflection.GeneratedClrTypeInfo[] {
            new pb::Reflection.GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.AuthToken), global::Generated.BrariVan.AuthToken.Parser, new[]{ "AuthTokenString" }, null, null, null)
          }));
  }
  #endregion

}
#region Messages
public sealed class AuthToken : pb::IMessage<AuthToken> {
  /// <summary>
  /// Shared parser that creates an empty AuthToken and then merges wire data into it.
  /// </summary>
  private static readonly pb::MessageParser<AuthToken> _parser = new pb::MessageParser<AuthToken>(() => new AuthToken());
  private pb::UnknownFieldSet _unknownFields;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pb::MessageParser<AuthToken> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pb::Reflection.MessageDescriptor Descriptor {
    // Index 0 selects the first message type in the file descriptor, which is the AuthToken entry
    // registered above.
    get { return global::Generated.BrariVan.AuthServiceReflection.Descriptor.MessageTypes[0]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  pb::Reflection.MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public AuthToken() {
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public AuthToken(AuthToken other) : this() {
    // Strings are immutable, so sharing the reference is enough. Unknown fields are cloned, so the
    // copy does not share that set.
    authTokenString_ = other.authTokenString_;
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public AuthToken Clone() {
    return new AuthToken(this);
  }

  /// <summary>Field number for the "auth_token_string" field.</summary>
  public const int AuthTokenStringFieldNumber = 1;
  /// <summary>
  /// Defaults to empty rather than null. The setter rejects null through CheckNotNull, so the
  /// getter never returns null.
  /// </summary>
  private string authTokenString_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string AuthTokenString {
    get { return authTokenString_; }
    set {
      authTokenString_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override bool Equals(object other) {
    return Equals(other as AuthToken);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool Equals(AuthToken other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // Uses an ordinal string comparison of the one field, then compares unknown fields too. Two
    // tokens with the same string but different unknown data are therefore unequal.
    if (AuthTokenString != other.AuthTokenString) return false;
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override int GetHashCode() {
    int hash = 1;
    // An empty string adds nothing, so a default token with no unknown fields hashes to 1.
    if (AuthTokenString.Length != 0) hash ^= AuthTokenString.GetHashCode();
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
    if (AuthTokenString.Length != 0) {
      // 10 is field 1 with wire type 2 (length-delimited): (1 << 3) | 2 = 10. An empty string is
      // skipped entirely, so a default token encodes to zero bytes.
      output.WriteRawTag(10);
      output.WriteString(AuthTokenString);
    }
    if (_unknownFields != null) {
      _unknownFields.WriteTo(output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int CalculateSize() {
    int size = 0;
    if (AuthTokenString.Length != 0) {
      // The 1 counts the single tag byte 10. ComputeStringSize adds the length prefix plus the
      // UTF-8 bytes, so "abc" costs 1 + 1 + 3 = 5 bytes.
      size += 1 + pb::CodedOutputStream.ComputeStringSize(AuthTokenString);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(AuthToken other) {
    if (other == null) {
      return;
    }
    // An empty string in other counts as unset and does not overwrite this token's value.
    if (other.AuthTokenString.Length != 0) {
      AuthTokenString = other.AuthTokenString;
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
          // Any tag other than 10 is kept as unknown data rather than dropped, including field 1
          // sent with a different wire type.
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
          break;
        case 10: {
          // If field 1 appears more than once, each read overwrites the last, so the final
          // occurrence wins.
          AuthTokenString = input.ReadString();
          break;
        }
      }
    }
  }

}

#endregion
}
#endregion Designer generated code
